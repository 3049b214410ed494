/*
 * A lazily created shared view model drives a single-mode mix-enter page. Loading the page enables
 * it. Page commands arrive as strings: Save stores through the shared MixEnterViewModel in SINGLE
 * mode, and Close disables the page. Both then deselect and reload any current key.
 */
using RenraDex.Keyboard.M64F;
using RenraDex.Util;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.M64F
{
    public class ME_SingleViewModel : Helpers.ViewModelBase
    {
        static ME_SingleViewModel _Instance;
        public static ME_SingleViewModel Instance
        {
            // The first read creates the instance and later reads reuse it; assigning null through
            // the setter makes the next read create a new one.
            get => _Instance = _Instance ?? new ME_SingleViewModel();
            set => _Instance = value;
        }

        public ME_SingleViewModel() { }

        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;

        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an ME_SinglePageCMD member, matched ignoring
            // case (e.g. "save" gives SAVE); any other text makes Enum.Parse throw.
            var cmd = (ME_SinglePageCMD)Enum.Parse(typeof(ME_SinglePageCMD), (string)parameter, true);

            switch (cmd)
            {
                case ME_SinglePageCMD.SAVE:
                    MixEnterViewModel.Instance.ME_Save(RenraDex.UserControl.MixEnterButton.ME_MODE.SINGLE);
                    // Only when a key is current is it deselected and then reloaded by its stored
                    // column and row.
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_SinglePageCMD.CLOSE:
                    {
                        // Closing disables the page without saving, then runs the same
                        // deselect-and-reload step as Save.
                        IsEnabled = false;
                        if (MixEnterViewModel.Instance.curKey != null)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }
                        break;
                    }
                // OPEN and CANCEL are accepted but change nothing.
                case ME_SinglePageCMD.OPEN:
                    break;
                case ME_SinglePageCMD.CANCEL:
                    break;
            }
        }
    }
}
