/*
 * Stores and queries workflow cases, their events, templates, cached values and deletion records
 * in the local database through Entity Framework. Most reads and writes come in pairs: one
 * overload opens and disposes its own CaseDbContext, and the other works on a context the caller
 * passes in, so several steps can share one change tracker. Instance methods limit case queries to
 * rows whose LocalOwnerUsername equals LoggedInUsername, while the static methods work across all
 * owners. Downloaded cases and events go through serializable transactions that check for existing
 * rows before inserting, so concurrent processes do not store the same server row twice. Deleting
 * a case or card also writes a tombstone row, which later checks consult so the item is not
 * restored.
 */
using Telranor.eNet.Dashboard.ViewModels;
using NLog;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Linq;
using System.Threading.Tasks;

namespace Telranor.eNet.Workflow.Database;

public class CaseRepo
{
    /// <summary>
    /// Owner filter for the instance methods: case queries, deletion checks and tombstones all
    /// compare against this value, so one database can hold the cases of several local users side
    /// by side.
    /// </summary>
    public string LoggedInUsername { get; set; }
    /// <summary>
    /// Ordering applied to a case's event list after GetCaseWithEvents and GetCaseWithEventsAsync
    /// have loaded it.
    /// </summary>
    public CaseEventComparer _caseEventComparer { get; set; } = new CaseEventComparer();

    /// <summary>
    /// The username defaults to null, and the instance queries then compare owners against null;
    /// the static methods ignore it.
    /// </summary>
    public CaseRepo(string loggedInUsername = null)
    {
        this.LoggedInUsername = loggedInUsername;
    }

    public static bool TemplateExists(string guid, int revision)
    {
        using (var context = new CaseDbContext())
        {
            return TemplateExists(context, guid, revision);
        }
    }

    public static bool TemplateExists(CaseDbContext context, string guid, int revision)
    {
        // Reports true only when both the guid and the revision match, so a known guid at another
        // revision reports false.
        return context.Templates.Any(t => t.Guid == guid && t.Revision == revision);
    }

    public static int GetTemplateId(string guid, int revision)
    {
        using (var context = new CaseDbContext())
        {
            return GetTemplateId(context, guid, revision);
        }
    }

    public static int GetTemplateId(CaseDbContext context, string guid, int revision)
    {
        // Returns 0 when no template matches, so callers must treat 0 as "not found" and never as
        // a real key.
        return context.Templates.FirstOrDefault(t => t.Guid == guid && t.Revision == revision)?.Id ?? 0;
    }

    public static bool AddTemplate(Template template)
    {
        using (var context = new CaseDbContext())
        {
            return AddTemplate(context, template);
        }
    }

    public static bool AddTemplate(CaseDbContext context, Template template)
    {
        try
        {
            // AddOrUpdate with no key expression matches on the primary key, so an existing
            // template with the same Id is overwritten rather than duplicated.
            context.Templates.AddOrUpdate(template);
            context.SaveChanges();
            return true;
        }
        catch (Exception e)
        {
            // Any save failure is logged and turned into false; the exception does not reach the
            // caller.
            _logger.Error(e, $"Error saving case template (guid = {template?.Guid}, revision = {template?.Revision}!");
            return false;
        }
    }

    public static Template GetTemplate(int templateId)
    {
        using (var context = new CaseDbContext())
        {
            return GetTemplate(context, templateId);
        }
    }

    public static Template GetTemplate(CaseDbContext context, int templateId)
    {
        // No-tracking load with Content included gives a detached template that can be handed to
        // entities in other contexts, as GetCaseWithEvents does.
        return context.Templates
            .AsNoTracking()
            .Include(t => t.Content)
            .FirstOrDefault(t => t.Id == templateId);
    }

    public static Template GetTemplate(string guid, int revision)
    {
        using (var context = new CaseDbContext())
        {
            return GetTemplate(context, guid, revision);
        }
    }

    public static Template GetTemplate(CaseDbContext context, string guid, int revision)
    {
        return context.Templates
            .AsNoTracking()
            .Include(t => t.Content)
            .FirstOrDefault(t => t.Guid == guid && t.Revision == revision);
    }

    public static int? GetLatestTemplateRevision(string guid)
    {
        using (var context = new CaseDbContext())
        {
            // Ordering by Revision descending before filtering on the guid still yields the
            // highest revision stored for that guid.
            return context.Templates.OrderByDescending(t => t.Revision).Where(t => t.Guid == guid).Select(t => t.Revision).FirstOrDefault();
        }
    }

    public bool CaseExists(int serverCaseId)
    {
        using (var context = new CaseDbContext())
        {
            return CaseExists(context, serverCaseId);
        }
    }

    public bool CaseExists(CaseDbContext context, int serverCaseId)
    {
        // Both the server id and the current owner must match, so a case downloaded by another
        // local user does not count.
        return context.Cases.Any(c => c.ServerId == serverCaseId && c.LocalOwnerUsername == LoggedInUsername);
    }

    public int GetCaseEventCount(int serverCaseId)
    {
        using (var context = new CaseDbContext())
        {
            return GetCaseEventCount(context, serverCaseId);
        }
    }

    public int GetCaseEventCount(CaseDbContext context, int serverCaseId)
    {
        try
        {
            // Any query failure is swallowed and reported as 0 events.
            return context.Cases.Where(c => c.ServerId == serverCaseId && c.LocalOwnerUsername == LoggedInUsername).SelectMany(c => c.Events).Count();
        }
        catch (Exception)
        {
            return 0;
        }
    }

