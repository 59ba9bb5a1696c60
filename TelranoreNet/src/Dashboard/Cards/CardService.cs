/*
 * Builds the card cell template for the dashboard grid as a XAML string from the server's
 * DashboardConfig and installs it as the grid's first column. GetCardTemplateXaml lays out a
 * two-row grid with one grid column per configured Column: row 0 holds headers and row 1 holds
 * values. Each helper emits the markup for one column at a given index, so that index must match
 * the ColumnDefinition order. Bindings in the markup resolve against each row's data item, not
 * against the config.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using Telranor.eNet.Dashboard.Dtos;
using Telranor.eNet.Dashboard.ViewModels;

namespace Telranor.eNet.Dashboard.Cards
{
    public class CardService
    {
	    /// <summary>
	    /// Alternative layout JSON. Json.NET accepts the single-quoted strings, and keys match
	    /// Column properties regardless of case, so 'propertyName' fills PropertyName.
	    /// </summary>
	    public static string DefaultDashboardConfigJson1 = @"
        {
            'noCardsText': 'No Cases',
            'columns': [
                {
                    'propertyName': 'AgencyEms',
                    'label': 'EMS',
                    'width': '*',
                    'squeeze': true ,
                },
                {
                    'propertyName': 'AgencyUnitNumber',
                    'label': 'Unit'
                },
                {
                    'propertyName': 'PatientAge',
                    'label': 'Age'
                },
                {
                    'propertyName': 'PatientSex',
                    'label': 'Sex'
                },
                {
                    'propertyName': 'ChiefComplaintPrimary',
                    'label': 'Chief Complaint',
                    'width': '*',
                    'squeeze': true 
                },
                {
                    'propertyName': 'AgencyEta',
                    'label': 'ETA'
                },
                {
                    'propertyName': 'AssignRoomRoomNumber',
                    'label': 'Room'
                }
            ]
        }";

	    /// <summary>
	    /// Settings left out keep Column's constructor defaults. PodName and RoomNumber are
	    /// therefore Auto width and case-only, while EtaText and AmbulanceName also show on message
	    /// cards. AmbulanceName spans three columns there.
	    /// </summary>
	    public static string DefaultDashboardConfigJson = @"
        {
            'columns': [
                {
                    'propertyName': 'EtaText',
                    'label': 'ETA [m]',
                    'isCaseOnly': false
                },
                {
                    'propertyName': 'AmbulanceName',
                    'label': 'Ambulance',
                    'width': '*',
                    'isCaseOnly': false,
                    'squeeze': true,
                    'messageColumnSpan': 3
                },
                {
                    'propertyName': 'PodName',
                    'label': 'Pod'
                },
                {
                    'propertyName': 'RoomNumber',
                    'label': 'Room #'
                }
            ]
        }";

	    /// <summary>
	    /// DashboardConfig is read from this service on every SetCardDataGridColumn call, so the
	    /// template reflects the config it holds at that moment.
	    /// </summary>
	    private readonly ServerSettingsService _serverSettingsService;

	    public CardService(ServerSettingsService serverSettingsService)
	    {
		    _serverSettingsService = serverSettingsService;
	    }

	    /// <summary>
	    /// Replaces only the grid's first column with a star-width template column built from the
	    /// current config; later columns stay in place.
	    /// </summary>
	    public void SetCardDataGridColumn(DataGrid cardDataGrid)
        {
            var cardDataGridTemplateColumn = new DataGridTemplateColumn
            {
                Width = new DataGridLength(1, DataGridLengthUnitType.Star)
            };

            // XamlReader.Parse throws on malformed markup. Labels and property names go into
            // single-quoted attributes unescaped, so a value containing an apostrophe or angle
            // bracket breaks parsing. The converters and SmallCapsTextBlockStyle used as
            // StaticResource are not defined in the template and must be found in resources where
            // the grid uses it.
            var cardDataTemplate = (DataTemplate)XamlReader.Parse(GetCardTemplateXaml(_serverSettingsService.DashboardConfig));

            cardDataGridTemplateColumn.CellTemplate = cardDataTemplate;

            // Removing before inserting keeps the column count the same, so repeated calls don't
            // stack template columns.
            if (cardDataGrid.Columns.Count > 0)
            {
                cardDataGrid.Columns.RemoveAt(0);
            }
            cardDataGrid.Columns.Insert(0, cardDataGridTemplateColumn);

        }

        /// <summary>
        /// Draw order follows markup order: priority rectangle, headers, content background,
        /// separators, then values on top. The priority rectangle fills both rows. The background
        /// rectangle in row 1 is inset by 5 on the left, right and bottom, so the priority color
        /// shows as a header band and a frame around the content.
        /// </summary>
        private string GetCardTemplateXaml(DashboardConfig card)
        {
			// convert '  to "  for c# compatibility
	        var cardXaml = new StringBuilder();
	        cardXaml.AppendLine(@"<DataTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'")
		        .AppendLine(@"              xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'")
		        .AppendLine(@"              x:Key='CardTemplate'>")
		        .AppendLine(@"   <Grid ShowGridLines='False'>")
		        .AppendLine(@"      <Grid.RowDefinitions>")
		        .AppendLine(@"         <RowDefinition Height='Auto' />")
		        .AppendLine(@"         <RowDefinition Height='*' />")
		        .AppendLine(@"      </Grid.RowDefinitions>")
		        .AppendLine(@"      <Grid.ColumnDefinitions>");

	        // Config column i becomes grid column i, in list order.
	        for (var i = 0; i < card.Columns.Count; i++)
	        {
		        cardXaml.AppendLine(GetColumnDefinitionXaml(i, card.Columns[i]));
	        }

	        cardXaml.AppendLine(@"      </Grid.ColumnDefinitions>");

			// Material indicator
			cardXaml.AppendLine($@"      <Rectangle Grid.Row='0' Grid.Column='0' Grid.RowSpan='2' Grid.ColumnSpan='{card.Columns.Count}' RadiusX='5' RadiusY='5' Fill='{{Binding Priority, Converter={{StaticResource _priorityToBrushConverter}}}}' />");

	        for (var i = 0; i < card.Columns.Count; i++)
	        {
		        cardXaml.AppendLine(GetColumnXaml(i, card.Columns[i]));
	        }

			// Background rectangle
	        cardXaml.AppendLine($@"      <Rectangle Grid.Row='1' Grid.Column='0' Grid.ColumnSpan='{card.Columns.Count}' RadiusX='5' RadiusY='5' Margin='5,0,5,5'>")
		        .AppendLine(@"         <Rectangle.Style>")
		        .AppendLine(@"            <Style x:Name='ButtonVisibility'>")
		        .AppendLine(@"               <Setter Property='Rectangle.Fill' Value=""{Binding ContentBackgroundColor, Converter={StaticResource _colorStringToBrushConverter}, ConverterParameter='ButtonBrush'}""/>")
		        .AppendLine(@"               <Style.Triggers>")
		        .AppendLine(@"                  <DataTrigger Binding='{Binding RelativeSource={RelativeSource AncestorType={x:Type DataGridRow}}, Path=IsSelected}' Value='True'>")
		        .AppendLine(@"                     <Setter Property='Rectangle.Fill' Value=""{Binding HighlightColor, Converter={StaticResource _colorStringToBrushConverter}, ConverterParameter='SelectedItemBackgroundBrush'}""/>")
		        .AppendLine(@"                     <Setter Property='Rectangle.Opacity' Value='{Binding HighlightOpacity}'/>")
		        .AppendLine(@"                  </DataTrigger>")
		        .AppendLine(@"               </Style.Triggers>")
		        .AppendLine(@"            </Style>")
		        .AppendLine(@"         </Rectangle.Style>")
                .AppendLine(@"      </Rectangle>");

            // Starts at 1 because each border draws a 5-wide left line in the priority color,
            // separating a column from the one before it; column 0 has no left neighbor. With four
            // columns, borders go to columns 1, 2 and 3.
            for (var i = 1; i < card.Columns.Count; i++)
            {
	            cardXaml.AppendLine(GetBorderXaml(i, card.Columns[i]));
            }

            // Card Values
	        for (var i = 0; i < card.Columns.Count; i++)
	        {
		        cardXaml.AppendLine(GetTextBlockXaml(i, card.Columns[i]));
	        }
            
            cardXaml.AppendLine(@"   </Grid>")
            	        
				        .AppendLine(@"</DataTemplate>");

            return cardXaml.ToString();
        }

        /// <summary>
        /// The width string is used as given, so '*' yields a star column. For index 2 with Auto
        /// the result is &lt;ColumnDefinition Width='Auto' SharedSizeGroup='Group2' MinWidth='100'
        /// /&gt;. Shared sizing only takes effect under an ancestor with Grid.IsSharedSizeScope
        /// set.
        /// </summary>
        private string GetColumnDefinitionXaml(int index, Column column)
        {
	        // Columns you would like to resize together (so headers line up) should be named the same (e.g. Group1)
	        var builder = new StringBuilder();
	        builder.Append("         <ColumnDefinition Width='" + column.Width + "'");
	        if (column.Width == "Auto")
	        {
		        // Only columns with "Auto" width can go in the shared size group
		        builder.Append(@" SharedSizeGroup='Group" + index + @"' MinWidth='100'");
	        }
	        builder.Append(" />");


	        return builder.ToString();
        }

        private string GetColumnXaml(int index, Column column)
        {
	        // Column header containing property name
	        var builder = new StringBuilder();
			builder.Append($"      <TextBlock Grid.Row='0' Grid.Column='{index}' Grid.ColumnSpan='1' Text='{column.Label}' Style='{{StaticResource SmallCapsTextBlockStyle}}' Foreground='{{Binding HeaderFontColor}}' FontFamily='{{Binding HeaderFontFamily}}' FontWeight='{{Binding HeaderFontWeight}}' FontSize='{{Binding HeaderFontSize}}' HorizontalAlignment='Center' VerticalAlignment='Center' Margin='5'");	// Margin left and right to keep the text from touching the border, which looks to close and is distracting
	        // Case-only headers tie Visibility to the item's IsCaseCard through
	        // _booleanToVisibilityConverter.
	        if (column.IsCaseOnly)
	        {
		        builder.Append(" Visibility='{Binding IsCaseCard, Converter = { StaticResource _booleanToVisibilityConverter }}'");
	        }
	        builder.Append(" />");

			return builder.ToString();
        }
        
        /// <summary>
        /// Separator for the value row at this column; case-only columns tie its Visibility to
        /// IsCaseCard like their header.
        /// </summary>
        private string GetBorderXaml(int index, Column column)
        {
	        // Border for cards that come up with multiple border color option (line behind every other column)
	        var builder = new StringBuilder();
	        builder.Append($"      <Border Grid.Row='1' Grid.Column='{index}' BorderBrush='{{Binding Priority, Converter={{StaticResource _priorityToBrushConverter}}}}' BorderThickness='5,0,0,0'");
	        if (column.IsCaseOnly)
	        {
		        builder.Append(" Visibility='{Binding IsCaseCard, Converter = { StaticResource _booleanToVisibilityConverter }}'");
	        }

	        builder.Append(" />");
	        

	        return builder.ToString();
        }

        /// <summary>
        /// The value cell binds to DynamicProperties[key], with the key from GetColumnPropertyName;
        /// PodName yields Text='{Binding DynamicProperties[PodName]}'.
        /// </summary>
        private string GetTextBlockXaml(int index, Column column)
        {
	        var builder = new StringBuilder();
	        // StretchDirection DownOnly shrinks text that is too wide for the cell but never
	        // enlarges it. This branch adds no IsCaseOnly visibility.
	        if (column.Squeeze) // always a Viewbox
	        {
		        // Grid.ColumnSpan is set in the style, not on the element, because a local value
		        // would outrank the trigger. The trigger widens the span to MessageColumnSpan when
		        // IsCaseCard is False: AmbulanceName at column 1 with span 3 covers columns 1 to 3
		        // on message cards.
		        builder.AppendLine($@"      <Viewbox Grid.Row='1' Grid.Column='{index}' StretchDirection='DownOnly' Stretch='Fill'>")
			        .AppendLine(@"          <Viewbox.Style>")
			        .AppendLine(@"             <Style TargetType='Viewbox'>")
			        .AppendLine(@"                <Setter Property='Grid.ColumnSpan' Value='1' />")
			        .AppendLine(@"                <Style.Triggers>")
			        .AppendLine(@"                   <DataTrigger Binding='{Binding IsCaseCard}' Value='False'>")
			        .AppendLine($@"                      <Setter Property='Grid.ColumnSpan' Value='{column.MessageColumnSpan}' />")
			        .AppendLine(@"                   </DataTrigger>")
			        .AppendLine(@"                </Style.Triggers>")
			        .AppendLine(@"             </Style>")
		            .AppendLine(@"         </Viewbox.Style>")
		            .AppendLine(@"         <TextBlock Text='{Binding DynamicProperties[" + GetColumnPropertyName(column) + @"]}' TextTrimming='CharacterEllipsis' TextWrapping='Wrap' Style='{StaticResource SmallCapsTextBlockStyle}' FontFamily='{Binding ContentFontFamily}' FontWeight='{Binding ContentFontWeight}' FontSize='{Binding ContentFontSize}' HorizontalAlignment='Center' VerticalAlignment='Center' Margin='10'>");

		        AppendForegroundDefinition(builder)
			        .AppendLine(@"         </TextBlock>")
			        .AppendLine(@"      </Viewbox>");
	        }
	        else
	        {
		        // The opening tag ends with '>' rather than '/>' because the Foreground property
		        // element goes inside it.
		        builder.Append($@"      <TextBlock Grid.Row='1' Grid.Column='{index}' Text='{{Binding DynamicProperties[{GetColumnPropertyName(column)}]}}' Style='{{StaticResource SmallCapsTextBlockStyle}}' FontFamily='{{Binding ContentFontFamily}}' FontWeight='{{Binding ContentFontWeight}}' FontSize='{{Binding ContentFontSize}}' HorizontalAlignment='Center' VerticalAlignment='Center' Margin='10'");
		        if (column.IsCaseOnly)
		        {
			        builder.Append(@" Visibility='{Binding IsCaseCard, Converter = { StaticResource _booleanToVisibilityConverter }}'");
		        }

		        builder.AppendLine(@">");

		        AppendForegroundDefinition(builder)
			        .AppendLine(@"</TextBlock>");
	        }

	        return builder.ToString();
        }

        /// <summary>
        /// Returns the same builder for chaining. The MultiBinding passes its three values to the
        /// converter as an array in this order, so reordering them changes what the converter gets
        /// at each position.
        /// </summary>
        private StringBuilder AppendForegroundDefinition(StringBuilder builder)
        {
	        return builder.AppendLine(@"<TextBlock.Foreground>")
		        .AppendLine(@"   <MultiBinding Converter='{StaticResource _priorityToBrushWithFallbackConverter}'>")
		        .AppendLine(@"      <Binding Path='IsContentFontColorDeterminedByPriority' />")
		        .AppendLine(@"      <Binding Path='Priority' />")
		        .AppendLine(@"      <Binding Path='ContentFontColor' />")
		        .AppendLine(@"   </MultiBinding>")
		        .AppendLine(@"</TextBlock.Foreground>");
        }

        /// <summary>
        /// ETA columns use the minutes key: PropertyName Arrival gives Arrival_EtaInMinutes.
        /// Otherwise everything from the first '.Substring(' on is cut, so
        /// ChiefComplaint.Substring(0,20) gives ChiefComplaint, and the substring itself is not
        /// applied.
        /// </summary>
        private string GetColumnPropertyName(Column column)
        {
	        if (column.IsEta)
	        {
		        return column.GetEtaInMinutesPropertyName();
	        }

	        if (column.PropertyName.Contains(".Substring("))
		        return column.PropertyName.Substring(0, column.PropertyName.IndexOf(".Substring("));
	        
	        return column.PropertyName;
        }
	}
}
