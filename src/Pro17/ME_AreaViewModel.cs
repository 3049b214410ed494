/*
 * Backs an area-editing page that works against the shared MixEnterViewModel. On Loaded the page
 * is enabled. Page commands arrive as strings and are parsed into ME_NormalPageCMD. SAVE stores in
 * AREA mode, and CLOSE disables the page. After either one, the current key is deselected and
 * redrawn.
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using System;

namespace RenraDex.Keyboard.Pro17
{
    public class ME_AreaViewModel : ViewModelBase
    {
        // 生成一个静态的_Instance.为了唯一性
        private static ME_AreaViewModel _Instance;
        /// <summary>
        /// Created lazily on the first get. Setting it to null makes the next get build a fresh
        /// instance.
        /// </summary>
        public static ME_AreaViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new ME_AreaViewModel();
                }

                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        //构造函数
        public ME_AreaViewModel()
        {
        }

        /// <summary>
        /// 重写该方法
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }

        /// <summary>
        /// 重写该方法
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {

            //将参数转换ME_NormalPageCMD类型值
            ME_NormalPageCMD cmd = (ME_NormalPageCMD)Enum.Parse(typeof(ME_NormalPageCMD), (String)parameter, true);
            // The parse ignores case, so "save" selects SAVE. A non-string parameter or an unknown
            // name throws before this switch.
            switch (cmd)
            {
                case ME_NormalPageCMD.SAVE:
                    MixEnterViewModel.Instance.ME_Save(MixEnterButton.ME_MODE.AREA);

                    // When no key is current, only the save happens, with no deselect or reload.
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_NormalPageCMD.CLOSE:
                    IsEnabled = false;
                    //取消选择单件
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                // OPEN and CANCEL leave all state unchanged.
                case ME_NormalPageCMD.OPEN:

                    break;
                case ME_NormalPageCMD.CANCEL:

                    break;
            }


        }
    }
}
