using System.IO;
using Xunit;

namespace RenraDex.Tests
{
	public class Crc32Tests
	{
		[Fact]
		public void CacheFileCrcIsTheStandardCrc32()
		{
			string path = Path.GetTempFileName();
			File.WriteAllText(path, "123456789");

			Assert.Equal(0xCBF43926u, ChecksumTools.Crc32.BinCrcToOCrc(path));
			File.Delete(path);
		}
	}
}
