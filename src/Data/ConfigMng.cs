/*
 * Settings kept as XML in config.xml under the user's application data folder: Instance loads them
 * on first use, Save writes them back, and the same partial class holds the program-wide list data
 * and log.
 */
using System;
using System.Data;
using System.IO;
using System.Xml.Serialization;

namespace belreren
{
    public partial class MainWindow
    {
        public static readonly IptvDataTable IptvDataTable = new IptvDataTable();
        public static readonly Log Log = new Log();

        public class ConfigMng
        {
            public static readonly string Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "belreren");
            private static readonly string FilePath = Path.Combine(Folder, "config.xml");
            private static ConfigMng _instance;
            /// <summary>
            /// Loaded lazily on the first read of Instance; later reads return the same object.
            /// </summary>
            public static ConfigMng Instance => _instance ??= Load();

            public bool IsDigitalClock { get; set; }
            public string DefaultList { get; set; } = "";
            public string ActiveDate { get; set; }
            public string MaxConnect { get; set; }
            public double PlaylistWidth { get; set; } = 350;
            /// <summary>
            /// ReloadAccounts rewrites rows by position, so this column order must stay as it is.
            /// </summary>
            public DataTable AccountsDataTable { get; set; } = new DataTable("Accounts") { Columns = { "List", "Name", "Connections", "ExpireDate", "MaxConnections", "Status" } };
            public DataTable FavoritesDataTable { get; set; } = IptvDataTable.NewTable("Favorites");
            public string Language { get; set; } = "en";

            /// <summary>
            /// Any failure, such as a missing file or unreadable XML, silently gives default
            /// settings.
            /// </summary>
            public static ConfigMng Load()
            {
                try
                {
                    using var stream = File.OpenRead(FilePath);
                    return (ConfigMng)new XmlSerializer(typeof(ConfigMng)).Deserialize(stream);
                }
                catch (Exception)
                {
                    return new ConfigMng();
                }
            }

            public void Save()
            {
                // Creates the folder on first save; File.Create replaces any earlier file.
                Directory.CreateDirectory(Folder);
                using var stream = File.Create(FilePath);
                new XmlSerializer(typeof(ConfigMng)).Serialize(stream, this);
            }
        }
    }
}
