/*
 * Runs a panel that is enabled once it is loaded and answers text commands by calling on the
 * shared MixEnterViewModel instance. SAVE stores the configuration in AREA mode. CLOSE disables
 * the panel. Both then deselect that instance's current key and reload it at its stored column and
 * row, so the key's view is rebuilt from its saved state.
 */
using RenraDex.Helpers;
using RenraDex.Keyboard.U87;
using System;
using System.Windows;

namespace RenraDex.Keyboard.U87
{
    public class ME_AreaViewModel : ViewModelBase
    {
        private static ME_AreaViewModel instance = null;

        /// <summary>
        /// The getter creates the instance on first read with no locking, and the setter can swap
        /// it out, so every caller shares whichever object is stored at the time.
        /// </summary>
        public static ME_AreaViewModel Instance { get => instance ?? (instance = new ME_AreaViewModel()); set => instance = value; }

        public ME_AreaViewModel()
        {
           
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }

        
        public override void PageCmd_Execute(object parameter)
        {
            
            // The match ignores case, so "save" selects SAVE. A string that names no member makes
            // Enum.Parse throw, and a non-string parameter makes the cast throw.
            var tmp = (ME_NormalPageCMD)Enum.Parse(typeof(ME_NormalPageCMD), (string)parameter, true);
            //切换页面主命令
            switch (tmp)
            {
             
                //保存按键配置
                case ME_NormalPageCMD.SAVE:
                   
                    MixEnterViewModel.Instance.ME_Save(ME_MODE.AREA);
                    // With no key selected there is nothing to deselect or reload, so the panel
                    // only saves and the key step is skipped.
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected=false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                  
                    break;
                case ME_NormalPageCMD.CLOSE:
                   
                    // The panel is disabled before the key is reloaded, so the reload runs while
                    // the panel is already off.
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
                default:
                    break;
            }
        }

      
    }
}
