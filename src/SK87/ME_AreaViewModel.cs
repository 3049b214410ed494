/*
 * Holds the state of the area panel for MixEnterViewModel and is reached through one lazily
 * created shared instance. Loading the panel enables it. Page commands arrive as strings. SAVE
 * stores the entry in AREA mode and CLOSE disables the panel. Both then deselect and reload the
 * current key.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.SK87
{
    public class ME_AreaViewModel : Helpers.ViewModelBase
    {
        private static ME_AreaViewModel _instance;
        public static ME_AreaViewModel Instance
        {
            get
            {
                // The instance is built on first read, and setting null makes the next read build
                // a new one.
                if (_instance == null) _instance = new ME_AreaViewModel();
                return _instance;
            }
            set { _instance = value; }
        }

        public ME_AreaViewModel()
        {

        }

        #region LoadedCmd
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }
        #endregion

        /// <summary>
        ///     控制命令，负责页面的动态变化
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // Matching ignores case, so "save" picks SAVE. A string naming no member makes
            // Enum.Parse throw.
            ME_NormalPageCMD mode = (ME_NormalPageCMD)Enum.Parse(typeof(ME_NormalPageCMD), (string)parameter, true);
            switch (mode)
            {
                case ME_NormalPageCMD.SAVE:
                    MixEnterViewModel.Instance.ME_Save(MixEnterButton.ME_MODE.AREA);
                    // The key is reloaded at its stored column and row only if one is current.
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;

                case ME_NormalPageCMD.CLOSE:
                    // Closing skips the save, but it clears the key just as SAVE does.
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
