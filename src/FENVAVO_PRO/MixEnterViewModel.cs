namespace RenraDex.Keyboard.FENVAVO_PRO
{
    using System;
    using Helpers;

    /// <summary>
    /// The Enter-key light page of the dongle (keyMixEnter.xaml). The tree holds no Enter-light effect pages for
    /// this model, so the page only closes its sub-page when the navigation page asks (CLOSE while it is open).
    /// </summary>
    public class MixEnterViewModel : ViewModelBase
    {
        private static MixEnterViewModel _instance;
        public static MixEnterViewModel Instance => _instance ?? (_instance = new MixEnterViewModel());

        public override void PageCmd_Execute(object parameter)
        {
            MixEnterPageCmd cmd = (MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd), (string)parameter, true);
            if (cmd == MixEnterPageCmd.SUB_CLOSE)
            {
                CurPage = null;
            }
        }
    }

    /// <summary>The Enter-key breath effect, named by the locator; no page of it is in the tree.</summary>
    public class ME_BreathViewModel : ViewModelBase
    {
        private static ME_BreathViewModel _instance;
        public static ME_BreathViewModel Instance => _instance ?? (_instance = new ME_BreathViewModel());
    }

    /// <summary>The Enter-key stream effect, named by the locator; no page of it is in the tree.</summary>
    public class ME_StreamViewModel : ViewModelBase
    {
        private static ME_StreamViewModel _instance;
        public static ME_StreamViewModel Instance => _instance ?? (_instance = new ME_StreamViewModel());
    }
}
