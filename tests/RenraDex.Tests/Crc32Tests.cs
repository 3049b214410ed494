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

		[Fact]
		public void FirmwareFileChecksumChangesWithOneByte()
		{
			string path = Path.GetTempFileName();
			File.WriteAllBytes(path, new byte[] { 1, 2, 3, 4 });
			uint before = hAQSIcjIvjGEt5krhi.YpQPghWlOJZlyF4h0i.gr4jwUn1qa(path);
			File.WriteAllBytes(path, new byte[] { 1, 2, 3, 5 });

			Assert.NotEqual(before, hAQSIcjIvjGEt5krhi.YpQPghWlOJZlyF4h0i.gr4jwUn1qa(path));
			File.Delete(path);
		}
	}
}
