/*
 * Entity Framework context over a SQLite database file whose path comes from DatabaseHelper,
 * exposing the case and template tables as sets. Two ObjectContext events, hooked in the
 * constructor, encrypt and decrypt fields transparently. Before a save, the plain text held on
 * field-value and chat entities is encrypted into their stored column. When a row is loaded, the
 * stored value is decrypted back, or copied as is if the row was never encrypted. Loaded cases and
 * events also have their timestamps passed through Normalize, so callers work with the Decrypted
 * properties and normalized times.
 */
using System;
using System.Data.Entity;
using System.Data.SQLite;
using System.Linq;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.Utilities;

namespace Telranor.eNet.Workflow.Database
{
    public class CaseDbContext : DbContext
    {
        /// <summary>
        /// The same value is passed to every EncryptString and DecryptString call in this class, so
        /// the save path and the load path always stay in step.
        /// </summary>
        private const string ENCRYPTION_IV = "ENCRYPTION_IV_PLACEHOLDER";

        private static readonly string _connectionString;

        /// <summary>
        /// Runs once per process. ForeignKeys=true makes SQLite enforce foreign key constraints on
        /// each connection opened with this string, which SQLite does not do by default.
        /// </summary>
        static CaseDbContext()
        {
            _connectionString = new SQLiteConnectionStringBuilder
            {
                DataSource = DatabaseHelper.DatabasePath,
                ForeignKeys = true
            }.ConnectionString;
        }

        /// <summary>
        /// Each context creates its own SQLiteConnection and owns it through the true argument, so
        /// disposing the context also disposes the connection. The handlers are attached per
        /// instance, so every context encrypts and decrypts.
        /// </summary>
        public CaseDbContext() : base(new SQLiteConnection { ConnectionString = _connectionString }, true)
        {
            ((System.Data.Entity.Infrastructure.IObjectContextAdapter)this).ObjectContext.SavingChanges += ObjectContextOnSavingChanges;
            ((System.Data.Entity.Infrastructure.IObjectContextAdapter)this).ObjectContext.ObjectMaterialized += ObjectContextOnObjectMaterialized;
        }