    public int GetCaseLastServerEventId(int serverCaseId)
    {
        using (var context = new CaseDbContext())
        {
            return GetCaseLastServerEventId(context, serverCaseId);
        }
    }

    public int GetCaseLastServerEventId(CaseDbContext context, int serverCaseId)
    {
        try
        {
            // Max over no rows throws in Entity Framework when the projected value is a
            // non-nullable int, so a missing case or one with no events lands in the catch. All
            // such cases return Int32.MinValue, which is below every real id.
            return context.Cases.Where(c => c.ServerId == serverCaseId && c.LocalOwnerUsername == LoggedInUsername)
                .SelectMany(c => c.Events).Max(e => e.ServerId);
        }
        catch (Exception)
        {
            return Int32.MinValue;
        }
    }

    public HashSet<int> GetCaseEventIdsByCaseId(int serverCaseId)
    {
        using (var context = new CaseDbContext())
        {
            return GetCaseEventIdsByCaseId(context, serverCaseId);
        }
    }

    public HashSet<int> GetCaseEventIdsByCaseId(CaseDbContext context, int serverCaseId)
    {
        try
        {
            // Collects the server ids of all events under the owner's case; ToHashSet runs after
            // the query has been enumerated. Any failure yields an empty set, indistinguishable
            // from a case that has no events.
            return context.Cases.Where(c => c.ServerId == serverCaseId && c.LocalOwnerUsername == LoggedInUsername)
                .SelectMany(c => c.Events).Select(e => e.ServerId).ToHashSet();
        }
        catch (Exception)
        {
            return new HashSet<int>();
        }
    }

    public int ServerToLocalCaseId(int serverCaseId)
    {
        using (var context = new CaseDbContext())
        {
            return ServerToLocalCaseId(context, serverCaseId);
        }
    }

    public int ServerToLocalCaseId(CaseDbContext context, int serverCaseId)
    {
        // Converts a server case id into the local primary key for the current owner, returning 0
        // when no such case is stored.
        return context.Cases.FirstOrDefault(c => c.ServerId == serverCaseId && c.LocalOwnerUsername == LoggedInUsername)?.Id ?? 0;
    }

    public bool CaseWasDeletedLocally(int serverCaseId)
    {
        using (var context = new CaseDbContext())
        {
            return CaseWasDeletedLocally(context, serverCaseId);
        }
    }

    public bool CaseWasDeletedLocally(CaseDbContext context, int serverCaseId)
    {
        // Looks for the tombstone that SaveDeletedCase writes, so a case this user deleted can be
        // detected before it is downloaded again.
        return context.DeletedCases.Any(dc => dc.CaseServerId == serverCaseId && dc.DeletedByUsername == LoggedInUsername);
    }

    public static bool AddCase(Case @case)
    {
        using (var context = new CaseDbContext())
        {
            return AddCase(context, @case);
        }
    }

    public static bool AddCase(CaseDbContext context, Case @case)
    {
        try
        {
            // Attaching the template first marks it Unchanged, so adding the case graph does not
            // insert a second copy of an existing template row.
            if (@case.Template != null)
            {
                context.Templates.Attach(@case.Template);
            }
            context.Cases.Add(@case);
            context.SaveChanges();
            return true;
        }
        catch (Exception e)
        {
            _logger.Error(e, $"Error saving case (ClientId = {@case?.ClientId})!");
            return false;
        }
    }

    /// <summary>
    /// Outcome of AddDownloadedCaseIfAbsent: Added when the case was inserted and committed,
    /// AlreadyExists when a row with that server id and owner was found, Failed when an exception
    /// was caught.
    /// </summary>
    public enum DownloadedCaseInsertResult
    {
        Added, AlreadyExists, Failed
    }

    /// <summary>
    /// Inserts the downloaded case only if no case with the same server id exists under the same owner.
    /// The existence check and the insert run inside one serializable transaction.
    /// </summary>
    public static DownloadedCaseInsertResult AddDownloadedCaseIfAbsent(Case @case)
    {
        // The server id and owner are read before the try so the catch block can log the server
        // id.
        var serverId = @case.ServerId;
        var ownerUsername = @case.LocalOwnerUsername;
        try
        {
            using (var context = new CaseDbContext())
            using (var transaction = context.Database.BeginTransaction(IsolationLevel.Serializable))
            {
                // Only positive server ids are checked for duplicates; a case with ServerId 0 or
                // below skips the check and is always inserted.
                if (serverId > 0 && context.Cases.Any(c => c.ServerId == serverId && c.LocalOwnerUsername == ownerUsername))
                {
                    // Returning here disposes the transaction without committing it, which rolls
                    // it back and releases the serializable lock.
                    return DownloadedCaseInsertResult.AlreadyExists;
                }
                if (@case.Template != null)
                {
                    context.Templates.Attach(@case.Template);
                }
                context.Cases.Add(@case);
                context.SaveChanges();
                // Commit comes after SaveChanges so that the existence check and the insert become
                // visible together.
                transaction.Commit();
                return DownloadedCaseInsertResult.Added;
            }
        }
        catch (Exception e)
        {
            _logger.Error(e, $"Error saving downloaded case (ClientId = {@case?.ClientId}; ServerId = {serverId})!");
            return DownloadedCaseInsertResult.Failed;
        }
    }

    /// <summary>
    /// Inserted holds only the supplied events that were written by this call. Effective holds one
    /// entry per supplied event, in the same order as the input.
    /// </summary>
    public class DownloadedEventsInsertResult
    {
        public List<CaseEvent> Inserted { get; set; }
        public List<CaseEvent> Effective { get; set; }
    }

