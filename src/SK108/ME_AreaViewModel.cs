/*
 * Backs the mixed-entry area panel, with one lazily created shared instance handling the page's
 * load and command events. Commands arrive as strings and are parsed into ME_NormalPageCMD. SAVE
 * and CLOSE both act on MixEnterViewModel.Instance: if it has a current key, they deselect it and
 * reload it by column and row. OPEN and CANCEL do nothing.
 */
using Helpers;
using System;
using System.Windows;

namespace RenraDex.Keyboard.SK108
{
    /// <summary>
    ///     @Brief: 混合录入页面
    /// </summary>
    public class ME_AreaViewModel : ViewModelBase
    {
        // 单例
        private static ME_AreaViewModel _me_AreaViewModel = null;
        /// <summary>
        /// Reading creates the instance on first use; assigning null makes the next read build a
        /// fresh one.
        /// </summary>
        public static ME_AreaViewModel Instance
        {
            get
            {
                if (_me_AreaViewModel == null)
                {
                    _me_AreaViewModel = new ME_AreaViewModel();
                }
                return _me_AreaViewModel;
            }
            set
            {
                _me_AreaViewModel = value;
            }
        }

        public ME_AreaViewModel()
        {

        }

        public override void LoadedCmd_Execute(Object parameter)
        {
            IsEnabled = true;
        }
        public override void PageCmd_Execute(Object parameter)
        {
            // The parse ignores case, so "save" matches SAVE; a string naming no member makes
            // Enum.Parse throw, and a non-string parameter fails the cast.
            switch ((ME_NormalPageCMD)Enum.Parse(typeof(ME_NormalPageCMD), (string)parameter, true))
            {
                case ME_NormalPageCMD.SAVE:
                    {
                        // Saves in AREA mode before releasing the key; unlike CLOSE, the panel
                        // stays enabled afterwards.
                        MixEnterViewModel.Instance.ME_Save(RenraDex.UserControl.MixEnterButton.ME_MODE.AREA);
                        if (MixEnterViewModel.Instance.curKey != null)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }
                        break;
                    }
                    
                case ME_NormalPageCMD.CLOSE:
                    {
                        IsEnabled = false;
                        if (MixEnterViewModel.Instance.curKey != null)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }
                        break;
                    }
                    
                case ME_NormalPageCMD.OPEN:
                    {
                        break;
                    }

                case ME_NormalPageCMD.CANCEL:
                    {
                        break;
                    }
            }
        }
    }
}
