/*
 * Appends timestamped lines to log.txt in the settings folder, creating the folder first; the lock
 * keeps concurrent writes through one instance from interleaving.
 */
using System;
using System.IO;

namespace belreren
{
    public class Log
    {
        public void Write(string text)
        {
            lock (this)
            {
                Directory.CreateDirectory(MainWindow.ConfigMng.Folder);
                File.AppendAllText(Path.Combine(MainWindow.ConfigMng.Folder, "log.txt"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {text}{Environment.NewLine}");
            }
        }
    }
}