    /// <summary>
    /// Inserts the downloaded events that are not yet stored under the local case; the lookup and the
    /// insert run inside one serializable transaction.
    /// 
    /// On success, <see cref="DownloadedEventsInsertResult.Effective"/> returns one
    /// <see cref="CaseEvent"/> per supplied event: the supplied event when it was newly inserted,
    /// otherwise the stored local <see cref="CaseEvent"/> (loaded with its children).
    /// </summary>
    public DownloadedEventsInsertResult AddDownloadedEventsIfAbsent(CaseDbContext context, int localCaseId, List<CaseEvent> eventEntities)
    {
        try
        {
            // Distinct server ids feed the Contains filter below, which becomes a single IN list
            // in the query.
            var serverIds = eventEntities.Select(e => e.ServerId).Distinct().ToList();
            List<CaseEvent> inserted;
            HashSet<int> alreadyStored;
            using (var transaction = context.Database.BeginTransaction(IsolationLevel.Serializable))
            {
                // Only the rows with matching ServerIds
                alreadyStored = context.CaseEvents
                    .Where(e => e.CaseId == localCaseId && serverIds.Contains(e.ServerId))
                    .Select(e => e.ServerId)
                    .ToList()
                    .ToHashSet();
                // Every supplied event whose server id is not yet stored is inserted, including
                // any that share a server id with another event in the same input.
                inserted = eventEntities.Where(e => !alreadyStored.Contains(e.ServerId)).ToList();
                context.CaseEvents.AddRange(inserted);
                context.SaveChanges();
                transaction.Commit();
            }
            // When nothing was stored already, the input list itself serves as the effective list,
            // since every event in it was just inserted.
            if (alreadyStored.Count == 0)
            {
                return new DownloadedEventsInsertResult { Inserted = inserted, Effective = eventEntities };
            }
            // Re-load the stored rows so the effective list reflects the rows that actually exist
            _logger.Info($"Downloaded events already in repo, added by another e-Net process (case id: {localCaseId}; event server ids: {string.Join("|", alreadyStored)}); using the stored events");
            // Reloads the owner's case with all of its events and their child rows on the same
            // context. If the case is not found for LoggedInUsername, the list is empty and the
            // first stored id then causes a null return below.
            var caseWithEvents = GetCaseWithEvents(context, localCaseId);
            var storedByServerId = new Dictionary<int, CaseEvent>();
            foreach (var grp in (caseWithEvents?.Events ?? new List<CaseEvent>()).Where(e => alreadyStored.Contains(e.ServerId)).GroupBy(e => e.ServerId))
            {
                // More than one stored row for a single server id is logged as a warning rather
                // than treated as an error.
                if (grp.Count() > 1)
                {
                    _logger.Warn($"Event (server id: {grp.Key}) is stored {grp.Count()} times for case id {localCaseId}; using the lowest local id");
                }
                // The row with the lowest local Id is chosen for each server id. For example, rows
                // with Id 12 and Id 40 for server id 7 resolve to Id 12.
                storedByServerId[grp.Key] = grp.OrderBy(e => e.Id).First();
            }
            // Builds the effective list in input order. For supplied server ids [5, 6, 7] with 6
            // already stored, the result is supplied 5, stored 6, supplied 7, while Inserted holds
            // only 5 and 7.
            var effective = new List<CaseEvent>();
            foreach (var caseEvent in eventEntities)
            {
                if (!alreadyStored.Contains(caseEvent.ServerId))
                {
                    effective.Add(caseEvent);
                }
                else if (storedByServerId.TryGetValue(caseEvent.ServerId, out var storedEvent))
                {
                    effective.Add(storedEvent);
                }
                else
                {
                    _logger.Error($"Downloaded event (server id: {caseEvent.ServerId}) is already in repo but could not be loaded (case id: {localCaseId})");
                    // Returns null instead of a partial list when a stored event cannot be
                    // matched, so callers must treat null as failure here as well as in the catch.
                    return null;
                }
            }
            return new DownloadedEventsInsertResult { Inserted = inserted, Effective = effective };
        }
        catch (Exception e)
        {
            _logger.Error(e, $"Error saving downloaded case events (case id: {localCaseId})!");
            // On failure the caller cannot tell from the result whether the insert was committed
            // before the error.
            return null;
        }
    }

    public List<Case> GetCasesWithoutEvents(DateTime? cutoffTime = null)
    {
        using (var context = new CaseDbContext())
        {
            return GetCasesWithoutEvents(context, cutoffTime);
        }
    }

    public List<Case> GetCasesWithoutEvents(CaseDbContext context, DateTime? cutoffTime = null)
    {
        // With no cutoff, returns every case of the owner. With a cutoff, keeps only cases whose
        // newest event AddedTime is later than the cutoff, which drops cases that have no events.
        // Events are not loaded and the results are not tracked.
        return context.Cases.AsNoTracking().Where(c => c.LocalOwnerUsername == LoggedInUsername && (cutoffTime == null || (cutoffTime != null && c.Events.OrderByDescending(e => e.AddedTime).Select(e => e.AddedTime).FirstOrDefault() > cutoffTime))).ToList();
    }

    public Case GetCaseWithoutEvents(int caseId, bool usingServerId = false)
    {
        using (var context = new CaseDbContext())
        {
            return GetCaseWithoutEvents(context, caseId, usingServerId);
        }
    }

    public Case GetCaseWithoutEvents(CaseDbContext context, int caseId, bool usingServerId = false)
    {
        // usingServerId chooses whether caseId is compared to the server id or to the local Id.
        // The result is tracked, so changes made to it can be saved on the same context, as
        // SetHasUnopenedEvents does.
        return context.Cases.FirstOrDefault(c => ((usingServerId ? c.ServerId == caseId : c.Id == caseId) && c.LocalOwnerUsername == LoggedInUsername));
    }

