/*
 * Looks up UI text in Languages/<language>.xml next to the program, loaded once on first lookup:
 * the key names an attribute of the section element, and a missing one returns the key.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace belreren
{
    public class LanguageManager
    {
        public static LanguageManager Instance { get; } = new LanguageManager();
        private XElement _language;

        public string GetLanguageFromCurrentLanguage(string key, string section)
        {
            _language ??= XElement.Load(Path.Combine(AppContext.BaseDirectory, "Languages", MainWindow.ConfigMng.Instance.Language + ".xml"));
            return (string)_language.Element(section)?.Attribute(key) ?? key;
        }
    }
}
