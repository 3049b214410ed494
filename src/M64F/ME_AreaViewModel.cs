/*
 * Runs the area mode of the mix-enter editor. Loading the view enables it. The SAVE page command
 * stores the result through the shared MixEnterViewModel in area mode. The CLOSE command disables
 * the view. After either of these, the current key is deselected and reloaded by its column and
 * row. OPEN and CANCEL do nothing, and one lazily created instance is shared through the static
 * property.
 */
using RenraDex.Common;
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.M64F
{
    public class ME_AreaViewModel:ViewModelBase
    {
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
           
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "save" and "SAVE" both select SAVE. A string that names
            // no member throws, and a parameter that is not a string fails in the cast.
            ME_NormalPageCMD cmd = (ME_NormalPageCMD)Enum.Parse(typeof(ME_NormalPageCMD), (String)parameter, true);
            switch (cmd)
            {
                case ME_NormalPageCMD.OPEN:
                   
                    break;
                case ME_NormalPageCMD.SAVE:
                    // The save runs before deselecting, so the key is still marked selected while
                    // area mode stores it.
                    MixEnterViewModel.Instance.ME_Save(RenraDex.UserControl.MixEnterButton.ME_MODE.AREA);

                    if (MixEnterViewModel.Instance.curKey != null)
                    {//删除选择框
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        // The key is reloaded by the stored column and row so it redraws without
                        // its selection.
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_NormalPageCMD.CLOSE:
                    IsEnabled = false;
                  
                    if (MixEnterViewModel.Instance.curKey != null)
                    {//删除选择框
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }

                    break;
                case ME_NormalPageCMD.CANCEL:

                    break;
            }
        }

        #region single
        /// <summary>
        /// The instance is created on first get. The setter can replace it, and setting null makes
        /// the next get build a fresh one.
        /// </summary>
        private static ME_AreaViewModel _Instance;
        public static ME_AreaViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new ME_AreaViewModel();
                }
                return ME_AreaViewModel._Instance;
            }
            set { ME_AreaViewModel._Instance = value; }
        }
        #endregion
    }
}