    public CustomEvent GetLatestCustomEvent(int caseId, string eventName)
    {
        using (var context = new CaseDbContext())
        {
            return GetLatestCustomEvent(context, caseId, eventName);
        }
    }

    public CustomEvent GetLatestCustomEvent(CaseDbContext context, int caseId, string eventName)
    {
        // Picks the custom event with the given name that has the newest CreatedTime. Ties go to
        // the earliest AddedTime (or CreatedTime when AddedTime is null), then the lowest
        // ItemOrder, then the lowest ServerId.
        return context.CaseEvents.OfType<CustomEvent>().Where(e => e.CaseId == caseId && e.Name == eventName && e.Case.LocalOwnerUsername == LoggedInUsername).OrderByDescending(e => e.CreatedTime).ThenBy(e => e.AddedTime ?? e.CreatedTime).ThenBy(e => e.ItemOrder).ThenBy(e => e.ServerId).FirstOrDefault();
    }

    public Case GetCaseWithEvents(int caseId)
    {
        using (var context = new CaseDbContext())
        {
            return GetCaseWithEvents(context, caseId);
        }
    }

    public Case GetCaseWithEvents(CaseDbContext context, int caseId)
    {
        try
        {
            // Loads the case tracked; null means it is not stored locally or belongs to another
            // owner.
            var @case = context.Cases.FirstOrDefault(c => c.Id == caseId && c.LocalOwnerUsername == LoggedInUsername);
            if (@case == null)
            {
                return null;
            }
            
            // Load specific event types into context first
            context.CaseEvents.OfType<AcknowledgeEvent>().Where(e => e.CaseId == @case.Id).Load();
            // Each event subtype is queried on its own into the same context, and relationship
            // fix-up then fills the tracked case's Events list. Only the subtypes listed here are
            // loaded by this step.
            context.CaseEvents.OfType<AttachmentEvent>().Where(e => e.CaseId == @case.Id).Load();
            context.CaseEvents.OfType<ButtonEvent>().Where(e => e.CaseId == @case.Id).Load();
            context.CaseEvents.OfType<CaseStatusEvent>().Where(e => e.CaseId == @case.Id).Load();
            context.CaseEvents.OfType<ChatEvent>().Where(e => e.CaseId == @case.Id).Load();
            context.CaseEvents.OfType<CustomEvent>().Where(e => e.CaseId == @case.Id).Load();
            context.CaseEvents.OfType<FieldValueEvent>().Where(e => e.CaseId == @case.Id).Load();
            context.CaseEvents.OfType<MetricsEvent>().Where(e => e.CaseId == @case.Id).Load();
            context.CaseEvents.OfType<NotificationEvent>().Where(e => e.CaseId == @case.Id).Load();
            context.CaseEvents.OfType<TrackingEvent>().Where(e => e.CaseId == @case.Id).Load();
            context.CaseEvents.OfType<VideoCallEvent>().Where(e => e.CaseId == @case.Id).Load();
            context.CaseEvents.OfType<CaseTypeEvent>().Where(e => e.CaseId == @case.Id).Load();
            
            // Load detail data for specific event types
            foreach (var @event in @case.Events)
            {
                // Child rows are attached per event type. Only field value, custom, notification,
                // chat, acknowledge and video call events have children to load; the other types
                // need nothing more.
                switch (@event.TypeId)
                {
                    case EventTypeId.FieldValue:
                        ((FieldValueEvent)@event).FieldValues = context.FieldValueEventFieldValues.Where(ced => ced.FieldValueEventId == @event.Id).ToList();
                        break;
                    case EventTypeId.Custom:
                        ((CustomEvent)@event).Fields = context.CustomEventFields.Where(cef => cef.CustomEventId == @event.Id).Include(cef => cef.FieldValues).ToList();
                        break;
                    case EventTypeId.Notification:
                        ((NotificationEvent)@event).Destinations = context.NotificationEventDestinations.Where(ced => ced.NotificationEventId == @event.Id).ToList();
                        break;
                    case EventTypeId.Chat:
                        ((ChatEvent)@event).Destinations = context.ChatEventDestinations.Where(ced => ced.ChatEventId == @event.Id).ToList();
                        break;
                    case EventTypeId.Acknowledge:
                        ((AcknowledgeEvent)@event).Destinations = context.AcknowledgeEventDestinations.Where(ced => ced.AcknowledgeEventId == @event.Id).ToList();
                        break;
                    case EventTypeId.VideoCall:
                        ((VideoCallEvent)@event).Destinations = context.VideoCallEventDestinations.Where(ced => ced.VideoCallEventId == @event.Id).ToList();
                        break;
                }
            }
            @case.Events.Sort(_caseEventComparer);
            // The template comes from GetTemplate, which opens a separate context and does not
            // track the result. This is why PrepareCaseForDelete clears it before a delete.
            @case.Template = GetTemplate(@case.TemplateId);
            return @case;
        }
        catch (Exception e)
        {
            _logger.Error(e, $"Error loading case {caseId}");
            // Any failure is logged and reported as null, the same result as for a missing case.
            return null;
        }
    }

