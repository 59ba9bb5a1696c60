using Telranor.Utilities;
using NLog;
using System;
using System.IO;
using System.Linq;

namespace Telranor.eNet.Workflow.Database
{
    /// <summary>
    /// All members are static, and the class keeps one shared context in _context rather than
    /// per-instance state, so only one initialization can use it at a time.
    /// </summary>
    internal class DatabaseHelper
    {
        /// <summary>
        /// Starts at the default path set in the static constructor. A new value must be assigned
        /// before InitializeDatabase runs for the file-existence check to use it.
        /// </summary>
        public static string DatabasePath { get; set; }

        private static readonly Logger _logger;
        /// <summary>
        /// Assigned by the using statement in InitializeDatabase and disposed when that block ends.
        /// The field then still refers to the disposed context, so the helpers below must only be
        /// called from inside that block.
        /// </summary>
        private static CaseDbContext _context;

        /// <summary>
        /// Runs once, before the first use of any static member, so DatabasePath already has a
        /// value when InitializeDatabase reads it.
        /// </summary>
        static DatabaseHelper()
        {
            _logger = LogManager.GetCurrentClassLogger();

            // Gives a path of the form <app data directory>\e-Net\Workflow\Workflow.sqlite.
            DatabasePath = Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Workflow", "Workflow.sqlite");
        }

