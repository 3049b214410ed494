/*
 * Runs a single-item editing page that turns itself on when loaded and acts on string page
 * commands through the shared MixEnterViewModel instance. Saving and closing both deselect the
 * current key, if there is one, and reload it by its stored column and row. Opening and cancelling
 * do nothing here.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.M96F
{
    public class ME_SingleViewModel : ViewModelBase
    {
        private static ME_SingleViewModel instance;

        /// <summary>
        /// Creates one shared instance the first time it is read. The setter can replace it, and
        /// the public constructor still allows other instances.
        /// </summary>
        public static ME_SingleViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ME_SingleViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }

        public ME_SingleViewModel() : base() { }

        public override void LoadedCmd_Execute(object parameter)
        {
            this.IsEnabled = true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "save" matches SAVE. An unknown name makes Enum.Parse
            // throw, and a non-string parameter fails the cast.
            switch ((ME_SinglePageCMD) Enum.Parse(typeof(ME_SinglePageCMD), (string) parameter, true))
            {
                case ME_SinglePageCMD.SAVE:
                    // The save runs before the current key is deselected and reloaded.
                    MixEnterViewModel.Instance.ME_Save(ME_MODE.SINGLE);
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_SinglePageCMD.CLOSE:
                    // Closing disables the page without saving, but still resets the key's
                    // selection.
                    this.IsEnabled = false;
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case ME_SinglePageCMD.OPEN:
                    break;
                case ME_SinglePageCMD.CANCEL:
                    break;
                default:
                    break;
            }
        }
    }
}
