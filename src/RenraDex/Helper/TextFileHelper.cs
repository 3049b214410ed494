using System.IO;

namespace RenraDex.Helper
{
	/// <summary>Text-file helper of the sync page: writes a settings text to a file and reads it back.</summary>
	public class TextFileHelper
	{
		/// <summary>Writes text to path, replacing what the file held.</summary>
		public void WriteText(string text, string path)
		{
			File.WriteAllText(path, text);
		}

		/// <summary>Reads the whole text of the file at path.</summary>
		public string ReadText(string path)
		{
			return File.ReadAllText(path);
		}
	}
}
