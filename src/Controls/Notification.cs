/*
 * Player overlays: a notification line bound to NotificationMessage of its data context, a hidden
 * keyboard help text, and a hidden panel that downloads a subtitle from a typed address into the
 * temp folder and reports the saved path through Downloaded.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace belreren.Controls.Notification
{
    public class PlayerNotifications : TextBlock
    {
        public PlayerNotifications()
        {
            // Starts fully transparent, so the message stays unseen until its opacity is raised.
            Opacity = 0;
            FontSize = 18;
            Margin = new Thickness(20, 60, 0, 0);
            Background = new SolidColorBrush(Color.FromArgb(160, 0, 0, 0));
            VerticalAlignment = VerticalAlignment.Top;
            HorizontalAlignment = HorizontalAlignment.Left;
            SetBinding(TextProperty, new Binding("NotificationMessage"));
        }
    }

    public class KeyboardControl : TextBlock
    {
        public KeyboardControl()
        {
            // The text is read once, when the control is built; a missing key shows the key
            // itself.
            Text = LanguageManager.Instance.GetLanguageFromCurrentLanguage("keyboard", "DlgStrings");
            Background = Brushes.Black;
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Center;
            Visibility = Visibility.Collapsed;
        }
    }

    public class SubtitleDownloader : StackPanel
    {
        public event Action<string> Downloaded;

        public SubtitleDownloader()
        {
            var address = new TextBox { Width = 400 };
            var info = new TextBlock { Text = LanguageManager.Instance.GetLanguageFromCurrentLanguage("subaddress", "DlgStrings") };
            var download = new Button { Content = LanguageManager.Instance.GetLanguageFromCurrentLanguage("download", "ButtonStrings") };
            download.Click += async (s, e) =>
            {
                try
                {
                    var file = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(address.Text).LocalPath));
                    File.WriteAllBytes(file, await belreren.IptvDataTable.Http.GetByteArrayAsync(address.Text));
                    Visibility = Visibility.Collapsed;
                    // Raised only after the bytes are written, with the full local path.
                    Downloaded?.Invoke(file);
                }
                catch (Exception ex)
                {
                    // Any failure, such as a malformed address, an HTTP error or a write error, is
                    // shown after the localized prefix and the panel stays open.
                    info.Text = LanguageManager.Instance.GetLanguageFromCurrentLanguage("subfailed", "DlgStrings") + ex.Message;
                }
            };
            Children.Add(info);
            Children.Add(address);
            Children.Add(download);
            Background = Brushes.Black;
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Center;
            Visibility = Visibility.Collapsed;
        }
    }
}
