using RenraDex.Keyboard.LT64;

namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// Holds the current page command for the LT67 pages, with the type taken from the LT64
    /// namespace.
    /// </summary>
    internal class PageCommandState
    {
        public NaviPageCMD PageCmd { get; set; }
    }
}
