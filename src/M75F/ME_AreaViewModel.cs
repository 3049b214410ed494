/*
 * Drives the area editing panel of the mixed-entry screen through one lazily built shared
 * instance. LoadedCmd enables the panel; PageCmd turns a command string into ME_NormalPageCMD and
 * either saves through MixEnterViewModel in AREA mode or closes the panel. In both of those cases
 * it deselects the current key and reloads it by its column and row.
 */
using System;

namespace RenraDex.Keyboard.M75F
{
    public class ME_AreaViewModel : Helpers.ViewModelBase
    {
        private static ME_AreaViewModel _instance;

        /// <summary>
        /// Built on first read; the setter can swap or clear it, and a read after clearing builds a
        /// new one.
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
            this.IsEnabled = true;


        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parse ignores case, so "save" gives SAVE; a name outside the enum throws
            // ArgumentException, and a non-string parameter fails the cast.
            ME_NormalPageCMD cmd = (ME_NormalPageCMD)Enum.Parse(typeof(ME_NormalPageCMD), (string)parameter, true);

            switch (cmd)
            {
                case ME_NormalPageCMD.SAVE:
                    MixEnterViewModel.Instance.ME_Save(ME_MODE.AREA);
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_NormalPageCMD.CLOSE:
                    this.IsEnabled = false;
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                // Both are accepted but change nothing.
                case ME_NormalPageCMD.OPEN:
                case ME_NormalPageCMD.CANCEL:
                    break;
            }

        }



    }
}
