/*
 * Holds the currently active SK68 navigation page command as a settable property.
 */
namespace NavigationState
{
    internal class NaviPageHolder
    {
        public RenraDex.Keyboard.SK68.NaviPageCMD ActivePageCommand { get; set; }
    }
}
