/*
 * Wraps one workflow case for data binding. Update copies a chosen set of fields from a Case
 * entity into a private Case copy and turns other fields into display properties such as flags,
 * formatted times and a name. The constructor runs Update once, and later Update calls refresh the
 * same instance, so bound views see only the values that changed. Each bindable property raises
 * PropertyChanged through OnPropertyChanged only when its new value differs from the stored one.
 * Priority, CreatedTime and UpdatedTime are plain properties and raise nothing.
 */
using Telranor.eNet.Workflow.CaseNaming;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;

namespace Telranor.eNet.Workflow;

public class CaseViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// A separate Case owned by this view model. It holds only the fields copied in Update; every
    /// other member keeps whatever value a new Case starts with.
    /// </summary>
    public Case CaseWithoutEvents { get; private set; }

    public int Id { get; private set; }

    public CaseViewModel(Case caseWithoutEvents)
    {
        Id = caseWithoutEvents.Id;

        // Do not keep the reference because it could be replaced at the CaseViewModelCollection.
        CaseWithoutEvents = new Case();

        Update(caseWithoutEvents);
    }

    /// <summary>
    /// Refreshes this instance from an entity; the constructor calls it once and later callers
    /// reuse it. Properties are set one at a time, so a single call can raise several
    /// PropertyChanged notifications, one for each value that actually changed.
    /// </summary>
    public void Update(Case caseWithoutEvents)
    {
        Id = caseWithoutEvents.Id;

        CaseWithoutEvents.Id = caseWithoutEvents.Id;
        CaseWithoutEvents.ClientId = caseWithoutEvents.ClientId;
        CaseWithoutEvents.SequenceNumber = caseWithoutEvents.SequenceNumber;
        CaseWithoutEvents.ServerId = caseWithoutEvents.ServerId;
        CaseWithoutEvents.TemplateId = caseWithoutEvents.TemplateId;
        CaseWithoutEvents.HasUnopenedEvents = caseWithoutEvents.HasUnopenedEvents;
        CaseWithoutEvents.Type = caseWithoutEvents.Type;

        // Only the Closed status sets this flag; every other status reads as open.
        IsClosed = caseWithoutEvents.StatusId == CaseStatusId.Closed;
        HasAttachments = caseWithoutEvents.HasAttachments;

        IsIncoming = caseWithoutEvents.Direction == CaseDirection.Incoming;

        // A null type becomes an empty string.
        Type = caseWithoutEvents.Type ?? "";
        SequenceNumber = $"{caseWithoutEvents.SequenceNumber}";

        // The name is recomputed unless the entity asks to skip it and a name already exists. An
        // empty Name is always filled, so the first Update computes a name even when
        // SkipNameUpdate is set.
        if (string.IsNullOrEmpty(Name) || !caseWithoutEvents.SkipNameUpdate)
        {
            Name = CaseNamePattern.GetDisplayCaseName(caseWithoutEvents);
        }

        // Built as display name followed by the facility name in parentheses. A null part is
        // interpolated as empty text, so only the parentheses remain around whatever is present.
        CreatedBy = $"{caseWithoutEvents.CreatedByDisplayName} ({caseWithoutEvents.CreatedByFacilityName})";
        // ToLocalTime returns a Local value unchanged and treats an Unspecified value as UTC
        // before converting. The text shows the current culture's abbreviated day name,
        // month/day/four-digit year, and the hour on a 24-hour clock without a leading zero,
        // followed by two-digit minutes.
        CreatedTime = caseWithoutEvents.CreatedTime.ToLocalTime();
        CreatedTimeText = CreatedTime.ToString("ddd M/d/yyyy H:mm");
        // If there is no last-update time, UpdatedTime stays null and the text reads N/A.
        UpdatedTime = caseWithoutEvents.LastUpdatedTime?.ToLocalTime();
        UpdatedTimeText = UpdatedTime?.ToString("ddd M/d/yyyy H:mm") ?? "N/A";

        HasUnopenedEvents = caseWithoutEvents.HasUnopenedEvents;
        IsUploaded = caseWithoutEvents.IsUploaded;
        HasUnuploadedEvents = caseWithoutEvents.HasUnuploadedEvents;

        // Exactly one of the three flags is true when Priority is High, Medium or Low; any other
        // value leaves all three false. Priority itself raises no notification, so views that
        // react to changes rely on these flags.
        Priority = caseWithoutEvents.Priority;
        IsHighPriority = Priority == Priority.High;
        IsMediumPriority = Priority == Priority.Medium;
        IsLowPriority = Priority == Priority.Low;
    }

    private bool _isClosed;

    public bool IsClosed
    {
        get
        {
            return _isClosed;
        }
        set
        {
            if (_isClosed != value)
            {
                _isClosed = value;
                OnPropertyChanged();
            }
        }
    }

    public Priority Priority { get; set; }

    private bool _isHighPriority;

    public bool IsHighPriority
    {
        get
        {
            return _isHighPriority;
        }
        set
        {
            if (_isHighPriority != value)
            {
                _isHighPriority = value;
                OnPropertyChanged();
            }
        }
    }

    private bool _isMediumPriority;

    public bool IsMediumPriority
    {
        get
        {
            return _isMediumPriority;
        }
        set
        {
            if (_isMediumPriority != value)
            {
                _isMediumPriority = value;
                OnPropertyChanged();
            }
        }
    }

    private bool _isLowPriority;

    public bool IsLowPriority
    {
        get
        {
            return _isLowPriority;
        }
        set
        {
            if (_isLowPriority != value)
            {
                _isLowPriority = value;
                OnPropertyChanged();
            }
        }
    }

    private bool _hasAttachments;

    public bool HasAttachments
    {
        get
        {
            return _hasAttachments;
        }
        set
        {
            if (_hasAttachments != value)
            {
                _hasAttachments = value;
                OnPropertyChanged();
            }
        }
    }

    private bool _isIncoming;

    public bool IsIncoming
    {
        get
        {
            return _isIncoming;
        }
        set
        {
            if (_isIncoming != value)
            {
                _isIncoming = value;
                OnPropertyChanged();
            }
        }
    }

    private string _type;

    public string Type
    {
        get
        {
            return _type;
        }
        set
        {
            if (_type != value)
            {
                _type = value;
                OnPropertyChanged();
            }
        }
    }

    private string _sequenceNumber;

    public string SequenceNumber
    {
        get
        {
            return _sequenceNumber;
        }
        set
        {
            if (_sequenceNumber != value)
            {
                _sequenceNumber = value;
                OnPropertyChanged();
            }
        }
    }

    private string _name;

    public string Name
    {
        get
        {
            return _name;
        }
        set
        {
            if (_name != value)
            {
                _name = value;
                OnPropertyChanged();
            }
        }
    }

    private string _createdBy;

    public string CreatedBy
    {
        get
        {
            return _createdBy;
        }
        set
        {
            if (_createdBy != value)
            {
                _createdBy = value;
                OnPropertyChanged();
            }
        }
    }

    public DateTime CreatedTime { get; set; }

    private string _createdTimeText;

    public string CreatedTimeText
    {
        get
        {
            return _createdTimeText;
        }
        set
        {
            if (_createdTimeText != value)
            {
                _createdTimeText = value;
                OnPropertyChanged();
            }
        }
    }

    public DateTime? UpdatedTime { get; set; }

    private string _updatedTimeText;

    public string UpdatedTimeText
    {
        get
        {
            return _updatedTimeText;
        }
        set
        {
            if (_updatedTimeText != value)
            {
                _updatedTimeText = value;
                OnPropertyChanged();
            }
        }
    }

    private bool _hasUnopenedEvents;

    public bool HasUnopenedEvents
    {
        get
        {
            return _hasUnopenedEvents;
        }
        set
        {
            if (_hasUnopenedEvents != value)
            {
                _hasUnopenedEvents = value;
                OnPropertyChanged();
            }
        }
    }

    private bool _isUploaded;

    public bool IsUploaded
    {
        get
        {
            return _isUploaded;
        }
        set
        {
            if (_isUploaded != value)
            {
                _isUploaded = value;
                OnPropertyChanged();
            }
        }
    }

    private bool _hasUnuploadedEvents;

    public bool HasUnuploadedEvents
    {
        get
        {
            return _hasUnuploadedEvents;
        }
        set
        {
            if (_hasUnuploadedEvents != value)
            {
                _hasUnuploadedEvents = value;
                OnPropertyChanged();
            }
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Each setter calls this. CallerMemberName fills in the calling property's name, so the
    /// setters pass no string.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
