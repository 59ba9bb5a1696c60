using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace Telranor.eNet.Messenger.Forwarding
{
    
    /// <summary>
    /// Owns one loopback TcpListener per printer listed in the registry and writes each received
    /// job into that printer's OutputFolder as a validated PDF. Printers whose port cannot be bound
    /// are paused.
    /// </summary>
    public class PdfPrinterCaptureService
    {
        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        // Where the provisioning scripts write the e-Bridge PDF printer registration
        // (the app runs as 32-bit, so read the 64-bit registry view explicitly).
        private const string PdfPrintersKey = @"SOFTWARE\General Devices\e-Net\PdfPrinters";
        private const string PausedMarkerName = ".paused-by-capture";
        
        /// <summary>
        /// Two minutes of silence from the sender ends the read with an error, and the job is
        /// discarded.
        /// </summary>
        private const int ReadTimeoutMs = 120000;
        /// <summary>
        /// 200 * 1024 * 1024 = 209,715,200 bytes. Larger jobs are aborted and their partial file is
        /// deleted.
        /// </summary>
        private const long MaxBytes = 200L * 1024 * 1024; // 200 MB safety cap
        // Smallest thing that could possibly be a real PDF: the 5-byte %PDF- header + a little body.
        private const long MinPdfBytes = 64;
        
        // One loopback listener per configured printer.
        private readonly List<TcpListener> _listeners = new List<TcpListener>();
        
        private CancellationTokenSource _cts;
        private bool _started;

        // True once Start() has successfully bound at least one printer's loopback listener. False means
        // printer capture is not active (port taken, or none configured) - the app still forwards PDFs but
        // clinical-document print sources are not captured, so this is surfaced to the user/IT.
        public bool IsHealthy { get; private set; }
        public string LastError { get; private set; }

        public void Start()
        {
            // guard against re-start
            if (this._started)
            {
                // Stopping first cancels the old accept loops and frees their ports; otherwise
                // rebinding the same ports would fail.
                this.Stop();
            }

            this._cts = new CancellationTokenSource();
            // Reset before binding so a failed start never keeps the previous health state.
            this.IsHealthy = false;
            this.LastError = null;

            int configured = 0;
            int boundOk = 0;
            int failed = 0;
            foreach (PrinterCapture printer in this.ReadConfiguredPrinters())
            {
                configured++;
                try
                {
                    this.StartListener(printer, this._cts.Token);
                    boundOk++;
                }
                catch (Exception ex)
                {
                    failed++;
                    _logger.Error(ex, $"PdfPrinterCapture: could not bind 127.0.0.1:{printer.TcpPort} for printer '{printer.PrinterName}'; pausing the printer.");
                    // Fail CLOSED: if we can't capture its output it must not keep printing to a port that no
                    // longer carries it (which would stream the print-to-file job to an unknown local process).
                    this.PausePrinter(printer);
                }
            }

            // Set even when nothing was bound, so the next Start calls Stop first.
            this._started = true;

            if (configured == 0)
            {
                this.LastError = "No e-Bridge PDF printers are configured under HKLM\\" + PdfPrintersKey + " (64-bit view)." +
                    " Capture is INACTIVE - verify the installer wrote the printer config to the 64-bit registry view.";
                _logger.Error("PdfPrinterCapture: " + this.LastError);
                return;
            }

            if (boundOk == 0)
            {
                this.LastError = $"All {configured} configured e-Bridge PDF printer(s) failed to bind a loopback listener; capture is INACTIVE.";
                _logger.Error("PdfPrinterCapture: " + this.LastError);
                return;
            }

            // A partial bind still counts as healthy. LastError then carries the counts, e.g. "2
            // of 3 ... 1 paused".
            this.IsHealthy = true;
            if (failed > 0)
            {
                this.LastError = $"{boundOk} of {configured} e-Bridge PDF printer(s) listening; {failed} paused (loopback bind failed).";
                _logger.Warn("PdfPrinterCapture: " + this.LastError);
            }
            else
            {
                _logger.Info($"PdfPrinterCapture: healthy - {boundOk} printer(s) listening.");
            }
        }

        public void Stop()
        {
            // Cancelling before stopping the listeners lets a loop woken by the stop see the token
            // and exit instead of logging an accept error. Connections already being handled take
            // no token and run to completion.
            try { this._cts?.Cancel(); } catch { /* ignore */ }
            foreach (TcpListener listener in this._listeners)
            {
                try { listener.Stop(); }
                catch(Exception e) { _logger.Debug("PdfPrinterCapture: error stopping listener: " + e.Message); }
            }
            this._listeners.Clear();
            try { this._cts?.Dispose(); } catch { /* ignore */ }
            this._cts = null;
            this._started = false;
        }
        
        // The machine key in the 64-bit RegistryView on a 64-bit OS. The app runs as 32-bit, so a plain
        // RegistryKey.OpenSubKey reads the WOW6432Node view and would not see what the 64-bit installer wrote.
        private static RegistryKey OpenPdfPrintersKey()
        {
            // On a 32-bit OS only one view exists, so Registry32 is used. The result is null when
            // the key is absent.
            RegistryView view = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
            return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view).OpenSubKey(PdfPrintersKey);
        }

        /*
         *  Printer capture config is stored in the registry, one sub-key per printer (the sub-key name is the
         *  printer name), with the values:
         *
            OutputFolder  REG_SZ     folder the captured PDFs are written to
            TcpPort       REG_DWORD  loopback port the printer prints to
         */

        // Read configured printers from the PdfPrinters registry key
        private IEnumerable<PrinterCapture> ReadConfiguredPrinters()
        {
            List<PrinterCapture> printers = new List<PrinterCapture>();
            try
            {
                using (RegistryKey root = OpenPdfPrintersKey())
                {
                    if (root == null) return printers; // nothing configured

                    foreach (string printerName in root.GetSubKeyNames())
                    {
                        using (RegistryKey key = root.OpenSubKey(printerName))
                        {
                            string folder = key?.GetValue("OutputFolder") as string;
                            object portObj = key?.GetValue("TcpPort");
                            // Entries with no folder or a port of 0 or less are skipped without a
                            // log entry. TcpPort is parsed via ToString, so a numeric REG_SZ also
                            // works. A port above 65535 passes here and fails later in
                            // StartListener, where it is counted as failed and paused.
                            if (!string.IsNullOrEmpty(folder) && portObj != null && int.TryParse(portObj.ToString(), out int port) && port > 0)
                            {
                                printers.Add(new PrinterCapture { PrinterName = printerName, OutputFolder = folder, TcpPort = port });
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An error stops the scan, but printers read before it are still returned.
                _logger.Error(e, "PdfPrinterCapture: error reading configured PDF printers from the registry.");
            }
            return printers;
        }

        /* ------------------ per-printer loopback listener ------------------ */
        
        private void StartListener(PrinterCapture printer, CancellationToken token)
        {
            // Runs before the bind. Only *.partial files from an earlier run are removed, so the
            // paused marker in .staging survives.
            Directory.CreateDirectory(printer.OutputFolder); // ensure the bridge's attachments folder exists
            this.CleanStalePartials(printer.OutputFolder);
            
            TcpListener listener = new TcpListener(System.Net.IPAddress.Loopback, printer.TcpPort);
            listener.Start();                             // throws if the port is already in use
            // Added only after Start succeeds, so Stop never handles a listener that was not
            // started.
            this._listeners.Add(listener);
            
            // Capture is (again) live for this printer: clear a paused-by-capture state we may have set on a
            // previous (failed) start so the printer resumes printing.
            this.ResumeIfMarked(printer);
            
            _logger.Info($"PdfPrinterCapture: listening on 127.0.0.1:{printer.TcpPort} for '{printer.PrinterName}' -> '{printer.OutputFolder}'.");

            // Fire-and-forget accept loop; it owns this listener until the token is cancelled / the listener is stopped.
            _ = this.AcceptLoopAsync(listener, printer, token);
        }

        // Accept print jobs on the printer's own loopback port; each connection is handled on a separate thread
        private async Task AcceptLoopAsync(TcpListener listener, PrinterCapture printer, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    // ConfigureAwait(false) keeps the loop on pool threads rather than a captured
                    // UI context.
                    client = await listener.AcceptTcpClientAsync().ConfigureAwait(false);
                }
                catch (ObjectDisposedException) { break; }   // stopped
                catch (Exception e)
                {
                    if (token.IsCancellationRequested) break;
                    _logger.Error(e, $"PdfPrinterCapture: accept error on 127.0.0.1:{printer.TcpPort}.");
                    continue;
                }

                // Each job runs on its own pool task, so several jobs on one port are written
                // concurrently. GUID file names keep them apart.
                _ = Task.Run(() => this.HandleConnection(client, printer));
            }
        }

        // printer capture handler
        private void HandleConnection(TcpClient client, PrinterCapture printer)
        {
            
            // stage inside the bridge's attachments folder
            string stagingFolder = Path.Combine(printer.OutputFolder, ".staging");
            // Staging sits inside OutputFolder so that the later File.Move stays on one volume.
            string partial = Path.Combine(stagingFolder, Guid.NewGuid().ToString("N") + ".partial");
            
            try
            {
                Directory.CreateDirectory(stagingFolder);
                long total;
                using (client)
                using (NetworkStream net = client.GetStream())
                {      
                    net.ReadTimeout = ReadTimeoutMs;
                    total = this.ReadStreamToFile(net, partial);  // stream the job onto disk as a file
                }

                // total is 0 when the sender closed without sending any data.
                if (total <= 0) 
                { 
                    _logger.Warn($"PdfPrinterCapture: empty connection on 127.0.0.1:{printer.TcpPort}; discarding.");
                    this.TryDelete(partial); 
                    return; 
                }

                // Integrity gate: never forward a truncated or partial job as a PDF; discard it instead.
                if (!this.IsValidPdf(partial))
                {
                    _logger.Warn($"PdfPrinterCapture: received {total} bytes on 127.0.0.1:{printer.TcpPort} that failed PDF validation (truncated/partial?); NOT attaching; discarding.");
                    this.TryDelete(partial);
                    return;
                }

                // Move onto the bridge's incoming path. A move within the same volume is an atomic rename,
                // so the bridge only ever sees the finished file.
                string finalPath = Path.Combine(printer.OutputFolder,
                    $"e-Bridge-{DateTime.Now:yyyy-MM-dd-HH-mm-ss-fff}-{Guid.NewGuid().ToString("N").Substring(0, 8)}.pdf");
                // File.Move throws if finalPath already exists. The 8 GUID characters keep names
                // apart even within the same millisecond, and if it does throw, the catch deletes
                // the partial.
                File.Move(partial, finalPath);
                
                _logger.Info($"PdfPrinterCapture: captured print ({total} bytes) -> '{finalPath}'.");
            }
            catch (Exception e)
            {
                _logger.Error(e, $"PdfPrinterCapture: error handling connection on 127.0.0.1:{printer.TcpPort}.");
                this.TryDelete(partial);
            }
        }

        private long ReadStreamToFile(NetworkStream net, string path)
        {
            long total = 0;
            byte[] buffer = new byte[81920];
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                int read;
                // Read returns 0 only when the sender closes the connection, which marks the end
                // of the job.
                while ((read = net.Read(buffer, 0, buffer.Length)) > 0)
                {
                    total += read;
                    // The size is checked before writing, so the file on disk never exceeds
                    // MaxBytes.
                    if (total > MaxBytes) throw new IOException($"print stream exceeded max size ({MaxBytes} bytes)");
                    fs.Write(buffer, 0, read);
                }
            }
            return total;
        }

        // Sanity-check a captured job before it's allowed onto the bridge's incoming path.
        // Cheap by design: a size floor, a %PDF- header at offset 0, and a %%EOF within the tail; no full parse.
        private bool IsValidPdf(string path)
        {
            try
            {
                FileInfo fi = new FileInfo(path);
                // The floor also guarantees that the 5-byte header and the tail seek below fit
                // inside the file.
                if (fi.Length < MinPdfBytes) return false;

                using (FileStream fs = File.OpenRead(path))
                {
                    // "%PDF-" must be the very first bytes of a real PDF.
                    byte[] head = new byte[5];
                    if (fs.Read(head, 0, 5) != 5) return false;
                    if (Encoding.ASCII.GetString(head) != "%PDF-") return false;

                    // A well-formed PDF carries "%%EOF" within its last 1 KB (may have trailing \r\n).
                    int tailLen = (int)Math.Min(1024, fs.Length);
                    // For a file of 64 to 1023 bytes, the tail is the whole file.
                    fs.Seek(-tailLen, SeekOrigin.End);
                    byte[] tail = new byte[tailLen];
                    int read = fs.Read(tail, 0, tailLen);
                    return Encoding.ASCII.GetString(tail, 0, read).Contains("%%EOF");
                }
            }
            catch (Exception e)
            {
                _logger.Debug($"PdfPrinterCapture: validation error for '{path}': {e.Message}");
                return false;
            }
        }

        // Capture couldn't bind/listen on this printer's loopback port, so what the spooler streams to that port
        // is otherwise unowned. Pause the local printer via WMI Win32_Printer.Pause() so its output stays queued
        // rather than being read by an arbitrary local process. Reversible with ResumePrinter().
        private void PausePrinter(PrinterCapture printer)
        {
            bool paused = false;
            try
            {
                // '\' and ''' are WQL string special chars; escape them so the printer name can't corrupt the query.
                string escapedName = printer.PrinterName.Replace("\\", "\\\\").Replace("'", "\\'");
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                    "SELECT * FROM Win32_Printer WHERE Name = '" + escapedName + "'"))
                {
                    // If no printer matches, paused stays false: nothing is paused, no marker is
                    // written and no error is logged.
                    foreach (ManagementObject printerObj in searcher.Get())
                    {
                        printerObj.InvokeMethod("Pause", null);
                        paused = true;
                        _logger.Warn($"PdfPrinterCapture: PAUSED printer '{printer.PrinterName}' (its loopback port could not be bound - refusing to let the spooler stream to an unknown local process).");
                    }
                }
            }
            catch(Exception e)
            {
                _logger.Error(e, $"PdfPrinterCapture: CRITICAL - could not bind port AND could not pause printer '{printer.PrinterName}'. Clinical documents printed to it may be lost or misrouted.");
            }

            // Record that WE paused it (only when we actually did), so a later successful start can resume it -
            // and do NOT resume a printer someone else paused for unrelated reasons.
            if (paused) { this.TryWritePausedMarker(printer); }
        }

        // The marker written by PausePrinter() still exists and the port is now bound -> we're capturing this
        // printer again; resume it and clear the marker.
        private void ResumeIfMarked(PrinterCapture printer)
        {
            string marker = GetPausedMarkerPath(printer);
            try
            {
                // Without a marker the printer is left as it is, even if paused, since only
                // capture's own pause is undone.
                if (!File.Exists(marker)) return;

                // ResumePrinter also returns true when no printer by that name exists, so the
                // marker is then removed.
                if (this.ResumePrinter(printer.PrinterName))
                {
                    this.TryDelete(marker);
                    _logger.Info($"PdfPrinterCapture: resumed printer '{printer.PrinterName}' that capture had paused (port now bound); cleared marker.");
                }
                else
                {
                    _logger.Warn($"PdfPrinterCapture: bound '{printer.PrinterName}' but could NOT resume it; keeping the paused-by-capture marker so the next start retries.");
                }
            }
            catch (Exception e)
            {
                _logger.Warn($"PdfPrinterCapture: resume-if-marked error for '{printer.PrinterName}': {e.Message}");
            }
        }

        private bool ResumePrinter(string printerName)
        {
            try
            {
                // printerName comes from the registry; escape the characters that are special to WQL.
                string escapedName = printerName.Replace("\\", "\\\\").Replace("'", "\\'");

                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                    "SELECT * FROM Win32_Printer WHERE Name = '" + escapedName + "'"))
                {
                    foreach (ManagementObject printerObj in searcher.Get())
                    {
                        printerObj.InvokeMethod("Resume", null);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                _logger.Warn($"PdfPrinterCapture: could not resume printer '{printerName}': {e.Message}");
                return false;
            }
        }

        private static string GetPausedMarkerPath(PrinterCapture printer)
        {            
            // The marker lives in .staging next to the partials, but CleanStalePartials deletes
            // only *.partial, so it survives restarts until a resume succeeds.
            return Path.Combine(printer.OutputFolder, ".staging", PausedMarkerName);
        }

        private void TryWritePausedMarker(PrinterCapture printer)
        {
            try
            {
                Directory.CreateDirectory(Path.Combine(printer.OutputFolder, ".staging"));
                // Only the marker's existence is checked; its timestamp and port are never read
                // back by this class.
                File.WriteAllText(
                    GetPausedMarkerPath(printer),
                    $"pausedByCapture={DateTime.Now:o} tcpPort={printer.TcpPort}");
            }
            catch (Exception e)
            {
                _logger.Debug($"PdfPrinterCapture: could not write paused-by-capture marker for '{printer.PrinterName}': {e.Message}");
            }
        }

        private void CleanStalePartials(string outputFolder)
        {
            try
            {
                string stagingFolder = Path.Combine(outputFolder, ".staging");
                if (Directory.Exists(stagingFolder))
                {
                    foreach (string stale in Directory.GetFiles(stagingFolder, "*.partial"))
                    {
                        this.TryDelete(stale);
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Debug($"PdfPrinterCapture: stale-partial cleanup error in '{outputFolder}': {e.Message}");
            }
        }

        private void TryDelete(string path)
        {
            try
            {
                if (File.Exists(path)) { File.Delete(path); }
            }
            catch(Exception e)
            {
                _logger.Debug($"PdfPrinterCapture: could not delete '{path}': {e.Message}");
            }
        }

        /// <summary>
        /// Filled only from a registry sub-key with a non-empty OutputFolder and a positive
        /// TcpPort.
        /// </summary>
        private sealed class PrinterCapture
        {
            public string PrinterName;
            public string OutputFolder;
            public int TcpPort;
        }
    }
}
