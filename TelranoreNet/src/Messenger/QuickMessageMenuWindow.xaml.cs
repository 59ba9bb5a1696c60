/*
 * Pop-up menu that lays the enabled, non-hidden quick messages out as a grid of buttons and
 * reports the one clicked. On load it measures how many cells fit between the pop-up's position
 * and the main window's bottom-right edge, then assigns Row and Column to each shown quick message
 * column by column. A click raises OnQuickMessageClicked and fades the window out.
 */
using Telranor.eNet.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Telranor.eNet.Messenger
{
    /// <summary>
    /// Interaction logic for QuickMessageMenuWindow.xaml
    /// </summary>
    public partial class QuickMessageMenuWindow : PopupBaseWindow
    {
        private int _maxRowCount;
        private int _maxColumnCount;
        /// <summary>
        /// Upper limits on the grid, however much space is free.
        /// </summary>
        private const int MAX_ROW_COUNT = 20;
        private const int MAX_COLUMN_COUNT = 8;

        public delegate void QuickMessageClickedHanlder(QuickMessage quickMessage);

        public event QuickMessageClickedHanlder OnQuickMessageClicked;

        public ObservableCollection<QuickMessage> QuickMessages
        {
            get { return _quickMessages; }
        }
        /// <summary>
        /// Bound by the items control and refilled on each load.
        /// </summary>
        private ObservableCollection<QuickMessage> _quickMessages = new ObservableCollection<QuickMessage>();

        public QuickMessageMenuWindow()
        {
            InitializeComponent();

            _quickMessageItemsControl.DataContext = this;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Must run first, because PopulateQuickMessages stops on the limits computed here.
            CalculateMaximumRowsAndColumns();

            PopulateQuickMessages(Globals.QuickMessageSettings.QuickMessages);
        }

        void CalculateMaximumRowsAndColumns()
        {
            double applicationLeft, applicationTop;

            // When maximized, Left and Top report the restore position, so the actual screen
            // position is read from private WPF Window fields by reflection.
            if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
            {
                applicationLeft = (double)typeof(Window).GetField("_actualLeft", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Application.Current.MainWindow);
                applicationTop = (double)typeof(Window).GetField("_actualTop", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Application.Current.MainWindow);
            }
            else
            {
                applicationLeft = Application.Current.MainWindow.Left;
                applicationTop = Application.Current.MainWindow.Top;
            }

            Rect applicationBounds = new Rect(
                applicationLeft,
                applicationTop,
                Application.Current.MainWindow.ActualWidth,
                Application.Current.MainWindow.ActualHeight);

            // The window's own size at this point is taken as the size of one cell, measured while
            // _dummyButton is still visible.
            Size quickMessageSize = new Size(ActualWidth, ActualHeight);

            // Calculate the max number of rows
            double y = Position.Y - applicationBounds.Top;
            // Example: main window top 0 and height 800, pop-up at Y 200, cell height 40 gives
            // (800-200)/40 = 15 rows.
            _maxRowCount = (int)((applicationBounds.Height - y) / quickMessageSize.Height);

            if (_maxRowCount > MAX_ROW_COUNT)
            {
                _maxRowCount = MAX_ROW_COUNT;
            }

            // Calculate the max number of columns
            double x = Position.X - applicationBounds.Left;
            _maxColumnCount = (int)((applicationBounds.Width - x) / quickMessageSize.Width);

            if (_maxColumnCount > MAX_COLUMN_COUNT)
            {
                _maxColumnCount = MAX_COLUMN_COUNT;
            }

            // Hidden only after measuring, so it does not show beside the real buttons.
            _dummyButton.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Fills the grid column by column and writes Row and Column back into the QuickMessage
        /// objects taken from the shared settings. Example: with 3 rows and 2 columns, shown items
        /// 1-3 fill column 0, items 4-6 fill column 1, and the loop then returns, so later items
        /// are not shown.
        /// </summary>
        private void PopulateQuickMessages(List<QuickMessage> quickMessages)
        {
            _quickMessages.Clear();

            int row = 0, column = 0;
            foreach (QuickMessage quickMessage in quickMessages)
            {
                if (quickMessage.Enabled == true && !quickMessage.IsHidden)
                {
                    quickMessage.Row = row++;
                    quickMessage.Column = column;

                    _quickMessages.Add(quickMessage);

                    if (row == _maxRowCount)
                    {
                        row = 0;
                        column += 1;

                        if (column >= _maxColumnCount)
                        {
                            return;
                        }
                    }
                }
            }
        }

        private void _quickMessageButton_Click(object sender, RoutedEventArgs e)
        {
            // Each button's Tag carries its QuickMessage.
            Button quickMessageButton = (Button)sender;
            QuickMessage quickMessage = (QuickMessage)quickMessageButton.Tag;

            if (OnQuickMessageClicked != null)
            {
                OnQuickMessageClicked(quickMessage);
            }

            FadeOutWindow();
        }
    }
}
