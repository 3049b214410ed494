namespace Structs
{
    /// <summary>
    /// Lengths of the device send rings; the light pages wrap sendBuf.writeAddr by the 512-row ring.
    /// </summary>
    public static class DataLength
    {
        public const int HID_SENDBUF_LEN_512 = 512;
    }
}
