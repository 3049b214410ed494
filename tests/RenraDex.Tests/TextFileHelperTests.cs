using System.IO;
using vlD14evdPZkFNw31o0;
using Xunit;

namespace RenraDex.Tests
{
	public class TextFileHelperTests
	{
		[Fact]
		public void SavedSettingsReadBackWithoutTheOlderLongerText()
		{
			string path = Path.GetTempFileName();
			RWhDZh9h7U4ustVmMo fileHelper = new RWhDZh9h7U4ustVmMo();
			fileHelper.p4tpSym7Yx("ListMode:True;\nDefaultFolder:C:\\Music\\Long;\nAutoRefresh:False;\n", path);
			fileHelper.p4tpSym7Yx("ListMode:;\nDefaultFolder:;\nAutoRefresh:True;\n", path);

			Assert.Equal("ListMode:;\nDefaultFolder:;\nAutoRefresh:True;\n", fileHelper.WgEpQHWYfv(path));
			File.Delete(path);
		}
	}
}
