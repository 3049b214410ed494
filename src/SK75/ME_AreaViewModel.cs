/*
 * Runs the area edit panel of the mix-enter page as a lazily created shared instance that is
 * switched on when loaded. Its page commands save or close through the shared MixEnterViewModel,
 * then deselect and redraw the key it is editing.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Xml.Schema;


namespace RenraDex.Keyboard.SK75
{
    public class ME_AreaViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on first read of Instance; the setter can replace it or set it back to null,
        /// which makes the next read build a fresh one.
        /// </summary>
        private static ME_AreaViewModel _Instance = null;
        public static ME_AreaViewModel Instance { get { if (_Instance == null) { _Instance = new ME_AreaViewModel(); } return _Instance; } set { _Instance = value; } }
	
        public ME_AreaViewModel()
        {
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an ME_NormalPageCMD member, matched
            // case-insensitively; null, any other type or an unknown name throws here.
            ME_NormalPageCMD item = (ME_NormalPageCMD)Enum.Parse(typeof(ME_NormalPageCMD), (string)parameter, true);

            switch (item)
            {

                // Saving in AREA mode leaves the panel enabled; only CLOSE turns it off.
                case ME_NormalPageCMD.SAVE:
                    MixEnterViewModel.Instance.ME_Save(ME_MODE.AREA);
                    // With no current key there is nothing to deselect, so the save stands without
                    // a redraw.
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        // Reloads from the stored column and row rather than from the key object,
                        // so the key is redrawn in its unselected state.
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
                // OPEN and CANCEL are accepted but change nothing.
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
