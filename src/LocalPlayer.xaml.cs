using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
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

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        #endregion

        #region BtnClickEvents

        private void DigitalClockButton_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ConfigMng.Instance.IsDigitalClock = !MainWindow.ConfigMng.Instance.IsDigitalClock;
            if (MainWindow.ConfigMng.Instance.IsDigitalClock)
            {
                if (RecStart.IsChecked)
                {
                    RecordingPulse.Margin = new Thickness(0, 95, 30, 0);
                    RecRemaining.Margin = new Thickness(0, 160, 30, 0);
                }

                var timeNow = DateTime.Now;
                DigClock.Opacity = 0;
                DigClock.Hours = timeNow.Hour;
                DigClock.Minutes = timeNow.Minute;
                DigClock.Seconds = timeNow.Second;
                _clockTtimer.Start();
                var sbFadeIn = this.GetStoryboardResource<Storyboard>("FadeIn").Clone();
                sbFadeIn.Begin(DigClock);
            }
            else
            {
                _clockTtimer.Stop();
                var sbFadeOut = this.GetStoryboardResource<Storyboard>("FadeOut").Clone();
                sbFadeOut.Begin(DigClock);
                RecordingPulse.Margin = new Thickness(0, 55, 30, 0);
                RecRemaining.Margin = new Thickness(0, 120, 30, 0);
            }

        }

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
            ShowHideUserInfoButton_Click(null, new RoutedEventArgs());
            ShowHideUserInfoButton.Visibility = Visibility.Collapsed;
            ReloadAccountButton.Visibility = Visibility.Collapsed;
            MainWindow.ListUrl = HtmlDecode.DecodeUrlString(MainWindow.ConfigMng.Instance.DefaultList);
            MainWindow.DownloadManager.downloaderDialog.BorderThickness = new Thickness(0);
            MainWindow.DownloadManager.downloaderDialog.ProgressBar.Value = 0;
            MainWindow.DownloadManager.downloaderDialog.TopmostCbk.IsChecked = false;
            MainWindow.DownloadManager.downloaderDialog.Show();
            MainWindow.DownloadManager.downloaderDialog.TextBoxSource.Visibility = Visibility.Collapsed;
            MainWindow.DownloadManager.downloaderDialog.TxtInfo.Text = LanguageManager.Instance.GetLanguageFromCurrentLanguage("reloadserver", "DlgStrings");
            MainWindow.DownloadManager.downloaderDialog.StopButton.Visibility = Visibility.Collapsed;
            MainWindow.DownloadManager.downloaderDialog.CancelButton.Visibility = Visibility.Collapsed;
            MainWindow.DownloadManager.downloaderDialog.CompletionStatus = false;
            // The fetch runs off the UI thread so the downloader dialog stays responsive.
            // Everything after this await runs back on the UI thread and reads the table that this
            // call filled.
            await Task.Run(() => MainWindow.IptvDataTable.GetDataFromFile(MainWindow.ListUrl));
            MainWindow.DownloadManager.downloaderDialog.Close();
            MainWindow.Instance.Active();
            AccBlock.Text = MainWindow.IptvDataTable.AccountExpireDate;
            MainWindow.ConfigMng.Instance.ActiveDate = AccBlock.Text; 
            MainWindow.ConfigMng.Instance.MaxConnect = MainWindow.IptvDataTable.AccountMaxConnections;
            // DateTime.Parse uses the current culture and throws if the expiry text isn't a date
            // the culture can read. In that case the tabs and buttons hidden above stay hidden.
            DateTime expDate = DateTime.Parse(AccBlock.Text); // Parse Date from text.  
            var activeDateCenter = DateTime.Now.Date; // Get Now time.
            // The month distance uses only year and month, so days are ignored, and Math.Abs also
            // flags dates already past. For example, expiry 2025-03-31 with today 2025-02-01 gives
            // |1 + 0| = 1, so the text turns red. Expiry 2024-12-15 with today 2025-02-01 gives
            // |-2| = 2, so it stays white.
            int monthExp = Math.Abs((expDate.Month - activeDateCenter.Month) + 12 * (expDate.Year - activeDateCenter.Year));
            AccBlock.Foreground = monthExp <= 1 ? new BrushConverter().ConvertFrom("#F96057") as Brush : new BrushConverter().ConvertFrom("#FFFFFF") as Brush;

            // If the account no longer exists, the whole account list is reloaded. Otherwise only
            // the matching row's cached expiry, connections and status are refreshed.
            if (!MainWindow.IptvDataTable.StillThere)
            {
                MainWindow.AccountInit.ReLoadAccounts();
            }
            else
            {
                MainWindow.IptvDataTable.UpdateAccountName();
                for (int i = 0; i <  MainWindow.ConfigMng.Instance.AccountsDataTable.Rows.Count; i++)
                {
                    // The row is matched by name in column 1. It is rewritten only when the stored
                    // expiry in column 3 differs, so a row whose date is unchanged keeps its old
                    // connection and status values. Only the first matching row is updated.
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
            this.LiveCollectionViewSource = (CollectionViewSource)Application.Current.MainWindow.FindResource("LiveCollectionViewSource");
            //  Filter Live
            if (LiveCollectionViewSource.View != null)
            {
                LiveCollectionViewSource.View.Filter = new Predicate<object>(LiveListFilter);
                this.LiveCollectionViewSource.Source = MainWindow.IptvDataTable.CategoryLiveDataTable.DefaultView;
            }

            VodDataGrid.ItemsSource = MainWindow.IptvDataTable.CategoryVodDataTable.DefaultView;
            VodDataGrid.IsReadOnly = true;
            this.VodCollectionViewSource = (CollectionViewSource)Application.Current.MainWindow.FindResource("VodCollectionViewSource");

            //  Filter Vod
            if (VodCollectionViewSource.View != null)
            {
                VodCollectionViewSource.View.Filter = new Predicate<object>(VodListFilter);
                this.VodCollectionViewSource.Source = MainWindow.IptvDataTable.CategoryVodDataTable.DefaultView;
            }

            SeriesDataGrid.ItemsSource = MainWindow.IptvDataTable.CategorySeriesDataTable.DefaultView;
            SeriesDataGrid.IsReadOnly = true;
            this.SeriesCollectionViewSource = (CollectionViewSource)Application.Current.MainWindow.FindResource("SeriesCollectionViewSource");

            //  Filter Series
            if (SeriesCollectionViewSource.View != null)
            {
                SeriesCollectionViewSource.View.Filter = new Predicate<object>(SeriesListFilter);
                this.SeriesCollectionViewSource.Source = MainWindow.IptvDataTable.CategorySeriesDataTable.DefaultView;
            }

            LiveCategoryView = true;
            LiveTabItem.Visibility = Visibility.Visible;
            VodCategoryView = true;
            VodTabItem.Visibility = Visibility.Visible;
            SeriesCategoryView = true;
            SeriesTabItem.Visibility = Visibility.Visible;
            ShowHideUserInfoButton.Visibility = Visibility.Visible;
            ReloadAccountButton.Visibility = Visibility.Visible;
            ReloadPathAcc.Data = (Geometry)FindResource("CheckPath");
            NotificationEpgInfo = LanguageManager.Instance.GetLanguageFromCurrentLanguage("successarry", "DlgStrings");
            MediaLoadedVisibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Fades the playlist out and slides it off to the right by its own stored width. Once the
        /// fade ends it collapses the panel and, if the bottom bar is visible, shows the arrow used
        /// to bring the list back.
        /// </summary>
        private void HidePlaylist_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Storyboard sb = _sbOpacityDown.Clone();
                sb.Completed += (delegate (object o, EventArgs t)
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
                });
                sb.Begin(RightPanel);

                double panelWidth = MainWindow.ConfigMng.Instance.PlaylistWidth;
                // This equals -panelWidth. The negative right margin pushes the panel fully past
                // the right edge, for example width 350 gives margin -350.
                var marginRight = panelWidth - panelWidth * 2;
                var thickness = new ThicknessAnimation(new Thickness(0, 0, marginRight, 0), _thicknessDuration);
                RightPanel.BeginAnimation(FrameworkElement.MarginProperty, thickness);
                NotificationMessage = _playerPlaylistOffString;
                PlayerPage.Focus();
            }
            catch { }
        }

        #endregion

        #region Event Methode

        /// <summary>
        /// The width thresholds drop the less important controls first as the page narrows. The
        /// stop button and the previous, play and next buttons are never hidden.
        /// </summary>
        private void LocalPlayer_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var w = e.NewSize.Width;
            // Below 770, the play controls are padded right by a tenth of the width, for example
            // 600 gives 60.
            PlayStackPanel.Margin = w < 770 ? new Thickness(0, 0, w / 10, 10) : new Thickness(0, 0, 0, 10);
            TimeTableButton.Visibility = w < 700 ? Visibility.Collapsed : Visibility.Visible;
            RepeatButton.Visibility = w < 640 ? Visibility.Collapsed : Visibility.Visible;
            RecButton.Visibility = w < 555 ? Visibility.Collapsed : Visibility.Visible;
            EqualizerButton.Visibility = w < 475 ? Visibility.Collapsed : Visibility.Visible;
            AlwaysTopIcon.Visibility = w < 395 ? Visibility.Collapsed : Visibility.Visible;
            FullscreenButton.Visibility = w < 305 ? Visibility.Collapsed : Visibility.Visible;
            MuteButton.Visibility = w < 590 ? Visibility.Collapsed : Visibility.Visible;
            VolumeSlider.Visibility = w < 495 ? Visibility.Collapsed : Visibility.Visible;
            // The playlist must leave at least 100 pixels of video visible. After a shrink, its
            // width is clamped and the stored width is updated to match.
            if (RightPanel.Width > ActualWidth - 100)
            {
                var pos = ActualWidth - 100;
                RightPanel.Width = pos;
                MainWindow.ConfigMng.Instance.PlaylistWidth = pos;
            }
        }

        private void LeftSizeGrip_OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            // The new width is clamped to the panel's Min and Max width. The grip sits on the left
            // edge, so dragging left (a negative change) widens the panel. A width that would
            // leave less than 100 pixels for the video is rejected, not clamped.
            var newWidth = Math.Min(Math.Max(RightPanel.MinWidth, RightPanel.ActualWidth - e.HorizontalChange), RightPanel.MaxWidth);
            if (newWidth > ActualWidth - 100) return;
            RightPanel.Width = newWidth;
            MainWindow.ConfigMng.Instance.PlaylistWidth = newWidth;
        }

        /// <summary>
        /// The finalizer runs on the GC thread, not the UI thread, and there is no guarantee of
        /// when or whether it runs.
        /// </summary>
        ~LocalPlayer()
        {
            Return();
        }
    #endregion

    #region Player Resizer

        /// <summary>
        /// The resize state lives in _resizeInProcess and mouse capture. The move handler only acts
        /// between this down event and the matching up event.
        /// </summary>
        private void GridResizeGrip_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Grid g)
            {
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
                    // The position is taken relative to the main window, so the cursor point
                    // becomes the new bottom-right corner. The +5 keeps the corner slightly past
                    // the grip.
                    var resizepointmouse = e.GetPosition((IInputElement)MainWindow.Instance);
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

        /// <summary>
        /// An empty message hides the popup at once. Otherwise it fades in, using a different
        /// storyboard while the user info panel is open, and bindings are told to re-read
        /// NotificationMessage.
        /// </summary>
        private void ShowNotificationMessage()
        {
            if (_notificationMessage.IsNullOrEmpty())
            {
                NotificationPlayerInfo.Opacity = 0;
                return;
            }

            var sbFadeInFun = IsUserInfoOpen
                ? this.GetStoryboardResource<Storyboard>("FadeInNtfOnUserInfo")
                : this.GetStoryboardResource<Storyboard>("FadeInNtf");

            sbFadeInFun.Begin(NotificationPlayerInfo);
            RaisePropertyChanged("NotificationMessage");

        }

        /// <summary>
        /// Rebuilds the track menus from the player's current track list. A menu is filled and
        /// enabled only when its type has more than one track, because a single track gives no
        /// choice. The menus are cleared first, so calling this again does not duplicate items.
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
            FullChannelName.Text = string.Empty;
            NotificationMessage = _playbackFinishedString;
            MainWindow.Log.Write("End of playlist, player stopped.");
            ResetPlayer();
        }

        private void RepeatOne()
        {
            ItemSubDownload.IsEnabled = false;
            PlayAsync(CurrentEntry);
            NotificationMessage = _repeatOneString;
        }

        private void RepeatAll()
        {
            ItemSubDownload.IsEnabled = false;
            MoveCurrent(true);
            NotificationMessage = _repeatAllString;
        }

        private void OnMediaLoaded()
        {
            MenuRecording.IsEnabled = true;
            MediaLoadedVisibility = Visibility.Visible;
            // A guide entry saved before the media finished loading is shown only now.
            if (_epgItemTemp != null)
            {
                EpgNotification = _epgItemTemp;
            }

            NotificationMessage = _playerPlayingString + "\n" + _player.MediaTitle;
            ItemSubDownload.IsEnabled = true;
            MainWindow.Log.Write("Now Playing: " + _player.MediaTitle + ".");
        }

        private void StopRecording()
        {
            MainWindow.Log.Write("User Account Window: Stop Recording");
            RecordingStop_Click(null, new RoutedEventArgs());
        }
        #endregion

        #region Layout

        /// <summary>
        /// Builds the visual tree in code. The order in which children are added to ContainerGrid
        /// sets the z-order, so the overlays added last draw above the video and the bars.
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
                var cornerItem = new MenuItem { Tag = corner.ToString() };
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
            for (var ratio = 0; ratio < 10; ratio++)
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
            var contrastButton = new Button();
            contrastButton.Click += ContrastButton_OnClick;
            equalizerPanel.Children.Add(contrastButton);
            BrightnessSlider = new Slider();
            BrightnessSlider.ValueChanged += BrightnessSlider_OnValueChanged;
            equalizerPanel.Children.Add(BrightnessSlider);
            var brightnessButton = new Button();
            brightnessButton.Click += BrightnessButton_OnClick;
            equalizerPanel.Children.Add(brightnessButton);
            SaturationSlider = new Slider();
            SaturationSlider.ValueChanged += SaturationSlider_OnValueChanged;
            equalizerPanel.Children.Add(SaturationSlider);
            var saturationButton = new Button();
            saturationButton.Click += SaturationButton_OnClick;
            equalizerPanel.Children.Add(saturationButton);
            HueSlider = new Slider();
            HueSlider.ValueChanged += HueSlider_OnValueChanged;
            equalizerPanel.Children.Add(HueSlider);
            var hueButton = new Button();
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
            var menuItem = new MenuItem();
            menuItem.Click += click;
            return menuItem;
        }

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
