using System.IO;
using RenraDex.Helper;
using Xunit;

namespace RenraDex.Tests
{
	public class TextFileHelperTests
	{
		[Fact]
		public void SavedSettingsReadBackWithoutTheOlderLongerText()
		{
			string path = Path.GetTempFileName();
			TextFileHelper fileHelper = new TextFileHelper();
			fileHelper.WriteText("ListMode:True;\nDefaultFolder:C:\\Music\\Long;\nAutoRefresh:False;\n", path);
			fileHelper.WriteText("ListMode:;\nDefaultFolder:;\nAutoRefresh:True;\n", path);

			Assert.Equal("ListMode:;\nDefaultFolder:;\nAutoRefresh:True;\n", fileHelper.ReadText(path));
			File.Delete(path);
		}
	}
}
