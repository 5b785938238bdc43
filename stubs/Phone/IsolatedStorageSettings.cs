// Stand-in for Windows Phone's isolated storage settings: kept across launches in one file in the
// program's folder, written on each change.
using System.Collections.Generic;
using System.Linq;

namespace System.IO.IsolatedStorage
{
	public sealed class IsolatedStorageSettings
	{
		static readonly string file = Path.Combine(AppContext.BaseDirectory, "ApplicationSettings.txt");
		readonly Dictionary<string, string> values = File.Exists(file)
			? File.ReadAllLines(file).Select(line => line.Split('\t')).ToDictionary(pair => pair[0], pair => pair[1])
			: new Dictionary<string, string>();

		public static IsolatedStorageSettings ApplicationSettings { get; } = new IsolatedStorageSettings();

		public bool Contains(string key) => values.ContainsKey(key);

		public void Add(string key, object value)
		{
			values.Add(key, value.ToString());
			Save();
		}

		public bool Remove(string key)
		{
			bool removed = values.Remove(key);
			Save();
			return removed;
		}

		void Save() => File.WriteAllLines(file, values.Select(pair => pair.Key + "\t" + pair.Value));
	}
}
