/*
 * Backs the single-mode sub-page opened from the mix-enter page. It enables itself on load and
 * turns its page commands into calls on the shared MixEnterViewModel instance. SAVE stores the
 * current key in SINGLE mode, then deselects that key and redraws it from the model. CLOSE
 * disables the page and does the same deselect and redraw without saving.
 */
using System;
using RenraDex.Helpers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.IFD68
{
    public class ME_SingleViewModel : ViewModelBase
    {
        static ME_SingleViewModel _Instance;
        /// <summary>
        /// Created lazily on the first read; the public setter can replace the shared instance.
        /// </summary>
        public static ME_SingleViewModel Instance
        {
            get
            {
                if (null == _Instance)
                {
                    _Instance = new ME_SingleViewModel();
                }

                return _Instance;
            }
            set { _Instance = value; }
        }


        public ME_SingleViewModel()
        {

        }



        #region Command
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The string parameter is matched to ME_SinglePageCMD ignoring case; an unknown name
            // makes Enum.Parse throw, and a non-string parameter fails the cast.
            ME_SinglePageCMD cmd = (ME_SinglePageCMD)Enum.Parse(typeof(ME_SinglePageCMD), (string)parameter, true);

            switch (cmd)
            {
                case ME_SinglePageCMD.SAVE:
                    // SAVE leaves IsEnabled as it is; only CLOSE clears it.
                    MixEnterViewModel.Instance.ME_Save(MixEnterButton.ME_MODE.SINGLE);

                    if (null != MixEnterViewModel.Instance.curKey)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_SinglePageCMD.CLOSE:
                    IsEnabled = false;

                    if (null != MixEnterViewModel.Instance.curKey)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }

                    break;
                // OPEN and CANCEL are accepted but change nothing.
                case ME_SinglePageCMD.OPEN:
                case ME_SinglePageCMD.CANCEL:
                    break;
            }
        }
        #endregion
    }
}
