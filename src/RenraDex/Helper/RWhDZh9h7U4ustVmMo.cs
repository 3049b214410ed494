using System.IO;

namespace vlD14evdPZkFNw31o0
{
	/// <summary>Text-file helper of the sync page: writes a settings text to a file and reads it back.</summary>
	public class RWhDZh9h7U4ustVmMo
	{
		/// <summary>Writes text to path, replacing what the file held.</summary>
		public void p4tpSym7Yx(string text, string path)
		{
			File.WriteAllText(path, text);
		}

		/// <summary>Reads the whole text of the file at path.</summary>
		public string WgEpQHWYfv(string path)
		{
			return File.ReadAllText(path);
		}
	}
}
