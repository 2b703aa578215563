using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PublicUntility
{
	/// <summary>
	/// A list of Key=Value lines, such as a .lan language file read by Fun.ChangLang.
	/// </summary>
	public class StringList
	{
		private List<string> lines = new List<string>();

		public void LoadFromFile(string FileName)
		{
			lines = new List<string>(File.ReadAllLines(FileName, Encoding.UTF8));
		}

		/// <summary>
		/// The index of the first line whose key is Name, or -1 when there is none.
		/// </summary>
		public int IndexOf(string Name)
		{
			for (int i = 0; i < lines.Count; i++)
			{
				int eq = lines[i].IndexOf('=');
				if (eq >= 0 && lines[i].Substring(0, eq) == Name)
				{
					return i;
				}
			}
			return -1;
		}

		public string GetValue(string Name)
		{
			int i = IndexOf(Name);
			return i < 0 ? "" : lines[i].Substring(lines[i].IndexOf('=') + 1);
		}
	}
}
