/*
 * Pairs a Template entity with an optional display name and start arguments for one menu button.
 * It also holds the grid Row and Column where the button is placed, and those two values notify
 * bound views when they change.
 */
using Telranor.eNet.Workflow.Database.Entities;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Telranor.eNet.Workflow;

public class TemplateViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Falls back to the entity's own name when DisplayName is null or empty. Name raises no change
    /// notification, so a later change to DisplayName is not announced to bound views.
    /// </summary>
    public string Name
    {
        get
        {
            if (string.IsNullOrEmpty(DisplayName))
            {
                return TemplateEntity.Name;
            }

            return DisplayName;
        }
    }
    
    public Template TemplateEntity { get; }
    public string DisplayName { get; set; }
    public string StartArguments { get; set; }
    
    public TemplateViewModel(Template templateEntity)
    {
        TemplateEntity = templateEntity;
    }
    
    private int _row;

    /// <summary>
    /// Only Row and Column raise PropertyChanged, and only when the value actually differs.
    /// </summary>
    public int Row
    {
        get
        {
            return _row;
        }
        set
        {
            if (_row != value)
            {
                _row = value;
                OnPropertyChanged();
            }
        }
    }

    private int _column;

    public int Column
    {
        get
        {
            return _column;
        }
        set
        {
            if (_column != value)
            {
                _column = value;
                OnPropertyChanged();
            }
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
