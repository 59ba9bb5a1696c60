using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telranor.eNet.Workflow.Controls.Chat
{
    /// <summary>
    /// The number of unread chat messages on a round badge; hidden at zero.
    /// </summary>
    public class ChatBadge : UserControl
    {
        private readonly TextBlock _countTextBlock;
        private int _unreadMessageCount;

        public ChatBadge()
        {
            _countTextBlock = new TextBlock
            {
                Foreground = Brushes.White,
                FontWeight = FontWeights.Bold,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            Content = new Border
            {
                Background = Helper.Get<Brush>("BadgeBrush") ?? Brushes.Red,
                CornerRadius = new CornerRadius(10),
                MinWidth = 20,
                Height = 20,
                Padding = new Thickness(4, 0, 4, 0),
                Child = _countTextBlock
            };
            UnreadMessageCount = 0;
        }

        public int UnreadMessageCount
        {
            get => _unreadMessageCount;
            set
            {
                _unreadMessageCount = value;
                _countTextBlock.Text = value.ToString();
                Visibility = value > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
