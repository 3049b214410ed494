/*
 * Handles the page commands of the area editing panel. Loading the panel enables it. SAVE stores
 * the area settings through the shared MixEnterViewModel, and both SAVE and CLOSE then deselect
 * and reload the key that MixEnterViewModel holds as current.
 */
using System;

namespace RenraDex.Keyboard.LT67
{
    public class ME_AreaViewModel : Helpers.ViewModelBase
    {
        /**********************************************************************/
        private static ME_AreaViewModel _instance;
        /// <summary>
        /// Created on first read; assigning null makes the next read build a new instance.
        /// </summary>
        public static ME_AreaViewModel Instance { get { if (_instance == null) _instance = new ME_AreaViewModel(); return _instance; } set { _instance = value; } }
        /**********************************************************************/
        public override void LoadedCmd_Execute(object parameter)
        {
            this.IsEnabled = true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an enum member, matched ignoring case; a null
            // or non-string parameter, or an unknown name, makes the cast or Enum.Parse throw.
            ME_NormalPageCMD cmd = (ME_NormalPageCMD)Enum.Parse(typeof(ME_NormalPageCMD), (string)parameter, true); //获取参数转成需要的枚举
            switch (cmd)
            {
                case ME_NormalPageCMD.SAVE:
                    // Unlike CLOSE, SAVE leaves IsEnabled as it is, so the panel stays enabled
                    // after saving.
                    MixEnterViewModel.Instance.ME_Save(ME_MODE.AREA);
                    // 重置视图
                    if(MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_NormalPageCMD.CLOSE:
                    this.IsEnabled = false;
                    // 重置视图
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                // OPEN and CANCEL are accepted but change nothing.
                case ME_NormalPageCMD.OPEN:
                case ME_NormalPageCMD.CANCEL:
                    break;
            }
        }

    }
}