    /// <summary>
    /// Asynchronous twin of GetCaseWithEvents with the same loading order and results; only the
    /// final template lookup stays synchronous.
    /// </summary>
    public async Task<Case> GetCaseWithEventsAsync(CaseDbContext context, int caseId)
    {
        try
        {
            var @case = await context.Cases.FirstOrDefaultAsync(c => c.Id == caseId && c.LocalOwnerUsername == LoggedInUsername);
            if (@case == null)
            {
                return null;
            }
            
            // Load specific event types into context first
            await context.CaseEvents.OfType<AcknowledgeEvent>().Where(e => e.CaseId == @case.Id).LoadAsync();
            await context.CaseEvents.OfType<AttachmentEvent>().Where(e => e.CaseId == @case.Id).LoadAsync();
            await context.CaseEvents.OfType<ButtonEvent>().Where(e => e.CaseId == @case.Id).LoadAsync();
            await context.CaseEvents.OfType<CaseStatusEvent>().Where(e => e.CaseId == @case.Id).LoadAsync();
            await context.CaseEvents.OfType<ChatEvent>().Where(e => e.CaseId == @case.Id).LoadAsync();
            await context.CaseEvents.OfType<CustomEvent>().Where(e => e.CaseId == @case.Id).LoadAsync();
            await context.CaseEvents.OfType<FieldValueEvent>().Where(e => e.CaseId == @case.Id).LoadAsync();
            await context.CaseEvents.OfType<MetricsEvent>().Where(e => e.CaseId == @case.Id).LoadAsync();
            await context.CaseEvents.OfType<NotificationEvent>().Where(e => e.CaseId == @case.Id).LoadAsync();
            await context.CaseEvents.OfType<TrackingEvent>().Where(e => e.CaseId == @case.Id).LoadAsync();
            await context.CaseEvents.OfType<VideoCallEvent>().Where(e => e.CaseId == @case.Id).LoadAsync();
            await context.CaseEvents.OfType<CaseTypeEvent>().Where(e => e.CaseId == @case.Id).LoadAsync();
            
            // Load detail data for specific event types
            foreach (var @event in @case.Events)
            {
                switch (@event.TypeId)
                {
                    case EventTypeId.FieldValue:
                        var fieldValueEvent = (FieldValueEvent)@event;
                        var fieldValues = await context.FieldValueEventFieldValues.Where(ced => ced.FieldValueEventId == @event.Id).ToListAsync();
                        fieldValueEvent.FieldValues = fieldValues;
                        break;
                    case EventTypeId.Custom:
                        var customEvent = (CustomEvent)@event;
                        var customEventFields = await context.CustomEventFields.Where(cef => cef.CustomEventId == @event.Id).Include(cef => cef.FieldValues).ToListAsync();
                        customEvent.Fields = customEventFields;
                        break;
                    case EventTypeId.Notification:
                        var notificationEvent = (NotificationEvent)@event;
                        var notificationEventDestinations = await context.NotificationEventDestinations.Where(ced => ced.NotificationEventId == @event.Id).ToListAsync();
                        notificationEvent.Destinations = notificationEventDestinations;
                        break;
                    case EventTypeId.Chat:
                        var chatEvent = (ChatEvent)@event;
                        var chatEventDestinations = await context.ChatEventDestinations.Where(ced => ced.ChatEventId == @event.Id).ToListAsync();
                        chatEvent.Destinations = chatEventDestinations;
                        break;
                    case EventTypeId.Acknowledge:
                        var acknowledgeEvent = (AcknowledgeEvent)@event;
                        var acknowledgeEventDestinations = await context.AcknowledgeEventDestinations.Where(ced => ced.AcknowledgeEventId == @event.Id).ToListAsync();
                        acknowledgeEvent.Destinations = acknowledgeEventDestinations;
                        break;
                    case EventTypeId.VideoCall:
                        var videoCallEvent = (VideoCallEvent)@event;
                        var videoCallEventDestinations = await context.VideoCallEventDestinations.Where(ced => ced.VideoCallEventId == @event.Id).ToListAsync();
                        videoCallEvent.Destinations = videoCallEventDestinations;
                        break;
                }
            }
            @case.Events.Sort(_caseEventComparer);
            @case.Template = GetTemplate(@case.TemplateId);
            return @case;
        }
        catch (Exception e)
        {
            _logger.Error(e, $"Error loading case {caseId}");
            return null;
        }
    }

    public List<int> GetLocalOldUnclosedCaseIds(DateTime startTime)
    {
        using (var context = new CaseDbContext())
        {
            // Despite the method name, this returns server ids, taken from the owner's cases
            // created before startTime that are not closed.
            return context.Cases.AsNoTracking().Where(c => c.LocalOwnerUsername == LoggedInUsername && c.CreatedTime < startTime && c.StatusId != CaseStatusId.Closed).Select(c => c.ServerId).ToList();
        }
    }

    public static bool HasUnUploadedEvents(int caseId)
    {
        using (var context = new CaseDbContext())
        {
            // Checks for any event of the local case that is not yet uploaded, with no owner
            // filter.
            return context.CaseEvents.Any(e => e.CaseId == caseId && !e.IsUploaded);
        }
    }

    public void SetHasUnopenedEvents(int caseId, bool hasUnopenedEvents)
    {
        try
        {
            using (var context = new CaseDbContext())
            {
                // Uses the tracked lookup on this context, so the flag change is picked up by
                // SaveChanges. A missing or unowned case is a silent no-op.
                var @case = GetCaseWithoutEvents(context, caseId);
                if (@case == null)
                {
                    return;
                }
                @case.HasUnopenedEvents = hasUnopenedEvents;
                context.SaveChanges();
            }
        }
        catch (Exception e)
        {
            _logger.Error(e, $"Error setting case has unopened events (caseId = {caseId})!");
        }
    }

