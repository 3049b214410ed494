/*
 * Serves as the panel view model for the AREA mode of MixEnterViewModel. Loading enables the
 * panel, and page commands arrive as strings. SAVE asks MixEnterViewModel to save in AREA mode,
 * then deselects and reloads its current key. CLOSE disables the panel and does the same deselect
 * and reload. OPEN and CANCEL change nothing.
 */
using System;
using System.Windows.Input;
using RenraDex.Helpers;
using System.IO.Ports;
using System.Windows;

namespace RenraDex.Keyboard.U98
{
    public class ME_AreaViewModel:ViewModelBase
    {
        private static ME_AreaViewModel _instance;
        /// <summary>
        /// Lazily created on the first get. The setter can replace the instance or set it to null,
        /// and the next get then builds a fresh one.
        /// </summary>
        public static ME_AreaViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ME_AreaViewModel();
                }
                return _instance;
            }
            set { _instance = value; }
        }
        public ME_AreaViewModel() { }
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "save" matches SAVE. A string that names no member makes
            // Enum.Parse throw. A parameter that is not a string fails the cast.
            var cmd = (ME_NormalPageCMD)Enum.Parse(typeof(ME_NormalPageCMD), (string)parameter, true);
            switch (cmd)
            {
                case ME_NormalPageCMD.SAVE:
                    MixEnterViewModel.Instance.ME_Save(ME_MODE.AREA);

                    // The reload uses the column and row numbers stored on MixEnterViewModel, so
                    // it runs only while a current key exists.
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
                case ME_NormalPageCMD.OPEN:
                    break;
                case ME_NormalPageCMD.CANCEL:
                    break;
            }
        }
    }
}
