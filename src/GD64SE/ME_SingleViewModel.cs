/*
 * Runs the single-key effect page. A lazily created shared instance enables itself when loaded. On
 * SAVE or CLOSE it hands the work to the shared MixEnterViewModel, which stores the effect and
 * redraws the picked key's button from the stored settings. It relies on that view model's
 * picked-key indices, which its KeyCmd sets earlier.
 */
using System.Windows;
using RenraDex.UserControl;
using Helpers;

namespace RenraDex.Keyboard.GD64SE
{
    
    public class ME_SingleViewModel : ViewModelBase 
    {
        private static ME_SingleViewModel vInstance;

        /// <summary>
        /// Created on first read and replaceable through the setter, so callers going through
        /// Instance share one object until it is replaced.
        /// </summary>
        public static ME_SingleViewModel Instance
        {
            get
            {
                if (vInstance == null)
                    vInstance = new ME_SingleViewModel(); 
                return ME_SingleViewModel.vInstance;
            }
            set 
            {
                ME_SingleViewModel.vInstance = value; 
            }
        }

        public ME_SingleViewModel()
        { 

        }
        public override void LoadedCmd_Execute(object parameter)
        {
            this.IsEnabled = true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The command name is matched ignoring case, so "save" and "SAVE" both pick SAVE. A
            // string naming no member makes Enum.Parse throw before any case runs.
            switch ((ME_SinglePageCMD)System.Enum.Parse(typeof(ME_SinglePageCMD), parameter as string, true))
            {
                case ME_SinglePageCMD.SAVE:
                    {
                        // ME_Save runs first, so the reload below reads back what it just stored.
                        // With conn_index -1 ME_Save stores nothing, and the reload shows the
                        // earlier settings.
                        MixEnterViewModel.Instance.ME_Save(MixEnterButton.ME_MODE.SINGLE);
                        if (MixEnterViewModel.Instance.curKey != null)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }
                    }
                    break;
                case ME_SinglePageCMD.CLOSE:
                    {
                        // Closing saves nothing; the key is deselected and its button is reloaded
                        // from the stored model values.
                        this.IsEnabled = false;
                        if (MixEnterViewModel.Instance.curKey != null)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }
                    }
                    break;
                // CANCEL and OPEN are accepted but change nothing.
                case ME_SinglePageCMD.CANCEL:
                case ME_SinglePageCMD.OPEN:
                    break;
                default:
                    return;
            }
        }
    }
}
