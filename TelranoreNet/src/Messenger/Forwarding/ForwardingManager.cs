using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using NLog;
using Telranor.eNet.Messenger.Forwarding;
using Telranor.Utilities;
using Os = Telranor.Utilities.Os;

namespace Telranor.eNet.Messenger.Forwarding {
    /// <summary>
    /// Watches the forwarding directory for forwarding_info*.xml files and the configured folder
    /// monitors. What they find reaches subscribers as Info through OnParsedForwardingInfo, except
    /// Prompt-mode captures, which go to the routing coordinator.
    /// </summary>
    public class ForwardingManager {
        public delegate void OnParsedForwardingInfoDelegate( Info info );
        public event OnParsedForwardingInfoDelegate OnParsedForwardingInfo;

        private FileWatcher _defaultFileWatcher;
        private Parser _parser;
        private string _newForwardingDirectory;
        private string _legacyForwardingDirectory;
        private readonly List<FolderMonitor> _activeFolderMonitors = new List<FolderMonitor>();
        // Captures the files the printer spools; started and stopped together with the folder monitors.
        private readonly PdfPrinterCaptureService _pdfPrinterCapture = new PdfPrinterCaptureService();
        /// <summary>
        /// True from StartFolderMonitors until StopFolderMonitors. While it is false,
        /// ReapplyFolderMonitors does nothing.
        /// </summary>
        private bool _folderMonitorsActive;
        /// <summary>
        /// Null until SetPdfRoutingPrompt is called. A later call replaces it; items already queued
        /// stay with the earlier coordinator's pump.
        /// </summary>
        private PdfRoutingCoordinator _pdfRoutingCoordinator;

        // Folder a forwarding file that could not be parsed is moved into - kept under a
        // different name so it is not picked up by the "forwarding_info*.xml" filter.
        internal const string QUARANTINE_DIRECTORY_NAME = "ParseErrors";

        private static Logger _logger = LogManager.GetCurrentClassLogger();

        public ForwardingManager() {
            string gdAppDataDirectory = Paths.GetGdAppDataDirectory();
            _legacyForwardingDirectory = Path.Combine( gdAppDataDirectory, @"e-Net Messenger\Forwarding" );
            _newForwardingDirectory = Path.Combine( gdAppDataDirectory, @"e-Net\Messenger\Forwarding" );
            // Only the new directory is created here. Which directory is watched is decided later
            // by the printer DLL check.
            if ( !Directory.Exists( _newForwardingDirectory ) )
                Directory.CreateDirectory( _newForwardingDirectory );

            _defaultFileWatcher = new FileWatcher( "forwarding_info*.xml" );
            _defaultFileWatcher.OnDetectedFile += DefaultFileWatcherOnDetectedFile;
            _parser = new Parser( _newForwardingDirectory );
            _parser.OnParsingCompleted += _parser_OnParsingCompleted;
        }

        /// <summary>
        /// Gives Prompt-mode folder monitors somewhere to send the PDFs they catch.
        /// Until this is called they have nowhere to go and are refused - see
        /// <see cref="FolderMonitorOnDetectedFile"/>.
        ///
        /// prompt     - shows the routing dialog and attaches - see <see cref="PdfRoutingPrompt"/>.
        /// validate   - decides whether there is anything there to route at all, so the operator is never
        ///            asked about a file that could not be attached.
        /// notifyUnavailable - called when a file could not be routed; the file is deleted afterwards.
        /// </summary>
        public void SetPdfRoutingPrompt( IPdfRoutingPrompt prompt, Func<string, PdfIntakeValidation> validate,
            Action<PdfRoutingRequest> notifyUnavailable ) {
            _pdfRoutingCoordinator = new PdfRoutingCoordinator( prompt, validate, notifyUnavailable );
        }

