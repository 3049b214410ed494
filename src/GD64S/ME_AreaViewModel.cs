/*
 * Backs the area-mode editing page for mix-enter keys through one lazily created shared instance.
 * Loading the page enables it, and page commands arrive as strings that are parsed into
 * ME_NormalPageCMD values. SAVE passes the AREA mode to MixEnterViewModel's save method, while
 * CLOSE disables the page. Both clear the current key's selection and reload that key from its
 * stored column and row.
 */
using RenraDex.UserControl;
using System;

namespace RenraDex.Keyboard.GD64S
{
    public class ME_AreaViewModel : Helpers.ViewModelBase
    {
        static private ME_AreaViewModel _instance;
        static public ME_AreaViewModel Instance
        {
            get
            {
                if (_instance == null)
                { _instance = new ME_AreaViewModel(); }
                return _instance;
            }
            // Assigning null here makes the next read build a fresh instance.
            set
            {
                _instance = value;
            }
        }
        public ME_AreaViewModel():base()
        {
        }
        #region 页面命令
        /// <summary>
        /// 载入命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }
        /// <summary>
        /// 自身的页内命令，用于非公共命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // Names match ignoring case, so "save" becomes SAVE; an unknown name throws, and a
            // parsed value with no case below does nothing.
            ME_NormalPageCMD _temp = (ME_NormalPageCMD)Enum.Parse(typeof(ME_NormalPageCMD), (string)parameter, true);
            switch (_temp)
            {
                case ME_NormalPageCMD.SAVE://保存
                    MixEnterViewModel.Instance.ME_Save(MixEnterButton.ME_MODE.AREA);
                    // No key may be selected, so the selection is only cleared and the key
                    // reloaded when one exists.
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
            }
        }

        #endregion
    }
}
