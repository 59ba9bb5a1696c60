/*
 * A badge user control that shows a new-item count. NewItemCount is a dependency property with a
 * default of 0. HasUnviewedItems is a plain property that reports changes through
 * INotifyPropertyChanged. HasUnviewedItems is recomputed only in the NewItemCount setter, so it
 * tracks the count only when the count is assigned through that property.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Telranor.eNet.Workflow.Controls
{
    public partial class NewItemBadge : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty NewItemCountProperty =
            DependencyProperty.Register(nameof(NewItemCount), typeof(int), typeof(NewItemBadge),
                new PropertyMetadata(0));

        public int NewItemCount
        {
            get => (int)GetValue(NewItemCountProperty);
            set
            {
                SetValue(NewItemCountProperty, value);
                // It is true for any count above 0, so 0 or a negative count clears it.
                HasUnviewedItems = NewItemCount > 0;
            }
        }

        private bool _hasUnviewedItems;

        public bool HasUnviewedItems
        {
            get => _hasUnviewedItems;
            set
            {
                // PropertyChanged fires only on a real change, so repeating the same count raises
                // no notification.
                if (_hasUnviewedItems != value)
                {
                    _hasUnviewedItems = value;
                    OnPropertyChanged();
                }
            }
        }

        public NewItemBadge()
        {
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
