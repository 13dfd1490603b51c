/*
 * Runs a media player page whose whole visual tree is built in code by InitializeComponent; the
 * constructor then styles those elements, fills menu, tab and button text by reflecting over the
 * private fields, and starts the timers. Rows picked in the live, VOD, series or favorites grids,
 * and files or addresses that are dropped, opened or pasted, go through OpenRow to PlayAsync.
 * PlayAsync records CurrentEntry, looks up a guide entry for live streams and hands the URL to the
 * mpv host. The host is created only when the video view first loads and is released by Return.
 * Its MediaLoaded and MediaEnded events are moved onto the dispatcher, where they rebuild the
 * track menus and choose the next row by repeat mode. A one-second timer keeps the seek slider and
 * the recording countdown current, and the NotificationMessage setter shows every status message.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using belreren.Controls.Clock;
using belreren.Controls.Epg;
using belreren.Controls.Notification;
using belreren.Controls.Schedule;
using libmpv.Extensions;
using libmpv.Forms;
using libmpv.Host;
using libmpv.Player;
using libthemes.Controls.Loaders;
using libthemes.Interactivity;
using MainWindow = belreren.MainWindow;

namespace belreren.Pages.VideoPlayer
{
    /// <summary>
    /// Interaction logic for LocalPlayer.xaml
    /// </summary>
    public partial class LocalPlayer : System.Windows.Controls.Page, INotifyPropertyChanged
    {
        #region DeclareAndGetSet

        /// <summary>
        /// Raised for NotificationMessage and NotificationEpgInfo, which bindings read because the
        /// constructor sets DataContext to this page.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The order here must match the first ten items of AspectMenu. AspectRatio_Click turns a
        /// clicked item back into an index into this array, and the constructor writes these
        /// strings as those items' headers.
        /// </summary>
        private static readonly string[] AspectRatios = { "-1", "16:9", "4:3", "21:9", "2.35:1", "2.39:1", "1.85:1", "16:10", "5:4", "1:1" };
        /// <summary>
        /// These are resource keys for the repeat icon, indexed by _repeatMode: 0 is off, 1 repeats
        /// one row and 2 repeats all rows. The array's length also sets the cycle length in
        /// RepeatButton_Click.
        /// </summary>
        private static readonly string[] RepeatPaths = { "RepeatOffPath", "RepeatOnePath", "RepeatAllPath" };

        /// <summary>
        /// InitializeComponent creates every control field below. The constructor walks these
        /// private instance fields by reflection, so each field's name is also its language key for
        /// menu, tab and button text.
        /// </summary>
        private Page PlayerPage;
        private Grid ContainerGrid, TopBar, BackGrid, RightPanel, BottomBar, GridResizeGrip, LoadingOnTop;
        private VideoView Videoview;
        private ContextMenu LocalPlayerMenu;
        private MenuItem ItemCopyToClipboard, AspectMenu, MenuRecording, RecStart, AudioTrackMenu, AudioDeviceMenu, VideoTrackMenu, SubTrackMenu, ItemSubDownload;
        private Image LogoImg;
        private TextBlock FullChannelName, AccBlock, AccNameBlock, RecRemaining;
        private Button EpgButton, HideSideBar, ReloadAccountButton, ShowHideUserInfoButton, BackLiveCategory, BackVodCategory, BackSeriesCategory, MuteButton,
            PreviousButton, TogglePlay, NextButton, StopButton, TimeTableButton, RepeatButton, RecButton, EqualizerButton, AlwaysTopIcon, FullscreenButton;
        private System.Windows.Shapes.Path PathShowList, ReloadPathAcc, RepeatPath, RecPath;
        private Border BorderShowList;
        private Thumb LeftSizeGrip;
        private DataGrid LiveDataGrid, VodDataGrid, SeriesDataGrid, FavoriteDataGrid;
        private TabItem LiveTabItem, VodTabItem, SeriesTabItem, FavoriteTabItem;
        private LoadingIndicator RecordingPulse, Buffering;
        private Slider VideoSlider, VolumeSlider, ContrastSlider, BrightnessSlider, SaturationSlider, HueSlider;
        private StackPanel PlayStackPanel;
        private Popup EqualizerPopup;
        private DigitalClock DigClock;
        private PlayerNotifications NotificationPlayerInfo;
        private KeyboardControl KeyboardControlInfo;
        private GuideChannelView EpgViewInfo;
        private TimeTableView EpgTimeTableView;
        private GuideView NotificationsEpgInfo;
        private RecordingSchedule RecSchedule;
        private SubtitleDownloader SubDownloader;
        private CollectionViewSource LiveCollectionViewSource, VodCollectionViewSource, SeriesCollectionViewSource;

        /// <summary>
        /// Stays null until the video view's first Loaded event and again after Return. The timer
        /// tick and the equalizer handlers check for null before they use it.
        /// </summary>
        private MpvPlayerHost _player;
        /// <summary>
        /// Runs only while the digital clock is switched on. Each tick copies the local time into
        /// the clock control.
        /// </summary>
        private readonly DispatcherTimer _clockTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        /// <summary>
        /// Started in the constructor and never stopped here. Once a second it drives the seek
        /// slider and the recording countdown.
        /// </summary>
        private readonly DispatcherTimer _playerTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        /// <summary>
        /// Both storyboards are loaded once and cloned before each Begin, so a Completed handler
        /// attached in HidePlaylist_Click stays on its own copy and doesn't pile up on the shared
        /// one.
        /// </summary>
        private readonly Storyboard _sbOpacityDown, _sbOpacityUpRightArrow;
        /// <summary>
        /// All playlist-panel and show-list margin slides share this 300 ms length.
        /// </summary>
        private readonly Duration _thicknessDuration = new Duration(TimeSpan.FromMilliseconds(300));
        /// <summary>
        /// These strings are read once, at construction, so they keep the language that was active
        /// when the page was created.
        /// </summary>
        private readonly string _playerPlayingString = DlgString("playing"), _playbackFinishedString = DlgString("finished"),
            _playerPlaylistOffString = DlgString("playlistoff"), _repeatAllString = DlgString("repeatall"), _repeatOneString = DlgString("repeatone");
        /// <summary>
        /// TogglePlaylist is true while the right panel is shown. _sliderHeld stops the timer from
        /// moving the seek thumb while the user drags it. The three category flags are true when
        /// their grid lists categories rather than streams.
        /// </summary>
        private bool _resizeInProcess, _sliderHeld, TogglePlaylist = true, IsUserInfoOpen, _liveCategoryView, _vodCategoryView, _seriesCategoryView;
        /// <summary>
        /// _repeatMode cycles 0..2 (see RepeatPaths). _aspectIndex is the last index into
        /// AspectRatios that was sent to the player, and the cycle command steps on from it.
        /// </summary>
        private int _repeatMode, _aspectIndex;
        /// <summary>
        /// The wall-clock time at which PlayerTimer_Tick stops the recording.
        /// </summary>
        private DateTime _recordingEnd;
        /// <summary>
        /// Holds the first guide row that PlayAsync found for the stream being loaded.
        /// OnMediaLoaded shows it, and each new play, stop or reload clears it.
        /// </summary>
        private DataRowView _epgItemTemp;
        private string _notificationMessage, _notificationEpgInfo;

        /// <summary>
        /// The row now playing. Its DataView is the playlist that next, previous and repeat-all
        /// walk through.
        /// </summary>
        public DataRowView CurrentEntry { get; private set; }

        /// <summary>
        /// The setter doesn't compare values, so assigning the same text again still replays the
        /// fade-in and shows the message once more.
        /// </summary>
        public string NotificationMessage
        {
            get => _notificationMessage;
            set { _notificationMessage = value; ShowNotificationMessage(); }
        }

        public string NotificationEpgInfo
        {
            get => _notificationEpgInfo;
            set { _notificationEpgInfo = value; RaisePropertyChanged(nameof(NotificationEpgInfo)); }
        }

        /// <summary>
        /// This property is write-only. It formats a guide row into the bound EPG line. For
        /// example, Start 20:00, End 21:30 and Title "News" give "20:00 - 21:30  News", with two
        /// spaces before the title.
        /// </summary>
        private DataRowView EpgNotification
        {
            set => NotificationEpgInfo = $"{value["Start"]:HH:mm} - {value["End"]:HH:mm}  {value["Title"]}";
        }

        /// <summary>
        /// An alias for the top bar's visibility. It is shown when media loads and collapsed on
        /// reset or reload.
        /// </summary>
        private Visibility MediaLoadedVisibility
        {
            get => TopBar.Visibility;
            set => TopBar.Visibility = value;
        }

        /// <summary>
        /// Each setter stores the flag first and then calls ShowCategory, so the grid's row filter
        /// and the back button always follow the stored value.
        /// </summary>
        public bool LiveCategoryView { get => _liveCategoryView; set => ShowCategory(LiveDataGrid, BackLiveCategory, _liveCategoryView = value); }
        public bool VodCategoryView { get => _vodCategoryView; set => ShowCategory(VodDataGrid, BackVodCategory, _vodCategoryView = value); }
        public bool SeriesCategoryView { get => _seriesCategoryView; set => ShowCategory(SeriesDataGrid, BackSeriesCategory, _seriesCategoryView = value); }

        /// <summary>
        /// These are filter predicates for the CollectionViewSource views. The grid's Tag carries
        /// the category name that was chosen in OpenRow.
        /// </summary>
        private bool LiveListFilter(object item) => IptvDataTable.InView((DataRowView)item, LiveCategoryView, LiveDataGrid.Tag as string);
        private bool VodListFilter(object item) => IptvDataTable.InView((DataRowView)item, VodCategoryView, VodDataGrid.Tag as string);
        private bool SeriesListFilter(object item) => IptvDataTable.InView((DataRowView)item, SeriesCategoryView, SeriesDataGrid.Tag as string);

        /// <summary>
        /// Looks a key up in the DlgStrings section of the current language.
        /// </summary>
        private static string DlgString(string key) => LanguageManager.Instance.GetLanguageFromCurrentLanguage(key, "DlgStrings");

        public LocalPlayer()
        {
            // Must come first, because every control field used below is created inside
            // InitializeComponent.
            InitializeComponent();
            DataContext = this;
            Focusable = true;
            _sbOpacityDown = this.GetStoryboardResource<Storyboard>("FadeOut");
            _sbOpacityUpRightArrow = this.GetStoryboardResource<Storyboard>("FadeIn");
            // Gives text to controls that have none. Menu items with a null Header get the
            // MenuStrings entry named after their field, and buttons with null Content get the
            // ButtonStrings entry. For example, ReloadAccountButton already holds its path as
            // content and is left alone, while AudioTrackMenu gets the "AudioTrackMenu" entry. Tab
            // headers are always set, every path is stroked white and every grid is made
            // read-only.
            foreach (var field in GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
            {
                var value = field.GetValue(this);
                if (value is MenuItem { Header: null } menu) menu.Header = LanguageManager.Instance.GetLanguageFromCurrentLanguage(field.Name, "MenuStrings");
                if (value is TabItem tab) tab.Header = LanguageManager.Instance.GetLanguageFromCurrentLanguage(field.Name, "ButtonStrings");
                if (value is Button { Content: null } button) button.Content = LanguageManager.Instance.GetLanguageFromCurrentLanguage(field.Name, "ButtonStrings");
                if (value is System.Windows.Shapes.Path path) path.Stroke = Brushes.White;
                if (value is DataGrid grid) grid.IsReadOnly = true;
            }
            // Overrides the localized headers of the first ten aspect items with the ratio text.
            // The eleventh item, which cycles the ratio, keeps its localized header.
            for (var ratio = 0; ratio < AspectRatios.Length; ratio++) ((MenuItem)AspectMenu.Items[ratio]).Header = AspectRatios[ratio];

            Background = ContainerGrid.Background = Brushes.Black;
            TextElement.SetForeground(ContainerGrid, Brushes.White);
            // A dark grey at alpha 200 of 255, so the video shows faintly through the bars and the
            // panel.
            TopBar.Background = RightPanel.Background = BottomBar.Background = new SolidColorBrush(Color.FromArgb(200, 20, 20, 20));
            BackGrid.Background = GridResizeGrip.Background = BorderShowList.Background = Brushes.Transparent;
            TopBar.Height = 50;
            GridResizeGrip.Width = GridResizeGrip.Height = 10;
            BottomBar.Height = 70;
            TopBar.VerticalAlignment = AccBlock.VerticalAlignment = HideSideBar.VerticalAlignment = ShowHideUserInfoButton.VerticalAlignment = ReloadAccountButton.VerticalAlignment =
                VideoSlider.VerticalAlignment = RecordingPulse.VerticalAlignment = RecRemaining.VerticalAlignment = VerticalAlignment.Top;
            BottomBar.VerticalAlignment = AccNameBlock.VerticalAlignment = GridResizeGrip.VerticalAlignment = VerticalAlignment.Bottom;
            LogoImg.HorizontalAlignment = LeftSizeGrip.HorizontalAlignment = HideSideBar.HorizontalAlignment = ShowHideUserInfoButton.HorizontalAlignment =
                ReloadAccountButton.HorizontalAlignment = MuteButton.HorizontalAlignment = VolumeSlider.HorizontalAlignment = HorizontalAlignment.Left;
            EpgButton.HorizontalAlignment = AccBlock.HorizontalAlignment = BorderShowList.HorizontalAlignment = RightPanel.HorizontalAlignment = RecordingPulse.HorizontalAlignment =
                RecRemaining.HorizontalAlignment = PlayStackPanel.HorizontalAlignment = GridResizeGrip.HorizontalAlignment = HorizontalAlignment.Right;
            FullChannelName.Margin = VolumeSlider.Margin = ShowHideUserInfoButton.Margin = new Thickness(60, 0, 0, 0);
            ReloadAccountButton.Margin = new Thickness(160, 0, 0, 0);
            ((FrameworkElement)LiveTabItem.Parent).Margin = new Thickness(5, 30, 0, 0);
            ((FrameworkElement)MuteButton.Parent).Margin = new Thickness(0, 30, 0, 0);
            // The 70-pixel bottom margin equals BottomBar.Height, so the panel ends above the
            // controls. BorderShowList_MouseDown animates back to the same thickness.
            RightPanel.Margin = new Thickness(0, 0, 0, 70);
            // The width is restored from the saved setting. LeftSizeGrip_OnDragDelta and
            // LocalPlayer_OnSizeChanged also write to that setting.
            RightPanel.Width = MainWindow.ConfigMng.Instance.PlaylistWidth;
            RightPanel.MinWidth = 150;
            LeftSizeGrip.Width = 5;
            Panel.SetZIndex(AccNameBlock, 1);
            AccBlock.Visibility = AccNameBlock.Visibility = RecRemaining.Visibility = BorderShowList.Visibility = MediaLoadedVisibility = Visibility.Collapsed;
            PathShowList.Data = (Geometry)FindResource("ShowListPath");
            RecPath.Data = (Geometry)FindResource("RecPath");
            RepeatPath.Data = (Geometry)FindResource(RepeatPaths[0]);
            ReloadPathAcc.Data = (Geometry)FindResource("ViewRefreshPath");
            // A click jumps the thumb to the pointer. The seek itself happens on mouse up, in
            // VideoSlider_PreviewMouseUp.
            VideoSlider.IsMoveToPointEnabled = true;
            VolumeSlider.Width = 100;
            VolumeSlider.Maximum = VolumeSlider.Value = 100;
            // This handler is attached only after the starting value is set, so that assignment
            // never reaches _player, which is still null here. Player_Loaded copies the slider's
            // value into the new host.
            VolumeSlider.ValueChanged += (s, e) => _player.Volume = (int)e.NewValue;
            EqualizerPopup.PlacementTarget = EqualizerButton;
            ((Panel)EqualizerPopup.Child).Background = Brushes.Black;
            // A range of -100..100 around 0, which is the neutral value the reset buttons restore
            // and the range mpv uses for these picture properties.
            foreach (var slider in new[] { ContrastSlider, BrightnessSlider, SaturationSlider, HueSlider })
            {
                slider.Minimum = -100;
                slider.Maximum = 100;
                slider.Width = 150;
            }
            // Bound straight to the config table's view, so rows added or removed by the favorite
            // handlers show at once.
            FavoriteDataGrid.ItemsSource = MainWindow.ConfigMng.Instance.FavoritesDataTable.DefaultView;
            // Copy stays disabled until PlayAsync runs, recording until media loads, and subtitle
            // download until OnMediaLoaded.
            ItemCopyToClipboard.IsEnabled = MenuRecording.IsEnabled = ItemSubDownload.IsEnabled = false;
            TrackInfoClear();

            _clockTimer.Tick += (s, e) =>
            {
                var timeNow = DateTime.Now;
                DigClock.Hours = timeNow.Hour;
                DigClock.Minutes = timeNow.Minute;
                DigClock.Seconds = timeNow.Second;
            };
            // When the clock is off, it stays in the tree with opacity 0, so
            // DigitalClockButton_Click can fade it in later.
            if (MainWindow.ConfigMng.Instance.IsDigitalClock) _clockTimer.Start();
            else DigClock.Opacity = 0;
            _playerTimer.Tick += PlayerTimer_Tick;
            _playerTimer.Start();
            // The schedule control reports a length in minutes, and StartRecording turns it into a
            // file and an end time.
            RecSchedule.Start += StartRecording;
            // A downloaded subtitle is added to the running player, and the track menus are
            // rebuilt so the new track appears in them.
            SubDownloader.Downloaded += file =>
            {
                _player.Command("sub-add", file);
                LoadTrackMenus();
                NotificationMessage = DlgString("subloaded") + Path.GetFileName(file);
            };
            // The page loads the saved list when it is shown and differs from the loaded one.
            Loaded += (s, e) =>
            {
                var list = HtmlDecode.DecodeUrlString(MainWindow.ConfigMng.Instance.DefaultList);
                // ReloadAccountButton_Click reads neither of its arguments, so nulls are enough.
                if (!list.IsNullOrEmpty() && list != MainWindow.ListUrl) ReloadAccountButton_Click(null, null);
            };
        }


        #endregion

        #region BtnClickEvents

        /// <summary>
        /// Replaces the grid's DataView row filter with the category or stream filter for the
        /// grid's Tag. When nothing is loaded and ItemsSource is not a DataView, only the back
        /// button changes.
        /// </summary>
        private void ShowCategory(DataGrid grid, Button back, bool categoryView)
        {
            if (grid.ItemsSource is DataView view) view.RowFilter = IptvDataTable.CategoryFilter(categoryView, grid.Tag as string);
            back.Visibility = categoryView ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Goes through the properties so that the stored flag and the filter stay in step. Any
        /// grid other than the live and VOD grids takes the series branch.
        /// </summary>
        private void SetCategoryView(DataGrid grid, bool categoryView)
        {
            if (grid == LiveDataGrid) LiveCategoryView = categoryView;
            else if (grid == VodDataGrid) VodCategoryView = categoryView;
            else SeriesCategoryView = categoryView;
        }

        /// <summary>
        /// Each back button returns its own grid to the category list.
        /// </summary>
        private void BackCategory_Click(object sender, RoutedEventArgs e) =>
            SetCategoryView(sender == BackLiveCategory ? LiveDataGrid : sender == BackVodCategory ? VodDataGrid : SeriesDataGrid, true);

        // A category row shows its streams; a stream plays, with the rows its list shows as the playlist.
        private void OpenRow(DataGrid grid, DataRowView row)
        {
            // A row with no Url is a category entry. Its Category is stored in the grid's Tag
            // before category view is switched off, because the setter filters on that Tag.
            if (row["Url"] is DBNull)
            {
                grid.Tag = row["Category"].ToString();
                SetCategoryView(grid, false);
                return;
            }
            // Builds a fresh view over the same table with the grid's current filter, in table
            // order, so next and previous walk exactly the rows the list shows. For example, if
            // the list shows A, B and C and B is opened, index 1 plays and Next then goes to C.
            var playlist = new DataView(row.Row.Table, ((DataView)grid.ItemsSource).RowFilter, "", DataViewRowState.CurrentRows);
            PlayAsync(playlist[IndexOf(playlist, row.Row)]);
        }

        /// <summary>
        /// A linear scan that matches by DataRow reference. It returns -1 when the row is not in
        /// the view.
        /// </summary>
        private static int IndexOf(DataView view, DataRow row) => view.Cast<DataRowView>().ToList().FindIndex(r => r.Row == row);

        /// <summary>
        /// Drops the current entry, the pending guide row and every category selection before a
        /// list reload.
        /// </summary>
        private void ClearDataRow()
        {
            CurrentEntry = _epgItemTemp = null;
            LiveDataGrid.Tag = VodDataGrid.Tag = SeriesDataGrid.Tag = null;
        }

        /// <summary>
        /// The guide lookup runs on a worker thread before Load, so a live stream starts only after
        /// its guide query returns. Only http URLs from tables other than VOD and series are looked
        /// up. _epgItemTemp is cleared before the await, so a previous stream's guide line is never
        /// shown for this one.
        /// </summary>
        private async void PlayAsync(DataRowView entry)
        {
            CurrentEntry = entry;
            var url = entry["Url"].ToString();
            FullChannelName.Text = entry["Name"].ToString();
            // Only an absolute URI becomes a logo. Any other text clears the image.
            LogoImg.Source = Uri.TryCreate(entry["Logo"].ToString(), UriKind.Absolute, out var logo) ? new BitmapImage(logo) : null;
            Buffering.Visibility = Visibility.Visible;
            ItemCopyToClipboard.IsEnabled = true;
            _epgItemTemp = null;
            if (url.StartsWith("http") && entry.Row.Table != MainWindow.IptvDataTable.CategoryVodDataTable && entry.Row.Table != MainWindow.IptvDataTable.CategorySeriesDataTable)
            {
                var epg = await Task.Run(() => MainWindow.IptvDataTable.GetEpgDataTable(url, false));
                _epgItemTemp = epg.Rows.Count > 0 ? epg.DefaultView[0] : null;
            }
            _player.Load(url);
        }

        private void MoveCurrent(bool forward)
        {
            if (CurrentEntry == null) return;
            var view = CurrentEntry.DataView;
            // Adds Count-1 instead of subtracting 1 so the value stays non-negative before the
            // modulo. With 5 rows, forward from index 4 gives (4+1)%5 = 0 and backward from index
            // 0 gives (0+4)%5 = 4.
            PlayAsync(view[(IndexOf(view, CurrentEntry.Row) + (forward ? 1 : view.Count - 1)) % view.Count]);
        }

        private void Player_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF can raise Loaded more than once, so the host is built only when none exists.
            // After Return, the next Loaded builds a new one.
            if (_player != null) return;
            _player = new MpvPlayerHost(Videoview) { Volume = (int)VolumeSlider.Value };
            // Both host events are wrapped in Dispatcher.Invoke, so the UI changes run on the
            // page's thread whatever thread the host raises them on.
            _player.MediaLoaded += (s, a) => Dispatcher.Invoke(() =>
            {
                OnMediaLoaded();
                LoadTrackMenus();
                Buffering.Visibility = Visibility.Collapsed;
            });
            _player.MediaEnded += (s, a) => Dispatcher.Invoke(() =>
            {
                // Repeat one replays the same row, and repeat all advances with wrap-around. With
                // repeat off, playback stops after the last row or when there is no entry, and
                // otherwise moves on. For example, with 3 rows at index 2 and repeat off,
                // OnPlaylistEnded runs.
                if (_repeatMode == 1) RepeatOne();
                else if (_repeatMode == 2) RepeatAll();
                else if (CurrentEntry == null || IndexOf(CurrentEntry.DataView, CurrentEntry.Row) == CurrentEntry.DataView.Count - 1) OnPlaylistEnded();
                else MoveCurrent(true);
            });
            // The device menu is filled once per host. Each item sets mpv's audio-device and
            // leaves only itself checked. No item is checked at the start.
            foreach (var device in _player.AudioDevices)
            {
                var deviceItem = new MenuItem { Header = device, IsCheckable = true };
                deviceItem.Click += (s, a) =>
                {
                    _player.SetProperty("audio-device", device);
                    foreach (MenuItem item in AudioDeviceMenu.Items) item.IsChecked = item == deviceItem;
                };
                AudioDeviceMenu.Items.Add(deviceItem);
            }
        }

        private void PlayerTimer_Tick(object sender, EventArgs e)
        {
            // The slider follows the host only while a URL is loaded and the thumb isn't held, so
            // a drag isn't pulled back mid-move.
            if (_player?.Url != null && !_sliderHeld)
            {
                VideoSlider.Maximum = _player.Duration.TotalSeconds;
                VideoSlider.Value = _player.Position.TotalSeconds;
            }
            // RecStart's check mark is the only signal that a recording is running.
            if (!RecStart.IsChecked) return;
            var remaining = _recordingEnd - DateTime.Now;
            if (remaining <= TimeSpan.Zero) StopRecording();
            else RecRemaining.Text = remaining.ToString(@"hh\:mm\:ss");
        }

        /// <summary>
        /// CurrentEntry is left in place, which lets TogglePlay_Click restart it when the host
        /// reports no URL.
        /// </summary>
        private void ResetPlayer()
        {
            _player.Stop();
            TrackInfoClear();
            MediaLoadedVisibility = Visibility.Collapsed;
            Buffering.Visibility = Visibility.Collapsed;
            ItemCopyToClipboard.IsEnabled = MenuRecording.IsEnabled = ItemSubDownload.IsEnabled = false;
            VideoSlider.Value = 0;
            _epgItemTemp = null;
        }

        public void Return()
        {
            // Also called from the finalizer. Setting the field to null lets Player_Loaded create
            // a fresh host.
            _player?.Dispose();
            _player = null;
        }

        /// <summary>
        /// Empties and disables the three track menus. LoadTrackMenus enables a menu again only
        /// when it has a choice to offer.
        /// </summary>
        private void TrackInfoClear()
        {
            foreach (var menu in new[] { VideoTrackMenu, AudioTrackMenu, SubTrackMenu })
            {
                menu.Items.Clear();
                menu.IsEnabled = false;
            }
        }

        private void TrackMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var item = (MenuItem)sender;
            // The parent menu decides which track property is set, and the Tag holds the track id
            // that LoadTrackMenus stored as a long. The rebuild afterwards moves the check mark to
            // the host's actual selection.
            if (item.Parent == VideoTrackMenu) _player.VideoTrack = (long)item.Tag;
            else if (item.Parent == AudioTrackMenu) _player.AudioTrack = (long)item.Tag;
            else _player.SubtitleTrack = (long)item.Tag;
            LoadTrackMenus();
        }

        private void PlayLocal(string[] paths)
        {
            // Nothing is played when AddLocal returns no row.
            var row = MainWindow.IptvDataTable.AddLocal(paths);
            if (row == null) return;
            var view = MainWindow.IptvDataTable.CategoryLiveDataTable.DefaultView;
            LiveDataGrid.ItemsSource = view;
            LiveTabItem.Visibility = Visibility.Visible;
            // The Tag has to be set before LiveCategoryView is switched off, because that setter
            // builds the row filter from the Tag.
            LiveDataGrid.Tag = IptvDataTable.LocalCategory;
            LiveCategoryView = false;
            OpenRow(LiveDataGrid, view[IndexOf(view, row)]);
        }

        private void FileDragDropBehavior_OnFilesDropped(string[] files) => PlayLocal(files);

        private void OpenFile_Click(object sender, RoutedEventArgs e)
        {
            // Called from the live grid's own context menu with a row selected, it opens that row.
            // Called from anywhere else, it asks for files, and several can be picked at once.
            if (((FrameworkElement)sender).Parent == LiveDataGrid.ContextMenu && LiveDataGrid.SelectedItem is DataRowView row)
            {
                OpenRow(LiveDataGrid, row);
                return;
            }
            var dialog = new Microsoft.Win32.OpenFileDialog { Multiselect = true };
            if (dialog.ShowDialog() == true) PlayLocal(dialog.FileNames);
        }

        private void OpenClipboard_Click(object sender, RoutedEventArgs e)
        {
            // Text left empty after trimming is ignored. Any other text, such as a URL or a path,
            // goes through the same path as a dropped file.
            var address = Clipboard.GetText().Trim();
            if (address != "") PlayLocal(new[] { address });
        }

        /// <summary>
        /// Uses the host's URL when there is one, and otherwise the current entry's URL.
        /// </summary>
        private void CopyToClipboard_Click(object sender, RoutedEventArgs e) => Clipboard.SetText(_player.Url ?? CurrentEntry["Url"].ToString());

        private void TogglePlay_Click(object sender, RoutedEventArgs e)
        {
            // With nothing loaded, the button replays the current entry, if there is one, instead
            // of toggling pause.
            if (_player.Url == null)
            {
                if (CurrentEntry != null) PlayAsync(CurrentEntry);
                return;
            }
            _player.IsPaused = !_player.IsPaused;
            NotificationMessage = _player.IsPaused ? DlgString("paused") : _playerPlayingString + "\n" + _player.MediaTitle;
        }

        private void StopButton_Click(object sender, RoutedEventArgs e)
        {
            ResetPlayer();
            NotificationMessage = DlgString("stopped");
        }

        private void PreviousButton_Click(object sender, RoutedEventArgs e) => MoveCurrent(false);

        private void NextButton_Click(object sender, RoutedEventArgs e) => MoveCurrent(true);

        private void RepeatButton_Click(object sender, RoutedEventArgs e)
        {
            // Steps off, one, all, then back to off: from 2, (2+1)%3 gives 0.
            _repeatMode = (_repeatMode + 1) % RepeatPaths.Length;
            RepeatPath.Data = (Geometry)FindResource(RepeatPaths[_repeatMode]);
            NotificationMessage = new[] { DlgString("repeatoff"), _repeatOneString, _repeatAllString }[_repeatMode];
        }

        private void VideoSlider_PreviewMouseDown(object sender, MouseButtonEventArgs e) => _sliderHeld = true;

        private void VideoSlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _sliderHeld = false;
            // The seek happens only on release, to the value where the thumb was dropped.
            _player.Position = TimeSpan.FromSeconds(VideoSlider.Value);
        }

        private void ToggleMute_Click(object sender, RoutedEventArgs e)
        {
            _player.IsMuted = !_player.IsMuted;
            NotificationMessage = DlgString(_player.IsMuted ? "muted" : "unmuted");
        }

        private void OnOpenSubtitleClick(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            if (dialog.ShowDialog() != true) return;
            _player.Command("sub-add", dialog.FileName);
            LoadTrackMenus();
        }

        /// <summary>
        /// The item's position in AspectMenu is its index into AspectRatios.
        /// </summary>
        private void AspectRatio_Click(object sender, RoutedEventArgs e) => SetAspectRatio(AspectMenu.Items.IndexOf(sender));

        /// <summary>
        /// Steps on from the last ratio that was set and wraps after the tenth: from index 9,
        /// (9+1)%10 gives 0.
        /// </summary>
        private void CycleAspectRatio_Click(object sender, RoutedEventArgs e) => SetAspectRatio((_aspectIndex + 1) % AspectRatios.Length);

        private void SetAspectRatio(int index)
        {
            _aspectIndex = index;
            _player.SetProperty("video-aspect-override", AspectRatios[index]);
            NotificationMessage = DlgString("aspect") + AspectRatios[index];
        }

        private void OnTakeScreenshotClick(object sender, RoutedEventArgs e)
        {
            // The file name carries a timestamp to the second, in the form
            // screenshot-yyyyMMdd-HHmmss.png, inside the user's Pictures folder.
            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), $"screenshot-{DateTime.Now:yyyyMMdd-HHmmss}.png");
            _player.Command("screenshot-to-file", file);
            NotificationMessage = DlgString("screenshot") + file;
        }

        /// <summary>
        /// Switches the main window between maximized and normal.
        /// </summary>
        private void Fullscreen_Click(object sender, RoutedEventArgs e) =>
            MainWindow.Instance.WindowState = MainWindow.Instance.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;

        private void AlwaysTopIcon_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.Topmost = !MainWindow.Instance.Topmost;
            NotificationMessage = DlgString(MainWindow.Instance.Topmost ? "topmost" : "nottopmost");
        }

        private void EqualizerButton_OnClick(object sender, RoutedEventArgs e) => EqualizerPopup.IsOpen = !EqualizerPopup.IsOpen;

        /// <summary>
        /// Each value is cut to an integer and sent as text. The ?. skips the call while no host
        /// exists.
        /// </summary>
        private void ContrastSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) => _player?.SetProperty("contrast", ((int)e.NewValue).ToString());
        private void BrightnessSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) => _player?.SetProperty("brightness", ((int)e.NewValue).ToString());
        private void SaturationSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) => _player?.SetProperty("saturation", ((int)e.NewValue).ToString());
        private void HueSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) => _player?.SetProperty("hue", ((int)e.NewValue).ToString());
        /// <summary>
        /// Setting the slider to 0 raises ValueChanged, and the matching handler sends the neutral
        /// value to the player.
        /// </summary>
        private void ContrastButton_OnClick(object sender, RoutedEventArgs e) => ContrastSlider.Value = 0;
        private void BrightnessButton_OnClick(object sender, RoutedEventArgs e) => BrightnessSlider.Value = 0;
        private void SaturationButton_OnClick(object sender, RoutedEventArgs e) => SaturationSlider.Value = 0;
        private void HueButton_OnClick(object sender, RoutedEventArgs e) => HueSlider.Value = 0;

        /// <summary>
        /// Shows the title, the URL and the position over the duration, for example "00:12:05 /
        /// 01:30:00", or a no-media message when nothing is loaded.
        /// </summary>
        private void FileStreamInfo_Click(object sender, RoutedEventArgs e) =>
            NotificationMessage = _player.Url == null ? DlgString("nomedia") : $"{_player.MediaTitle}\n{_player.Url}\n{_player.Position:hh\\:mm\\:ss} / {_player.Duration:hh\\:mm\\:ss}";

        private void PlayerPage_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Keys typed into a text box are left to it.
            if (e.OriginalSource is TextBox) return;
            var grid = new[] { LiveDataGrid, VodDataGrid, SeriesDataGrid, FavoriteDataGrid }.FirstOrDefault(g => g.IsKeyboardFocusWithin);
            if (grid != null)
            {
                // While a playlist grid has focus, only Enter is taken, to open the selected row.
                // Every other key goes on to the grid for its own navigation.
                if (e.Key != Key.Enter || !(grid.SelectedItem is DataRowView row)) return;
                OpenRow(grid, row);
                e.Handled = true;
                return;
            }
            switch (e.Key)
            {
                case Key.Space: TogglePlay_Click(null, null); break;
                // Left and Right seek 10 seconds. Up and Down change the volume by 5 through the
                // slider, so its 0..100 range limits the value and ValueChanged passes it on.
                case Key.Left: _player.Position -= TimeSpan.FromSeconds(10); break;
                case Key.Right: _player.Position += TimeSpan.FromSeconds(10); break;
                case Key.Up: VolumeSlider.Value += 5; break;
                case Key.Down: VolumeSlider.Value -= 5; break;
                case Key.F: Fullscreen_Click(null, null); break;
                case Key.M: ToggleMute_Click(null, null); break;
                // Escape only leaves the maximized state. In any other state it goes unhandled.
                case Key.Escape when MainWindow.Instance.WindowState == WindowState.Maximized: Fullscreen_Click(null, null); break;
                // Keys without a shortcut return before Handled is set, so they keep routing.
                default: return;
            }
            e.Handled = true;
        }

        private void InfoKeyboardControl_Click(object sender, RoutedEventArgs e) =>
            KeyboardControlInfo.Visibility = KeyboardControlInfo.IsVisible ? Visibility.Collapsed : Visibility.Visible;

        private void AddFavorite_OnClick(object sender, RoutedEventArgs e)
        {
            // Only stream rows from the live grid can be added. Their ItemArray is copied whole,
            // so the favorites table needs the same column layout. Adding the same row twice adds
            // two rows.
            if (!(LiveDataGrid.SelectedItem is DataRowView row) || row["Url"] is DBNull) return;
            MainWindow.ConfigMng.Instance.FavoritesDataTable.Rows.Add(row.Row.ItemArray);
            NotificationMessage = DlgString("favoriteadded") + row["Name"];
        }

        private void RemoveFavorite_OnClick(object sender, RoutedEventArgs e)
        {
            // Removes the row from whatever table it belongs to, which for this grid is the
            // favorites table.
            if (FavoriteDataGrid.SelectedItem is DataRowView row) row.Row.Table.Rows.Remove(row.Row);
        }

        /// <summary>
        /// Reorders the favorites table by moving the dragged row to the target row.
        /// </summary>
        private void FavoriteDragDropBehavior_OnDropInitiated(object dragged, object target) =>
            IptvDataTable.MoveRow(MainWindow.ConfigMng.Instance.FavoritesDataTable, ((DataRowView)dragged).Row, ((DataRowView)target).Row);

        private void DeleteItem_OnClick(object sender, RoutedEventArgs e)
        {
            if (LiveDataGrid.SelectedItem is DataRowView row) row.Row.Table.Rows.Remove(row.Row);
        }

        private void DeleteAllItem_OnClick(object sender, RoutedEventArgs e)
        {
            // The view is copied to a list first, because removing rows changes the live DataView
            // while it is being enumerated. Only the rows the current filter shows are removed.
            if (LiveDataGrid.ItemsSource is DataView view) view.Cast<DataRowView>().ToList().ForEach(row => row.Row.Table.Rows.Remove(row.Row));
        }

        private void PlaylistButton_Click(object sender, RoutedEventArgs e)
        {
            // TogglePlaylist picks hide or show, and the show path ignores its mouse argument.
            if (TogglePlaylist) HidePlaylist_Click(sender, e);
            else BorderShowList_MouseDown(sender, null);
        }

        private void BorderShowList_MouseDown(object sender, MouseButtonEventArgs e)
        {
            BorderShowList.Visibility = Visibility.Collapsed;
            RightPanel.Visibility = Visibility.Visible;
            TogglePlaylist = true;
            // A clone of the fade-in is used, and the margin slides back from its hidden value to
            // the 70-pixel bottom margin that clears the bottom bar.
            _sbOpacityUpRightArrow.Clone().Begin(RightPanel);
            RightPanel.BeginAnimation(FrameworkElement.MarginProperty, new ThicknessAnimation(new Thickness(0, 0, 0, 70), _thicknessDuration));
            NotificationMessage = DlgString("playliston");
        }

        private void EpgButton_Click(object sender, RoutedEventArgs e) => ToggleGuide(EpgViewInfo, false);

        private void TimeTableButton_Click(object sender, RoutedEventArgs e) => ToggleGuide(EpgTimeTableView, true);

        /// <summary>
        /// A second click on a visible guide hides it. Otherwise the guide is fetched on a worker
        /// thread: the time table asks for the whole day, the channel view does not. A null URL,
        /// when nothing is selected, is passed through as it is.
        /// </summary>
        private async void ToggleGuide(DataGrid view, bool wholeDay)
        {
            if (view.IsVisible)
            {
                view.Visibility = Visibility.Collapsed;
                return;
            }
            var url = CurrentEntry?["Url"].ToString();
            var epg = await Task.Run(() => MainWindow.IptvDataTable.GetEpgDataTable(url, wholeDay));
            if (epg.Rows.Count == 0)
            {
                NotificationMessage = DlgString("noepg");
                return;
            }
            view.ItemsSource = epg.DefaultView;
            view.Visibility = Visibility.Visible;
        }

        private void ShowHideUserInfoButton_Click(object sender, RoutedEventArgs e)
        {
            // A null sender always closes the user info, which ReloadAccountButton_Click relies
            // on. A click toggles it. The text is refreshed on every call, for example "Name\n1 /
            // 2\nActive".
            IsUserInfoOpen = sender != null && !IsUserInfoOpen;
            var account = MainWindow.IptvDataTable;
            AccNameBlock.Text = $"{account.AccountName}\n{account.Connections} / {account.AccountMaxConnections}\n{account.AccountStatus}";
            AccBlock.Visibility = AccNameBlock.Visibility = IsUserInfoOpen ? Visibility.Visible : Visibility.Collapsed;
        }

        private void UserInfoButton_Click(object sender, RoutedEventArgs e)
        {
            // The info blocks sit inside RightPanel, so the panel is shown first when it is
            // hidden.
            if (!TogglePlaylist) BorderShowList_MouseDown(sender, null);
            ShowHideUserInfoButton_Click(sender, e);
        }

        /// <summary>
        /// Replaces the main window's content with the account page.
        /// </summary>
        private void BackAccounts_Click(object sender, RoutedEventArgs e) => MainWindow.Instance.Content = MainWindow.AccountInit;

        private void RecStart_Click(object sender, RoutedEventArgs e)
        {
            // While recording, this stops the recording. Otherwise it opens the schedule, but only
            // after media has loaded and enabled MenuRecording.
            if (RecStart.IsChecked) RecordingStop_Click(sender, e);
            else if (MenuRecording.IsEnabled) RecordingStart_Click(sender, e);
        }

        private void RecordingStart_Click(object sender, RoutedEventArgs e) => RecSchedule.Visibility = Visibility.Visible;

        private void StartRecording(int minutes)
        {
            // Splitting on the invalid file-name characters and joining the pieces removes those
            // characters, so "News: HD" becomes "News HD".
            var name = string.Concat(FullChannelName.Text.Split(Path.GetInvalidFileNameChars()));
            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), $"{name} {DateTime.Now:yyyyMMdd-HHmmss}.ts");
            // Setting mpv's stream-record property starts writing the stream to this .ts file in
            // the Videos folder.
            _player.SetProperty("stream-record", file);
            _recordingEnd = DateTime.Now.AddMinutes(minutes);
            RecStart.IsChecked = true;
            // The indicators sit lower while the digital clock is visible: 95 and 160 instead of
            // 55 and 120, the same pairs DigitalClockButton_Click applies.
            RecordingPulse.Margin = new Thickness(0, MainWindow.ConfigMng.Instance.IsDigitalClock ? 95 : 55, 30, 0);
            RecRemaining.Margin = new Thickness(0, MainWindow.ConfigMng.Instance.IsDigitalClock ? 160 : 120, 30, 0);
            RecordingPulse.Visibility = RecRemaining.Visibility = Visibility.Visible;
            NotificationMessage = DlgString("recording") + file;
        }

        private void RecordingStop_Click(object sender, RoutedEventArgs e)
        {
            // An empty stream-record value stops the recording.
            _player.SetProperty("stream-record", "");
            RecStart.IsChecked = false;
            RecordingPulse.Visibility = RecRemaining.Visibility = Visibility.Collapsed;
            NotificationMessage = DlgString("recordstop");
        }

        private void SubDownload_Click(object sender, RoutedEventArgs e) =>
            SubDownloader.Visibility = SubDownloader.IsVisible ? Visibility.Collapsed : Visibility.Visible;

        private void DClockMenu_Click(object sender, RoutedEventArgs e)
        {
            // The Tag is a corner index from 0 to 3. An even index sets left and an odd one right;
            // an index below 2 sets top and any other bottom. So 0 is top-left and 3 is
            // bottom-right.
            var corner = int.Parse((string)((MenuItem)sender).Tag);
            DigClock.HorizontalAlignment = corner % 2 == 0 ? HorizontalAlignment.Left : HorizontalAlignment.Right;
            DigClock.VerticalAlignment = corner < 2 ? VerticalAlignment.Top : VerticalAlignment.Bottom;
        }

        /// <summary>
        /// Pressing on the top bar's background drags the whole main window.
        /// </summary>
        private void BackGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) => MainWindow.Instance.DragMove();

        private void UIElement_OnPreviewMouseDown(object sender, MouseButtonEventArgs e) =>
            Dispatcher.BeginInvoke(new Action(() => PlayerPage.Focus()), DispatcherPriority.Input);

        private void DigitalClockButton_Click(object sender, RoutedEventArgs e)
        {
            // The setting is saved before the branch, so the margins in StartRecording read the
            // new value.
            MainWindow.ConfigMng.Instance.IsDigitalClock = !MainWindow.ConfigMng.Instance.IsDigitalClock;
            if (MainWindow.ConfigMng.Instance.IsDigitalClock)
            {
                if (RecStart.IsChecked)
                {
                    RecordingPulse.Margin = new Thickness(0, 95, 30, 0);
                    RecRemaining.Margin = new Thickness(0, 160, 30, 0);
                }

                var timeNow = DateTime.Now;
                // The time is written before the fade-in, so the clock doesn't show a stale value
                // while it appears.
                DigClock.Opacity = 0;
                DigClock.Hours = timeNow.Hour;
                DigClock.Minutes = timeNow.Minute;
                DigClock.Seconds = timeNow.Second;
                _clockTimer.Start();
                var sbFadeIn = this.GetStoryboardResource<Storyboard>("FadeIn").Clone();
                sbFadeIn.Begin(DigClock);
            }
            else
            {
                _clockTimer.Stop();
                var sbFadeOut = this.GetStoryboardResource<Storyboard>("FadeOut").Clone();
                sbFadeOut.Begin(DigClock);
                RecordingPulse.Margin = new Thickness(0, 55, 30, 0);
                RecRemaining.Margin = new Thickness(0, 120, 30, 0);
            }

        }

        /// <summary>
        /// Reloads the list from the saved default. It empties the grids and hides their tabs,
        /// shows a progress dialog while the data is read on a worker thread, updates the account's
        /// expiry and limits, and then rebinds all three grids with their category views.
        /// </summary>
        private async void ReloadAccountButton_Click(object sender, RoutedEventArgs e)
        {
            ReloadPathAcc.Data = (Geometry) FindResource("ViewRefreshPath");
            NotificationEpgInfo = LanguageManager.Instance.GetLanguageFromCurrentLanguage("reloadaccount", "ButtonStrings");
            MainWindow.IptvDataTable.ClearRow();
            ClearDataRow();
            LiveTabItem.Visibility = Visibility.Collapsed;
            VodTabItem.Visibility = Visibility.Collapsed;
            SeriesTabItem.Visibility = Visibility.Collapsed;
            LiveDataGrid.ItemsSource = null;
            VodDataGrid.ItemsSource = null;
            SeriesDataGrid.ItemsSource = null;
            // A null sender closes the user info. The blocks are refreshed again once the new data
            // arrives.
            ShowHideUserInfoButton_Click(null, new RoutedEventArgs());
            ShowHideUserInfoButton.Visibility = Visibility.Collapsed;
            ReloadAccountButton.Visibility = Visibility.Collapsed;
            MainWindow.ListUrl = HtmlDecode.DecodeUrlString(MainWindow.ConfigMng.Instance.DefaultList);
            // The shared download dialog is set up as a plain status box, with progress 0 and its
            // source box and buttons hidden, since nothing can be stopped here.
            MainWindow.DownloadManager.downloaderDialog.BorderThickness = new Thickness(0);
            MainWindow.DownloadManager.downloaderDialog.ProgressBar.Value = 0;
            MainWindow.DownloadManager.downloaderDialog.TopmostCbk.IsChecked = false;
            MainWindow.DownloadManager.downloaderDialog.Show();
            MainWindow.DownloadManager.downloaderDialog.TextBoxSource.Visibility = Visibility.Collapsed;
            MainWindow.DownloadManager.downloaderDialog.TxtInfo.Text = LanguageManager.Instance.GetLanguageFromCurrentLanguage("reloadserver", "DlgStrings");
            MainWindow.DownloadManager.downloaderDialog.StopButton.Visibility = Visibility.Collapsed;
            MainWindow.DownloadManager.downloaderDialog.CancelButton.Visibility = Visibility.Collapsed;
            MainWindow.DownloadManager.downloaderDialog.CompletionStatus = false;
            // The list is read off the UI thread, and the dialog is closed only after reading
            // finishes.
            await Task.Run(() => MainWindow.IptvDataTable.GetDataFromFile(MainWindow.ListUrl));
            MainWindow.DownloadManager.downloaderDialog.Close();
            MainWindow.Instance.Active();
            AccBlock.Text = MainWindow.IptvDataTable.AccountExpireDate;
            MainWindow.ConfigMng.Instance.ActiveDate = AccBlock.Text; 
            MainWindow.ConfigMng.Instance.MaxConnect = MainWindow.IptvDataTable.AccountMaxConnections;
            // An expiry text that the current culture can't read as a date (empty for an unlimited
            // account) leaves the earliest date, so the method goes on and the tabs come back.
            DateTime.TryParse(AccBlock.Text, out DateTime expDate); // Parse Date from text.  
            var activeDateCenter = DateTime.Now.Date; // Get Now time.
            // The month distance uses only year and month, so days are ignored; dates already past
            // give a negative distance. For example, expiry 2025-03-31 with today 2025-02-01 gives
            // 1 + 0 = 1, so the text turns red, as does expiry 2024-12-15 (-2).
            int monthExp = (expDate.Month - activeDateCenter.Month) + 12 * (expDate.Year - activeDateCenter.Year);
            // Turns the expiry text red (#F96057) when one month or less is left, and white
            // otherwise.
            AccBlock.Foreground = monthExp <= 1 ? new BrushConverter().ConvertFrom("#F96057") as Brush : new BrushConverter().ConvertFrom("#FFFFFF") as Brush;

            // When the account is gone, the account list is reloaded. Otherwise only the first
            // stored row with the same name (column 1) and a different expiry (column 3) gets the
            // new expiry, connections, maximum and status. An unchanged expiry leaves the row as
            // it was.
            if (!MainWindow.IptvDataTable.StillThere)
            {
                MainWindow.AccountInit.ReLoadAccounts();
            }
            else
            {
                MainWindow.IptvDataTable.UpdateAccountName();
                for (int i = 0; i <  MainWindow.ConfigMng.Instance.AccountsDataTable.Rows.Count; i++)
                {
                    if ( MainWindow.ConfigMng.Instance.AccountsDataTable.Rows[i][1].ToString() ==  MainWindow.IptvDataTable.AccountName && MainWindow.ConfigMng.Instance.AccountsDataTable.Rows[i][3].ToString() !=  MainWindow.IptvDataTable.AccountExpireDate)
                    {
                         MainWindow.ConfigMng.Instance.AccountsDataTable.Rows[i][3] = MainWindow.IptvDataTable.AccountExpireDate;
                         MainWindow.ConfigMng.Instance.AccountsDataTable.Rows[i][2] = MainWindow.IptvDataTable.Connections;
                         MainWindow.ConfigMng.Instance.AccountsDataTable.Rows[i][4] =  MainWindow.IptvDataTable.AccountMaxConnections;
                         MainWindow.ConfigMng.Instance.AccountsDataTable.Rows[i][5] =  MainWindow.IptvDataTable.AccountStatus;
                        break;
                    }
                }
            }
            
            LiveDataGrid.ItemsSource = MainWindow.IptvDataTable.CategoryLiveDataTable.DefaultView;
            LiveDataGrid.IsReadOnly = true;
            // These views come from the main window's resources. A filter is attached only when
            // the source already has a view.
            this.LiveCollectionViewSource = (CollectionViewSource)Application.Current.MainWindow.FindResource("LiveCollectionViewSource");
            //  Filter Live
            if (LiveCollectionViewSource.View != null)
            {
                LiveCollectionViewSource.View.Filter = LiveListFilter;
                this.LiveCollectionViewSource.Source = MainWindow.IptvDataTable.CategoryLiveDataTable.DefaultView;
            }

            VodDataGrid.ItemsSource = MainWindow.IptvDataTable.CategoryVodDataTable.DefaultView;
            VodDataGrid.IsReadOnly = true;
            this.VodCollectionViewSource = (CollectionViewSource)Application.Current.MainWindow.FindResource("VodCollectionViewSource");

            //  Filter Vod
            if (VodCollectionViewSource.View != null)
            {
                VodCollectionViewSource.View.Filter = VodListFilter;
                this.VodCollectionViewSource.Source = MainWindow.IptvDataTable.CategoryVodDataTable.DefaultView;
            }

            SeriesDataGrid.ItemsSource = MainWindow.IptvDataTable.CategorySeriesDataTable.DefaultView;
            SeriesDataGrid.IsReadOnly = true;
            this.SeriesCollectionViewSource = (CollectionViewSource)Application.Current.MainWindow.FindResource("SeriesCollectionViewSource");

            //  Filter Series
            if (SeriesCollectionViewSource.View != null)
            {
                SeriesCollectionViewSource.View.Filter = SeriesListFilter;
                this.SeriesCollectionViewSource.Source = MainWindow.IptvDataTable.CategorySeriesDataTable.DefaultView;
            }

            // Each true assignment restores its grid's category filter and hides its back button
            // before the tab is shown.
            LiveCategoryView = true;
            LiveTabItem.Visibility = Visibility.Visible;
            VodCategoryView = true;
            VodTabItem.Visibility = Visibility.Visible;
            SeriesCategoryView = true;
            SeriesTabItem.Visibility = Visibility.Visible;
            ShowHideUserInfoButton.Visibility = Visibility.Visible;
            ReloadAccountButton.Visibility = Visibility.Visible;
            // The check icon and the success text mark the end of the reload.
            ReloadPathAcc.Data = (Geometry)FindResource("CheckPath");
            NotificationEpgInfo = LanguageManager.Instance.GetLanguageFromCurrentLanguage("successarry", "DlgStrings");
            MediaLoadedVisibility = Visibility.Collapsed;
        }
        /// <summary>
        /// The fade-out's Completed handler collapses the panel and clears TogglePlaylist. The
        /// show-list arrow appears only while the bottom bar is visible.
        /// </summary>
        private void HidePlaylist_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Storyboard sb = _sbOpacityDown.Clone();
                sb.Completed += (o, t) =>
                {
                    RightPanel.Visibility = Visibility.Collapsed;
                    TogglePlaylist = false;
                    if (BottomBar.Opacity > 0)
                    {
                        var sbFadeIn = _sbOpacityUpRightArrow.Clone();
                        BorderShowList.Visibility = Visibility.Visible;
                        sbFadeIn.Begin(BorderShowList);
                        var thicknessShowList = new ThicknessAnimation(new Thickness(0, 0, 0, 0), _thicknessDuration);
                        BorderShowList.BeginAnimation(FrameworkElement.MarginProperty, thicknessShowList);
                    }
                };
                sb.Begin(RightPanel);

                double panelWidth = MainWindow.ConfigMng.Instance.PlaylistWidth;
                // The negative right margin pushes the panel fully past the right edge, for example
                // width 350 gives margin -350.
                var thickness = new ThicknessAnimation(new Thickness(0, 0, -panelWidth, 0), _thicknessDuration);
                RightPanel.BeginAnimation(FrameworkElement.MarginProperty, thickness);
                NotificationMessage = _playerPlaylistOffString;
                // Focus returns to the page, so the keyboard shortcuts work right after the button
                // click.
                PlayerPage.Focus();
            }
            catch { }
        }

        #endregion

        #region Event Methode

        /// <summary>
        /// Hides controls one by one as the page narrows. At width 600, for example, the play row
        /// moves 60 pixels in from the right edge, the time table and repeat buttons are hidden,
        /// and recording, mute and volume stay shown.
        /// </summary>
        private void LocalPlayer_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var w = e.NewSize.Width;
            PlayStackPanel.Margin = w < 770 ? new Thickness(0, 0, w / 10, 10) : new Thickness(0, 0, 0, 10);
            TimeTableButton.Visibility = w < 700 ? Visibility.Collapsed : Visibility.Visible;
            RepeatButton.Visibility = w < 640 ? Visibility.Collapsed : Visibility.Visible;
            RecButton.Visibility = w < 555 ? Visibility.Collapsed : Visibility.Visible;
            EqualizerButton.Visibility = w < 475 ? Visibility.Collapsed : Visibility.Visible;
            AlwaysTopIcon.Visibility = w < 395 ? Visibility.Collapsed : Visibility.Visible;
            FullscreenButton.Visibility = w < 305 ? Visibility.Collapsed : Visibility.Visible;
            MuteButton.Visibility = w < 590 ? Visibility.Collapsed : Visibility.Visible;
            VolumeSlider.Visibility = w < 495 ? Visibility.Collapsed : Visibility.Visible;
            // Keeps at least 100 pixels of video beside the playlist and saves the narrowed width.
            if (RightPanel.Width > ActualWidth - 100)
            {
                var pos = ActualWidth - 100;
                RightPanel.Width = pos;
                MainWindow.ConfigMng.Instance.PlaylistWidth = pos;
            }
        }

        private void LeftSizeGrip_OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            // Dragging the grip left gives a negative HorizontalChange, which widens the panel:
            // 300 wide with a change of -20 gives 320. The width is clamped to MinWidth (150) and
            // MaxWidth.
            var newWidth = Math.Min(Math.Max(RightPanel.MinWidth, RightPanel.ActualWidth - e.HorizontalChange), RightPanel.MaxWidth);
            // A width that would leave less than 100 pixels of page is rejected, and the panel
            // stays as it was.
            if (newWidth > ActualWidth - 100) return;
            RightPanel.Width = newWidth;
            MainWindow.ConfigMng.Instance.PlaylistWidth = newWidth;
        }

        ~LocalPlayer()
        {
            // Releases the player host if the page is collected without Return having been called.
            Return();
        }
    #endregion

    #region Player Resizer

        private void GridResizeGrip_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Grid g)
            {
                // Capturing the mouse keeps move events coming to the grip even when the pointer
                // leaves it.
                _resizeInProcess = true;  // Set
                g.CaptureMouse();  // Capture the mouse
            }
        }

        private void GridResizeGrip_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is Grid g)
            {
                _resizeInProcess = false;  // Release
                g.ReleaseMouseCapture(); // Release the mouse capture
            }
        }

        private void GridResizeGrip_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (_resizeInProcess)
            {
                if (sender is Grid g)
                {
                    // The window is sized to the pointer's position relative to the main window
                    // plus 5 pixels. A pointer at (800, 450) gives 805 by 455, and positions at 0
                    // or less don't change the size.
                    var resizepointmouse = e.GetPosition(MainWindow.Instance);
                    var x = resizepointmouse.X;
                    var y = resizepointmouse.Y;

                    g.CaptureMouse();  // Retake the mouse capture
                    x += 5;
                    
                    // Check for minimum width:
                    if (x > 5)
                    {
                        MainWindow.Instance.Width = x;
                    }

                    y += 5;

                    // y:
                    if (y > 5)
                    {
                        MainWindow.Instance.Height = y;
                    }
                }
            }
        }
        #endregion

        #region Notification

        private void ShowNotificationMessage()
        {
            // An empty message hides the notification at once, with no animation.
            if (_notificationMessage.IsNullOrEmpty())
            {
                NotificationPlayerInfo.Opacity = 0;
                return;
            }

            // Picks a different fade-in while the user info is open, and raises PropertyChanged
            // afterwards so the bound text updates.
            var sbFadeInFun = IsUserInfoOpen
                ? this.GetStoryboardResource<Storyboard>("FadeInNtfOnUserInfo")
                : this.GetStoryboardResource<Storyboard>("FadeInNtf");

            sbFadeInFun.Begin(NotificationPlayerInfo);
            RaisePropertyChanged("NotificationMessage");

        }

        /// <summary>
        /// Rebuilds all three track menus from the host's track list. A menu is enabled only when
        /// its type has more than one track, with the current id checked and each id kept in the
        /// item's Tag. For example, audio ids 1 and 2 with id 2 selected give two items, the second
        /// checked. A single subtitle track leaves that menu disabled.
        /// </summary>
        private void LoadTrackMenus()
        {
            TrackInfoClear();
            var tracks = _player.TrackList;
            if (tracks != null)
            {
                if (tracks.Count > 0)
                {
                    if (tracks.TryGetValue(TrackType.Video, out var videoTrackList) && videoTrackList != null && videoTrackList.Count > 1)
                    {

                        var vid = _player.VideoTrack;
                        videoTrackList.ForEachEnumerable(track =>
                        {
                            var menuItem = new MenuItem
                            {
                                Header = track.Value,
                                IsChecked = track.Key == vid,
                                IsCheckable = true,
                                Tag = track.Key
                            };
                            menuItem.Click += TrackMenuItem_Click;
                            VideoTrackMenu.Items.Add(menuItem);
                        });
                        VideoTrackMenu.IsEnabled = true;
                    }

                    if (tracks.TryGetValue(TrackType.Audio, out var audioTrackList) && audioTrackList != null && audioTrackList.Count > 1)
                    {
                        var aid = _player.AudioTrack;
                        audioTrackList.ForEachEnumerable(track =>
                        {
                            var menuItem = new MenuItem
                            {
                                Header = track.Value,
                                IsChecked = track.Key == aid,
                                IsCheckable = true,
                                Tag = track.Key
                            };
                            menuItem.Click += TrackMenuItem_Click;
                            AudioTrackMenu.Items.Add(menuItem);
                        });
                        AudioTrackMenu.IsEnabled = true;
                    }

                    if (tracks.TryGetValue(TrackType.Subtitle, out var subtitleTrackList) && subtitleTrackList != null && subtitleTrackList.Count > 1)
                    {
                        var sid = _player.SubtitleTrack;
                        subtitleTrackList.ForEachEnumerable(track =>
                        {
                            var menuItem = new MenuItem
                            {
                                Header = track.Value,
                                IsChecked = track.Key == sid,
                                IsCheckable = true,
                                Tag = track.Key
                            };
                            menuItem.Click += TrackMenuItem_Click;
                            SubTrackMenu.Items.Add(menuItem);
                        });
                        SubTrackMenu.IsEnabled = true;
                    }
                }
            }

        }

        private void OnPlaylistEnded()
        {
            // The channel name is cleared before the reset, because ResetPlayer leaves it in
            // place.
            FullChannelName.Text = string.Empty;
            NotificationMessage = _playbackFinishedString;
            MainWindow.Log.Write("End of playlist, player stopped.");
            ResetPlayer();
        }

        /// <summary>
        /// Replays CurrentEntry. Subtitle download stays disabled until OnMediaLoaded enables it
        /// again.
        /// </summary>
        private void RepeatOne()
        {
            ItemSubDownload.IsEnabled = false;
            PlayAsync(CurrentEntry);
            NotificationMessage = _repeatOneString;
        }

        /// <summary>
        /// Advances with wrap-around, so the last row goes on to the first.
        /// </summary>
        private void RepeatAll()
        {
            ItemSubDownload.IsEnabled = false;
            MoveCurrent(true);
            NotificationMessage = _repeatAllString;
        }

        /// <summary>
        /// Runs on the dispatcher after the host reports media loaded. It enables recording and
        /// subtitles, shows the top bar, and fills the guide line from the row PlayAsync found.
        /// </summary>
        private void OnMediaLoaded()
        {
            MenuRecording.IsEnabled = true;
            MediaLoadedVisibility = Visibility.Visible;
            if (_epgItemTemp != null)
            {
                EpgNotification = _epgItemTemp;
            }

            NotificationMessage = _playerPlayingString + "\n" + _player.MediaTitle;
            ItemSubDownload.IsEnabled = true;
            MainWindow.Log.Write("Now Playing: " + _player.MediaTitle + ".");
        }

        /// <summary>
        /// Called by the timer when the countdown reaches zero, and runs the same steps as the stop
        /// menu item.
        /// </summary>
        private void StopRecording()
        {
            MainWindow.Log.Write("User Account Window: Stop Recording");
            RecordingStop_Click(null, new RoutedEventArgs());
        }
        #endregion

        #region Layout

        /// <summary>
        /// Builds the page's visual tree in code and attaches every handler. Children added later
        /// to ContainerGrid draw above earlier ones, so the video sits at the bottom and the
        /// notification, guide, schedule, buffering and LoadingOnTop layers cover the bars. Menu
        /// items made by NewMenuItem take their header keys from their handlers' names.
        /// </summary>
        public void InitializeComponent()
        {
            PlayerPage = this;
            PlayerPage.PreviewKeyDown += PlayerPage_PreviewKeyDown;
            PlayerPage.SizeChanged += LocalPlayer_OnSizeChanged;

            var pageDropBehavior = new FileDragDropBehavior();
            pageDropBehavior.FilesDropped += FileDragDropBehavior_OnFilesDropped;
            Interaction.GetBehaviors(this).Add(pageDropBehavior);

            var clockMenu = new ContextMenu();
            for (var corner = 0; corner < 4; corner++)
            {
                var cornerItem = new MenuItem { Tag = corner.ToString(), Header = LanguageManager.Instance.GetLanguageFromCurrentLanguage("corner" + corner, "MenuStrings") };
                cornerItem.Click += DClockMenu_Click;
                clockMenu.Items.Add(cornerItem);
            }

            ContainerGrid = new Grid();
            Content = ContainerGrid;

            Videoview = new VideoView();
            Videoview.Loaded += Player_Loaded;
            Videoview.PreviewKeyDown += PlayerPage_PreviewKeyDown;
            ContainerGrid.Children.Add(Videoview);

            LocalPlayerMenu = new ContextMenu();
            LocalPlayerMenu.Items.Add(NewMenuItem(OpenFile_Click));
            LocalPlayerMenu.Items.Add(NewMenuItem(OpenClipboard_Click));
            ItemCopyToClipboard = NewMenuItem(CopyToClipboard_Click);
            LocalPlayerMenu.Items.Add(ItemCopyToClipboard);
            LocalPlayerMenu.Items.Add(NewMenuItem(TogglePlay_Click));
            LocalPlayerMenu.Items.Add(NewMenuItem(StopButton_Click));
            LocalPlayerMenu.Items.Add(NewMenuItem(Fullscreen_Click));
            LocalPlayerMenu.Items.Add(NewMenuItem(OnTakeScreenshotClick));
            AspectMenu = new MenuItem();
            for (var ratio = 0; ratio < AspectRatios.Length; ratio++)
            {
                AspectMenu.Items.Add(NewMenuItem(AspectRatio_Click));
            }
            AspectMenu.Items.Add(NewMenuItem(CycleAspectRatio_Click));
            LocalPlayerMenu.Items.Add(AspectMenu);
            MenuRecording = new MenuItem();
            RecStart = NewMenuItem(RecordingStart_Click);
            MenuRecording.Items.Add(RecStart);
            MenuRecording.Items.Add(NewMenuItem(RecordingStop_Click));
            LocalPlayerMenu.Items.Add(MenuRecording);
            AudioTrackMenu = new MenuItem();
            LocalPlayerMenu.Items.Add(AudioTrackMenu);
            AudioDeviceMenu = new MenuItem();
            LocalPlayerMenu.Items.Add(AudioDeviceMenu);
            VideoTrackMenu = new MenuItem();
            LocalPlayerMenu.Items.Add(VideoTrackMenu);
            LocalPlayerMenu.Items.Add(NewMenuItem(OnOpenSubtitleClick));
            SubTrackMenu = new MenuItem();
            LocalPlayerMenu.Items.Add(SubTrackMenu);
            LocalPlayerMenu.Items.Add(NewMenuItem(UserInfoButton_Click));
            LocalPlayerMenu.Items.Add(NewMenuItem(FileStreamInfo_Click));
            LocalPlayerMenu.Items.Add(NewMenuItem(PlaylistButton_Click));
            LocalPlayerMenu.Items.Add(NewMenuItem(DigitalClockButton_Click));
            ItemSubDownload = NewMenuItem(SubDownload_Click);
            LocalPlayerMenu.Items.Add(ItemSubDownload);
            LocalPlayerMenu.Items.Add(NewMenuItem(InfoKeyboardControl_Click));
            LocalPlayerMenu.Items.Add(NewMenuItem(BackAccounts_Click));
            ContainerGrid.ContextMenu = LocalPlayerMenu;

            TopBar = new Grid();
            BackGrid = new Grid();
            BackGrid.MouseLeftButtonDown += BackGrid_MouseLeftButtonDown;
            TopBar.Children.Add(BackGrid);
            LogoImg = new Image();
            TopBar.Children.Add(LogoImg);
            FullChannelName = new TextBlock();
            TopBar.Children.Add(FullChannelName);
            EpgButton = new Button();
            EpgButton.Click += EpgButton_Click;
            TopBar.Children.Add(EpgButton);
            ContainerGrid.Children.Add(TopBar);

            PathShowList = new System.Windows.Shapes.Path();
            BorderShowList = new Border { Child = PathShowList };
            BorderShowList.MouseLeftButtonDown += BorderShowList_MouseDown;
            ContainerGrid.Children.Add(BorderShowList);

            RightPanel = new Grid();
            LeftSizeGrip = new Thumb();
            LeftSizeGrip.DragDelta += LeftSizeGrip_OnDragDelta;
            RightPanel.Children.Add(LeftSizeGrip);
            HideSideBar = new Button();
            HideSideBar.Click += HidePlaylist_Click;
            RightPanel.Children.Add(HideSideBar);
            AccBlock = new TextBlock();
            RightPanel.Children.Add(AccBlock);
            AccNameBlock = new TextBlock();
            RightPanel.Children.Add(AccNameBlock);
            ReloadPathAcc = new System.Windows.Shapes.Path();
            ReloadAccountButton = new Button { Content = ReloadPathAcc };
            ReloadAccountButton.Click += ReloadAccountButton_Click;
            RightPanel.Children.Add(ReloadAccountButton);
            ShowHideUserInfoButton = new Button();
            ShowHideUserInfoButton.Click += ShowHideUserInfoButton_Click;
            RightPanel.Children.Add(ShowHideUserInfoButton);

            var playlistTabs = new TabControl();

            BackLiveCategory = new Button();
            BackLiveCategory.Click += BackCategory_Click;
            LiveDataGrid = new DataGrid { ContextMenu = new ContextMenu() };
            LiveDataGrid.ContextMenu.Items.Add(NewMenuItem(OpenFile_Click));
            LiveDataGrid.ContextMenu.Items.Add(NewMenuItem(AddFavorite_OnClick));
            LiveDataGrid.ContextMenu.Items.Add(NewMenuItem(DeleteItem_OnClick));
            LiveDataGrid.ContextMenu.Items.Add(NewMenuItem(DeleteAllItem_OnClick));
            var liveDropBehavior = new FileDragDropBehavior();
            liveDropBehavior.FilesDropped += FileDragDropBehavior_OnFilesDropped;
            Interaction.GetBehaviors(LiveDataGrid).Add(liveDropBehavior);
            LiveTabItem = new TabItem { Content = NewCategoryPanel(BackLiveCategory, LiveDataGrid) };
            playlistTabs.Items.Add(LiveTabItem);

            BackVodCategory = new Button();
            BackVodCategory.Click += BackCategory_Click;
            VodDataGrid = new DataGrid();
            VodTabItem = new TabItem { Content = NewCategoryPanel(BackVodCategory, VodDataGrid) };
            playlistTabs.Items.Add(VodTabItem);

            BackSeriesCategory = new Button();
            BackSeriesCategory.Click += BackCategory_Click;
            SeriesDataGrid = new DataGrid();
            SeriesTabItem = new TabItem { Content = NewCategoryPanel(BackSeriesCategory, SeriesDataGrid) };
            playlistTabs.Items.Add(SeriesTabItem);

            FavoriteDataGrid = new DataGrid { ContextMenu = new ContextMenu() };
            FavoriteDataGrid.ContextMenu.Items.Add(NewMenuItem(RemoveFavorite_OnClick));
            var favoriteDragDropBehavior = new ItemsControlDragDropBehavior();
            favoriteDragDropBehavior.DropInitiated += FavoriteDragDropBehavior_OnDropInitiated;
            Interaction.GetBehaviors(FavoriteDataGrid).Add(favoriteDragDropBehavior);
            FavoriteTabItem = new TabItem { Content = FavoriteDataGrid };
            playlistTabs.Items.Add(FavoriteTabItem);

            RightPanel.Children.Add(playlistTabs);
            ContainerGrid.Children.Add(RightPanel);

            RecordingPulse = new LoadingIndicator();
            ContainerGrid.Children.Add(RecordingPulse);
            RecRemaining = new TextBlock();
            ContainerGrid.Children.Add(RecRemaining);

            BottomBar = new Grid();
            BottomBar.PreviewMouseDown += UIElement_OnPreviewMouseDown;
            VideoSlider = new Slider();
            VideoSlider.PreviewMouseDown += VideoSlider_PreviewMouseDown;
            VideoSlider.PreviewMouseUp += VideoSlider_PreviewMouseUp;
            BottomBar.Children.Add(VideoSlider);

            var controlsGrid = new Grid();
            controlsGrid.PreviewMouseDown += UIElement_OnPreviewMouseDown;
            MuteButton = new Button();
            MuteButton.Click += ToggleMute_Click;
            controlsGrid.Children.Add(MuteButton);
            VolumeSlider = new Slider();
            controlsGrid.Children.Add(VolumeSlider);

            PlayStackPanel = new StackPanel { Orientation = Orientation.Horizontal };
            PreviousButton = new Button();
            PreviousButton.Click += PreviousButton_Click;
            PlayStackPanel.Children.Add(PreviousButton);
            TogglePlay = new Button();
            TogglePlay.Click += TogglePlay_Click;
            PlayStackPanel.Children.Add(TogglePlay);
            NextButton = new Button();
            NextButton.Click += NextButton_Click;
            PlayStackPanel.Children.Add(NextButton);
            StopButton = new Button();
            StopButton.Click += StopButton_Click;
            PlayStackPanel.Children.Add(StopButton);
            TimeTableButton = new Button();
            TimeTableButton.Click += TimeTableButton_Click;
            PlayStackPanel.Children.Add(TimeTableButton);
            RepeatPath = new System.Windows.Shapes.Path();
            RepeatButton = new Button { Content = RepeatPath };
            RepeatButton.Click += RepeatButton_Click;
            PlayStackPanel.Children.Add(RepeatButton);
            RecPath = new System.Windows.Shapes.Path();
            RecButton = new Button { Content = RecPath };
            RecButton.Click += RecStart_Click;
            PlayStackPanel.Children.Add(RecButton);
            EqualizerButton = new Button();
            EqualizerButton.Click += EqualizerButton_OnClick;
            PlayStackPanel.Children.Add(EqualizerButton);

            var equalizerPanel = new StackPanel();
            ContrastSlider = new Slider();
            ContrastSlider.ValueChanged += ContrastSlider_OnValueChanged;
            equalizerPanel.Children.Add(ContrastSlider);
            var contrastButton = new Button { Content = LanguageManager.Instance.GetLanguageFromCurrentLanguage("reset", "ButtonStrings") };
            contrastButton.Click += ContrastButton_OnClick;
            equalizerPanel.Children.Add(contrastButton);
            BrightnessSlider = new Slider();
            BrightnessSlider.ValueChanged += BrightnessSlider_OnValueChanged;
            equalizerPanel.Children.Add(BrightnessSlider);
            var brightnessButton = new Button { Content = LanguageManager.Instance.GetLanguageFromCurrentLanguage("reset", "ButtonStrings") };
            brightnessButton.Click += BrightnessButton_OnClick;
            equalizerPanel.Children.Add(brightnessButton);
            SaturationSlider = new Slider();
            SaturationSlider.ValueChanged += SaturationSlider_OnValueChanged;
            equalizerPanel.Children.Add(SaturationSlider);
            var saturationButton = new Button { Content = LanguageManager.Instance.GetLanguageFromCurrentLanguage("reset", "ButtonStrings") };
            saturationButton.Click += SaturationButton_OnClick;
            equalizerPanel.Children.Add(saturationButton);
            HueSlider = new Slider();
            HueSlider.ValueChanged += HueSlider_OnValueChanged;
            equalizerPanel.Children.Add(HueSlider);
            var hueButton = new Button { Content = LanguageManager.Instance.GetLanguageFromCurrentLanguage("reset", "ButtonStrings") };
            hueButton.Click += HueButton_OnClick;
            equalizerPanel.Children.Add(hueButton);
            EqualizerPopup = new Popup { Child = equalizerPanel };
            PlayStackPanel.Children.Add(EqualizerPopup);

            AlwaysTopIcon = new Button();
            AlwaysTopIcon.Click += AlwaysTopIcon_Click;
            PlayStackPanel.Children.Add(AlwaysTopIcon);
            FullscreenButton = new Button();
            FullscreenButton.Click += Fullscreen_Click;
            PlayStackPanel.Children.Add(FullscreenButton);

            controlsGrid.Children.Add(PlayStackPanel);
            BottomBar.Children.Add(controlsGrid);
            ContainerGrid.Children.Add(BottomBar);

            GridResizeGrip = new Grid();
            GridResizeGrip.MouseLeftButtonDown += GridResizeGrip_OnMouseLeftButtonDown;
            GridResizeGrip.MouseLeftButtonUp += GridResizeGrip_OnMouseLeftButtonUp;
            GridResizeGrip.MouseMove += GridResizeGrip_OnMouseMove;
            ContainerGrid.Children.Add(GridResizeGrip);

            DigClock = new DigitalClock { ContextMenu = clockMenu };
            ContainerGrid.Children.Add(DigClock);
            NotificationPlayerInfo = new PlayerNotifications();
            ContainerGrid.Children.Add(NotificationPlayerInfo);
            KeyboardControlInfo = new KeyboardControl();
            ContainerGrid.Children.Add(KeyboardControlInfo);
            EpgViewInfo = new GuideChannelView();
            ContainerGrid.Children.Add(EpgViewInfo);
            EpgTimeTableView = new TimeTableView();
            ContainerGrid.Children.Add(EpgTimeTableView);
            NotificationsEpgInfo = new GuideView();
            ContainerGrid.Children.Add(NotificationsEpgInfo);
            RecSchedule = new RecordingSchedule();
            ContainerGrid.Children.Add(RecSchedule);
            SubDownloader = new SubtitleDownloader();
            ContainerGrid.Children.Add(SubDownloader);
            Buffering = new LoadingIndicator();
            ContainerGrid.Children.Add(Buffering);
            LoadingOnTop = new Grid();
            ContainerGrid.Children.Add(LoadingOnTop);
        }

        private static MenuItem NewMenuItem(RoutedEventHandler click)
        {
            // The header key is the handler's method name, so the main menu and the live grid's
            // menu share one "OpenFile_Click" header.
            var menuItem = new MenuItem { Header = LanguageManager.Instance.GetLanguageFromCurrentLanguage(click.Method.Name, "MenuStrings") };
            menuItem.Click += click;
            return menuItem;
        }

        /// <summary>
        /// The back button is docked at the top, and the grid, added last, fills the rest of the
        /// panel.
        /// </summary>
        private static DockPanel NewCategoryPanel(Button backButton, DataGrid dataGrid)
        {
            var panel = new DockPanel();
            DockPanel.SetDock(backButton, Dock.Top);
            panel.Children.Add(backButton);
            panel.Children.Add(dataGrid);
            return panel;
        }

        #endregion
    }

}
