/*
 * A text block that shows a time as hh:mm:ss at the top right and redraws its text whenever any
 * one of the three parts is set.
 */
using System.Windows;
using System.Windows.Controls;

namespace belreren.Controls.Clock
{
    public class DigitalClock : TextBlock
    {
        private int _hours, _minutes, _seconds;

        public DigitalClock()
        {
            FontSize = 32;
            HorizontalAlignment = HorizontalAlignment.Right;
            VerticalAlignment = VerticalAlignment.Top;
            Margin = new Thickness(0, 45, 30, 0);
        }

        public int Hours { get => _hours; set { _hours = value; ShowTime(); } }
        public int Minutes { get => _minutes; set { _minutes = value; ShowTime(); } }
        public int Seconds { get => _seconds; set { _seconds = value; ShowTime(); } }

        /// <summary>
        /// Each part is padded to two digits, so 7, 5 and 9 show 07:05:09.
        /// </summary>
        private void ShowTime() => Text = $"{_hours:00}:{_minutes:00}:{_seconds:00}";
    }
}