        private void FolderMonitorOnDetectedFile( FolderMonitor folderMonitor, string path ) {
            // A Prompt-mode monitor asks where the document goes instead of forwarding it on the spot.
            if ( folderMonitor.RoutingMode == FolderMonitorRoutingMode.Prompt ) {
                _logger.Log( LogLevel.Info, "Folder monitor '" + folderMonitor.Title + "' detected file: '" + path + "' (Prompt mode)" );
                if ( _pdfRoutingCoordinator != null ) {
                    _pdfRoutingCoordinator.Enqueue( folderMonitor, path );
                }
                else {
                    // No routing wired in: tell the user and drop the file rather than
                    // attaching it automatically.
                    _logger.Warn( "Folder monitor '" + folderMonitor.Title + "' is Prompt mode but no routing dialog is wired (EBRGDM-868); showing unavailable + dropping '" + path + "'." );
                    // MessageBox.Show blocks the calling thread. The file is deleted only after
                    // the message is dismissed.
                    System.Windows.MessageBox.Show(
                        "This document could not be routed to a case. e-Bridge attachment routing is unavailable.",
                        "e-Bridge", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation );
                    Files.Delete( path );
                }
                return;
            }

            // Forward it like any other capture. A quick message takes over when one is chosen, in which
            // case the monitor's template is left out of it.
            var info = new Info();
            _logger.Log( LogLevel.Info, "Folder monitor '" + folderMonitor.Title + "' detected file: '" + path + "'" );

            // Matched on the exact, case-sensitive title. No match, or a disabled quick message,
            // falls through to plain forwarding with the monitor's template.
            var quickMessage = Globals.QuickMessageSettings.QuickMessages.FirstOrDefault( qm => qm.Title == folderMonitor.QuickMessageTitle );
            if ( quickMessage != null && quickMessage.Enabled ) {
                // The path goes into a new QuickMessage built from the configured one. The
                // configured instance's AttachmentsString is left as it was.
                quickMessage = new QuickMessage( quickMessage ) { AttachmentsString = path };
                info.QuickMessage = quickMessage;
                info.QuickMessage.DeleteAttachmentsAfterSending = true;
            }
            else {
                info.FileToForward = path;
                info.DeleteWhenDone = true;
                info.CaseTemplateGuid = folderMonitor.CaseTemplateGuid;
                info.StartArguments = folderMonitor.StartArguments;
                info.IsFolderMonitorAutoForward = true;
                info.FolderMonitorTitle = folderMonitor.Title;
            }

            // With no subscriber nothing happens and the captured file stays where it is.
            OnParsedForwardingInfo?.Invoke( info );
        }

        public void StartMonitoringFolder( IEnumerable<FolderMonitor> effectiveFolderMonitors ) {
            string dirPath = GetForwardingDirectory();
            _logger.Log( LogLevel.Info, "Forwarding directory to be monitored: " + dirPath );
            // Pick up anything that was already sitting in the directory when we start.
            _defaultFileWatcher.Start( dirPath, ExistingFilesAction.Detect );
            StartFolderMonitors( effectiveFolderMonitors );
            // Printer capture starts after the monitors, and StopMonitoringFolder stops it after
            // them.
            _pdfPrinterCapture.Start();
        }

        public void StopMonitoringFolder() {
            string dirPath = GetForwardingDirectory();
            _logger.Log( LogLevel.Info, "Forwarding directory to stop monitoring: " + dirPath );
            _defaultFileWatcher.Stop();
            StopFolderMonitors();
            _pdfPrinterCapture.Stop();
        }

        /// <summary>Tear down and restart folder monitors (e.g. after main-window Save), without restarting the forwarding-XML FileWatcher.</summary>
        public void ReapplyFolderMonitors( IEnumerable<FolderMonitor> effectiveFolderMonitors ) {
            // Before StartMonitoringFolder, or after StopMonitoringFolder, this is a no-op. Saving
            // settings therefore never starts monitoring on its own.
            if ( !_folderMonitorsActive ) {
                return;
            }
            StartFolderMonitors( effectiveFolderMonitors );
            _pdfPrinterCapture.Start();
        }

        private void StartFolderMonitors( IEnumerable<FolderMonitor> effectiveFolderMonitors ) {
            // The previous set is stopped and unhooked first, so re-applying never leaves a
            // monitor subscribed twice.
            if ( _folderMonitorsActive ) {
                StopFolderMonitors();
            }
            // A null list is treated as empty. Disabled monitors and monitors with a blank path
            // are left out of the active set.
            foreach ( var folderMonitor in effectiveFolderMonitors ?? Enumerable.Empty<FolderMonitor>() ) {
                if ( !folderMonitor.Enabled ) {
                    continue;
                }
                if ( string.IsNullOrWhiteSpace( folderMonitor.Path ) ) {
                    _logger.Warn( "Skipping enabled folder monitor '" + folderMonitor.Title + "' - blank path." );
                    continue;
                }
                _activeFolderMonitors.Add( folderMonitor );
            }

            foreach ( var folderMonitor in _activeFolderMonitors ) {
                _logger.Log( LogLevel.Info, "Directory to be monitored: " + folderMonitor.Path );
                // Hooked before Start, so any detection raised during Start is delivered.
                folderMonitor.OnDetectedFlie += FolderMonitorOnDetectedFile;
                // A monitor that fails to start stays in _activeFolderMonitors, so
                // StopFolderMonitors still stops and unhooks it.
                if ( !folderMonitor.Start() ) {
                    _logger.Warn( "Folder monitor '" + folderMonitor.Title + "' failed to start watching path: '" + folderMonitor.Path + "' (invalid or inaccessible)." );
                }
            }
            _folderMonitorsActive = true;
        }

