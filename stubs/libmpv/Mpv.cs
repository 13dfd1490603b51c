// A plain stand-in for the mpv player library, which is a renderer and is not rebuilt here.
// It keeps what the page sets and reads back, raises MediaLoaded after a load and MediaEnded when
// a seek reaches the duration (zero, as it decodes nothing), and renders nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using libmpv.Forms;
using libmpv.Player;

namespace libmpv.Forms
{
    public class VideoView : Grid
    {
        public VideoView() => Background = Brushes.Black;
    }
}

namespace libmpv.Player
{
    public enum TrackType { Video, Audio, Subtitle }
}

namespace libmpv.Host
{
    public class MpvPlayerHost : IDisposable
    {
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();
        private TimeSpan _position;

        public MpvPlayerHost(VideoView view) { }

        public event EventHandler MediaLoaded, MediaEnded;
        public string Url { get; private set; }
        public string MediaTitle { get; private set; }
        public bool IsPaused { get; set; }
        public int Volume { get; set; } = 100;
        public bool IsMuted { get; set; }
        public TimeSpan Duration { get; set; }
        public long VideoTrack { get; set; }
        public long AudioTrack { get; set; }
        public long SubtitleTrack { get; set; }
        public Dictionary<TrackType, Dictionary<long, string>> TrackList { get; } = new Dictionary<TrackType, Dictionary<long, string>>();
        public List<string> AudioDevices { get; } = new List<string> { "auto" };

        public TimeSpan Position
        {
            get => _position;
            set
            {
                _position = value < TimeSpan.Zero ? TimeSpan.Zero : value;
                if (Url != null && _position >= Duration) MediaEnded?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Load(string url)
        {
            Stop();
            Url = url;
            MediaTitle = Path.GetFileName(url.TrimEnd('/'));
            MediaLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Stop()
        {
            Url = MediaTitle = null;
            IsPaused = false;
            _position = Duration = TimeSpan.Zero;
            TrackList.Clear();
        }

        public void SetProperty(string name, string value) => _properties[name] = value;

        public void Command(params string[] args)
        {
            // Only sub-add is acted on here, adding a numbered track and selecting it; mpv itself
            // runs every command it is sent.
            if (args[0] != "sub-add") return;
            if (!TrackList.TryGetValue(TrackType.Subtitle, out var subtitles)) TrackList[TrackType.Subtitle] = subtitles = new Dictionary<long, string>();
            SubtitleTrack = subtitles.Count + 1;
            subtitles[SubtitleTrack] = Path.GetFileName(args[1]);
        }

        public void Dispose() => Stop();
    }
}
