namespace RenraDex.UserControl
{
    /// <summary>
    /// Codes the key-lighting page writes into the hook FIFO and into the device-attribute packet
    /// (command 8, 9): the type of a recorded click, and the per-key action in byte 2. The action
    /// values are the model's PROG_CMD codes for a single-key set (the packet carries the lock in
    /// byte 7), a single-key reset and an all-keys reset.
    /// </summary>
    public static class DeviceTips
    {
        public enum ClickBlock_TYPE : byte
        {
            CLK_KEY = 0,
        }

        public enum VK_STYLE_TYPE : byte
        {
            VS_LOCK = 1,
            VS_RESET = 2,
            VS_FACTORY = 4,
        }
    }
}
