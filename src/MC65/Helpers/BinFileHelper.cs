namespace RenraDex.Keyboard.MC65
{
    /// <summary>The id of a cache file: its CRC in the form the device reports (ChecksumTools.Crc32).</summary>
    public static class BinFileHelper
    {
        public static uint GetFileUid(string path)
        {
            return ChecksumTools.Crc32.BinCrcToOCrc(path);
        }
    }
}
