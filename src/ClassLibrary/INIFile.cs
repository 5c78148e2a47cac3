/*
 * Looks up a single key in an INI file by reading and scanning every line on each call, with
 * nothing cached. Lines before the first header belong to section "".
 */
using System.IO;

namespace TRIAL.WELLATRA.ClassLibrary
{
	/// <summary>
	/// INIファイル（[section] key=value）読み込みクラス
	/// </summary>
	public class INIFile
	{
		private string path;

		public INIFile(string path)
		{
			this.path = path;
		}

		/// <summary>
		/// 値を取得する。ない場合は ""
		/// </summary>
		public string GetValue(string section, string key)
		{
			string current = "";
			foreach (string line in File.ReadAllLines(path))
			{
				string s = line.Trim();
				// Only the first "=" splits the line, so "ConnectionString=Host=db;Port=5432"
				// gives key ConnectionString and value "Host=db;Port=5432". The eq > 0 test skips
				// lines that have no key.
				int eq = s.IndexOf('=');
				if (s.StartsWith("[") && s.EndsWith("]"))
				{
					current = s.Substring(1, s.Length - 2);
				}
				else if (current == section && eq > 0 && s.Substring(0, eq).Trim() == key)
				{
					return s.Substring(eq + 1).Trim();
				}
			}
			return "";
		}
	}
}
