/*
 * Shows a popup grid of template buttons, laid out column by column within the space the main
 * window leaves beyond the popup's position. On load, the window measures how many rows and
 * columns fit, copies the given template view models and gives each a row and a column. Clicking a
 * button raises OnTemplateClicked with the template entity and its start arguments, then fades the
 * popup out.
 */
using Telranor.eNet.Windows;
using Telranor.eNet.Workflow.Database.Entities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Reflection;

namespace Telranor.eNet.Workflow;

/// <summary>
/// Interaction logic for TemplateMenuWindow.xaml
/// </summary>
public partial class TemplateMenuWindow : PopupBaseWindow
{
    /// <summary>
    /// Handlers return the opened CaseWindow; the click handler here ignores that return value.
    /// </summary>
    public delegate CaseWindow TemplateClickedHanlder(Template templateEntity, string startArguments = null);

    public event TemplateClickedHanlder OnTemplateClicked;

    private readonly List<TemplateViewModel> _templates;
    public ObservableCollection<TemplateViewModel> TemplateViewModels => _templateViewModels;

    private ObservableCollection<TemplateViewModel> _templateViewModels = new ObservableCollection<TemplateViewModel>();

    private const int MAX_ROW_COUNT = 20;
    private const int MAX_COLUMN_COUNT = 8;

    private int _maxRowCount;
    private int _maxColumnCount;

    public TemplateMenuWindow(List<TemplateViewModel> templates)
    {
        _templates = templates;
        InitializeComponent();
        _caseTemplateItemsControl.DataContext = this;
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        CalculateMaximumRowsAndColumns();
        PopulateTemplates(CreateTemplateViewModelList(_templates));
    }

    /// <summary>
    /// Copies are made so that the Row and Column values set during layout change only this
    /// window's items and not the caller's list. A null list yields no templates.
    /// </summary>
    private List<TemplateViewModel> CreateTemplateViewModelList(List<TemplateViewModel> templates)
    {
        var result = new List<TemplateViewModel>();

        if (templates != null)
        {
            foreach (var item in templates)
            {
                result.Add(new TemplateViewModel(item.TemplateEntity) { DisplayName = item.DisplayName, StartArguments = item.StartArguments });
            }
        }

        return result;
    }

    /// <summary>
    /// The window's current ActualWidth and ActualHeight are taken as the size of one button, and
    /// the dummy button is collapsed only after they are read. Rows are fitted into the main
    /// window's height below the popup's Y position, and columns into its width to the right of X.
    /// For example, a 900-high main window at top 0, Position.Y 300 and a 50-high button give
    /// (900-300)/50 = 12 rows. Results are truncated and capped at 20 rows and 8 columns.
    /// </summary>
    private void CalculateMaximumRowsAndColumns()
    {
        double x = 0, y = 0;

        if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
        {
            // Use reflection to call Window's private _actualTop/_actualLeft field to get the true top and left as 
            // Top and Left return NaN when maximized.
            x = (double)typeof(Window).GetField("_actualLeft", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Application.Current.MainWindow);
            y = (double)typeof(Window).GetField("_actualTop", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Application.Current.MainWindow);
        }
        else
        {
            x = Application.Current.MainWindow.Left;
            y = Application.Current.MainWindow.Top;
        }

        var outsideWindowRectangle = new Rect(x, y, Application.Current.MainWindow.ActualWidth, Application.Current.MainWindow.ActualHeight);

        var buttonWidth = new Size(ActualWidth, ActualHeight);

        double heightSpace = Position.Y - outsideWindowRectangle.Top;
        _maxRowCount = (int)((outsideWindowRectangle.Height - heightSpace) / buttonWidth.Height);

        if (_maxRowCount > MAX_ROW_COUNT)
        {
            _maxRowCount = MAX_ROW_COUNT;
        }

        double widthSpace = Position.X - outsideWindowRectangle.Left;
        _maxColumnCount = (int)((outsideWindowRectangle.Width - widthSpace) / buttonWidth.Width);

        if (_maxColumnCount > MAX_COLUMN_COUNT)
        {
            _maxColumnCount = MAX_COLUMN_COUNT;
        }

        _dummyButton.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Rows fill first, then layout wraps to the next column. Once every column is full the loop
    /// stops, and any remaining templates are not shown. With 12 rows and 7 columns, 30 templates
    /// fill columns 0 and 1 and rows 0 to 5 of column 2, and at most 84 templates appear.
    /// </summary>
    private void PopulateTemplates(List<TemplateViewModel> templateViewModels)
    {
        TemplateViewModels.Clear();

        int currentRow = 0, currentColumn = 0;

        foreach (TemplateViewModel templateViewModel in templateViewModels)
        {
            templateViewModel.Row = currentRow++;
            templateViewModel.Column = currentColumn;

            _templateViewModels.Add(templateViewModel);

            if (currentRow == _maxRowCount)
            {
                // Wrap to next column.
                currentRow = 0;
                currentColumn++;

                if (currentColumn >= _maxColumnCount)
                {
                    break;
                }
            }
        }
    }

    private void _templateButton_Click(object sender, RoutedEventArgs e)
    {
        // Each button's Tag carries the TemplateViewModel it was built for.
        var templateViewModel = (TemplateViewModel)((System.Windows.Controls.Button)sender).Tag;

        OnTemplateClicked?.Invoke(templateViewModel.TemplateEntity, templateViewModel.StartArguments);

        FadeOutWindow();
    }
}
