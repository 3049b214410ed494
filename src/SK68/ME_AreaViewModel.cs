/*
 * View model for the SK68 area panel that works with the shared MixEnterViewModel. The panel is
 * enabled when the page loads. A text command then either saves in AREA mode or closes the panel.
 * Both commands finish by deselecting the current key and reloading it by its stored column and
 * row.
 */
using RenraDex.UserControl;
using Helpers;
using System;
using static RenraDex.UserControl.MixEnterButton;

namespace RenraDex.Keyboard.SK68
{
    public class ME_AreaViewModel : ViewModelBase
    {
        #region Public
        private static ME_AreaViewModel _me_keyboardArea;

        /// <summary>
        /// Created on the first read. Setting null makes the next read create a new instance.
        /// </summary>
        public static ME_AreaViewModel Instance
        {
            get
            {
                if (_me_keyboardArea == null)
                {
                    _me_keyboardArea = new ME_AreaViewModel();
                }
                return _me_keyboardArea;
            }
            set { _me_keyboardArea = value; }
        }

        #endregion


        #region 构造函数
        public ME_AreaViewModel()
        {
        }

        #endregion

        #region 方法区

        /// <summary>
        /// 页面加载时启用区域设置
        /// </summary>
        /// <param name="parameter">加载参数</param>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }

        /// <summary>
        /// 处理页面命令（保存、关闭）
        /// </summary>
        /// <param name="parameter">命令参数</param>
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "save" maps to SAVE. A parameter that is not a string fails
            // the cast, and an unknown name makes Enum.Parse throw. Any other parsed value matches
            // no case and does nothing.
            ME_NormalPageCMD tmpPageCMD = (ME_NormalPageCMD)Enum.Parse(typeof(ME_NormalPageCMD), (string)parameter, true);

            switch (tmpPageCMD)
            {

                case ME_NormalPageCMD.SAVE:
                    //保存
                    MixEnterViewModel.Instance.ME_Save(MixEnterButton.ME_MODE.AREA);
                    //保存后
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        // Deselecting before ReloadKey means the key is reloaded in its unselected
                        // state.
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_NormalPageCMD.CLOSE:
                    // Only the close command disables the panel; saving leaves it enabled.
                    IsEnabled = false;
                    //关闭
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
