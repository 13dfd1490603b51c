/*
 * A 60 by 6 indeterminate progress bar that starts collapsed.
 */
using System.Windows;
using System.Windows.Controls;

namespace libthemes.Controls.Loaders
{
    public class LoadingIndicator : ProgressBar
    {
        public LoadingIndicator()
        {
            IsIndeterminate = true;
            Width = 60;
            Height = 6;
            Visibility = Visibility.Collapsed;
        }
    }
}
