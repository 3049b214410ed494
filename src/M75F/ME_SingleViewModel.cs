/*
 * Backs a single-mode editing page, reached through a lazily created shared instance and enabled
 * once loaded. Page commands arrive as strings and are parsed case-insensitively into
 * ME_SinglePageCMD. SAVE saves through MixEnterViewModel in SINGLE mode, and CLOSE disables the
 * page. Both then deselect and reload MixEnterViewModel's current key, if one is set.
 */
using System;

namespace RenraDex.Keyboard.M75F
{
    public class ME_SingleViewModel : Helpers.ViewModelBase
    {
        static ME_SingleViewModel _instance;
        /// <summary>
        /// Created on first get. Setting it to null makes the next get build a fresh instance.
        /// </summary>
        public static ME_SingleViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ME_SingleViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        public ME_SingleViewModel()
            : base()
        {
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse throws if the text names no member, and the cast throws if the parameter
            // is not a string.
            ME_SinglePageCMD cmd = (ME_SinglePageCMD)Enum.Parse(typeof(ME_SinglePageCMD), (string)parameter, true);
            switch (cmd)
            {

                case ME_SinglePageCMD.SAVE:
                    {
                        MixEnterViewModel.Instance.ME_Save(ME_MODE.SINGLE);
                        if (MixEnterViewModel.Instance.curKey != null)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }
                    }
                    break;
                case ME_SinglePageCMD.CLOSE:
                    {
                        IsEnabled = false;
                        if (MixEnterViewModel.Instance.curKey != null)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

    }
}
