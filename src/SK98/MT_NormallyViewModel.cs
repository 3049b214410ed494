/*
 * A lazily created shared view model for a page that enables itself on load by running OPEN, and
 * on CLOSE clears the current LED binding on MixTopViewModel and disables itself; OPEN, SAVE and
 * CANCEL do nothing.
 */
using System;

namespace RenraDex.Keyboard.SK98
{
    public class MT_NormallyViewModel : Helpers.ViewModelBase
    {
        private static MT_NormallyViewModel _Instance;
        /// <summary>
        /// The first get after the field is null builds a new instance, so setting null makes the
        /// next read create a fresh one.
        /// </summary>
        public static MT_NormallyViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MT_NormallyViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        public MT_NormallyViewModel() : base()
        {
            
          
        }


        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;


            this.PageCmd_Execute("OPEN");

        }


        public override void PageCmd_Execute(object parameter)
        {
            // Matching ignores case, so "close" selects CLOSE; an unmatched name throws
            // ArgumentException.
            MT_NormallyPageCMD cmd = (MT_NormallyPageCMD)Enum.Parse(typeof(MT_NormallyPageCMD), (string)parameter, true);
            switch (cmd)
            {
                case MT_NormallyPageCMD.OPEN:
                    break;
                case MT_NormallyPageCMD.SAVE:

                    break;
                case MT_NormallyPageCMD.CANCEL:
                    break;
                case MT_NormallyPageCMD.CLOSE:
                    MixTopViewModel.Instance.CurLed_ClearBinding();
                    IsEnabled = false;
                    break;
            }
        }

       
    }

}