        private void StopFolderMonitors() {
            foreach ( var folderMonitor in _activeFolderMonitors ) {
                _logger.Log( LogLevel.Info, "Directory to stop monitoring: " + folderMonitor.Path );
                folderMonitor.Stop();
                folderMonitor.OnDetectedFlie -= FolderMonitorOnDetectedFile;
            }
            // Cleared so the next start rebuilds the set from the list it is given.
            _activeFolderMonitors.Clear();
            _folderMonitorsActive = false;
        }

        private void DefaultFileWatcherOnDetectedFile( string path ) {
            _logger.Log( LogLevel.Info, "Detected forwarding info file: " + path );
            Parse( path );
        }

        public void Parse( string path ) {
            _parser.StartParsing( path );
        }

        /// <summary>
        /// Called after the Parser has finished examining a forwarding info file and decided
        /// whether it could be read. Only a file that parsed cleanly is deleted - any other file
        /// is kept for diagnosis rather than being silently removed.
        /// </summary>
        private void _parser_OnParsingCompleted( Info info ) {
            // Only a file that PARSED cleanly is ever deleted, and only a file that did not parse is
            // quarantined. WasRepaired is still Status.Parsed, so a repaired file is forwarded and deleted.
            if ( info.Status == Info.Statuses.Parsed ) {
                // The archive copy has to be made before the delete below, while the original
                // still exists.
                if ( info.WasRepaired ) {
                    // A repaired file still produced a usable forward, so it is deleted with the rest
                    // of a clean parse - but a copy of the original is archived for diagnosis first.
                    ArchiveRepairedForwardingFile( info );
                }
                // The XML file is deleted before subscribers are notified. They receive the Info,
                // not the file.
                Files.Delete( info.XmlPath );
                OnParsedForwardingInfo?.Invoke( info );
            }
            else {
                // Every status other than Parsed ends here, Unknown as well as ParseError.
                QuarantineUnparsedForwardingFile( info );
            }
        }

        private string GetQuarantinePathFor( string sourcePath ) {
            // Keep the file next to where it came from, falling back to the forwarding directory.
            string sourceDirectory = Path.GetDirectoryName( sourcePath );
            // GetDirectoryName gives null for a root path and an empty string for a bare file
            // name. Both fall back to the new forwarding directory.
            if ( string.IsNullOrEmpty( sourceDirectory ) ) {
                sourceDirectory = _newForwardingDirectory;
            }
            string quarantineDirectory = Path.Combine( sourceDirectory, QUARANTINE_DIRECTORY_NAME );
            Files.EnsureDirectoryExists( quarantineDirectory );
            return Files.GetUniquePath( Path.Combine( quarantineDirectory, Path.GetFileName( sourcePath ) ) );
        }

        private void ArchiveRepairedForwardingFile( Info info ) {
            // Nothing is archived when the file is already gone.
            if ( string.IsNullOrEmpty( info.XmlPath ) || !File.Exists( info.XmlPath ) ) {
                return;
            }
            string archivePath = null;
            try {
                archivePath = GetQuarantinePathFor( info.XmlPath );
                // Copy, do not move: the file is still forwarded and deleted afterwards.
                File.Copy( info.XmlPath, archivePath, false );
                _logger.Warn( "Forwarding info file was malformed but recoverable, so it was processed and a copy of the ORIGINAL kept for diagnosis. Original path: [" + info.XmlPath + "] Archived copy: [" + archivePath + "]" );
            }
            catch ( Exception e ) {
                // A failed archive is logged, and the forward and delete go ahead anyway.
                _logger.Error( e, "Error archiving repaired forwarding info file. Original path: [" + info.XmlPath + "] Archive path: [" + ( archivePath ?? "(not determined)" ) + "]. Continuing with the forward." );
            }
        }

