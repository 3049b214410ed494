/*
 * Runs a single-key editing panel: loading it enables the panel, and string page commands are
 * parsed into ME_SinglePageCMD values that either save through the shared MixEnterViewModel
 * singleton or close the panel. On save and on close, the shared current key is deselected and
 * reloaded by its column and row.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.ID68
{
    public class ME_SingleViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily on first get; the public setter can replace it, and setting it to null
        /// makes the next get build a new one.
        /// </summary>
        private static ME_SingleViewModel instance;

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
            set { instance = value; }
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
            // The match is case-insensitive, so "save" maps to SAVE; an unknown name makes
            // Enum.Parse throw, and a non-string parameter fails the cast.
            ME_SinglePageCMD cmd = (ME_SinglePageCMD)Enum.Parse(typeof(ME_SinglePageCMD), (string)parameter, true);
            switch (cmd)
            {
                case ME_SinglePageCMD.SAVE:
                    {
                        // IsEnabled is left unchanged, so the panel stays open after saving,
                        // unlike CLOSE.
                        MixEnterViewModel.Instance.ME_Save(ME_MODE.SINGLE);
                        //如果为自定义灯效主面板的按键,保存时弹出窗体,需要关闭恢复状态,单键按键后保存后,会恢复状态
                        if (MixEnterViewModel.Instance.curKey != null)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }
                        break;

                    }
                case ME_SinglePageCMD.CLOSE:
                    {
                        IsEnabled = false;
                        if (MixEnterViewModel.Instance.curKey != null)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }
                        break;
                    }
                // OPEN and CANCEL change no state here.
                case ME_SinglePageCMD.OPEN:
                    {
                        break;

                    }
                case ME_SinglePageCMD.CANCEL:

                    break;

            }
        }
    }

}