    public async Task<List<(int Id, int ServerId, int SequenceNumber, DateTime CreatedTime, DateTime? FirstEventAddedTime)>> GetCasesWithErrorOlderThanAsync(DateTime cutoffTime)
    {
        using (var context = new CaseDbContext())
        {
            // Selects cases created before the cutoff that are either not uploaded or still have
            // unuploaded events. FirstEventAddedTime is the earliest event AddedTime, and it stays
            // null when the case has no events.
            var result = await context.Cases
                .Where(c => c.CreatedTime < cutoffTime && (!c.IsUploaded || c.HasUnuploadedEvents) && c.LocalOwnerUsername == LoggedInUsername)
                .Select(c => new
                {
                    Id = c.Id,
                    ServerId = c.ServerId,
                    SequenceNumber = c.SequenceNumber,
                    CreatedTime = c.CreatedTime,
                    FirstEventAddedTime = c.Events.OrderBy(e => e.AddedTime).Select(e => e.AddedTime).FirstOrDefault()
                })
                .ToListAsync();
            // The query first projects to an anonymous type because tuple literals cannot appear
            // in an expression tree; the tuple is built in memory after ToListAsync.
            return result.Select(c => (c.Id, c.ServerId, c.SequenceNumber, c.CreatedTime, c.FirstEventAddedTime)).ToList();
        }
    }

    public async Task<List<(int Id, int ServerId, int SequenceNumber, DateTime CreatedTime, DateTime? FirstEventAddedTime)>> GetCasesOlderThanAsync(DateTime cutoffTime)
    {
        using (var context = new CaseDbContext())
        {
            // The filter compares the cutoff with the AddedTime of whatever event FirstOrDefault
            // returns, while the projection below reports the earliest AddedTime.
            var result = await context.Cases
                .Where(c => c.Events.FirstOrDefault().AddedTime.Value < cutoffTime && c.LocalOwnerUsername == LoggedInUsername)
                .Select(c => new
                {
                    Id = c.Id,
                    ServerId = c.ServerId,
                    SequenceNumber = c.SequenceNumber,
                    CreatedTime = c.CreatedTime,
                    FirstEventAddedTime = c.Events.OrderBy(e => e.AddedTime).Select(e => e.AddedTime).FirstOrDefault()
                })
                .ToListAsync();
            return result.Select(c => (c.Id, c.ServerId, c.SequenceNumber, c.CreatedTime, c.FirstEventAddedTime)).ToList();
        }
    }

    public bool DeleteCase(Case caseWithEvents)
    {
        using (var context = new CaseDbContext())
        {
            return DeleteCase(context, caseWithEvents);
        }
    }

    public bool DeleteCase(CaseDbContext context, Case caseWithEvents)
    {
        try
        {
            // Clears the template reference before attaching, so attaching or removing the case
            // does not pull into this context the template instance that GetTemplate loaded
            // elsewhere.
            PrepareCaseForDelete(caseWithEvents);
            // Remove needs the case tracked here, so one loaded through another context, such as
            // one passed to the overload that opens a new context, is attached first.
            if (context.Entry(caseWithEvents).State == EntityState.Detached)
                context.Cases.Attach(caseWithEvents);
            context.Cases.Remove(caseWithEvents);
            // The tombstone is added before the single SaveChanges, so the removal and the
            // deletion record are committed together.
            SaveDeletedCase(context, caseWithEvents.ServerId);
            context.SaveChanges();
            return true;
        }
        catch (Exception e)
        {
            _logger.Error(e, $"Error deleting case (Id = {caseWithEvents?.Id})!");
            // A failed delete returns false after logging, and no tombstone is saved either.
            return false;
        }
    }

    public async Task<bool> DeleteCaseAsync(CaseDbContext context, Case caseWithEvents)
    {
        try
        {
            // Nothing is attached here, unlike DeleteCase, so the case must already be tracked by
            // the given context, as it is after GetCaseWithEventsAsync on that context. A detached
            // case makes Remove throw, which ends in the catch and returns false.
            PrepareCaseForDelete(caseWithEvents);
            context.Cases.Remove(caseWithEvents);
            SaveDeletedCase(context, caseWithEvents.ServerId);
            await context.SaveChangesAsync();
            return true;
        }
        catch (Exception e)
        {
            _logger.Error(e, $"Error deleting case (Id = {caseWithEvents?.Id})!");
            return false;
        }
    }

    /// <summary>
    /// Tolerates a null case, leaving the failure to the Remove call that follows.
    /// </summary>
    internal static void PrepareCaseForDelete(Case caseWithEvents)
    {
        if (caseWithEvents != null)
        {
            caseWithEvents.Template = null;
        }
    }

    private void SaveDeletedCase(CaseDbContext context, int caseServerId)
    {
        // Only stages the row; the caller's SaveChanges writes it. The time is recorded in UTC and
        // the username comes from LoggedInUsername.
        context.DeletedCases.Add(new DeletedCase { CaseServerId = caseServerId, DeletedByUsername = this.LoggedInUsername, DeletedTime = DateTime.UtcNow });
    }

    public static bool SaveChanges()
    {
        using (var context = new CaseDbContext())
        {
            return SaveChanges(context);
        }
    }

    public static bool SaveChanges(CaseDbContext context)
    {
        try
        {
            // Commits whatever the given context is tracking; a failure is logged and reported as
            // false.
            context.SaveChanges();
            return true;
        }
        catch (Exception e)
        {
            _logger.Error(e, "Error saving changes!");
            return false;
        }
    }