        /// <summary>
        /// Runs inside SaveChanges before any row is written. Only Added and Modified entries are
        /// visited. The stored column is rebuilt from the Decrypted property on every save of such
        /// an entity, even when only some other column changed. Deleted and unchanged entries are
        /// left as they are.
        /// </summary>
        private void ObjectContextOnSavingChanges(object sender, EventArgs args)
        {
            var context = sender as System.Data.Entity.Core.Objects.ObjectContext;
            // ObjectContext raises this event with itself as sender. Any other sender is ignored.
            if (context == null) return;

            var objectStateEntries = context.ObjectStateManager.GetObjectStateEntries(System.Data.Entity.EntityState.Added | System.Data.Entity.EntityState.Modified);

            foreach (var item in objectStateEntries)
            {
                var fieldValueEventFieldValue = item.Entity as FieldValueEventFieldValue;
                if (fieldValueEventFieldValue != null)
                {
                    fieldValueEventFieldValue.FieldValue = Encryption.EncryptString(fieldValueEventFieldValue.DecryptedFieldValue, ENCRYPTION_IV);
                    fieldValueEventFieldValue.IsEncrypted = true;
                }
                else
                {
                    var customEventFieldValue = item.Entity as CustomEventFieldValue;
                    if (customEventFieldValue != null)
                    {
                        customEventFieldValue.FieldValue = Encryption.EncryptString(customEventFieldValue.DecryptedFieldValue, ENCRYPTION_IV);
                        customEventFieldValue.IsEncrypted = true;
                    }
                    else
                    {
                        var caseEvent = item.Entity as CaseEvent;
                        if (caseEvent != null)
                        {
                            // ChatEvent is the only event subtype with encrypted text here. Other
                            // CaseEvent subtypes pass through untouched.
                            var chatEvent = caseEvent as ChatEvent;
                            if (chatEvent != null)
                            {
                                chatEvent.Text = Encryption.EncryptString(chatEvent.DecryptedText, ENCRYPTION_IV);
                                chatEvent.IsEncrypted = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs once per entity as EF builds it from a query row, after its scalar columns are set.
        /// The type checks go in order from Case to CaseEvent to the two field-value types, and the
        /// first match handles the entity. Rows with IsEncrypted false are copied unchanged into
        /// the Decrypted property, so callers read the same property either way.
        /// </summary>
        private void ObjectContextOnObjectMaterialized(object sender, System.Data.Entity.Core.Objects.ObjectMaterializedEventArgs args)
        {
            var caseEntity = args.Entity as Entities.Case;
            if (caseEntity != null)
            {
                caseEntity.CreatedTime = caseEntity.CreatedTime.Normalize();
                caseEntity.LastUpdatedTime = caseEntity.LastUpdatedTime.Normalize();
                return;
            }

            var caseEvent = args.Entity as CaseEvent;
            if (caseEvent != null)
            {
                caseEvent.CreatedTime = caseEvent.CreatedTime.Normalize();
                caseEvent.AddedTime = caseEvent.AddedTime.Normalize();

                // Only MetricsEvent carries this extra timestamp, and it is normalized in addition
                // to the two common ones.
                var metricsEvent = caseEvent as MetricsEvent;
                if (metricsEvent != null)
                {
                    metricsEvent.LabelTime = metricsEvent.LabelTime.Normalize();
                }

                var chatEvent = args.Entity as ChatEvent;
                if (chatEvent != null)
                {
                    if (chatEvent.IsEncrypted)
                        chatEvent.DecryptedText = Encryption.DecryptString(chatEvent.Text, ENCRYPTION_IV);
                    else
                        chatEvent.DecryptedText = chatEvent.Text;
                    return;
                }
            }
            else
            {
                var fieldValueEventFieldValue = args.Entity as FieldValueEventFieldValue;
                if (fieldValueEventFieldValue != null)
                {
                    if (fieldValueEventFieldValue.IsEncrypted)
                        fieldValueEventFieldValue.DecryptedFieldValue = Encryption.DecryptString(fieldValueEventFieldValue.FieldValue, ENCRYPTION_IV);
                    else
                        fieldValueEventFieldValue.DecryptedFieldValue = fieldValueEventFieldValue.FieldValue;
                    return;
                }
                else
                {
                    var customEventFieldValue = args.Entity as CustomEventFieldValue;
                    if (customEventFieldValue != null)
                    {
                        if (customEventFieldValue.IsEncrypted)
                            customEventFieldValue.DecryptedFieldValue = Encryption.DecryptString(customEventFieldValue.FieldValue, ENCRYPTION_IV);
                        else
                            customEventFieldValue.DecryptedFieldValue = customEventFieldValue.FieldValue;
                    }
                }
            }
        }

        public DbSet<TemplateContent> TemplateContents { get; set; }
        public DbSet<Template> Templates { get; set; }
        public DbSet<Case> Cases { get; set; }
        public DbSet<CaseEvent> CaseEvents { get; set; }
        public DbSet<ButtonEvent> ButtonEvents { get; set; }
        public DbSet<FieldValueEvent> FieldValueEvents { get; set; }
        public DbSet<FieldValueEventFieldValue> FieldValueEventFieldValues { get; set; }
        public DbSet<AttachmentEvent> AttachmentEvents { get; set; }
        public DbSet<CustomEvent> CustomEvents { get; set; }
        public DbSet<CustomEventField> CustomEventFields { get; set; }
        public DbSet<CustomEventFieldValue> CustomEventFieldValues { get; set; }
        public DbSet<MetricsEvent> MetricsEvents { get; set; }
        public DbSet<NotificationEvent> NotificationEvents { get; set; }
        public DbSet<NotificationEventDestination> NotificationEventDestinations { get; set; }
        public DbSet<ChatEvent> ChatEvents { get; set; }
        public DbSet<ChatEventDestination> ChatEventDestinations { get; set; }
        public DbSet<TrackingEvent> TrackingEvents { get; set; }
        public DbSet<AcknowledgeEvent> AcknowledgeEvents { get; set; }
        public DbSet<AcknowledgeEventDestination> AcknowledgeEventDestinations { get; set; }
        public DbSet<VideoCallEvent> VideoCallEvents { get; set; }
        public DbSet<VideoCallEventDestination> VideoCallEventDestinations { get; set; }
        public DbSet<CaseTypeEvent> CaseTypeEvents { get; set; }
        public DbSet<CachedValue> CachedValues { get; set; }
        public DbSet<DeletedCase> DeletedCases { get; set; }
        public DbSet<DeletedCard> DeletedCards { get; set; }

        /// <summary>
        /// Left empty, so the model comes from EF conventions and what the entity classes declare.
        /// No fluent mappings are added.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder) { }

        /// <summary>
        /// Attaches the entity in the Unchanged state unless this context already tracks that exact
        /// instance. This avoids attaching the same object twice.
        /// </summary>
        public void EnsureEntityIsAttached<T>(T entity) where T : class
        {
            if (!Exists(entity))
            {
                Set<T>().Attach(entity);
            }
        }

        /// <summary>
        /// Searches Local, the tracked entities not marked Deleted, by reference. A separate object
        /// with the same key therefore counts as absent.
        /// </summary>
        public bool Exists<T>(T entity) where T : class
        {
            return Set<T>().Local.Any(e => ReferenceEquals(e, entity));
        }
    }
}
