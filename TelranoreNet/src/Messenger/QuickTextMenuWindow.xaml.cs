/*
 * Shows the enabled quick texts from the global settings as a grid of buttons in a popup and
 * reports which one the user clicks. On load it first works out how many items fit between the
 * popup's Position and the right and bottom edges of the main window, capped at 20 rows and 8
 * columns. It then lays the quick texts out column by column within that limit. A click raises
 * OnQuickTextClicked with the chosen QuickText and then fades the popup out.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Telranor.Utilities;
using System.Windows;
using System.Windows.Controls;

namespace Telranor.eNet.Messenger
{
    /// <summary>
    /// Interaction logic for QuickTextMenuWindow.xaml
    /// </summary>
    public partial class QuickTextMenuWindow : Telranor.eNet.Windows.PopupBaseWindow
    {
        public delegate void QuickTextClickedHanlder(QuickText quickText);
        public event QuickTextClickedHanlder OnQuickTextClicked;

        private ObservableCollection<QuickText> _quickTexts = new ObservableCollection<QuickText>();
        public ObservableCollection<QuickText> QuickTexts { get { return _quickTexts; } }

        private int _maxRowCount;
        private int _maxColumnCount;
        private const int MAX_ROW_COUNT = 20;
        private const int MAX_COLUMN_COUNT = 8;

        public QuickTextMenuWindow()
        {
            InitializeComponent();
            // Lets the items control bind to QuickTexts.
            _quickTextItemsControl.DataContext = this;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CalculateMaximumRowsAndColumns();
            PopulateQuickTexts(Globals.QuickTextSettings.QuickTexts);
        }

        private void CalculateMaximumRowsAndColumns()
        {
            // Get main window rectangle, which has the top left corner marked by Left and Top, and the Width and Height.
            double mainWindowActualLeft;
            double mainWindowActualTop;
            if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
            {
                // When the main window is maximized, its Left and Top report the restored
                // position, so the actual on-screen corner is read through reflection from the
                // private Window fields _actualLeft and _actualTop.
                mainWindowActualLeft = (double)(typeof(Window).GetField("_actualLeft", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)).GetValue(Application.Current.MainWindow);
                mainWindowActualTop = (double)(typeof(Window).GetField("_actualTop", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)).GetValue(Application.Current.MainWindow);
            }
            else
            {
                mainWindowActualLeft = Application.Current.MainWindow.Left;
                mainWindowActualTop = Application.Current.MainWindow.Top;
            }
            Rect mainWindowRectangle = new Rect(mainWindowActualLeft, mainWindowActualTop,
                Application.Current.MainWindow.ActualWidth, Application.Current.MainWindow.ActualHeight);
            // The popup's own size at this moment, before the dummy button is collapsed below, is
            // taken as the size of one item.
            Size quickTextItemSize = new Size(ActualWidth, ActualHeight);

            // Calculate max rows
            double deltaY = Position.Y - mainWindowRectangle.Top;
            // Example: a main window 800 high, a popup 200 below its top and an item height of 30
            // give (800 - 200) / 30 = 20 rows; the cast truncates, so a row that only partly fits
            // is dropped.
            _maxRowCount = (int)((mainWindowRectangle.Height - deltaY) / quickTextItemSize.Height);
            if (_maxRowCount > MAX_ROW_COUNT)
            {
                _maxRowCount = MAX_ROW_COUNT;
            }

            // Calculate max columns
            double deltaX = Position.X - mainWindowRectangle.Left;
            _maxColumnCount = (int)((mainWindowRectangle.Width - deltaX) / quickTextItemSize.Width);
            if (_maxColumnCount > MAX_COLUMN_COUNT)
            {
                _maxColumnCount = MAX_COLUMN_COUNT;
            }

            _dummyButton.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void PopulateQuickTexts(List<QuickText> quickTexts)
        {
            _quickTexts.Clear();

            int row = 0;
            int column = 0;
            // Items fill column 0 from top to bottom, then column 1, and so on; disabled items are
            // skipped without taking a slot. Example with 3 rows, 2 columns and seven enabled
            // items: the first six get (row, column) (0,0) to (2,1), then column reaches 2 and the
            // loop stops, so the seventh is not shown. Row and Column are written onto the
            // QuickText objects of the settings list itself.
            foreach (QuickText quickText in quickTexts)
            {
                if (quickText.Enabled)
                {
                    quickText.Row = row++;
                    quickText.Column = column;
                    _quickTexts.Add(quickText);

                    // Check if rows have overflown
                    if (row == _maxRowCount)
                    {
                        row = 0;
                        column++;

                        // Check if columns have overflown
                        if (column >= _maxColumnCount)
                        {
                            break;
                        }
                    }
                }
            }
        }

        private void _quickTextButton_Click(object sender, RoutedEventArgs e)
        {
            // Each button's Tag must hold its QuickText, or this cast throws.
            QuickText quickText = (QuickText)((Button)sender).Tag;

            // Call handler first
            if (OnQuickTextClicked != null)
            {
                OnQuickTextClicked(quickText);
            }

            // Close popup window
            FadeOutWindow();
        }
    }
}