    public static TrackingEvent GetTrackingEventWithCase(int eventServerId)
    {
        using (var context = new CaseDbContext())
        {
            // Looks the event up by server id with no owner filter. Loading the case into the same
            // context lets fix-up set the event's case navigation before the context is disposed.
            var trackingEvent = context.TrackingEvents.FirstOrDefault(e => e.ServerId == eventServerId);
            if (trackingEvent != null)
            {
                context.Cases.Where(c => c.Id == trackingEvent.CaseId).Load();
            }
            return trackingEvent;
        }
    }

    public static bool AddEventEntities(IEnumerable<CaseEvent> eventEntities)
    {
        using (var context = new CaseDbContext())
        {
            return AddEventEntities(context, eventEntities);
        }
    }

    public static bool AddEventEntities(CaseDbContext context, IEnumerable<CaseEvent> eventEntities)
    {
        try
        {
            // Unlike AddDownloadedEventsIfAbsent, this adds every event with no duplicate check
            // and no explicit transaction.
            context.CaseEvents.AddRange(eventEntities);
            context.SaveChanges();
            return true;
        }
        catch (Exception e)
        {
            _logger.Error(e, "Error saving case events!");
            return false;
        }
    }

    public static void SetChatEventIsRead(int chatEventId, bool isRead)
    {
        try
        {
            using (var context = new CaseDbContext())
            {
                // Matches on the local event Id. An unknown id is a silent no-op, and errors are
                // logged but not rethrown.
                var chatEvent = context.ChatEvents.FirstOrDefault(ce => ce.Id == chatEventId);
                if (chatEvent == null)
                {
                    return;
                }
                chatEvent.IsRead = isRead;
                context.SaveChanges();
            }
        }
        catch (Exception e)
        {
            _logger.Error(e, $"Error setting chat event as read ({isRead}) (chatEventId = {chatEventId})!");
        }
    }

    public static void SetNotificationEventIsOpened(int eventId, bool? isOpened)
    {
        try
        {
            using (var context = new CaseDbContext())
            {
                var notificationEvent = context.NotificationEvents.FirstOrDefault(ce => ce.Id == eventId);
                if (notificationEvent == null)
                {
                    return;
                }
                // Null is stored as given; IsAnyUnopenedEvent counts a null IsOpened as not
                // opened.
                notificationEvent.IsOpened = isOpened;
                context.SaveChanges();
            }
        }
        catch (Exception e)
        {
            _logger.Error(e, $"Error setting event as opened ({isOpened}) (eventId = {eventId})!");
        }
    }

    public static async Task SetUnopenedEventIsOpened(int caseId, string controlName)
    {
        try
        {
            using (var context = new CaseDbContext())
            {
                // The update runs as parameterized SQL, so it bypasses the change tracker.
                // Entities already loaded in other contexts keep their old IsOpened values until
                // they are reloaded.
                await context.Database.ExecuteSqlCommandAsync("UPDATE CaseEvents SET IsOpened = 1 WHERE EventControlName = @controlName AND CaseId = @caseId", new System.Data.SQLite.SQLiteParameter("@caseId", caseId), new System.Data.SQLite.SQLiteParameter("@controlName", controlName));
                await context.SaveChangesAsync();
            }
        }
        catch (Exception e)
        {
            _logger.Error(e, $"Error setting case has unopened events (caseId = {caseId})!");
        }
    }

    public static async Task SetUnopenedEventIsOpenedByObjectId(int caseId, string objectId)
    {
        try
        {
            using (var context = new CaseDbContext())
            {
                // Same as SetUnopenedEventIsOpened, but it marks opened every event of the case
                // that has the given ObjectId.
                await context.Database.ExecuteSqlCommandAsync("UPDATE CaseEvents SET IsOpened = 1 WHERE ObjectId = @objectId AND CaseId = @caseId", new System.Data.SQLite.SQLiteParameter("@caseId", caseId), new System.Data.SQLite.SQLiteParameter("@objectId", objectId));
                await context.SaveChangesAsync();
            }
        }
        catch (Exception e)
        {
            _logger.Error(e, $"Error setting case has unopened events (caseId = {caseId})!");
        }
    }

    public static bool IsAnyUnopenedEvent(int caseId)
    {
        using (var context = new CaseDbContext())
        {
            // IsOpened != true treats both false and null as unopened.
            return context.CaseEvents.Any(e => e.CaseId == caseId && e.IsOpened != true);
        }
    }

    public static async Task SetControlNameToCaseEvent(int caseId, int eventId, string controlName)
    {
        try
        {
            using (var context = new CaseDbContext())
            {
                // Both the case id and the local event Id must match; when no row matches, nothing
                // changes and no error is raised.
                await context.Database.ExecuteSqlCommandAsync("UPDATE CaseEvents SET EventControlName = @controlName WHERE CaseId = @caseId AND Id = @eventId", new System.Data.SQLite.SQLiteParameter("@caseId", caseId), new System.Data.SQLite.SQLiteParameter("@controlName", controlName), new System.Data.SQLite.SQLiteParameter("@eventId", eventId));
            }
        }
        catch (Exception e)
        {
            _logger.Error(e, $"Error setting event control name as EventControlName ({controlName}) (eventId = {eventId})!");
        }
    }

