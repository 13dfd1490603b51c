/*
 * The borderless 1024×600 main window: it stores itself in the static Instance before anything
 * else, creates the shared download manager and accounts page, and opens on the player page, which
 * it also keeps in PlayerPage.
 */
using System.Windows;
using belreren.Pages.VideoPlayer;

namespace belreren
{
    public partial class MainWindow : Window
    {
        public static MainWindow Instance;
        public static string ListUrl;
        public static DownloadManager DownloadManager;
        public static AccountInit AccountInit;
        public readonly LocalPlayer PlayerPage;

        public MainWindow()
        {
            Instance = this;
            DownloadManager = new DownloadManager();
            AccountInit = new AccountInit();
            Title = "belreren";
            WindowStyle = WindowStyle.None;
            Width = 1024;
            Height = 600;
            Content = PlayerPage = new LocalPlayer();
        }

        public void Active() => Activate();
    }
}
