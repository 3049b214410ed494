/*
 * Sets this panel's enabled flag when it loads and carries out its string page commands. Close and
 * save act on the current key held by the MixEnterViewModel singleton, deselecting it and
 * reloading it by its stored column and row.
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using System;

namespace RenraDex.Keyboard.Pro84
{
    public class ME_AreaViewModel : ViewModelBase
    {
        private static ME_AreaViewModel instance = null;

        /// <summary>
        /// The getter creates an instance on first read if none is set; the setter can replace it,
        /// and after null the next read creates a new one.
        /// </summary>
        public static ME_AreaViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ME_AreaViewModel();
                }
                return ME_AreaViewModel.instance;
            }
            set
            {
                ME_AreaViewModel.instance = value;
            }
        }

        public ME_AreaViewModel() : base()
        {
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            this.IsEnabled = true;

        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "close" maps to CLOSE; a string matching no member makes
            // Enum.Parse throw.
            ME_NormalPageCMD pageCMD = (ME_NormalPageCMD)Enum.Parse(typeof(ME_NormalPageCMD), (string)parameter, true);

            switch (pageCMD)
            {
                case ME_NormalPageCMD.CLOSE:
                    this.IsEnabled = false;
                    // Skipped when no key is current, so closing with nothing selected only
                    // disables the panel.
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);

                    }
                    break;
                // OPEN and CANCEL change nothing here.
                case ME_NormalPageCMD.OPEN:
                    break;
                case ME_NormalPageCMD.SAVE:
                    // Saves in AREA mode before deselecting, and unlike CLOSE leaves IsEnabled
                    // unchanged.
                    MixEnterViewModel.Instance.ME_Save(MixEnterButton.ME_MODE.AREA);
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);

                    }
                    break;
                case ME_NormalPageCMD.CANCEL:
                    break;
                default:
                    break;

            }

        }
    }
}
