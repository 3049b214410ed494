/*
 * Backs a single-key editing panel by turning page command strings into calls on the shared
 * MixEnterViewModel. Saving stores the edited key in the SINGLE mode through ME_Save. Saving and
 * closing both then clear the selected key's highlight and redraw it from the stored model with
 * ReloadKey. Only closing also disables this panel.
 */
using System;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK61
{
    public class ME_SingleViewModel : Helpers.ViewModelBase
    {
        private static ME_SingleViewModel _instance = null;
        /// <summary>
        /// Created on the first get when no instance is set. The setter can replace or clear it,
        /// and a later get after clearing builds a new one.
        /// </summary>
        public static ME_SingleViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ME_SingleViewModel();
                }
                return _instance;
            }
            set { _instance = value; }
        }

        public ME_SingleViewModel()
        {
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an ME_SinglePageCMD member, matched without
            // regard to case. Any other text makes Enum.Parse throw.
            switch ((ME_SinglePageCMD)Enum.Parse(typeof(ME_SinglePageCMD), (string)parameter, true))
            {
                case ME_SinglePageCMD.SAVE:
                    MixEnterViewModel.Instance.ME_Save(UserControl.MixEnterButton.ME_MODE.SINGLE);
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_SinglePageCMD.CLOSE:
                    IsEnabled = false;
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_SinglePageCMD.OPEN:
                    break;
                case ME_SinglePageCMD.CANCEL:
                    break;
                default:
                    break;
            }
        }
    }
}
