using System.IO;

namespace ChecksumTools
{
	/// <summary>
	/// CRC-32 (reflected polynomial 0xEDB88320, initial value and final XOR 0xFFFFFFFF) of a cache
	/// or firmware file. The device keeps the same CRC for each cache file the host writes, and the
	/// pages compare the two before trusting the file.
	/// </summary>
	public static class Crc32
	{
		private static readonly uint[] table = MakeTable();

		private static uint[] MakeTable()
		{
			uint[] t = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
				{
					c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
				}
				t[n] = c;
			}
			return t;
		}

		/// <summary>CRC-32 of the whole file at path.</summary>
		public static uint BinCrcToOCrc(string path)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in File.ReadAllBytes(path))
			{
				crc = table[(crc ^ b) & 0xFF] ^ (crc >> 8);
			}
			return crc ^ 0xFFFFFFFF;
		}
	}
}
