/*
 * Handles page commands for an area-mode panel. Loading enables the panel. SAVE stores data in
 * AREA mode and refreshes the current key of the shared MixEnterViewModel, CLOSE disables the
 * panel and refreshes that key, and OPEN and CANCEL do nothing.
 */
namespace RenraDex.Keyboard.Pro21
{
    public class ME_AreaViewModel : RenraDex.Helpers.ViewModelBase
    {
        static ME_AreaViewModel instance;
        /// <summary>
        /// Creates the instance on the first read; assigning null makes the next read create a new
        /// one.
        /// </summary>
        public static ME_AreaViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ME_AreaViewModel();
                } 
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        public ME_AreaViewModel() { }
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "save" maps to SAVE; a non-string parameter fails the
            // cast, and an unknown name makes Enum.Parse throw.
            ME_NormalPageCMD cmd = (ME_NormalPageCMD)System.Enum.Parse(typeof(ME_NormalPageCMD), (string)parameter, true);
            switch (cmd)
            {
                case ME_NormalPageCMD.OPEN:break;
                case ME_NormalPageCMD.SAVE:
                    MixEnterViewModel.Instance.ME_Save(RenraDex.UserControl.MixEnterButton.ME_MODE.AREA);
                    // The key is refreshed only when one is current: it is deselected and then
                    // reloaded by its stored column and row.
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_NormalPageCMD.CLOSE:
                    IsEnabled = false;
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_NormalPageCMD.CANCEL: break;
            }
        }
    } 
}
