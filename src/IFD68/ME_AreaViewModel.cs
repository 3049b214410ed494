/*
 * View model for an area editing panel, used through a lazily created shared instance. Loading
 * enables the panel. Page commands arrive as strings and are parsed to an enum: SAVE saves through
 * the shared MixEnterViewModel in AREA mode, CLOSE disables the panel, and both then deselect and
 * reload the current key if one is set. OPEN and CANCEL do nothing.
 */
using System;

namespace RenraDex.Keyboard.IFD68
{
    public class ME_AreaViewModel : Helpers.ViewModelBase
    {
        #region Instance
        static ME_AreaViewModel _Instance;
        /// <summary>
        /// Created on first read when null; assigning null through the setter makes the next read
        /// build a fresh instance.
        /// </summary>
        public static ME_AreaViewModel Instance
        {
            get
            {
                if (null == _Instance)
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
        #endregion

        #region Ctor
        public ME_AreaViewModel()
        {
        }
        #endregion

        #region LoadedCmd

        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }

        #endregion

        #region PageCmd
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "save" maps to SAVE; a non-string parameter throws
            // InvalidCastException, and an unknown name throws ArgumentException.
            ME_NormalPageCMD key = (ME_NormalPageCMD)Enum.Parse(typeof(ME_NormalPageCMD), (String)parameter, true);
            switch (key)
            {
                case ME_NormalPageCMD.SAVE:
                    {
                        MixEnterViewModel.Instance.ME_Save(UserControl.MixEnterButton.ME_MODE.AREA);
                        // Reload uses the stored column and row of the current key to refresh that
                        // key after it is deselected.
                        if (null != MixEnterViewModel.Instance.curKey)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }
                        break;
                    }
                case ME_NormalPageCMD.CLOSE:
                    {
                        // CLOSE discards nothing explicitly and saves nothing; it only disables
                        // the panel.
                        IsEnabled = false;
                        if (null != MixEnterViewModel.Instance.curKey)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }
                        break;
                    }
                case ME_NormalPageCMD.OPEN:
                    {
                        break;
                    }
                case ME_NormalPageCMD.CANCEL:
                    {
                        break;
                    }
            }
        }
        #endregion
    }
}
