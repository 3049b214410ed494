using System;
using System.Windows;
using System.Windows.Input;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.LT64
{
    public class MT_NormallyViewModel : ViewModelBase
    {

        /// <summary>
        ///     Private field.
        /// </summary>
        private static MT_NormallyViewModel _instance;

        /// <summary>
        ///     Static instance of this model.
        /// </summary>
        public static MT_NormallyViewModel Instance
        {
            // Creates the shared instance on first read when none has been assigned, so later
            // reads return that same object until the setter replaces it.
            get { if (_instance == null) _instance = new MT_NormallyViewModel(); return _instance; }
            // Assigning null here makes the next read build a fresh instance.
            set { _instance = value; }
        }


        public MT_NormallyViewModel()
        {


        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // The model is enabled first, and then the OPEN command runs through the same path
            // that page commands use.
            IsEnabled = true;
            PageCmd_Execute(nameof(MT_NormallyPageCMD.OPEN));
        }

        /// <summary>
        ///     Navigation sub command execution.
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MT_NormallyPageCMD member, matched
            // case-insensitively ("close" gives CLOSE). An unknown name makes Enum.Parse throw,
            // and a non-string parameter fails the cast.
            var page = (MT_NormallyPageCMD)System.Enum.Parse(typeof(MT_NormallyPageCMD), (string)parameter, true);

            switch (page)
            {
               

                case MT_NormallyPageCMD.OPEN:

                    break;

                case MT_NormallyPageCMD.SAVE:

                    break;

                case MT_NormallyPageCMD.CANCEL:

                    break;

                case MT_NormallyPageCMD.CLOSE:

                    // Clears the LED binding on the shared MixTopViewModel before this model is
                    // disabled.
                    MixTopViewModel.Instance.CurLed_ClearBinding();
                    IsEnabled = false;

                    break;

            }

        }


    }
}
