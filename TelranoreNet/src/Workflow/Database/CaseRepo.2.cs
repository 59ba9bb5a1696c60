/*
 * Reads and writes the local case store through Entity Framework 6 on SQLite: templates, cases
 * with their typed events, cached values for each case, and tombstones for cases and cards deleted
 * on this device. Most operations come in pairs. The overload without a context opens a
 * short-lived CaseDbContext, hands it to the overload that takes one, and disposes it. Callers can
 * instead pass their own context to run several calls as one unit of work. Case lookups in
 * instance methods are limited to LoggedInUsername, while static methods work on ids alone. Most
 * failures are caught, logged through the class logger, and turned into false, null, 0 or -1
 * rather than rethrown.
 */
using Telranor.eNet.Dashboard.ViewModels;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;


namespace Telranor.eNet.Workflow.Database
{
    /// <summary>
    /// Holds the username that every instance case query compares with the case owner, so one
    /// instance serves one user.
    /// </summary>
    public class CaseRepo
    {


        #region Constructors

        /// <summary>
        /// The username may be left out and set later through the property; until then, instance
        /// queries compare owners against null.
        /// </summary>
        public CaseRepo(string loggedInUsername = null)
        {
            LoggedInUsername = loggedInUsername;
        }

        #endregion


        #region Public properties


        /// <summary>
        /// Every instance case query matches owners against this value, and the tombstones written
        /// on deletion record it as the deleting user; static members cannot read it.
        /// </summary>
        public string LoggedInUsername { get; set; }


        #endregion



        #region Templates

        /// <summary>
        /// A template version is identified by the pair of guid and revision; the Id column is a
        /// separate key.
        /// </summary>
        public static bool TemplateExists(string guid, int revision)
        {
            using (var context = new CaseDbContext())
                return TemplateExists(context, guid, revision);
        }

        public static bool TemplateExists(CaseDbContext context, string guid, int revision)
        {
            return context.Templates.Any(t => t.Guid == guid && t.Revision == revision);
        }

        public static int GetTemplateId(string guid, int revision)
        {
            using (var context = new CaseDbContext())
                return GetTemplateId(context, guid, revision);
        }

        public static int GetTemplateId(CaseDbContext context, string guid, int revision)
        {
            // Returns 0 when no template has this guid and revision, so callers must read 0 as
            // "not found" and not as an id.
            return context.Templates.FirstOrDefault(t => t.Guid == guid && t.Revision == revision)?.Id ?? 0;
        }

        public static bool AddTemplate(Entities.Template template)
        {
            using (var context = new CaseDbContext())
                return AddTemplate(context, template);
        }

