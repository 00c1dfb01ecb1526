// Stand-in for UnityEngine.PlayerPrefs (Unity engine): kept in PlayerPrefs.txt under Host.DataPath.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, int> _values;
        private static string _loadedFrom;

        private static string FilePath => Path.Combine(Host.DataPath, "PlayerPrefs.txt");

        private static Dictionary<string, int> Values()
        {
            if (_values != null && _loadedFrom == FilePath) return _values;
            _loadedFrom = FilePath;
            _values = new Dictionary<string, int>();
            if (File.Exists(_loadedFrom))
            {
                foreach (var line in File.ReadAllLines(_loadedFrom))
                {
                    int tab = line.LastIndexOf('\t');
                    if (tab > 0 && int.TryParse(line.Substring(tab + 1), out var v)) _values[line.Substring(0, tab)] = v;
                }
            }
            return _values;
        }

        public static void SetInt(string key, int value)
        {
            Values()[key] = value;
            Directory.CreateDirectory(Host.DataPath);
            // The file is rewritten on every SetInt, while Unity keeps changes in memory until
            // PlayerPrefs.Save or the application quits.
            File.WriteAllLines(FilePath, _values.Select(p => p.Key + "\t" + p.Value));
        }

        internal static void Reset() => _values = null;
    }
}
