/*
 * Drives the area panel of the mix-enter editor. A lazily created shared instance is enabled when
 * its view loads. Page commands arrive as strings and either save through the shared
 * MixEnterViewModel in area mode or close the panel. Both paths then deselect the current key, if
 * any, and reload it by column and row.
 */
using RenraDex.UserControl;
using System;
using System.Windows;

namespace RenraDex.Keyboard.Pro64
{
    public class ME_AreaViewModel : Helpers.ViewModelBase
    {
        private static ME_AreaViewModel m_Instance = null;
        /// <summary>
        /// Created on first read if none was assigned. The setter can replace it, and the public
        /// constructor allows other instances.
        /// </summary>
        public static ME_AreaViewModel Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new ME_AreaViewModel();
                }
                return m_Instance;
            }
            set
            {
                m_Instance = value;
            }
        }

        #region CTOR
        public ME_AreaViewModel() : base()
        {

        }

        #endregion
        #region Events

        override public void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }
        #endregion
        #region Privates

        override public void PageCmd_Execute(object parameter)
        {
            string paramStr = (string)parameter;
            // The match ignores case, so "save" matches SAVE. A null parameter or an unknown name
            // throws before any case runs.
            ME_NormalPageCMD cmd = (ME_NormalPageCMD)Enum.Parse(typeof(ME_NormalPageCMD), paramStr, true);
            switch (cmd)
            {
                case ME_NormalPageCMD.SAVE:
                    MixEnterViewModel.Instance.ME_Save(MixEnterButton.ME_MODE.AREA);
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                // OPEN and CANCEL are accepted but change nothing.
                case ME_NormalPageCMD.OPEN:
                    break;
                case ME_NormalPageCMD.CANCEL:
                    break;
                case ME_NormalPageCMD.CLOSE:
                    // Closing does not save; it only disables the panel and clears the key
                    // selection.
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