        private void QuarantineUnparsedForwardingFile( Info info ) {
            // Only reached when the file is NOT Parsed (see _parser_OnParsingCompleted).
            // Such files are moved OUT of the *.xml watch so one bad file does not endlessly
            // produce parse errors.
            if ( string.IsNullOrEmpty( info.XmlPath ) || !File.Exists( info.XmlPath ) ) {
                return;
            }
            string quarantinePath = null;
            try {
                quarantinePath = GetQuarantinePathFor( info.XmlPath );
                // Move, not copy: the original must leave the watched directory. File.Move throws
                // if the target already exists, and the catch below handles that.
                File.Move( info.XmlPath, quarantinePath );
                _logger.Error( String.Format( "Could not parse forwarding info file ({0}), so it was moved aside rather than deleted.", info.Status )
                    + " Original path: [" + info.XmlPath + "] Quarantine path: [" + quarantinePath + "]" );
            }
            catch ( Exception e ) {
                // On failure the file is left where it was.
                _logger.Error( e, "Error quarantining unparsed forwarding info file. Original path: [" + info.XmlPath + "] Quarantine path: [" + ( quarantinePath ?? "(not determined)" ) + "]. Leaving the file in place." );
            }
        }

        private string GetForwardingDirectory() {
            if ( IsGdPrinterDllNewVersion() ) {
                return _newForwardingDirectory;
            }
            else {
                return _legacyForwardingDirectory;
            }
        }

        /// <summary>
        /// A missing DLL counts as new. Only a DLL that exists with a major version below 4 selects
        /// the legacy directory: 3.x gives legacy, 4.0 gives new.
        /// </summary>
        private bool IsGdPrinterDllNewVersion() {
            const string GDPRINTER_DLL_XP = "GDPrinter.dll";
            string gdPrinterDllName = "GDPrinter7.dll";
            // XP uses a different DLL name.
            if ( Os.GetOs() == Os.OsTypes.WinXP ) gdPrinterDllName = GDPRINTER_DLL_XP;

            string system32Directory = Paths.GetSystemX86Directory();
            string gdPrinterDll = Path.Combine( system32Directory, gdPrinterDllName );
            if ( File.Exists( gdPrinterDll ) ) {
                var fileVersionInfo = FileVersionInfo.GetVersionInfo( gdPrinterDll );
                if (fileVersionInfo != null && ( fileVersionInfo != null && fileVersionInfo.FileMajorPart < 4 )) {
                    return false;
                }
            }

            return true;
        }

        private const int NUMBER_OF_DAYS_TO_KEEP_FORWARDING_FILES = 30;

        public void DeleteOldForwardingFiles() {
            try {
                string forwardingDir = GetForwardingDirectory();
                if ( !Directory.Exists( forwardingDir ) ) {
                    return;
                }

                // A file that could not be parsed is quarantined into its own subfolder
                // rather than left in the main Forwarding directory - so old-file cleanup
                // has to reach into there as well, or such files would never be removed.
                var directoriesToCheck = new List<DirectoryInfo> { new DirectoryInfo( forwardingDir ) };
                var quarantineDir = new DirectoryInfo( Path.Combine( forwardingDir, QUARANTINE_DIRECTORY_NAME ) );
                // GetFiles without options reads only the top level, so this subfolder has to be
                // listed on its own.
                if ( quarantineDir.Exists ) {
                    directoriesToCheck.Add( quarantineDir );
                }

                foreach ( var dir in directoriesToCheck ) {
                    // Kept while its last write was 30 days ago or less, measured in UTC. A file
                    // 29 days and 23 hours old stays; one 30 days and 1 hour old goes.
                    var dayOldFiles = dir.GetFiles().Where( file => DateTime.UtcNow - file.LastWriteTimeUtc > TimeSpan.FromDays( NUMBER_OF_DAYS_TO_KEEP_FORWARDING_FILES ) );
                    foreach ( var file in dayOldFiles ) {
                        // Each file has its own try, so one locked file does not stop the rest.
                        try {
                            _logger.Info( "Deleting old forwarding file: " + file.Name );
                            file.Delete();
                        }
                        catch ( Exception e ) {
                            _logger.Error( e, "Error deleting old forwarding file " + file.Name );
                        }
                    }
                }
            }
            catch ( Exception e ) {
                // Never throws to the caller; any failure is only logged.
                _logger.Error( e, "Error deleting old forwarding files" );
            }
        }
    }
}
