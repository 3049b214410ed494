/*
 * Drives a panel that is enabled when loaded and handles close and save commands given as strings.
 * Both commands act on the shared MixEnterViewModel: if it has a current key, that key is
 * deselected and reloaded from its stored column and row. Save first stores the data in area mode.
 */
using Helpers;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;

namespace RenraDex.Keyboard.IFDNL68
{
    public class ME_AreaViewModel : ViewModelBase
    {
        private static ME_AreaViewModel _instance;
        /// <summary>
        /// Created on first read while the field is null, so setting null makes the next read build
        /// a fresh instance.
        /// </summary>
        public static ME_AreaViewModel Instance
        {
            get
            {
                if (_instance == null)
                { _instance = new ME_AreaViewModel(); }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        public ME_AreaViewModel()
        {

        }
        public override void LoadedCmd_Execute(object parameter)
        {
            this.IsEnabled = true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The match ignores case, so "close" selects CLOSE; a string naming no member makes
            // Enum.Parse throw, and any other member does nothing.
            ME_NormalPageCMD cmd = (ME_NormalPageCMD)Enum.Parse(typeof(ME_NormalPageCMD), (String)parameter, true);
            switch (cmd)
            {
                case ME_NormalPageCMD.CLOSE:
                    {
                        this.IsEnabled = false;
                        if(MixEnterViewModel.Instance.curKey != null)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum,
                                MixEnterViewModel.Instance.curKeyRowNum);
                        }
                    }
                    break;
                // Unlike CLOSE, saving leaves IsEnabled unchanged, so the panel stays enabled.
                case ME_NormalPageCMD.SAVE:
                    {
                        MixEnterViewModel.Instance.ME_Save(UserControl.MixEnterButton.ME_MODE.AREA);
                        if (MixEnterViewModel.Instance.curKey != null)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum,
                                MixEnterViewModel.Instance.curKeyRowNum);
                        }
                    }
                    break;
            }
        }
    }
}
