/*
 * Reads and writes templates, cases, case events and deleted-case records in a local Entity
 * Framework database, scoped to the user name given at construction. Most operations come in
 * pairs: one overload opens a CaseDbContext and disposes it when the call returns, and the other
 * takes the caller's context so several calls can share one unit of work and its change tracking.
 * Case lookups match LocalOwnerUsername against LoggedInUsername, so the same server case can
 * exist once per local user. Every write catches exceptions and logs them through NLog, reporting
 * failure as false or silently instead of throwing. Deleting a case also stores a DeletedCase
 * record, which CaseWasDeletedLocally later checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using NLog;

namespace Telranor.eNet.Workflow.Database
{
    public class RepositoryService
    {
        #region Constructors

        /// <summary>
        /// The user name set here filters case and deleted-case queries, but HasUnuploadedEvents
        /// and SetChatEventIsRead do not use it.
        /// </summary>
        public RepositoryService(string loggedInUsername)
        {
            LoggedInUsername = loggedInUsername;
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// One comparer instance is reused to sort the events returned by GetCaseWithEvents.
        /// </summary>
        public CaseEventComparer _caseEventComparer = new CaseEventComparer();

        /// <summary>
        /// Static, so all instances log through the same class logger.
        /// </summary>
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Public Properties

        /// <summary>
        /// Settable, so changing it after construction changes which cases later calls see and who
        /// is recorded in new DeletedCase rows.
        /// </summary>
        public string LoggedInUsername { get; set; }

        #endregion

        #region Public Methods (Template)

        /// <summary>
        /// A template is identified by its Guid and Revision together, so one Guid can exist in
        /// several revisions.
        /// </summary>
        public bool TemplateExists(string guid, int revision)
        {
            using (var context = new CaseDbContext())
            {
                return TemplateExists(context, guid, revision);
            }
        }

        public bool TemplateExists(CaseDbContext context, string guid, int revision)
        {
            // Any is translated into an existence query, so no template entity is loaded.
            return context.Templates.Any(t => t.Guid == guid &&
                                              t.Revision == revision);
        }

        public int GetTemplateId(string guid, int revision)
        {
            using (var context = new CaseDbContext())
            {
                return GetTemplateId(context, guid, revision);
            }
        }

        public int GetTemplateId(CaseDbContext context, string guid, int revision)
        {
            // Returns 0 when no template matches, so 0 serves as the not-found value for callers.
            return context.Templates.FirstOrDefault(t => t.Guid == guid &&
                                                         t.Revision == revision)?.Id ?? 0;
        }

        public bool Add(Template template)
        {
            using (var context = new CaseDbContext())
            {
                return Add(context, template);
            }
        }

        public bool Add(CaseDbContext context, Template template)
        {
            try
            {
                // AddOrUpdate without a key expression matches on the primary key: a template
                // whose Id already exists is updated, otherwise it is inserted.
                context.Templates.AddOrUpdate(template);
                context.SaveChanges();
                return true;
            }
            catch (Exception exc)
            {
                // Null-conditional access keeps the log message from failing when the template
                // itself is null.
                _logger.Error(exc, string.Format("Error saving case template (guid = {0}, revision = {1}!",
                                                 template?.Guid, template?.Revision));
                return false;
            }
        }

        public Template GetTemplate(int templateId)
        {
            using (var context = new CaseDbContext())
            {                
                return GetTemplate(context, templateId);
            }
        }

        public Template GetTemplate(CaseDbContext context, int templateId)
        {
            // AsNoTracking returns a detached template, so edits to it are not saved by this
            // context; Content is loaded eagerly because the one-context overload disposes its
            // context before the caller reads the entity.
            return context.Templates.AsNoTracking().Include(t => t.Content).FirstOrDefault(t => t.Id == templateId);
        }

        public Template GetTemplate(string guid, int revision)
        {
            using (var context = new CaseDbContext())
            {
                return GetTemplate(context, guid, revision);
            }
        }

        public Template GetTemplate(CaseDbContext context, string guid, int revision)
        {
            return context.Templates.AsNoTracking().Include(t => t.Content).FirstOrDefault(t => t.Guid == guid &&
                                                                                                t.Revision == revision);
        }

        #endregion

        #region Public Methods (Case)

        public bool CaseExists(int serverCaseId)
        {
            using (var context = new CaseDbContext())
            {
                return CaseExists(context, serverCaseId);
            }
        }

        public bool CaseExists(CaseDbContext context, int serverCaseId)
        {
            // ServerId alone is not enough, because each local user can hold their own copy of the
            // same server case.
            return context.Cases.Any(c => c.ServerId == serverCaseId &&
                                          c.LocalOwnerUsername == LoggedInUsername);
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
            // SelectMany flattens the events of the matching case, so the count is 0 when the case
            // has no events or does not exist for this user.
            return context.Cases.Where(c => c.ServerId == serverCaseId &&
                                            c.LocalOwnerUsername == LoggedInUsername)
                                .SelectMany(c => c.Events).Count();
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
            // Max over an empty set has no value and Entity Framework throws in that case, so this
            // expects the case to exist and hold at least one event, for example when
            // GetCaseEventCount returned more than 0.
            return context.Cases.Where(c => c.ServerId == serverCaseId &&
                                            c.LocalOwnerUsername == LoggedInUsername)
                                .SelectMany(c => c.Events)
                                .Max(e => e.ServerId);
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
            // Maps a server case id to the local Id for this user; returns 0 when this user has no
            // such case.
            return context.Cases.FirstOrDefault(c => c.ServerId == serverCaseId &&
                                                     c.LocalOwnerUsername == LoggedInUsername)?.Id ?? 0;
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
            // Looks for the record DeleteCase writes, keyed by the server id and the user who
            // deleted it.
            return context.DeletedCases.Any(dc => dc.CaseServerId == serverCaseId &&
                                                  dc.DeletedByUsername == LoggedInUsername);
        }

        public bool Add(Case @case)
        {
            using (var context = new CaseDbContext())
            {
                return Add(context, @case);
            }
        }

        public bool Add(CaseDbContext context, Case @case)
        {
            try
            {
                // Attaching marks the template as Unchanged, so the following Add does not treat
                // it as a new row and insert a duplicate template along with the case.
                if (@case.Template != null)
                {
                    context.Templates.Attach(@case.Template);
                }

                context.Cases.Add(@case);
                context.SaveChanges();              
                return true;
            }
            catch (Exception exc)
            {
                // ClientId is logged because a case that failed to save may have no local Id yet.
                _logger.Error(exc, "Error saving case (ClientId = " + @case?.ClientId + ")!");
                return false;
            }
        }

        public List<Case> GetCasesWithoutEvents()
        {
            using (var context = new CaseDbContext())
            {
                return GetCasesWithoutEvents(context);
            }
        }

        public List<Case> GetCasesWithoutEvents(CaseDbContext context)
        {
            // Returns all of this user's cases, detached and without their events.
            return context.Cases.AsNoTracking().Where(c => c.LocalOwnerUsername == LoggedInUsername).ToList();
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
            // usingServerId chooses which key caseId is compared with: for example, caseId 42
            // matches ServerId 42 when true and Id 42 when false. The result is tracked, so a
            // caller sharing the context can edit it and save.
            return context.Cases.FirstOrDefault(c =>
                 (usingServerId ? c.ServerId == caseId : c.Id == caseId) &&
                 c.LocalOwnerUsername == LoggedInUsername);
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
            // Only the local Id is accepted here; events are included, but their per-type child
            // rows are loaded below.
            Case caseEntity = context.Cases.Include(c => c.Events)
                                           .FirstOrDefault(c => c.Id == caseId &&
                                                              c.LocalOwnerUsername == LoggedInUsername);
            if (caseEntity == null)
            {
                return null;
            }

            foreach (CaseEvent caseEvent in caseEntity.Events)
            {
                // The cast relies on TypeId matching the event's concrete subclass; a mismatch
                // throws InvalidCastException. Each matching event costs one extra query.
                if (caseEvent.TypeId == EventTypeId.Chat)
                {
                    ((ChatEvent)caseEvent).Destinations = context.ChatEventDestinations.Where(ced => ced.ChatEventId == caseEvent.Id).ToList();
                }
                // Custom event fields also bring their FieldValues, one level deeper than the
                // other event types.
                if (caseEvent.TypeId == EventTypeId.Custom)
                {
                    ((CustomEvent)caseEvent).Fields = context.CustomEventFields.Where(cef => cef.CustomEventId == caseEvent.Id)
                                                                               .Include(cef => cef.FieldValues).ToList();
                }
                if (caseEvent.TypeId == EventTypeId.FieldValue)
                {
                    ((FieldValueEvent)caseEvent).FieldValues = context.FieldValueEventFieldValues.Where(ced => ced.FieldValueEventId == caseEvent.Id).ToList();
                }
                if (caseEvent.TypeId == EventTypeId.Notification)
                {
                    ((NotificationEvent)caseEvent).Destinations = context.NotificationEventDestinations.Where(ced => ced.NotificationEventId == caseEvent.Id).ToList();
                }
            }            

            // Events are sorted in memory after all children are loaded, in whatever order
            // CaseEventComparer defines.
            caseEntity.Events.Sort(_caseEventComparer);
            return caseEntity;
        }

        public bool HasUnuploadedEvents(int caseId)
        {
            using (var context = new CaseDbContext())
            {
                // Takes a local case Id and checks events directly, without the owner filter the
                // other case queries use.
                return context.CaseEvents.Any(e => e.CaseId == caseId && !e.IsUploaded);
            }
        }

        public void SetHasUnopenedEvents(int caseId, bool hasUnopenedEvents)
        {
            try
            {
                using (var context = new CaseDbContext())
                {
                    // The context-taking lookup is used so the case is tracked by this same
                    // context and SaveChanges writes the flag change.
                    var caseEntity = GetCaseWithoutEvents(context, caseId);                    
                    if (caseEntity == null)
                    {
                        // An unknown case, or one owned by another user, is ignored without
                        // logging.
                        return;
                    }

                    caseEntity.HasUnopenedEvents = hasUnopenedEvents;
                    context.SaveChanges();
                }
            }
            catch (Exception exc)
            {
                _logger.Error(exc, string.Format("Error setting case has unopened events (caseId = {0})!",
                                                 caseId));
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
                // Remove needs caseWithEvents to be tracked by this context, so a detached entity,
                // such as one passed to the overload that opens a new context, is attached first.
                if (context.Entry(caseWithEvents).State == EntityState.Detached)
                {
                    context.Cases.Attach(caseWithEvents);
                }
                context.Cases.Remove(caseWithEvents);
                // The tombstone stores the server id and a UTC time; it is saved in the same
                // SaveChanges as the removal, so both are written together or neither is.
                context.DeletedCases.Add(new DeletedCase()
                {
                    CaseServerId = caseWithEvents.ServerId,
                    DeletedByUsername = LoggedInUsername,
                    DeletedTime = DateTime.UtcNow
                });
                context.SaveChanges();
                return true;
            }
            catch (Exception exc)
            {
                _logger.Error(exc, string.Format("Error deleting case (Id = {0})!",
                                                caseWithEvents?.Id));
                return false;
            }
        }

        public bool SaveChanges()
        {
            using (var context = new CaseDbContext())
            {
                return SaveChanges(context);
            }
        }

        /// <summary>
        /// Commits whatever the given context tracks, such as edits made to entities it returned;
        /// failures are logged and reported as false.
        /// </summary>
        public bool SaveChanges(CaseDbContext context)
        {
            try
            {
                context.SaveChanges();
                return true;
            }
            catch (Exception exc)
            {
                _logger.Error(exc, "Error saving changes!");
                return false;
            }
        }

        public bool Add(IEnumerable<CaseEvent> eventEntities)
        {
            using (var context = new CaseDbContext())
            {
                return Add(context, eventEntities);
            }
        }

        public bool Add(CaseDbContext context, IEnumerable<CaseEvent> eventEntities)
        {
            try
            {
                // AddRange marks every event as Added, and the single SaveChanges inserts them all
                // or none.
                context.CaseEvents.AddRange(eventEntities);
                context.SaveChanges();
                return true;
            }
            catch (Exception exc)
            {
                _logger.Error(exc, "Error saving case events!");
                return false;
            }
        }

        public void SetChatEventIsRead(int chatEventId, bool isRead)
        {
            try
            {
                using (var context = new CaseDbContext())
                {
                    // The chat event is looked up by its Id alone, with no owner filter; an
                    // unknown Id is ignored and exceptions are only logged.
                    var chatEvent = context.ChatEvents.FirstOrDefault(ce => ce.Id == chatEventId);                    
                    if (chatEvent == null)
                    {
                        return;
                    }

                    chatEvent.IsRead = isRead;
                    context.SaveChanges();
                }
            }
            catch (Exception exc)
            {
                _logger.Error(exc, string.Format("Error setting chat event as read (chatEventId = {0})!",
                                                 chatEventId));
            }
        }
        #endregion
    }
}
