using System;

namespace RenraDex.Keyboard.MOON65
{
    public partial class CBKTrigViewModel
    {
        // The editor pages of a combo key's action, shown in the trigger page's frame.
        private readonly Uri modPage = new Uri("/Keyboard/MOON65/CBKMod.xaml", UriKind.Relative);
        private readonly Uri progPage = new Uri("/Keyboard/MOON65/CBKProg.xaml", UriKind.Relative);
        private readonly Uri mediaPage = new Uri("/Keyboard/MOON65/CBKMedia.xaml", UriKind.Relative);
    }
}
