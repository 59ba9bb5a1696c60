/*
 * Sets up AutoMapper maps between service DTOs and database entities for templates, cases and
 * twelve kinds of case event, plus one map from a messenger device to a chat team device. Every
 * map is registered in the constructor, so a mapper configuration built from one instance has all
 * pairs ready. The Case and CaseEvent maps keep two key spaces apart: going inbound, the DTO's Id
 * lands in ServerId and the local Id is ignored, and going outbound, ServerId is copied back into
 * Id. Status, event type, subtype and attachment type are names on DTOs and ids on entities,
 * converted by the NameToId and IdToName helpers.
 */
using System;
using System.Collections.Generic;
using AutoMapper;
using AutoMapper.Configuration;
using Telranor.eNet.Workflow.Controls.Chat;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using Service = Telranor.eNet.Workflow.Service;
using Database = Telranor.eNet.Workflow.Database;

namespace Telranor.eNet
{
    /// <summary>
    /// Derives from MapperConfigurationExpression instead of Profile, so an instance is itself a
    /// configuration expression that can be handed straight to a MapperConfiguration.
    /// </summary>
    public class AutoMapperProfile : MapperConfigurationExpression
    {
        public AutoMapperProfile()
        {
            #region Service.Dtos <=> Database.Entities

            // One-way only. Id is ignored so the entity keeps its own key, CaseType feeds Type,
            // and the Json string is wrapped in a new TemplateContent on every mapping rather than
            // copied into an existing one.
            CreateMap<Service.Dtos.Template, Database.Entities.Template>()
                    .ForMember(dest => dest.Id, opt => opt.Ignore())
                    .ForMember(dest => dest.Type, src => src.MapFrom(dto => dto.CaseType))
                    .ForMember(dest => dest.Content, src => src.MapFrom(dto
                        => new TemplateContent { Json = dto.Json }))
                    ;

            // StatusName becomes StatusId through CaseStatus.NameToId. A null guest list on the
            // DTO is swapped for an empty list before its items are mapped.
            CreateMap<Service.Dtos.Case, Database.Entities.Case>()
                .ForMember(dest => dest.Id, opt => opt.Ignore())
                .ForMember(dest => dest.ServerId, src => src.MapFrom(dto => dto.Id))
                .ForMember(dest => dest.StatusId, src => src.MapFrom(dto => CaseStatus.NameToId(dto.StatusName)))
                .ForMember(dest => dest.OneTimeLinkGuests, src => src.MapFrom(dto => dto.OneTimeLinkGuests ?? new List<Service.Dtos.OneTimeLinkGuest>()))
                ;

            // Type is read through ent.Template, so the Template navigation must be loaded for the
            // DTO's Type to be filled.
            CreateMap<Database.Entities.Case, Service.Dtos.Case>()
                .ForMember(dest => dest.Id, src => src.MapFrom(ent => ent.ServerId))
                .ForMember(dest => dest.StatusName, src => src.MapFrom(ent => CaseStatus.IdToName(ent.StatusId)))
                .ForMember(dest => dest.Type, src => src.MapFrom(ent => ent.Template.Type))
                ;

            // Base event map. Include lets a derived DTO passed through the base types be mapped
            // with its matching derived map, and those derived maps inherit the member rules
            // below. CaseId is ignored and the server's case id is kept in ServerCaseId, so
            // linking the entity to a local case is left to the caller.
            CreateMap<Service.Dtos.CaseEvent, Database.Entities.CaseEvent>()
                .Include<Service.Dtos.AttachmentEvent, Database.Entities.AttachmentEvent>()
                .Include<Service.Dtos.ButtonEvent, Database.Entities.ButtonEvent>()
                .Include<Service.Dtos.CaseStatusEvent, Database.Entities.CaseStatusEvent>()
                .Include<Service.Dtos.ChatEvent, Database.Entities.ChatEvent>()
                .Include<Service.Dtos.TrackingEvent, Database.Entities.TrackingEvent>()
                .Include<Service.Dtos.CustomEvent, Database.Entities.CustomEvent>()
                .Include<Service.Dtos.FieldValueEvent, Database.Entities.FieldValueEvent>()
                .Include<Service.Dtos.MetricsEvent, Database.Entities.MetricsEvent>()
                .Include<Service.Dtos.NotificationEvent, Database.Entities.NotificationEvent>()
                .Include<Service.Dtos.AcknowledgeEvent, Database.Entities.AcknowledgeEvent>()
                .Include<Service.Dtos.VideoCallEvent, Database.Entities.VideoCallEvent>()
                .Include<Service.Dtos.CaseTypeEvent, Database.Entities.CaseTypeEvent>()

                .ForMember(dest => dest.Id, opt => opt.Ignore())
                .ForMember(dest => dest.ServerId, src => src.MapFrom(dto => dto.Id))
                .ForMember(dest => dest.CaseId, opt => opt.Ignore())
                .ForMember(dest => dest.ServerCaseId, src => src.MapFrom(dto => dto.CaseId))
                .ForMember(dest => dest.TypeId, src => src.MapFrom(dto => EventType.NameToId(dto.TypeName)))
                .ForMember(dest => dest.SubTypeId, src => src.MapFrom(dto => EventSubType.NameToId(dto.SubTypeName)))
                ;

            // Mirror of the base map. Id and CaseId are taken from the server columns, so DTOs
            // built from entities carry server keys, never local ones.
            CreateMap<Database.Entities.CaseEvent, Service.Dtos.CaseEvent>()
                .Include<Database.Entities.AttachmentEvent, Service.Dtos.AttachmentEvent>()
                .Include<Database.Entities.ButtonEvent, Service.Dtos.ButtonEvent>()
                .Include<Database.Entities.CaseStatusEvent, Service.Dtos.CaseStatusEvent>()
                .Include<Database.Entities.ChatEvent, Service.Dtos.ChatEvent>()
                .Include<Database.Entities.TrackingEvent, Service.Dtos.TrackingEvent>()
                .Include<Database.Entities.CustomEvent, Service.Dtos.CustomEvent>()
                .Include<Database.Entities.FieldValueEvent, Service.Dtos.FieldValueEvent>()
                .Include<Database.Entities.MetricsEvent, Service.Dtos.MetricsEvent>()
                .Include<Database.Entities.NotificationEvent, Service.Dtos.NotificationEvent>()
                .Include<Database.Entities.AcknowledgeEvent, Service.Dtos.AcknowledgeEvent>()
                .Include<Database.Entities.VideoCallEvent, Service.Dtos.VideoCallEvent>()
                .Include<Database.Entities.CaseTypeEvent, Service.Dtos.CaseTypeEvent>()

                .ForMember(dest => dest.Id, src => src.MapFrom(ent => ent.ServerId))
                .ForMember(dest => dest.CaseId, src => src.MapFrom(ent => ent.ServerCaseId))
                .ForMember(dest => dest.TypeName, src => src.MapFrom(ent => EventType.IdToName(ent.TypeId)))
                .ForMember(dest => dest.SubTypeName, src => src.MapFrom(ent => EventSubType.IdToName(ent.SubTypeId)))
                ;

            // Declared as two explicit maps instead of ReverseMap because each direction needs its
            // own AttachmentType name and id conversion.
            CreateMap<Service.Dtos.AttachmentEvent, Database.Entities.AttachmentEvent>()
                .ForMember(dest => dest.AttachmentTypeId, src => src.MapFrom(dto => AttachmentType.NameToId(dto.AttachmentType)))
                ;
            CreateMap<Database.Entities.AttachmentEvent, Service.Dtos.AttachmentEvent>()
                .ForMember(dest => dest.AttachmentType, src => src.MapFrom(ent => AttachmentType.IdToName(ent.AttachmentTypeId)))
                ;

            // ReverseMap is enough here because the member names match. The id and type
            // conversions come from the included base maps.
            CreateMap<Service.Dtos.ButtonEvent, Database.Entities.ButtonEvent>()
               .ReverseMap();
            CreateMap<Service.Dtos.CaseStatusEvent, Database.Entities.CaseStatusEvent>()
               .ReverseMap();

            // The DTO's Text is stored in DecryptedText, and the map just below reads it back the
            // same way.
            CreateMap<Service.Dtos.ChatEvent, Database.Entities.ChatEvent>()
                .ForMember(dest => dest.DecryptedText, src => src.MapFrom(dto => dto.Text));

            CreateMap<Database.Entities.ChatEvent, Service.Dtos.ChatEvent>()
                .ForMember(dest => dest.Text, src => src.MapFrom(dto => dto.DecryptedText));
            // The same EventDestination DTO also maps to NotificationEventDestination further
            // down, so one DTO type serves two destination entities.
            CreateMap<Service.Dtos.EventDestination, Database.Entities.ChatEventDestination>()
               .ReverseMap();

            // ControlName on the DTO and EtaControlName on the entity hold the same value. Both
            // directions are spelled out because the names differ.
            CreateMap<Service.Dtos.TrackingEvent, Database.Entities.TrackingEvent>()
                .ForMember(dest => dest.EtaControlName, src => src.MapFrom(dto => dto.ControlName));

            CreateMap<Database.Entities.TrackingEvent, Service.Dtos.TrackingEvent>()
                .ForMember(dest => dest.ControlName, src => src.MapFrom(entity => entity.EtaControlName));

            CreateMap<Service.Dtos.CustomEvent, Database.Entities.CustomEvent>()
               .ReverseMap();
            // Id, the CustomEventId foreign key and the CustomEvent navigation are ignored, so
            // mapping never overwrites the field's key or its parent link.
            CreateMap<Service.Dtos.CustomEventField, Database.Entities.CustomEventField>()
                .ForMember(dest => dest.Id, opt => opt.Ignore())
                .ForMember(dest => dest.CustomEventId, opt => opt.Ignore())
                .ForMember(dest => dest.CustomEvent, opt => opt.Ignore());
            // FieldValue goes into DecryptedFieldValue. Id, FieldId and the Field navigation are
            // ignored so the value's key and field link stay as they were.
            CreateMap<Service.Dtos.CustomEventFieldValue, Database.Entities.CustomEventFieldValue>()
                .ForMember(dest => dest.DecryptedFieldValue, src => src.MapFrom(dto => dto.FieldValue))
                .ForMember(dest => dest.Id, opt => opt.Ignore())
                .ForMember(dest => dest.FieldId, opt => opt.Ignore())
                .ForMember(dest => dest.Field, opt => opt.Ignore());
            // Reads DecryptedFieldValue back into the DTO's FieldValue.
            CreateMap<Database.Entities.CustomEventFieldValue, Service.Dtos.CustomEventFieldValue>()
                .ForMember(dest => dest.FieldValue, src => src.MapFrom(dto => dto.DecryptedFieldValue));

            CreateMap<Service.Dtos.FieldValueEvent, Database.Entities.FieldValueEvent>()
               .ReverseMap();
            // Same FieldValue to DecryptedFieldValue pairing as for custom event values, but no
            // members are ignored here.
            CreateMap<Service.Dtos.FieldValueEventFieldValue, Database.Entities.FieldValueEventFieldValue>()
                .ForMember(dest => dest.DecryptedFieldValue, src => src.MapFrom(dto => dto.FieldValue));
            CreateMap<Database.Entities.FieldValueEventFieldValue, Service.Dtos.FieldValueEventFieldValue>()
                .ForMember(dest => dest.FieldValue, src => src.MapFrom(dto => dto.DecryptedFieldValue));

            CreateMap<Service.Dtos.MetricsEvent, Database.Entities.MetricsEvent>()
               .ReverseMap();

            CreateMap<Service.Dtos.NotificationEvent, Database.Entities.NotificationEvent>()
                .ReverseMap();
            CreateMap<Service.Dtos.EventDestination, Database.Entities.NotificationEventDestination>()
                .ReverseMap();

            // These pairs, through CaseTypeEvent, differ only in type, so ReverseMap covers both
            // directions. Their ids and names are handled by the base CaseEvent maps through
            // Include.
            CreateMap<Service.Dtos.AcknowledgeEvent, Database.Entities.AcknowledgeEvent>()
                .ReverseMap();
            CreateMap<Service.Dtos.AcknowledgeEventDestination, Database.Entities.AcknowledgeEventDestination>()
                .ReverseMap();

            CreateMap<Service.Dtos.VideoCallEvent, Database.Entities.VideoCallEvent>()
                .ReverseMap();  
            CreateMap<Service.Dtos.VideoCallEventDestination, Database.Entities.VideoCallEventDestination>()
                .ReverseMap();

            CreateMap<Service.Dtos.CaseTypeEvent, Database.Entities.CaseTypeEvent>()
                .ReverseMap();

            #endregion Service.Dtos <=> Database.Entities

            #region Database.Entities => Controls.Chat

            // UnreadMessageCount is ignored, so it keeps whatever value TeamDevice gives it and is
            // never filled from the device.
            CreateMap<Telranor.eNet.Messenger.Device, TeamDevice>()
                .ForMember(dest => dest.UnreadMessageCount, src => src.Ignore())
                ;

            #endregion Database.Entities => Controls.Chat
        }
    }
}
