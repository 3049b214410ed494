
namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// Holds the current page command for the LT67 pages.
    /// </summary>
    internal class PageCommandState
    {
        public NaviPageCMD PageCmd { get; set; }
    }
}
