/*
 * Entry point and setup: runs the main window, fills shared resources (three empty collection view
 * sources, fade storyboards, icon geometries), saves settings on exit, and logs unhandled
 * UI-thread exceptions instead of letting them end the program.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace belreren
{
    public class App : Application
    {
        /// <summary>
        /// WPF needs the UI thread to be a single-threaded apartment, hence the attribute on Main.
        /// </summary>
        [STAThread]
        public static void Main() => new App().Run(new MainWindow());

        public App()
        {
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            Resources["LiveCollectionViewSource"] = new CollectionViewSource();
            Resources["VodCollectionViewSource"] = new CollectionViewSource();
            Resources["SeriesCollectionViewSource"] = new CollectionViewSource();
            Resources["FadeIn"] = Fade(0, 0, 0.5, 1);
            Resources["FadeOut"] = Fade(0.5, 0);
            // Notification fade: opacity 0 at 0 s, 1 at 0.3 s, held at 1 until 3 s, then 0 at 3.5
            // s; the user-info variant holds until 6 s.
            Resources["FadeInNtf"] = Fade(0, 0, 0.3, 1, 3, 1, 3.5, 0);
            Resources["FadeInNtfOnUserInfo"] = Fade(0, 0, 0.3, 1, 6, 1, 6.5, 0);
            Resources["ViewRefreshPath"] = Geometry.Parse("M12,2 A10,10 0 1 0 22,12 M12,2 L16,0 M12,2 L16,5");
            Resources["CheckPath"] = Geometry.Parse("M2,12 L9,19 L22,4");
            Resources["ShowListPath"] = Geometry.Parse("M10,0 L0,10 L10,20");
            Resources["RecPath"] = Geometry.Parse("M0,8 A8,8 0 1 0 16,8 A8,8 0 1 0 0,8");
            Resources["RepeatOffPath"] = Geometry.Parse("M2,10 L18,10");
            Resources["RepeatOnePath"] = Geometry.Parse("M2,10 A8,8 0 1 1 18,10 M10,6 L10,14");
            Resources["RepeatAllPath"] = Geometry.Parse("M2,10 A8,8 0 1 1 18,10 L14,6 M18,10 L22,6");
            Exit += (s, e) => belreren.MainWindow.ConfigMng.Instance.Save();
            DispatcherUnhandledException += (s, e) =>
            {
                belreren.MainWindow.Log.Write("Unhandled: " + e.Exception);
                // Marking it handled keeps the dispatcher running once the exception is logged.
                e.Handled = true;
            };
        }

        /// <summary>
        /// Reads frames as (seconds, opacity) pairs, one linear key frame per pair; no target
        /// element is set, so the storyboard acts on the element it is begun on.
        /// </summary>
        private static Storyboard Fade(params double[] frames)
        {
            var animation = new DoubleAnimationUsingKeyFrames();
            for (var i = 0; i < frames.Length; i += 2)
            {
                animation.KeyFrames.Add(new LinearDoubleKeyFrame(frames[i + 1], KeyTime.FromTimeSpan(TimeSpan.FromSeconds(frames[i]))));
            }
            Storyboard.SetTargetProperty(animation, new PropertyPath(UIElement.OpacityProperty));
            return new Storyboard { Children = { animation } };
        }
    }
}
