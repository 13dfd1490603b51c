/*
 * Guide views: a read-only grid for a channel's guide, hidden until shown and capped at 300 pixels
 * high; a time-table grid with the same settings but no height cap; and a bottom text line bound
 * to NotificationEpgInfo of its data context.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace belreren.Controls.Epg
{
    public class GuideChannelView : DataGrid
    {
        public GuideChannelView()
        {
            IsReadOnly = true;
            MaxHeight = 300;
            Margin = new Thickness(40, 60, 40, 100);
            VerticalAlignment = VerticalAlignment.Top;
            Visibility = Visibility.Collapsed;
        }
    }

    public class TimeTableView : GuideChannelView
    {
        public TimeTableView() => MaxHeight = double.PositiveInfinity;
    }

    public class GuideView : TextBlock
    {
        public GuideView()
        {
            VerticalAlignment = VerticalAlignment.Bottom;
            Margin = new Thickness(20, 0, 0, 90);
            SetBinding(TextProperty, new Binding("NotificationEpgInfo"));
        }
    }
}
