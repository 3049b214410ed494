/*
 * Holds the enabled state of an area-editing panel and handles its page commands, with one shared
 * instance created lazily. Loading enables the panel. A SAVE command saves through
 * MixEnterViewModel in AREA mode, and a CLOSE command disables the panel; after either, any
 * current key is deselected and reloaded.
 */
using System;


namespace RenraDex.Keyboard.GD64SE
{
    public class ME_AreaViewModel : Helpers.ViewModelBase
    {
        private static ME_AreaViewModel _instance;
        /// <summary>
        /// The getter creates an instance only when none is stored, so setting null makes the next
        /// read create a fresh one.
        /// </summary>
        public static ME_AreaViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ME_AreaViewModel();
                }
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

        #region override methods
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "save" matches SAVE; a null or unknown string throws before
            // the switch runs.
            ME_NormalPageCMD elm = (ME_NormalPageCMD)Enum.Parse(typeof(ME_NormalPageCMD), (string)parameter, true);
            switch (elm)
            {
                // SAVE leaves the panel enabled, unlike CLOSE.
                case ME_NormalPageCMD.SAVE:
                    MixEnterViewModel.Instance.ME_Save(UserControl.MixEnterButton.ME_MODE.AREA);
                    // The reload uses MixEnterViewModel's stored column and row numbers for the
                    // current key.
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
