/*
 * A hidden panel that asks for a number of minutes, prefilled with 60, and on the button click
 * hides itself and passes that number to Start.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace belreren.Controls.Schedule
{
    public class RecordingSchedule : StackPanel
    {
        public event Action<int> Start;

        public RecordingSchedule()
        {
            var minutes = new TextBox { Text = "60" };
            var start = new Button { Content = LanguageManager.Instance.GetLanguageFromCurrentLanguage("RecordingStart_Click", "MenuStrings") };
            start.Click += (s, e) =>
            {
                // Text that is not a whole number, and zero or less, is ignored with the panel
                // left open; "90" hides it and raises Start with 90.
                if (!int.TryParse(minutes.Text, out var value) || value <= 0) return;
                Visibility = Visibility.Collapsed;
                Start?.Invoke(value);
            };
            Children.Add(new TextBlock { Text = LanguageManager.Instance.GetLanguageFromCurrentLanguage("recminutes", "DlgStrings") });
            Children.Add(minutes);
            Children.Add(start);
            Background = Brushes.Black;
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Center;
            Visibility = Visibility.Collapsed;
        }
    }
}
