/*
 * Drives an area-editing panel that turns on when loaded and reports back to the shared
 * MixEnterViewModel. Page commands arrive as strings; CLOSE disables the panel, while SAVE first
 * stores through MixEnterViewModel in AREA mode. Both then deselect and reload whichever key
 * MixEnterViewModel currently holds.
 */
using RenraDex.Helpers;
using RenraDex.Keyboard;
using RenraDex.Keyboard.Pro96;
using RenraDex.UserControl;
using System;
using System.Runtime.CompilerServices;

namespace RenraDex.Keyboard.Pro96
{
    public class ME_AreaViewModel : ViewModelBase
    {
        private static ME_AreaViewModel instance;
        public static ME_AreaViewModel Instance
        {
            // Created lazily on first read; the setter can replace the shared instance.
            get { if (instance == null) { instance = new ME_AreaViewModel(); } return instance; }
            set { instance = value; }
        }

        public ME_AreaViewModel() : base() { }

        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Matching ignores case, so "close" selects CLOSE; a name outside ME_NormalPageCMD
            // makes Enum.Parse throw.
            switch ((ME_NormalPageCMD)Enum.Parse(typeof(ME_NormalPageCMD), (string)parameter, true))
            {
                case ME_NormalPageCMD.CLOSE:
                    IsEnabled = false;
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        // The key is reloaded at the column and row MixEnterViewModel stored for
                        // it.
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_NormalPageCMD.SAVE:
                        // SAVE leaves IsEnabled unchanged, unlike CLOSE.
                        MixEnterViewModel.Instance.ME_Save(MixEnterButton.ME_MODE.AREA);
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
