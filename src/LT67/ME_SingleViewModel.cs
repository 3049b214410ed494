/*
 * Backs a single-key editing panel that works through the shared MixEnterViewModel instance.
 * Loading enables the panel, and page commands arrive as strings that are parsed into
 * ME_SinglePageCMD values. Save passes SINGLE mode to ME_Save, and Close disables the panel; both
 * then deselect and reload the current key when one is set.
 */
using RenraDex.Helpers;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using RenraDex;

namespace RenraDex.Keyboard.LT67
{
    public class ME_SingleViewModel : ViewModelBase
    {
        private static ME_SingleViewModel instance;

        /// <summary>
        /// The instance is built on first read; setting null makes the next read build a fresh one.
        /// </summary>
        public static ME_SingleViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ME_SingleViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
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
            // The parse ignores case, so "save" maps to SAVE; a non-string, null or unknown
            // parameter throws here.
            ME_SinglePageCMD singlePageCMD = (ME_SinglePageCMD)Enum.Parse(typeof(ME_SinglePageCMD), (string)parameter, ignoreCase: true);
            switch (singlePageCMD)
            {
                case ME_SinglePageCMD.SAVE:
                    MixEnterViewModel.Instance.ME_Save(ME_MODE.SINGLE);
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        // The key is reloaded by its stored column and row rather than through
                        // curKey.
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_SinglePageCMD.CLOSE:
                    // Unlike SAVE, only this branch turns IsEnabled off, so saving leaves the
                    // panel open.
                    IsEnabled = false;
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
            }
        }
    }
}
