namespace hAQSIcjIvjGEt5krhi
{
	/// <summary>The file checksum under its obfuscated name: the CRC-32 of ChecksumTools.Crc32.</summary>
	public static class YpQPghWlOJZlyF4h0i
	{
		public static uint gr4jwUn1qa(string path) => ChecksumTools.Crc32.BinCrcToOCrc(path);
	}
}