        /// <summary>
        /// AddOrUpdate matches on the entity key, so a template whose key is already stored is
        /// updated instead of inserted; any save error is logged and reported as false.
        /// </summary>
        public static bool AddTemplate(CaseDbContext context, Entities.Template template)
        {
            try
            {
                context.Templates.AddOrUpdate(template);
                context.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error saving case template (guid = {template?.Guid}, revision = {template?.Revision}!");
            }

            return false;
        }

        public static Entities.Template GetTemplate(int templateId)
        {
            using (var context = new CaseDbContext())
                return GetTemplate(context, templateId);
        }

        /// <summary>
        /// AsNoTracking returns a detached entity, so changes to it are not saved by this context.
        /// Content is loaded eagerly because the context is usually disposed before the caller
        /// reads it.
        /// </summary>
        public static Entities.Template GetTemplate(CaseDbContext context, int templateId)
        {
            return context.Templates.AsNoTracking().Include(t => t.Content).FirstOrDefault(t => t.Id == templateId);
        }

        public static Entities.Template GetTemplate(string guid, int revision)
        {
            using (var context = new CaseDbContext())
                return GetTemplate(context, guid, revision);
        }

        public static Entities.Template GetTemplate(CaseDbContext context, string guid, int revision)
        {
            return context.Templates.AsNoTracking().Include(t => t.Content).FirstOrDefault(t => t.Guid == guid && t.Revision == revision);
        }

        /// <summary>
        /// Orders by revision descending and takes the first, which gives the highest revision for
        /// the guid; the projection is a plain int, so no match yields 0 rather than null.
        /// </summary>
        public static int? GetLatestTemplateRevision(string guid)
        {
            using (var context = new CaseDbContext())
                return context.Templates.OrderByDescending(t => t.Revision).Where(t => t.Guid == guid).Select(t => t.Revision).FirstOrDefault();
        }

        #endregion


        #region Cases


        public bool CaseExists(int serverCaseId)
        {
            using (var context = new CaseDbContext())
                return CaseExists(context, serverCaseId);
        }

        /// <summary>
        /// A case counts only if this user owns its local copy; the same server case held by
        /// another user on the device is not seen.
        /// </summary>
        public bool CaseExists(CaseDbContext context, int serverCaseId)
        {
            return context.Cases.Any(c => (c.ServerId == serverCaseId) && (c.LocalOwnerUsername == LoggedInUsername));
        }

        public int GetCaseEventCount(int serverCaseId)
        {
            using (var context = new CaseDbContext())
                return GetCaseEventCount(context, serverCaseId);
        }

        /// <summary>
        /// Counts events across the matching case rows. No match gives 0, and a query error is
        /// swallowed and also returns 0.
        /// </summary>
        public int GetCaseEventCount(CaseDbContext context, int serverCaseId)
        {
            try
            {
                return context.Cases.Where(c => c.ServerId == serverCaseId && (c.LocalOwnerUsername == LoggedInUsername)).SelectMany(c => c.Events).Count();
            }
            catch (Exception)
            {
            }

            return 0;
        }

        public int GetCaseLastServerEventId(int serverCaseId)
        {
            using (var context = new CaseDbContext())
                return GetCaseLastServerEventId(context, serverCaseId);
        }

        /// <summary>
        /// Takes the highest event server id in this user's case. With no events, SQL MAX yields
        /// null, which cannot become an int, so Entity Framework throws and the catch returns
        /// int.MinValue, which is lower than any real id.
        /// </summary>
        public int GetCaseLastServerEventId(CaseDbContext context, int serverCaseId)
        {
            try
            {
                return context.Cases.Where(c => c.ServerId == serverCaseId && (c.LocalOwnerUsername == LoggedInUsername)).SelectMany(c => c.Events).Max(e => e.ServerId);
            }
            catch (Exception)
            {
            }

            return int.MinValue;
        }

        public HashSet<int> GetCaseEventIdsByCaseId(int serverCaseId)
        {
            using (var context = new CaseDbContext())
                return GetCaseEventIdsByCaseId(context, serverCaseId);
        }

        /// <summary>
        /// Collects the server ids of all events in the case into a set for fast membership tests;
        /// an error gives an empty set, the same result as a case with no events.
        /// </summary>
        public HashSet<int> GetCaseEventIdsByCaseId(CaseDbContext context, int serverCaseId)
        {
            try
            {
                return context.Cases.Where(c => c.ServerId == serverCaseId && (c.LocalOwnerUsername == LoggedInUsername)).SelectMany(c => c.Events).Select(e => e.ServerId).ToHashSet();
            }
            catch (Exception)
            {
            }

            return new HashSet<int>();
        }

        public int ServerToLocalCaseId(int serverCaseId)
        {
            using (var context = new CaseDbContext())
                return ServerToLocalCaseId(context, serverCaseId);
        }

        /// <summary>
        /// Maps a server case id to this user's local Id; 0 means the case is not held locally.
        /// </summary>
        public int ServerToLocalCaseId(CaseDbContext context, int serverCaseId)
        {
            return context.Cases.FirstOrDefault(c => c.ServerId == serverCaseId && (c.LocalOwnerUsername == LoggedInUsername))?.Id ?? 0;
        }

        public bool CaseWasDeletedLocally(int serverCaseId)
        {
            using (var context = new CaseDbContext())
                return CaseWasDeletedLocally(context, serverCaseId);
        }

        /// <summary>
        /// Reads the tombstones written by SaveDeletedCase, matching the server id and the deleting
        /// user, so the answer remains after the case row itself is gone.
        /// </summary>
        public bool CaseWasDeletedLocally(CaseDbContext context, int serverCaseId)
        {
            return context.DeletedCases.Any(dc => dc.CaseServerId == serverCaseId && dc.DeletedByUsername == LoggedInUsername);
        }

        #endregion


        public static bool AddCase(Entities.Case @case)
        {
            using (var context = new CaseDbContext())
                return AddCase(context, @case);
        }

        /// <summary>
        /// Attaching the template first marks it Unchanged; without that step, Add would treat the
        /// whole graph as new and try to insert the template again. This method does not set
        /// LocalOwnerUsername, and instance queries only find cases whose owner matches, so the
        /// caller must set it.
        /// </summary>
        public static bool AddCase(CaseDbContext context, Entities.Case @case)
        {
            try
            {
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
            }

            return false;
        }

        public List<Entities.Case> GetCasesWithoutEvents(DateTime? cutoffTime = null)
        {
            using (var context = new CaseDbContext())
                return GetCasesWithoutEvents(context, cutoffTime);
        }

        /// <summary>
        /// With no cutoff, returns all cases owned by the user. With a cutoff, keeps only cases
        /// whose latest event AddedTime is later than the cutoff; a case with no events gets null,
        /// fails the comparison and is dropped. Example: with a cutoff of 10:00, events at 09:00
        /// and 10:30 keep the case, while a single event at 09:00 drops it. Results are untracked
        /// and their events are not loaded.
        /// </summary>
        public List<Entities.Case> GetCasesWithoutEvents(CaseDbContext context, DateTime? cutoffTime = null)
        {
            return context
                .Cases.AsNoTracking()
                .Where(c => c.LocalOwnerUsername == LoggedInUsername
                            && (cutoffTime == null
                                || cutoffTime != null && c.Events.OrderByDescending(e => e.AddedTime).Select(e => e.AddedTime).FirstOrDefault() > cutoffTime))
                .ToList();
        }

        public Entities.Case GetCaseWithoutEvents(int caseId, bool usingServerId = false)
        {
            using (var context = new CaseDbContext())
                return GetCaseWithoutEvents(context, caseId, usingServerId);
        }

        /// <summary>
        /// This query is tracked, unlike the list above, so a caller holding the context can change
        /// the entity and save it, as SetHasUnopenedEvents does. usingServerId picks which id
        /// column caseId is compared with.
        /// </summary>
        public Entities.Case GetCaseWithoutEvents(CaseDbContext context, int caseId, bool usingServerId = false)
        {
            return context.Cases.FirstOrDefault(c => ((usingServerId ? c.ServerId == caseId : c.Id == caseId) && (c.LocalOwnerUsername == LoggedInUsername)));
        }

        public Entities.Case GetCaseWithEvents(int caseId)
        {
            using (var context = new CaseDbContext())
                return GetCaseWithEvents(context, caseId);
        }

        /// <summary>
        /// Loads the case row, then its events with one query per subtype; the context attaches
        /// each loaded event to case.Events by its CaseId. A subtype missing from this list would
        /// not appear in the case. The case stays tracked in the given context.
        /// </summary>
        public Entities.Case GetCaseWithEvents(CaseDbContext context, int caseId)
        {
            try
            {
                var @case = context.Cases.FirstOrDefault(c => c.Id == caseId && (c.LocalOwnerUsername == LoggedInUsername));
                if (@case == null)
                    return null;

                context.CaseEvents.OfType<AcknowledgeEvent>().Where(e => e.CaseId == @case.Id).Load();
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

                // Event types with child rows get them here through one query per event; types not
                // listed have no children loaded. Each cast relies on TypeId agreeing with the
                // loaded subtype; otherwise it throws and the catch returns null.
                foreach (var ev in @case.Events)
                {
                    switch (ev.TypeId)
                    {
                        case EventTypeId.FieldValue:
                            ((FieldValueEvent)ev).FieldValues = context.FieldValueEventFieldValues.Where(ced => ced.FieldValueEventId == ev.Id).ToList();
                            break;
                        // Custom events have two levels, so each field's FieldValues are included
                        // in the same query.
                        case EventTypeId.Custom:
                            ((CustomEvent)ev).Fields = context.CustomEventFields.Where(cef => cef.CustomEventId == ev.Id).Include(cef => cef.FieldValues).ToList();
                            break;
                        case EventTypeId.Notification:
                            ((NotificationEvent)ev).Destinations = context.NotificationEventDestinations.Where(ced => ced.NotificationEventId == ev.Id).ToList();
                            break;
                        case EventTypeId.Chat:
                            ((ChatEvent)ev).Destinations = context.ChatEventDestinations.Where(ced => ced.ChatEventId == ev.Id).ToList();
                            break;
                        case EventTypeId.Acknowledge:
                            ((AcknowledgeEvent)ev).Destinations = context.AcknowledgeEventDestinations.Where(ced => ced.AcknowledgeEventId == ev.Id).ToList();
                            break;
                        case EventTypeId.VideoCall:
                            ((VideoCallEvent)ev).Destinations = context.VideoCallEventDestinations.Where(ced => ced.VideoCallEventId == ev.Id).ToList();
                            break;
                    }
                }

                // Sorting runs only after all subtypes are merged, because the loads above leave
                // the events in load order.
                @case.Events.Sort(_caseEventComparer);
                // The template comes from a separate untracked context together with its Content,
                // not from the given context.
                @case.Template = GetTemplate(@case.TemplateId);

                return @case;
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error loading case {caseId}");
            }

            return null;
        }

        /// <summary>
        /// Follows the same steps as GetCaseWithEvents but awaits each query in turn. The awaits
        /// must run one after another, because an Entity Framework context does not allow
        /// concurrent operations.
        /// </summary>
        public async Task<Entities.Case> GetCaseWithEventsAsync(CaseDbContext context, int caseId)
        {
            try
            {
                var @case = await context.Cases.FirstOrDefaultAsync(c => c.Id == caseId && (c.LocalOwnerUsername == LoggedInUsername));
                if (@case == null)
                    return null;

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

                foreach (var ev in @case.Events)
                {
                    switch (ev.TypeId)
                    {
                        case EventTypeId.FieldValue:
                            var field = (FieldValueEvent)ev;
                            field.FieldValues = await context.FieldValueEventFieldValues.Where(ced => ced.FieldValueEventId == ev.Id).ToListAsync();
                            break;
                        case EventTypeId.Custom:
                            var custom = (CustomEvent)ev;
                            custom.Fields = await context.CustomEventFields.Where(cef => cef.CustomEventId == ev.Id).Include(cef => cef.FieldValues).ToListAsync();
                            break;
                        case EventTypeId.Notification:
                            var notification = (NotificationEvent)ev;
                            notification.Destinations = await context.NotificationEventDestinations.Where(ced => ced.NotificationEventId == ev.Id).ToListAsync();
                            break;
                        case EventTypeId.Chat:
                            var chat = (ChatEvent)ev;
                            chat.Destinations = await context.ChatEventDestinations.Where(ced => ced.ChatEventId == ev.Id).ToListAsync();
                            break;
                        case EventTypeId.Acknowledge:
                            var acknowledge = (AcknowledgeEvent)ev;
                            acknowledge.Destinations = await context.AcknowledgeEventDestinations.Where(ced => ced.AcknowledgeEventId == ev.Id).ToListAsync();
                            break;
                        case EventTypeId.VideoCall:
                            var videoCall = (VideoCallEvent)ev;
                            videoCall.Destinations = await context.VideoCallEventDestinations.Where(ced => ced.VideoCallEventId == ev.Id).ToListAsync();
                            break;
                    }
                }

                @case.Events.Sort(_caseEventComparer);
                // This lookup runs synchronously and opens its own context.
                @case.Template = GetTemplate(@case.TemplateId);

                return @case;
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error loading case {caseId}");
            }

            return null;
        }

        /// <summary>
        /// Returns server ids, not local ids, of this user's cases that were created before
        /// startTime and are not closed.
        /// </summary>
        public List<int> GetLocalOldUnclosedCaseIds(DateTime startTime)
        {
            using (var context = new CaseDbContext())
                return context.Cases.AsNoTracking().Where(c => c.LocalOwnerUsername == LoggedInUsername && c.CreatedTime < startTime && c.StatusId != CaseStatusId.Closed).Select(c => c.ServerId).ToList();
        }

        /// <summary>
        /// Matches by local case id with no owner filter; any event with IsUploaded false counts.
        /// </summary>
        public static bool HasUnUploadedEvents(int caseId)
        {
            using (var context = new CaseDbContext())
                return context.CaseEvents.Any(e => e.CaseId == caseId && !e.IsUploaded);
        }

        /// <summary>
        /// Loads the case through the tracked lookup on the same context so that setting the flag
        /// is saved. A missing case, or one owned by another user, is ignored without notice, and
        /// errors are only logged.
        /// </summary>
        public void SetHasUnopenedEvents(int caseId, bool hasUnopenedEvents)
        {
            try
            {
                using (var context = new CaseDbContext())
                {
                    var @case = GetCaseWithoutEvents(context, caseId);
                    if (@case == null)
                        return;

                    @case.HasUnopenedEvents = hasUnopenedEvents;

                    context.SaveChanges();
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error setting case has unopened events (caseId = {caseId})!");
            }
        }

        /// <summary>
        /// Picks this user's cases created before the cutoff that either were never uploaded or
        /// still have events waiting to upload. The database query builds an anonymous type,
        /// because tuples cannot be built inside a LINQ to Entities projection, and the tuples are
        /// then made in memory. FirstEventAddedTime is the earliest event time, or null when the
        /// case has no events.
        /// </summary>
        public async Task<List<(int Id, int ServerId, int SequenceNumber, DateTime CreatedTime, DateTime? FirstEventAddedTime)>> GetCasesWithErrorOlderThanAsync(DateTime cutoffTime)
        {
            using (var context = new CaseDbContext())
                return (await context.Cases.Where(c => c.CreatedTime < cutoffTime && (!c.IsUploaded || c.HasUnuploadedEvents) && c.LocalOwnerUsername == LoggedInUsername).Select(c => new { c.Id, c.ServerId, c.SequenceNumber, c.CreatedTime, FirstEventAddedTime = c.Events.OrderBy(e => e.AddedTime).Select(e => e.AddedTime).FirstOrDefault() })
                    .ToListAsync())
                    .Select(c => (c.Id, c.ServerId, c.SequenceNumber, c.CreatedTime, c.FirstEventAddedTime))
                    .ToList();
        }
        /// <summary>
        /// Returns the same shape as the method above, but selects this user's cases by event
        /// AddedTime before the cutoff and has no upload condition.
        /// </summary>
        public async Task<List<(int Id, int ServerId, int SequenceNumber, DateTime CreatedTime, DateTime? FirstEventAddedTime)>> GetCasesOlderThanAsync(DateTime cutoffTime)
        {
            using (var context = new CaseDbContext())
                return (await context.Cases.Where(c => c.Events.FirstOrDefault().AddedTime.Value < cutoffTime && c.LocalOwnerUsername == LoggedInUsername).Select(c => new { c.Id, c.ServerId, c.SequenceNumber, c.CreatedTime, FirstEventAddedTime = c.Events.OrderBy(e => e.AddedTime).Select(e => e.AddedTime).FirstOrDefault() })
                    .ToListAsync())
                    .Select(c => (c.Id, c.ServerId, c.SequenceNumber, c.CreatedTime, c.FirstEventAddedTime))
                    .ToList();
        }

        /// <summary>
        /// Attach throws when the graph cannot be tracked by this context, for example when two
        /// entities share a key; that case is logged and returns false before anything changes.
        /// </summary>
        public bool DeleteCase(Entities.Case caseWithEvents)
        {
            using (var context = new CaseDbContext())
            {
                try
                {
                    // The case comes from another context, so it is attached here before removal.
                    context.Cases.Attach(caseWithEvents);
                }
                catch (Exception e)
                {
                    _logger.Error(e, $"Error deleting case (Id = {caseWithEvents?.Id})!");
                    return false;
                }

                return DeleteCase(context, caseWithEvents);
            }
        }

        /// <summary>
        /// The removal and the tombstone are queued on the same context and committed by a single
        /// SaveChanges, so both are stored or neither is. Remove requires the entity to be tracked
        /// by this context already.
        /// </summary>
        public bool DeleteCase(CaseDbContext context, Entities.Case caseWithEvents)
        {
            try
            {
                context.Cases.Remove(caseWithEvents);
                SaveDeletedCase(context, caseWithEvents.ServerId);
                context.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error deleting case (Id = {caseWithEvents?.Id})!");
                return false;
            }
        }

        /// <summary>
        /// Async form of DeleteCase with the same single-save ordering; the case must be tracked by
        /// this context.
        /// </summary>
        public async Task<bool> DeleteCaseAsync(CaseDbContext context, Entities.Case caseWithEvents)
        {
            try
            {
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
        /// Only queues the tombstone; nothing is written until the caller saves. It records the
        /// server id, the current user and the UTC time, which CaseWasDeletedLocally reads back.
        /// </summary>
        private void SaveDeletedCase(CaseDbContext context, int caseServerId)
        {
            context.DeletedCases.Add(new DeletedCase
            {
                CaseServerId = caseServerId,
                DeletedByUsername = LoggedInUsername,
                DeletedTime = DateTime.UtcNow
            });
        }

        public static bool SaveChanges()
        {
            using (var context = new CaseDbContext())
                return SaveChanges(context);
        }

        /// <summary>
        /// Commits whatever the given context tracks; on failure it logs the error and returns
        /// false.
        /// </summary>
        public static bool SaveChanges(CaseDbContext context)
        {
            try
            {
                context.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error saving changes!");
            }

            return false;
        }





        /// <summary>
        /// Retrieves a TrackingEvent entity by its server ID along with its associated Case.
        /// </summary>
        /// <param name="eventServerId">The server ID of the tracking event to retrieve</param>
        /// <returns>TrackingEvent entity with its associated Case, or null if not found</returns>
        /// <exception cref="Exception">Thrown when there's an error accessing the database</exception>
        public static TrackingEvent GetTrackingEventWithCase(int eventServerId)
        {
            // The case is loaded into the same context before that context is disposed, so the
            // event's Case navigation is filled in. When no event matches, that step is skipped
            // and null is returned.
            using (var context = new CaseDbContext())
            {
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
                return AddEventEntities(context, eventEntities);
        }

        /// <summary>
        /// All entities go into one SaveChanges, so a failure in any of them stores none of them
        /// and returns false.
        /// </summary>
        public static bool AddEventEntities(CaseDbContext context, IEnumerable<CaseEvent> eventEntities)
        {
            try
            {
                context.CaseEvents.AddRange(eventEntities);
                context.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error saving case events!");
            }

            return false;
        }

        /// <summary>
        /// Looks the event up by local Id, not server id; a missing event is ignored.
        /// </summary>
        public static void SetChatEventIsRead(int chatEventId, bool isRead)
        {
            try
            {
                using (var context = new CaseDbContext())
                {
                    var chatEvent = context.ChatEvents.FirstOrDefault(ce => ce.Id == chatEventId);
                    if (chatEvent == null)
                        return;

                    chatEvent.IsRead = isRead;

                    context.SaveChanges();
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error setting chat event as read ({isRead}) (chatEventId = {chatEventId})!");
            }
        }

        /// <summary>
        /// IsOpened is nullable, and null is stored just as given, alongside true or false.
        /// </summary>
        public static void SetNotificationEventIsOpened(int eventId, bool? isOpened)
        {
            try
            {
                using (var context = new CaseDbContext())
                {
                    var ev = context.NotificationEvents.FirstOrDefault(ce => ce.Id == eventId);
                    if (ev == null)
                        return;

                    ev.IsOpened = isOpened;

                    context.SaveChanges();
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error setting event as opened ({isOpened}) (eventId = {eventId})!");
            }
        }

        /// <summary>
        /// Parameterised raw SQL marks every event of the case that has this control name in a
        /// single statement, bypassing the change tracker. Entities already loaded in other
        /// contexts keep their old IsOpened value.
        /// </summary>
        public static async Task SetUnopenedEventIsOpened(int caseId, string controlName)
        {
            try
            {
                using (var context = new CaseDbContext())
                {
                    await context.Database.ExecuteSqlCommandAsync(@"UPDATE CaseEvents SET IsOpened = 1 WHERE EventControlName = @controlName AND CaseId = @caseId",
                        new SQLiteParameter("@caseId", caseId),
                        new SQLiteParameter("@controlName", controlName));

                    await context.SaveChangesAsync();
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error setting case has unopened events (caseId = {caseId})!");
            }
        }

        /// <summary>
        /// Runs the same update, keyed by ObjectId instead of control name.
        /// </summary>
        public static async Task SetUnopenedEventIsOpenedByObjectId(int caseId, string objectId)
        {
            try
            {
                using (var context = new CaseDbContext())
                {
                    await context.Database.ExecuteSqlCommandAsync(@"UPDATE CaseEvents SET IsOpened = 1 WHERE ObjectId = @objectId AND CaseId = @caseId",
                        new SQLiteParameter("@caseId", caseId),
                        new SQLiteParameter("@objectId", objectId));

                    await context.SaveChangesAsync();
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error setting case has unopened events (caseId = {caseId})!");
            }
        }

        /// <summary>
        /// IsOpened != true counts both false and null as unopened.
        /// </summary>
        public static bool IsAnyUnopenedEvent(int caseId)
        {
            using (var context = new CaseDbContext())
                return context.CaseEvents.Any(e => e.CaseId == caseId && e.IsOpened != true);
        }

        /// <summary>
        /// Stores the control name on one event, chosen by local event Id and checked against the
        /// case id; SetUnopenedEventIsOpened later matches on this value.
        /// </summary>
        public static async Task SetControlNameToCaseEvent(int caseId, int eventId, string controlName)
        {
            try
            {
                using (var context = new CaseDbContext())
                {
                    await context.Database.ExecuteSqlCommandAsync(@"UPDATE CaseEvents SET EventControlName = @controlName WHERE CaseId = @caseId AND Id = @eventId",
                        new SQLiteParameter("@caseId", caseId),
                        new SQLiteParameter("@controlName", controlName),
                        new SQLiteParameter("@eventId", eventId));
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error setting event control name as EventControlName ({controlName}) (eventId = {eventId})!");
            }
        }

        /// <summary>
        /// Copies the event's IsGroupCollapsed to every event of the case that shares its
        /// GroupName. It returns the number of rows changed, or -1 after a logged error. Example:
        /// if three events of case 5 are in group A, all three get the new state and 3 is returned.
        /// </summary>
        public static async Task<int> UpdateCollapsedGroupState(CaseEvent caseEvent)
        {
            try
            {
                using (var context = new CaseDbContext())
                {
                    return await context.Database.ExecuteSqlCommandAsync(@"UPDATE CaseEvents SET IsGroupCollapsed = @isGroupCollapsed WHERE CaseId = @caseId AND GroupName = @groupName",
                        new SQLiteParameter("@caseId", caseEvent.CaseId),
                        new SQLiteParameter("@groupName", caseEvent.GroupName),
                        new SQLiteParameter("@isGroupCollapsed", caseEvent.IsGroupCollapsed));
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error setting case event as IsGroupCollapsed ({caseEvent.IsGroupCollapsed}) (eventId = {caseEvent.Id})!");
            }

            return -1;
        }

        /// <summary>
        /// Works like the method above but only changes events of the case with the same ObjectId
        /// as the given event.
        /// </summary>
        public static async Task<int> UpdateCollapsedGroupStateForEvent(CaseEvent caseEvent)
        {
            try
            {
                using (var context = new CaseDbContext())
                {
                    return await context.Database.ExecuteSqlCommandAsync(@"UPDATE CaseEvents SET IsGroupCollapsed = @isGroupCollapsed WHERE CaseId = @caseId AND ObjectId = @objectId",
                        new SQLiteParameter("@caseId", caseEvent.CaseId),
                        new SQLiteParameter("@objectId", caseEvent.ObjectId),
                        new SQLiteParameter("@isGroupCollapsed", caseEvent.IsGroupCollapsed));
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error setting case event as IsGroupCollapsed ({caseEvent.IsGroupCollapsed}) (eventId = {caseEvent.Id})!");
            }

            return -1;
        }

        /// <summary>
        /// Null means either that no entry exists or that the read failed; the caller cannot tell
        /// the two apart.
        /// </summary>
        public static string GetCachedValue(int localCaseId, string name)
        {
            try
            {
                using (var context = new CaseDbContext())
                    return context.CachedValues.FirstOrDefault(cv => cv.CaseId == localCaseId && cv.Name == name)?.Value;
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error getting cached value '{name}' for local case #{localCaseId}: {e.Message}");
            }

            return null;
        }

        /// <summary>
        /// SetCachedValue raises this when the stored value differs from the new one.
        /// </summary>
        public Action CachedValueChanged { get; set; }

        /// <summary>
        /// Inserts or updates by case id and name. The callback fires before saving, so it fires
        /// even if the save then fails. A new entry starts with a null Value, so any non-null value
        /// fires it; storing null into a new entry adds the row without firing.
        /// </summary>
        public void SetCachedValue(int localCaseId, string name, string value)
        {
            try
            {
                using (var context = new CaseDbContext())
                {
                    var cached = context.CachedValues.FirstOrDefault(cv => cv.CaseId == localCaseId && cv.Name == name);
                    if (cached == null)
                    {
                        cached = new CachedValue
                        {
                            CaseId = localCaseId,
                            Name = name
                        };

                        context.CachedValues.Add(cached);
                    }

                    if (cached.Value != value)
                        CachedValueChanged?.Invoke();

                    cached.Value = value;

                    context.SaveChanges();
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error setting cached value '{name}', '{value}' for local case #{localCaseId}: {e.Message}");
            }
        }

        /// <summary>
        /// When value is given, the method acts as compare-and-delete: the entry is removed only if
        /// it still holds that value. Example: with "a" stored, value "b" returns false and keeps
        /// the entry, while value null removes whatever is stored.
        /// </summary>
        public static bool DeleteCachedValue(int localCaseId, string name, string value = null)
        {
            try
            {
                using (var context = new CaseDbContext())
                {
                    var cached = context.CachedValues.FirstOrDefault(cv => cv.CaseId == localCaseId && cv.Name == name);
                    if (cached == null)
                        return false;

                    if (value != null && cached.Value != value)
                        return false;

                    context.CachedValues.Remove(cached);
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
                return DeleteCard(context, card);
        }

        /// <summary>
        /// Writes only a tombstone with the card's case and message ids for this user; no card row
        /// is removed here. WasCardDeletedLocally reads the tombstone back.
        /// </summary>
        public bool DeleteCard(CaseDbContext context, Card card)
        {
            try
            {
                context.DeletedCards.Add(new DeletedCard
                {
                    CaseServerId = card.CaseId,
                    MessageTransactionId = card.MessageId,
                    DeletedByUsername = LoggedInUsername,
                    DeletedTime = DateTime.UtcNow
                });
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
                return WasCardDeletedLocally(context, serverCaseId, messageId);
        }

        /// <summary>
        /// Both ids are nullable and are matched as passed, together with the current user.
        /// </summary>
        public bool WasCardDeletedLocally(CaseDbContext context, int? serverCaseId, int? messageId)
        {
            return context.DeletedCards.Any(dc => dc.CaseServerId == serverCaseId && dc.MessageTransactionId == messageId && dc.DeletedByUsername == LoggedInUsername);
        }



        #region Private fields


        /// <summary>
        /// One logger for the class, shared by the static and instance methods.
        /// </summary>
        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();


        #endregion


        #region Public properties


        /// <summary>
        /// Sets the order of Events after a case is loaded; replacing it changes the order that
        /// every later load produces.
        /// </summary>
        public CaseEventComparer _caseEventComparer { get; set; } = new CaseEventComparer();

        #endregion
    }
}
