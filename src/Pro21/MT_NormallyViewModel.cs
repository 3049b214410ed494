/*
 * Runs the sub-page that edits the colour of the mix-top key that MixTopViewModel has selected.
 * Loading the page enables it. The CLOSE command ends MixTopViewModel's bindings on that key,
 * which keeps the edited values on the button, and then disables the page.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.Pro21
{
    public class MT_NormallyViewModel : ViewModelBase
    {
        static MT_NormallyViewModel mtNormallyVM = null;
        /// <summary>
        /// Created lazily on first read. The setter can replace or clear the shared instance, and
        /// the next read after it is cleared builds a fresh one.
        /// </summary>
        public static MT_NormallyViewModel Instance
        {
            get
            {
                if (mtNormallyVM == null)
                {
                    mtNormallyVM = new MT_NormallyViewModel();
                }
                return mtNormallyVM;
            }
            set { mtNormallyVM = value; }
        }

        public MT_NormallyViewModel()
        {
        }        
        /// <summary>
        /// Runs the same path as an explicit "open" page command, so OPEN and load behave alike.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
            PageCmd_Execute("open");
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse ignores case here, so "open" maps to OPEN. A string that names no member
            // throws ArgumentException.
            MT_NormallyPageCMD pageParam = (MT_NormallyPageCMD)Enum.Parse(typeof(MT_NormallyPageCMD), (string)parameter, true);

            switch (pageParam)
            {
                case MT_NormallyPageCMD.OPEN:
                    break;
                case MT_NormallyPageCMD.SAVE:
                    break;
                case MT_NormallyPageCMD.CANCEL:
                    break;
                case MT_NormallyPageCMD.CLOSE:

                    // Clearing must come before disabling: it writes the bound colour, mode and
                    // active values back onto the button as local values, so the edits made on
                    // this page survive the close.
                    MixTopViewModel.Instance.CurLed_ClearBinding();

                    IsEnabled = false;
                    break;
            }
        }
    }
}
