namespace RenraDex.FastConnect
{
    // XKL68's driver-file names and messages (hidden text: a token from each name, as the other
    // string lookups give) and the file checksum its memory files are matched by.
    public static class UIConfig
    {
        public const string XKEY_NO_DIRECTORY = "#XKEY_NO_DIRECTORY";
        public const string XKEY_NO_NUMBER = "#XKEY_NO_NUMBER";
        public const string XKEY_NO_FILENAME = "#XKEY_NO_FILENAME";
        public const string XKEY_NO_FILE = "#XKEY_NO_FILE";
        public const string XKEY_SAVE_ERROR = "#XKEY_SAVE_ERROR";
        public const string XKEY_MEM_ERROR = "#XKEY_MEM_ERROR";
        public const string XKEY_MEM_NOT_MATCH = "#XKEY_MEM_NOT_MATCH";
        public const string XKEY_DRIVER_MEM_M1 = "#XKEY_DRIVER_MEM_M1";
        public const string XKEY_DRIVER_MEM_M2 = "#XKEY_DRIVER_MEM_M2";
        public const string XKEY_DRIVER_MIX_ENTIRE = "#XKEY_DRIVER_MIX_ENTIRE";
        public const string XKEY_DRIVER_COMBO = "#XKEY_DRIVER_COMBO";
        public const string XKEY_DRIVER_EQGAIN = "#XKEY_DRIVER_EQGAIN";
        public const string MULTIASSOCIATE = "#MULTIASSOCIATE";
    }

    public static class Driver_Save
    {
        public static uint getHashFromFile(string path) => ChecksumTools.Crc32.BinCrcToOCrc(path);
    }
}