        /// <summary>
        /// Returns false for failures the helpers report (the file can't be created, the version
        /// can't be read, a migration fails), and none of these is retried. An exception thrown
        /// while creating the context or logging the engine version is logged, and the whole method
        /// runs once more with retry false. If that second attempt throws too, its exception
        /// reaches the caller.
        /// </summary>
        public static bool InitializeDatabase(bool retry = true)
        {
            _logger.Info("Initializing case database...");

            // We must create the data file (if necessary) before creating the Entity context
            if (!CreateDatafileIfDoesNotExist(DatabasePath))
                return false;

            // GetSchemaVersion and UpdateDatabase catch their own exceptions, so the catch below
            // mostly sees failures from the CaseDbContext constructor or from LogSqliteVersion,
            // which rethrows.
            try
            {
                // Assigning the static field in the using header lets every helper share this one
                // context, and the context is disposed as soon as initialization returns.
                using (_context = new CaseDbContext())
                {
                    // Runs first as a plain query, so a context that can't reach the database
                    // fails here and triggers the single retry.
                    LogSqliteVersion();

                    // A false result returns straight away without retrying, because no exception
                    // escapes GetSchemaVersion.
                    if (!GetSchemaVersion(out var dbVersion))
                        return false;

                    // For a newly created, empty file the version read is 0, so UpdateDatabase
                    // builds every table and then applies every later step.
                    return UpdateDatabase(dbVersion);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Initializing case database error");

                // If we encounter any error, and haven't retried yet, then try again once
                if (retry)
                    return InitializeDatabase(retry: false);

                // Reached only on the second attempt, because the first attempt returns the result
                // of the recursive call. The bare throw keeps the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Returns true when the file is already there. Otherwise it creates the parent directory
        /// and then a zero-length file, and returns false, without throwing, if either step fails.
        /// </summary>
        private static bool CreateDatafileIfDoesNotExist(string databasePath)
        {
            // Create the data file if it doesn't already exist
            if (File.Exists(databasePath))
                return true;

            // Path.GetDirectoryName takes the folder part of the path, so the whole e-Net\Workflow
            // chain is created before the file.
            if (!Files.CreateDirectoryRecursively(Path.GetDirectoryName(databasePath)))
                return false;

            try
            {
                // File.Create returns an open FileStream. Disposing it at once releases the handle
                // so the database engine can open the file. SQLite treats the empty file as an
                // empty database whose user_version is 0.
                File.Create(databasePath).Dispose();

                return true;
            }
            catch (Exception ex)
            {
                // The error is logged and false is returned, so InitializeDatabase stops with
                // false and does not retry.
                _logger.Error(ex, "Error creating CaseDB file: " + databasePath);
                return false;
            }
        }

        /// <summary>
        /// Only logs the engine version. Unlike the other helpers it rethrows, so a failing query
        /// here drives InitializeDatabase's retry.
        /// </summary>
        private static void LogSqliteVersion()
        {
            try
            {
                // Get the version info of the SQLite engine
                var version = _context.Database.SqlQuery<string>("SELECT SQLITE_VERSION()")
                    .FirstOrDefault();

                // FirstOrDefault yields null when the query returns no row, and the concatenation
                // then logs an empty version.
                _logger.Info("CaseDB SQLite version is : " + version);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error getting CaseDB SQLite version!");
                throw;
            }
        }

        /// <summary>
        /// Reads user_version, which a freshly created SQLite file reports as 0. Returns false with
        /// schemaVersion left at -1 when the query throws, and the caller then ignores the value.
        /// </summary>
        private static bool GetSchemaVersion(out int schemaVersion)
        {
            // The out parameter has to be assigned on every path, and -1 also marks a value that
            // was never read.
            schemaVersion = -1;

            try
            {
                // Get the SQLite schema version
                schemaVersion = _context.Database.SqlQuery<int>("PRAGMA user_version")
                    .FirstOrDefault();

                _logger.Info($"CaseDB schema version is: {schemaVersion}");

                return true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error getting CaseDB schema version!");
                return false;
            }
        }

        private static bool SetSchemaVersion(int schemaVersion)
        {
            try
            {
                // Update the SQLite schema version
                var recordsAffected = _context.Database.ExecuteSqlCommand($"PRAGMA user_version = {schemaVersion}");

                if (recordsAffected == 0)
                {
                    _logger.Info($"CaseDB schema version set to: {schemaVersion}");
                    return true;
                }
                
                _logger.Error($"Error setting CaseDB schema version to: {schemaVersion}!");
                return false;

            }
            catch (Exception ex)
            {
                _logger.Error(ex, $"Error setting CaseDB schema version to: {schemaVersion}!");
                return false;
            }
        }

        /// <summary>
        /// Starts at the stored version and applies each numbered step in turn until it reaches a
        /// number with no case. For example, a database at 24 runs step 24 and stores 25, runs 25
        /// and stores 26, runs 26 and stores 27, then hits default and returns true. A database
        /// already at 27 or higher, or at -1, goes straight to default and changes nothing.
        /// </summary>
        private static bool UpdateDatabase(int currentSchemaVersion)
        {
            try
            {
                // Loop on each schema version so that there is a smooth upgrade path
                var loop = true;

                // The flag is cleared only by the default case, so the loop ends only when no step
                // matches, when writing a version fails, or when a step throws.
                while (loop)
                {
                    switch (currentSchemaVersion)
                    {
                        // Version 0 means a new database: the base tables are created, and the
                        // later steps then add their columns to those same tables.
                        case 0:
                            CreateTables();
                            break;

                        // Both ALTERs have to succeed before the version moves to 2. NOT NULL with
                        // a DEFAULT lets SQLite add the column to tables that already hold rows.
                        case 1:
                            // Add encryption flags for event description fields
                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [FieldValueEventFieldValues] ADD COLUMN
                                [IsEncrypted] INTEGER NOT NULL DEFAULT (0)");

                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [CustomEventFieldValues] ADD COLUMN
                                [IsEncrypted] INTEGER NOT NULL DEFAULT (0)");
                            break;

                        // Only ChatEvents gets the flag here, in its own step after the two field
                        // value tables in step 1.
                        case 2:
                            // Add encryption flags for event description fields
                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [ChatEvents] ADD COLUMN
                                [IsEncrypted] INTEGER NOT NULL DEFAULT (0)");
                            break;

                        case 3:
                            // Add IsRead flag for chat messages 
                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [ChatEvents] ADD COLUMN
                                [IsRead] INTEGER NOT NULL DEFAULT (0)");
                            break;

                        // These columns are nullable with no default, so existing notification
                        // rows get NULL.
                        case 4:
                            // Add Notification Control name and SoundName
                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [NotificationEvents] ADD COLUMN
                                [ControlName] TEXT");
                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [NotificationEvents] ADD COLUMN
                                [SoundName] TEXT");
                            break;

                        case 5:
                            // Add IsMuted flag for cases
                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [Cases] ADD COLUMN
                                [IsMuted] INTEGER NOT NULL DEFAULT (0)");
                            break;

                        case 6:
                            // Add HasUnopenedEvents flag for cases
                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [Cases] ADD COLUMN
                                [HasUnopenedEvents] INTEGER NOT NULL DEFAULT (0)");
                            break;

                        // Unlike most steps, this one sends five statements in one command string.
                        // IsUploaded defaults to 1, so rows that already exist, and any insert
                        // that leaves the column out, count as uploaded, while the attempt
                        // counters start at 0.
                        case 7:
                            // Add UploadStatus fields for eNetCommProc
                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [Cases] ADD COLUMN
                                [IsUploaded] INTEGER NOT NULL DEFAULT (1);
                            ALTER TABLE[Cases] ADD COLUMN
                                [UploadAttemptCount] INTEGER NOT NULL DEFAULT(0);
                            ALTER TABLE[Cases] ADD COLUMN
                                [HasUnuploadedEvents] INTEGER NOT NULL DEFAULT(0);
                            ALTER TABLE [CaseEvents] ADD COLUMN
                                [IsUploaded] INTEGER NOT NULL DEFAULT (1);
                            ALTER TABLE[CaseEvents] ADD COLUMN
                                [UploadAttemptCount] INTEGER NOT NULL DEFAULT(0);");
                            break;

                        // All four columns are nullable, so existing cases and events get NULL for
                        // the creating child and its device.
                        case 8:
                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [Cases] ADD COLUMN
                                [CreatedByChild] TEXT NULL;
                            ALTER TABLE [Cases] ADD COLUMN
                                [CreatedByChildDeviceId] INTEGER NULL;
                            ALTER TABLE [CaseEvents] ADD COLUMN
                                [CreatedByChild] TEXT NULL;
                            ALTER TABLE [CaseEvents] ADD COLUMN
                                [CreatedByChildDeviceId] INTEGER NULL;");
                            break;

                        case 9:
                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [Cases] ADD COLUMN
                                [Priority] INTEGER NOT NULL DEFAULT(0);");
                            break;

                        // Each cached value belongs to one case through CaseId, and the ON DELETE
                        // CASCADE clause removes a case's values together with the case.
                        case 10:
                            _context.Database.ExecuteSqlCommand($@"
                            CREATE TABLE IF NOT EXISTS [CachedValues] (
                                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
	                            [CaseId] INTEGER NOT NULL REFERENCES Cases(Id) ON DELETE CASCADE,
                                [Name] TEXT NOT NULL,
	                            [Value] TEXT)");
                            break;

                        // This first form of DeletedCards has NOT NULL on CaseServerId and
                        // DeletedByUsername. Steps 19 and 22 rebuild the table to relax those
                        // constraints.
                        case 11:
                            _context.Database.ExecuteSqlCommand($@"
                            CREATE TABLE IF NOT EXISTS [DeletedCards] (
                                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
	                            [CaseServerId] INTEGER NOT NULL,
	                            [DeletedByUsername] TEXT NOT NULL,
                                [DeletedTime] DATETIME NOT NULL)");
                            break;

                        case 12:
                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [CaseEvents] ADD COLUMN
                                [ItemOrder] INTEGER NOT NULL DEFAULT (0)");
                            break;

                        case 13:
                            _context.Database.ExecuteSqlCommand($@"
                            CREATE TABLE IF NOT EXISTS [AcknowledgeEvents] (
                                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
                                [Name] TEXT)");
                            _context.Database.ExecuteSqlCommand($@"
                            CREATE TABLE IF NOT EXISTS [AcknowledgeEventDestinations] (
                                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
                                [AcknowledgeEventId] INTEGER NOT NULL REFERENCES AcknowledgeEvents(Id) ON DELETE CASCADE,
                                [DeviceId] INTEGER NOT NULL)");
                            break;

                        case 14:
                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [CaseEvents] ADD COLUMN
                                [AcknowledgeRequest] TEXT");
                            break;

                        case 15:
                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [CaseEvents] ADD COLUMN
                                [IsOpened] INTEGER");
                            break;

                        // A stand-alone table: none of its columns refers to another table.
                        case 16:
                            _context.Database.ExecuteSqlCommand($@"
                            CREATE TABLE IF NOT EXISTS [TrackingEvents] (
                                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
	                            [DestinationDeviceId] INTEGER,
	                            [EtaControlName] TEXT,
	                            [EtaUpdateInterval] INTEGER,
	                            [OnArrivedJsonPath] TEXT)");
                            break;

                        case 17:
                            // Add ObjectId field for CaseEvents (MessageId from eNetCommProc MessageRecord table)
                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [CaseEvents] ADD COLUMN
                                [ObjectId] TEXT");
                            break;

                        case 18:
                            _context.Database.ExecuteSqlCommand($@"
                            CREATE TABLE IF NOT EXISTS [VideoCallEvents] (
                                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
                                [MeetingId] INTEGER,
                                [IsAudioOnly] INTEGER)");
                            _context.Database.ExecuteSqlCommand($@"
                            CREATE TABLE IF NOT EXISTS [VideoCallEventDestinations] (
                                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
                                [VideoCallEventId] INTEGER NOT NULL REFERENCES VideoCallEvents(Id) ON DELETE CASCADE,
                                [DeviceId] INTEGER NOT NULL)");
                            break;

                        // Changing a column's constraint needs a new table, because SQLite's ALTER
                        // TABLE can't do it. The rebuild creates the new table, copies the rows,
                        // drops the old table and renames the copy. Id is left out of the copy, so
                        // copied rows get newly assigned Ids, and MessageTransactionId is NULL for
                        // every copied row.
                        case 19:
                            //Had to rename table to start over since SQLITE does not drop not null constraints and thus cannot be inserted into when sending deleted card ids from lara. 

                            _context.Database.ExecuteSqlCommand($@"
                            CREATE TABLE IF NOT EXISTS [DeletedCards_temp] (
                                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
	                            [CaseServerId] INTEGER,
	                            [MessageTransactionId] INTEGER,
	                            [DeletedByUsername] TEXT NOT NULL,
                                [DeletedTime] DATETIME NOT NULL)");

                            // This copy has to run before the DROP below, or the existing rows
                            // would be lost.
                            _context.Database.ExecuteSqlCommand($@"
                            INSERT INTO [DeletedCards_temp](CaseServerId, DeletedByUsername, DeletedTime) SELECT CaseServerId, DeletedByUsername, DeletedTime FROM [DeletedCards]");
                            
                            _context.Database.ExecuteSqlCommand($@"
                            DROP TABLE IF EXISTS [DeletedCards]");

                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [DeletedCards_temp]
                            RENAME TO [DeletedCards]");

                            break;
                        // Nullable text columns with no default, so existing cases get NULL for
                        // Name and NamePattern.
                        case 20:
                            //Added case name fields for templates
                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [Cases] ADD COLUMN
                                [Name] TEXT");
                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [Cases] ADD COLUMN
                                [NamePattern] TEXT");
                            break;

                        // BIT is not a SQLite storage type, and a column declared with it takes
                        // numeric affinity. The column is nullable, so existing events get NULL.
                        case 21:
                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [CaseEvents] ADD COLUMN
                                [IsCriticalAlert] BIT");
                            break;

                        // The same rebuild as step 19, this time making DeletedByUsername
                        // nullable. MessageTransactionId, which exists since step 19, is now
                        // copied across as well.
                        case 22:
                            //Had to rename table to start over since SQLITE does not drop not null constraints and thus cannot be inserted into when sending deleted card ids from lara due to lack of information on who deleted the card.

                            _context.Database.ExecuteSqlCommand($@"
                            CREATE TABLE IF NOT EXISTS [DeletedCards_temp] (
                                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
	                            [CaseServerId] INTEGER,
	                            [MessageTransactionId] INTEGER,
	                            [DeletedByUsername] TEXT NULL,
                                [DeletedTime] DATETIME NOT NULL)");

                            _context.Database.ExecuteSqlCommand($@"
                            INSERT INTO [DeletedCards_temp](CaseServerId, MessageTransactionId, DeletedByUsername, DeletedTime) SELECT CaseServerId, MessageTransactionId, DeletedByUsername, DeletedTime FROM [DeletedCards]");
                            
                            // IF EXISTS keeps the drop from failing when no DeletedCards table is
                            // present, although the INSERT above reads from DeletedCards and would
                            // already have thrown in that case.
                            _context.Database.ExecuteSqlCommand($@"
                            DROP TABLE IF EXISTS [DeletedCards]");

                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [DeletedCards_temp]
                            RENAME TO [DeletedCards]");

                            break;

                        // Column names here have no brackets, which SQLite accepts for plain
                        // identifiers like these.
                        case 23:
                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [CaseEvents] ADD COLUMN
                            IsGroupCollapsed BIT");
                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [CaseEvents] ADD COLUMN
                            GroupName TEXT");
                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [CaseEvents] ADD COLUMN
                            EventControlName TEXT");
                            break;

                        case 24:
                            //Had to add organization name to be consistent with lpds2 log
                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [Cases] ADD COLUMN
                            CreatedByOrganizationName TEXT");
                            break;

                        // CreateTables also creates CaseTypeEvents, so for a database built from
                        // version 0 the IF NOT EXISTS makes this step do nothing. Databases
                        // created before this step get the table here.
                        case 25:
                            //Had to add case type event to support coordinate card being created
                            _context.Database.ExecuteSqlCommand($@"
                            CREATE TABLE IF NOT EXISTS [CaseTypeEvents] (
                                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
                                [CaseType] TEXT)");
                            break;

                        // All six reminder columns are nullable with no default, so existing
                        // notification rows have no reminder settings.
                        case 26:
                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [NotificationEvents] ADD COLUMN
                                [ReminderText] TEXT");
                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [NotificationEvents] ADD COLUMN
                                [ReminderIntervalInMinutes] INTEGER");
                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [NotificationEvents] ADD COLUMN
                                [ReminderIntervalMultiplier] INTEGER");
                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [NotificationEvents] ADD COLUMN
                                [ReminderMaxCount] INTEGER");
                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [NotificationEvents] ADD COLUMN
                                [ReminderSoundName] TEXT");
                            _context.Database.ExecuteSqlCommand($@"
                            ALTER TABLE [NotificationEvents] ADD COLUMN
                                [ReminderIsCriticalAlert] BIT");
                            break;

                        // Every version without a case ends the loop. The continue skips the log
                        // line and the version write below, and the while condition is false on
                        // its next check.
                        default:
                            loop = false;
                            continue;
                    }

                    // The message is written before the new version is stored, so it appears even
                    // when SetSchemaVersion then fails.
                    _logger.Info($"Updated CaseDB from version {currentSchemaVersion} to {currentSchemaVersion + 1}");

                    // The pre-increment both stores the new number and moves the local variable
                    // forward, so the next pass runs the following step.
                    if (!SetSchemaVersion(++currentSchemaVersion))
                        return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // A throwing step returns false without storing a new version, so the stored
                // number still names that step. InitializeDatabase passes the false on without
                // retrying.
                _logger.Error(ex, "Error updating CaseDB!");

                return false;
            }
        }

        /// <summary>
        /// Builds the version 0 schema. Each statement is its own command, parent tables are
        /// created before the tables whose REFERENCES clauses name them, and IF NOT EXISTS skips
        /// tables already present. The ON DELETE CASCADE clauses only take effect on connections
        /// where SQLite's foreign key enforcement is turned on.
        /// </summary>
        private static void CreateTables()
        {
            // Bring in the DB tables

            _context.Database.ExecuteSqlCommand($@"
            CREATE TABLE IF NOT EXISTS [TemplateContents] (
                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,

                [Json] TEXT NOT NULL)");

            // ContentId points at the template's JSON row, so removing a TemplateContents row
            // cascades to the templates that use it.
            _context.Database.ExecuteSqlCommand($@"
            CREATE TABLE IF NOT EXISTS [Templates] (
                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,

                [Guid] TEXT NOT NULL,
	            [Revision] INTEGER NOT NULL,
	            [Name] TEXT NOT NULL,
	            [Type] TEXT NOT NULL,
	            [ContentId] INTEGER NOT NULL REFERENCES TemplateContents(Id) ON DELETE CASCADE,
	            [OrganizationId] INTEGER NOT NULL,
	            [Enabled] INTEGER NOT NULL,
	            [SchemaVersion] INTEGER NOT NULL,
	            [CreatedBy] TEXT NOT NULL,
	            [CreatedTime] DATETIME)");

            // Every case belongs to one template through TemplateId. Steps 5 to 9, 20 and 24 add
            // further columns to this table.
            _context.Database.ExecuteSqlCommand($@"
            CREATE TABLE IF NOT EXISTS [Cases] (
                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
	            [ServerId] INTEGER NOT NULL,
                [ClientId] TEXT NOT NULL,
	            [TemplateId] INTEGER NOT NULL REFERENCES Templates(Id) ON DELETE CASCADE,
	            [SequenceNumber] INTEGER NOT NULL,
	            [OrganizationId] INTEGER NOT NULL,
	            [SchemaVersion] INTEGER NOT NULL,
	            [Type] TEXT NOT NULL,
	            [StatusId] INTEGER NOT NULL,
	            [Direction] INTEGER NOT NULL,
	            [CreatedBy] TEXT NOT NULL,
	            [CreatedByDeviceId] INTEGER NOT NULL,
	            [CreatedByDisplayName] TEXT NOT NULL,
	            [CreatedByFacilityName] TEXT NOT NULL,
	            [CreatedTime] DATETIME NOT NULL,
                [LastUpdatedTime] DATETIME NOT NULL,
                [AttachmentCount] INTEGER NOT NULL,
                [LocalOwnerUsername] TEXT NOT NULL)");

            // Events point both at the local case row through CaseId and at the server case
            // through ServerCaseId. Several steps later add columns here.
            _context.Database.ExecuteSqlCommand($@"
            CREATE TABLE IF NOT EXISTS [CaseEvents] (
                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
	            [ServerId] INTEGER NOT NULL,
	            [ClientId] TEXT NOT NULL,
	            [CaseId] INTEGER NOT NULL REFERENCES Cases(Id) ON DELETE CASCADE,
                [ServerCaseId] INTEGER NOT NULL,
                [TypeId] INTEGER NOT NULL,
                [SubTypeId] INTEGER NOT NULL,
                [IsDefault] INTEGER NOT NULL,
                [CreatedBy] TEXT NOT NULL,
	            [CreatedByDeviceId] INTEGER NOT NULL,
	            [CreatedTime] DATETIME NOT NULL,
	            [AddedTime] DATETIME)");

            _context.Database.ExecuteSqlCommand($@"
            CREATE TABLE IF NOT EXISTS [AttachmentEvents] (
                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
	            [ControlName] TEXT NOT NULL,
	            [FileId] INTEGER NOT NULL,
	            [AttachmentTypeId] INTEGER NOT NULL,
	            [FileName] TEXT NOT NULL,
	            [FolderPath] TEXT,
	            [LocalPath] TEXT)");

            _context.Database.ExecuteSqlCommand($@"
            CREATE TABLE IF NOT EXISTS [ButtonEvents] (
                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
	            [ButtonName] TEXT NOT NULL,
	            [ButtonText] TEXT NOT NULL)");

            // Holds only an Id column.
            _context.Database.ExecuteSqlCommand($@"
            CREATE TABLE IF NOT EXISTS [CaseStatusEvents] (
                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL)");
            
            _context.Database.ExecuteSqlCommand($@"
            CREATE TABLE IF NOT EXISTS [ChatEvents] (
                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
	            [ControlName] TEXT NOT NULL,
	            [Text] TEXT NOT NULL,
	            [IsPrivate] INTEGER NOT NULL)");

            // One row per destination device of a chat event, removed together with its chat
            // event.
            _context.Database.ExecuteSqlCommand($@"
            CREATE TABLE IF NOT EXISTS [ChatEventDestinations] (
                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
	            [ChatEventId] INTEGER NOT NULL REFERENCES ChatEvents(Id) ON DELETE CASCADE,
	            [DeviceId] INTEGER NOT NULL)");

            _context.Database.ExecuteSqlCommand($@"
            CREATE TABLE IF NOT EXISTS [CustomEvents] (
                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
	            [Name] TEXT NOT NULL)");

            _context.Database.ExecuteSqlCommand($@"
            CREATE TABLE IF NOT EXISTS [CustomEventFields] (
                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
	            [FieldName] TEXT NOT NULL,
	            [CustomEventId] INTEGER NOT NULL REFERENCES CustomEvents(Id) ON DELETE CASCADE)");

            _context.Database.ExecuteSqlCommand($@"
            CREATE TABLE IF NOT EXISTS [CustomEventFieldValues] (
                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
	            [FieldId] INTEGER NOT NULL REFERENCES CustomEventFields(Id) ON DELETE CASCADE,
	            [FieldValue] TEXT NOT NULL)");

            _context.Database.ExecuteSqlCommand($@"
            CREATE TABLE IF NOT EXISTS [FieldValueEvents] (
                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
	            [FieldName] TEXT NOT NULL)");

            _context.Database.ExecuteSqlCommand($@"
            CREATE TABLE IF NOT EXISTS [FieldValueEventFieldValues] (
                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
                [FieldValueEventId] INTEGER NOT NULL REFERENCES FieldValueEvents(Id) ON DELETE CASCADE,
	            [FieldValue] TEXT NOT NULL)");

            _context.Database.ExecuteSqlCommand($@"
            CREATE TABLE IF NOT EXISTS [MetricsEvents] (
                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
	            [ControlName] TEXT NOT NULL,
	            [LabelText] TEXT,
	            [LabelTime] DATETIME)");

            _context.Database.ExecuteSqlCommand($@"
            CREATE TABLE IF NOT EXISTS [NotificationEvents] (
                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
	            [Text] TEXT)");

            _context.Database.ExecuteSqlCommand($@"
            CREATE TABLE IF NOT EXISTS [NotificationEventDestinations] (
                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
                [NotificationEventId] INTEGER NOT NULL REFERENCES NotificationEvents(Id) ON DELETE CASCADE,
	            [DeviceId] INTEGER NOT NULL)");

            // Separate from the DeletedCards table that steps 11, 19 and 22 create and rebuild. No
            // migration step changes this table.
            _context.Database.ExecuteSqlCommand($@"
            CREATE TABLE IF NOT EXISTS [DeletedCases] (
                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
	            [CaseServerId] INTEGER NOT NULL,
	            [DeletedByUsername] TEXT NOT NULL,
                [DeletedTime] DATETIME NOT NULL)");

            // The same statement as step 25, so a new database already has this table when step 25
            // runs.
            _context.Database.ExecuteSqlCommand($@"
            CREATE TABLE IF NOT EXISTS [CaseTypeEvents] (
                [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
                [CaseType] TEXT)");
        }
    }
}
