namespace RenraDex.Keyboard.M96F
{
    /// <summary>The id of a memory cache file: its CRC in the form the device reports back (ChecksumTools.Crc32).</summary>
    public static class FileUidHelper
    {
        public static uint ReadUid(string fileName)
        {
            return ChecksumTools.Crc32.BinCrcToOCrc(fileName);
        }
    }
}
