/*
 * Wraps a FileWatcher in a set of editable settings and relays each file path the watcher reports
 * as an event that also carries this monitor. Each setter raises PropertyChanged and sets IsDirty,
 * but only when the value really changes. Start copies IgnoredExtensions into the watcher and then
 * starts it on Path, with Delete as the action for files already present. Settings changed after
 * Start reach the watcher only when Start is called again.
 */
using System.ComponentModel;
using Telranor.eNet.Messenger.Forwarding;

namespace Telranor.eNet.Messenger
{
  public class FolderMonitor : INotifyPropertyChanged
  {
    public delegate void OnMonitorDetectedFileHandler(FolderMonitor folderMonitor, string path);
    /// <summary>
    /// Raised from the watcher callback; with no subscriber attached, detected paths are simply
    /// dropped.
    /// </summary>
    public event OnMonitorDetectedFileHandler OnDetectedFlie;

    public event PropertyChangedEventHandler PropertyChanged;
    private void NotifyPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
    
    /// <summary>
    /// Only ever set to true inside this class, so the caller must reset it, for example after
    /// persisting the settings.
    /// </summary>
    public bool IsDirty { get; set; }

    private bool _enabled = true;
    public bool Enabled
    {
      get => _enabled;
      set
      {
        // Assigning the current value again raises no notification and leaves IsDirty as it was;
        // every setter below follows the same pattern.
        if (_enabled != value)
        {
          _enabled = value;
          NotifyPropertyChanged("Enabled");
          IsDirty = true;
        }
      }
    }

    private string _title = "";
    public string Title
    {
      get => _title;
      set
      {
        if (_title != value)
        {
          _title = value;
          NotifyPropertyChanged("Title");
          IsDirty = true;
        }
      }
    }

    private string _path = "";
    public string Path
    {
      get => _path;
      set
      {
        if (_path != value)
        {
          _path = value;
          NotifyPropertyChanged("Path");
          IsDirty = true;
        }
      }
    }

    private string _ignoredExtensions = "";
    public string IgnoredExtensions
    {
      get => _ignoredExtensions;
      set
      {
        if (_ignoredExtensions != value)
        {
          _ignoredExtensions = value;
          NotifyPropertyChanged("IgnoredExtensions");
          IsDirty = true;
        }
      }
    }

    private string _quickMessageTitle = "";
    public string QuickMessageTitle
    {
      get => _quickMessageTitle;
      set
      {
        if (_quickMessageTitle != value)
        {
          _quickMessageTitle = value;
          NotifyPropertyChanged("QuickMessageTitle");
          IsDirty = true;
        }
      }
    }

    private string _caseTemplateGuid = "";
    public string CaseTemplateGuid
    {
      get => _caseTemplateGuid;
      set
      {
        if (_caseTemplateGuid != value)
        {
          _caseTemplateGuid = value;
          NotifyPropertyChanged("CaseTemplateGuid");
          IsDirty = true;
        }
      }
    }

    private FolderMonitorRoutingMode _routingMode = FolderMonitorRoutingMode.AutoForward;
    public FolderMonitorRoutingMode RoutingMode
    {
      get => _routingMode;
      set
      {
        if (_routingMode != value)
        {
          _routingMode = value;
          NotifyPropertyChanged("RoutingMode");
          IsDirty = true;
        }
      }
    }

    private string _startArguments = "";
    public string StartArguments
    {
      get => _startArguments;
      set
      {
        if (_startArguments != value)
        {
          _startArguments = value;
          NotifyPropertyChanged("StartArguments");
          IsDirty = true;
        }
      }
    }

    /// <summary>
    /// Created once in the constructor with the "*.*" pattern, subscribed there, and then reused by
    /// every Start and Stop.
    /// </summary>
    private readonly FileWatcher _fileWatcher;

    public FolderMonitor()
    {
      _fileWatcher = new FileWatcher("*.*");
      _fileWatcher.OnDetectedFile += FileWatcherOnOnDetectedFile;
    }

    public bool Start()
    {
      // The ignored list is copied at start time, so later edits to IgnoredExtensions do not
      // affect a running watcher.
      _fileWatcher.IgnoreAndDeleteExtensions = IgnoredExtensions;
      // Reads the backing field directly and returns whatever the watcher reports for the start
      // attempt.
      return _fileWatcher.Start(_path, ExistingFilesAction.Delete);
    }

    public void Stop()
    {
      _fileWatcher.Stop();
    }

    /// <summary>
    /// Adds this monitor as the first argument, so one subscriber can serve several monitors and
    /// still tell them apart.
    /// </summary>
    private void FileWatcherOnOnDetectedFile(string path)
    {
      if(OnDetectedFlie != null)
        OnDetectedFlie(this, path);
    }
  }
}