    public static async Task<int> UpdateCollapsedGroupState(CaseEvent caseEvent)
    {
        try
        {
            using (var context = new CaseDbContext())
            {
                // Sets the collapsed flag on every event of the case that shares the event's
                // GroupName and returns the number of rows changed. A null GroupName matches no
                // rows under SQL equality. The method returns -1 when an error is caught.
                return await context.Database.ExecuteSqlCommandAsync("UPDATE CaseEvents SET IsGroupCollapsed = @isGroupCollapsed WHERE CaseId = @caseId AND GroupName = @groupName", new System.Data.SQLite.SQLiteParameter("@caseId", caseEvent.CaseId), new System.Data.SQLite.SQLiteParameter("@groupName", caseEvent.GroupName), new System.Data.SQLite.SQLiteParameter("@isGroupCollapsed", caseEvent.IsGroupCollapsed));
            }
        }
        catch (Exception e)
        {
            _logger.Error(e, $"Error setting case event as IsGroupCollapsed ({caseEvent.IsGroupCollapsed}) (eventId = {caseEvent.Id})!");
        }
        return -1;
    }

    public static async Task<int> UpdateCollapsedGroupStateForEvent(CaseEvent caseEvent)
    {
        try
        {
            using (var context = new CaseDbContext())
            {
                // Same as UpdateCollapsedGroupState but matches on ObjectId, so it affects only
                // events that share this event's object id.
                return await context.Database.ExecuteSqlCommandAsync("UPDATE CaseEvents SET IsGroupCollapsed = @isGroupCollapsed WHERE CaseId = @caseId AND ObjectId = @objectId", new System.Data.SQLite.SQLiteParameter("@caseId", caseEvent.CaseId), new System.Data.SQLite.SQLiteParameter("@objectId", caseEvent.ObjectId), new System.Data.SQLite.SQLiteParameter("@isGroupCollapsed", caseEvent.IsGroupCollapsed));
            }
        }
        catch (Exception e)
        {
            _logger.Error(e, $"Error setting case event as IsGroupCollapsed ({caseEvent.IsGroupCollapsed}) (eventId = {caseEvent.Id})!");
        }
        return -1;
    }

    public static string GetCachedValue(int localCaseId, string name)
    {
        try
        {
            using (var context = new CaseDbContext())
            {
                // Returns null both when the name is not cached for the case and when the lookup
                // fails.
                return context.CachedValues.FirstOrDefault(cv => cv.CaseId == localCaseId && cv.Name == name)?.Value;
            }
        }
        catch (Exception e)
        {
            _logger.Error(e, $"Error getting cached value '{name}' for local case #{localCaseId}: {e.Message}");
        }
        return null;
    }

    /// <summary>
    /// Raised by SetCachedValue when the stored value differs from the new one, before the change
    /// is saved, so it also fires if the save then fails.
    /// </summary>
    public Action CachedValueChanged { get; set; }
    public void SetCachedValue(int localCaseId, string name, string value)
    {
        try
        {
            using (var context = new CaseDbContext())
            {
                var cachedValue = context.CachedValues.FirstOrDefault(cv => cv.CaseId == localCaseId && cv.Name == name);
                if (cachedValue == null)
                {
                    // A new row starts with a null Value, so storing any non-null value for a new
                    // name raises CachedValueChanged.
                    cachedValue = new CachedValue { CaseId = localCaseId, Name = name };
                    context.CachedValues.Add(cachedValue);
                }
                if (cachedValue.Value != value)
                {
                    CachedValueChanged?.Invoke();
                }
                cachedValue.Value = value;
                context.SaveChanges();
            }
        }
        catch (Exception e)
        {
            _logger.Error(e, $"Error setting cached value '{name}', '{value}' for local case #{localCaseId}: {e.Message}");
        }
    }

    public static bool DeleteCachedValue(int localCaseId, string name, string value = null)
    {
        try
        {
            using (var context = new CaseDbContext())
            {
                var cachedValue = context.CachedValues.FirstOrDefault(cv => cv.CaseId == localCaseId && cv.Name == name);
                if (cachedValue == null)
                {
                    return false;
                }
                // A non-null value works as a compare guard: the row is deleted only if it still
                // holds that value. Passing null deletes whatever is stored.
                if (value != null && cachedValue.Value != value)
                {
                    return false;
                }
                context.CachedValues.Remove(cachedValue);
                context.SaveChanges();
                return true;
            }
        }
        catch (Exception e)
        {
            _logger.Error(e, $"Error deleting cached value '{name}', '{value}' for local case #{localCaseId}: {e.Message}");
        }
        return false;
    }

    public bool DeleteCard(Card card)
    {
        using (var context = new CaseDbContext())
        {
            return DeleteCard(context, card);
        }
    }

    public bool DeleteCard(CaseDbContext context, Card card)
    {
        try
        {
            // Nothing is removed here; the call only records a tombstone keyed by the card's case
            // id and message id for the current user.
            context.DeletedCards.Add(new DeletedCard { CaseServerId = card.CaseId, MessageTransactionId = card.MessageId, DeletedByUsername = this.LoggedInUsername, DeletedTime = DateTime.UtcNow });
            context.SaveChanges();
            return true;
        }
        catch (Exception e)
        {
            _logger.Error(e, $"Error deleting card (CaseId = {card?.CaseId}, MessageId = {card?.MessageId})!");
            return false;
        }
    }

    public bool WasCardDeletedLocally(int? serverCaseId, int? messageId)
    {
        using (var context = new CaseDbContext())
        {
            return WasCardDeletedLocally(context, serverCaseId, messageId);
        }
    }

    public bool WasCardDeletedLocally(CaseDbContext context, int? serverCaseId, int? messageId)
    {
        // Matches a tombstone written by DeleteCard for the same case id, message id and current
        // user.
        return context.DeletedCards.Any(dc => dc.CaseServerId == serverCaseId && dc.MessageTransactionId == messageId && dc.DeletedByUsername == LoggedInUsername);
    }

    /// <summary>
    /// A single class-named logger shared by the static and instance members; every caught
    /// exception in the repository is reported through it.
    /// </summary>
    private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
}
