/*
 * Handles the area panel's load and page commands: loading enables it, SAVE saves through the
 * shared MixEnterViewModel in AREA mode, CLOSE disables it, and both then deselect and reload that
 * view model's current key.
 */
using RenraDex.UserControl;

namespace RenraDex.Keyboard.GAS68
{
    public class ME_AreaViewModel : Helpers.ViewModelBase
    {
        private static ME_AreaViewModel _instance;

        /// <summary>
        /// Built on first read if unset; assigning null makes the next read build a fresh instance.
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

        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // A non-string parameter throws on the cast; Enum.Parse ignores case, so "save" picks
            // SAVE, and throws on unknown names.
            string parameterStr = (string)parameter;
            switch ((ME_NormalPageCMD)System.Enum.Parse(typeof(ME_NormalPageCMD), parameterStr, true))
            {
                case ME_NormalPageCMD.SAVE:
                    // Saving runs before the key is deselected and reloaded; SAVE leaves IsEnabled
                    // unchanged.
                    MixEnterViewModel.Instance.ME_Save(MixEnterButton.ME_MODE.AREA);
                    {
                        MixEnterButton curKey = MixEnterViewModel.Instance.curKey;
                        // With no current key, nothing is reloaded.
                        if ((object)curKey != null)
                        {
                            curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }
                        break;
                    }
                case ME_NormalPageCMD.CLOSE:
                    {
                        IsEnabled = false;
                        MixEnterButton curKey = MixEnterViewModel.Instance.curKey;
                        if ((object)curKey != null)
                        {
                            curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }
                        break;
                    }
                case ME_NormalPageCMD.OPEN:
                // OPEN and CANCEL change nothing here.
                case ME_NormalPageCMD.CANCEL:
                    break;
            }
        }
    }
}
