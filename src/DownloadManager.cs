/*
 * A holder for one download dialog: a tool window stacking an info line, a source box, an
 * indeterminate progress bar, a keep-on-top checkbox and stop and cancel buttons, plus a public
 * CompletionStatus flag.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace belreren
{
    public class DownloadManager
    {
        public readonly DownloaderDialog downloaderDialog = new DownloaderDialog();
    }

    public class DownloaderDialog : Window
    {
        public readonly ProgressBar ProgressBar = new ProgressBar { Height = 10, IsIndeterminate = true };
        public readonly CheckBox TopmostCbk = new CheckBox { Content = LanguageManager.Instance.GetLanguageFromCurrentLanguage("topmost", "ButtonStrings") };
        public readonly TextBox TextBoxSource = new TextBox();
        public readonly TextBlock TxtInfo = new TextBlock();
        public readonly Button StopButton = new Button(), CancelButton = new Button();
        public bool CompletionStatus;

        public DownloaderDialog()
        {
            Width = 400;
            SizeToContent = SizeToContent.Height;
            WindowStyle = WindowStyle.ToolWindow;
            // The checkbox drives Topmost directly in both directions.
            TopmostCbk.Checked += (s, e) => Topmost = true;
            TopmostCbk.Unchecked += (s, e) => Topmost = false;
            Content = new StackPanel { Children = { TxtInfo, TextBoxSource, ProgressBar, TopmostCbk, StopButton, CancelButton } };
        }

        // Closing only hides the dialog, so that the page can show it again.
        protected override void OnClosing(CancelEventArgs e)
        {
            // Cancelling is what keeps the window alive; a closed WPF window cannot be shown
            // again.
            e.Cancel = true;
            Hide();
        }
    }
}
