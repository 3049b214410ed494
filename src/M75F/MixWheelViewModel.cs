/*
 * Switches the hosted effect page for the mix wheel. Each MW_* command clears
 * NavigationViewModel.Instance.MW_Sync, sets CurPage to the matching XAML page and turns
 * IsNaviEnabled off. SUB_CLOSE maps CurPage back to that page's view model, sends it CLOSE and
 * turns IsNaviEnabled back on. SUB_CLOSE_OVER then clears CurPage, so a full close takes both
 * commands in that order. IsNaviEnabled is false exactly while a page opened by an MW_* command
 * has not yet been closed by SUB_CLOSE.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.M75F
{
    public class MixWheelViewModel : ViewModelBase
    {
        static MixWheelViewModel _Instance = null;
        /// <summary>
        /// Created on first read; the setter can replace the shared instance, and null makes the
        /// next read create a new one.
        /// </summary>
        public static MixWheelViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MixWheelViewModel();
                }

                return _Instance;
            }
            set
            {
                _Instance = value;
            }

        }


        public override void LoadedCmd_Execute(object parameter)
        {
            // Routes OPEN through PageCmd; OPEN only enables the page and leaves CurPage and
            // IsNaviEnabled unchanged.
            this.PageCmd.Execute(MixWheelPageCmd.OPEN.ToString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse; an unknown name throws ArgumentException and a non-string
            // parameter throws InvalidCastException.
            MixWheelPageCmd cmd = (MixWheelPageCmd)Enum.Parse(typeof(MixWheelPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MixWheelPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case MixWheelPageCmd.MW_STREAM:
                    // Every page case takes the same three steps; a new effect page needs both a
                    // case here and a matching string case under SUB_CLOSE, or its view model
                    // never receives CLOSE.
                    NavigationViewModel.Instance.MW_Sync = false;
                    // For a relative Uri, ToString returns this exact string, which is what the
                    // SUB_CLOSE switch compares against.
                    CurPage = new Uri("Pages/MixWheelE/MW_Stream.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixWheelPageCmd.MW_GRADIENT:
                    NavigationViewModel.Instance.MW_Sync = false;
                    CurPage = new Uri("Pages/MixWheelE/MW_Gradient.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixWheelPageCmd.MW_STAR:
                    NavigationViewModel.Instance.MW_Sync = false;
                    CurPage = new Uri("Pages/MixWheelE/MW_Star.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixWheelPageCmd.MW_NORMALLY:
                    NavigationViewModel.Instance.MW_Sync = false;
                    CurPage = new Uri("Pages/MixWheelE/MW_Normally.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixWheelPageCmd.MW_BREATH:
                    NavigationViewModel.Instance.MW_Sync = false;
                    CurPage = new Uri("Pages/MixWheelE/MW_Breath.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixWheelPageCmd.MW_BLINK:
                    NavigationViewModel.Instance.MW_Sync = false;
                    CurPage = new Uri("Pages/MixWheelE/MW_Blink.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixWheelPageCmd.MW_TWINS:
                    NavigationViewModel.Instance.MW_Sync = false;
                    CurPage = new Uri("Pages/MixWheelE/MW_Twins.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixWheelPageCmd.MW_APM_REPTILE:
                    NavigationViewModel.Instance.MW_Sync = false;
                    CurPage = new Uri("Pages/MixWheelE/MW_ApmReptile.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixWheelPageCmd.MW_ROTATE:
                    NavigationViewModel.Instance.MW_Sync = false;
                    CurPage = new Uri("Pages/MixWheelE/MW_Rotate.xaml", UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixWheelPageCmd.SUB_CLOSE:
                    // Runs only while a page is set and navigation is off, so a repeated SUB_CLOSE
                    // after navigation was re-enabled does nothing.
                    if(CurPage != null && IsNaviEnabled == false)
                    {
                        // A CurPage that matches no case sends no CLOSE but still re-enables
                        // navigation below.
                        switch (CurPage.ToString())
                        {
                            case "Pages/MixWheelE/MW_Stream.xaml":
                                MW_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixWheelE/MW_Gradient.xaml":
                                MW_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixWheelE/MW_Star.xaml":
                                MW_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixWheelE/MW_Breath.xaml":
                                MW_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixWheelE/MW_Normally.xaml":
                                MW_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixWheelE/MW_Blink.xaml":
                                MW_BlinkViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixWheelE/MW_Twins.xaml":
                                MW_TwinsViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixWheelE/MW_ApmReptile.xaml":
                                MW_ApmReptileViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                            case "Pages/MixWheelE/MW_Rotate.xaml":
                                MW_RotateViewModel.Instance.PageCmd.Execute("CLOSE");
                                break;
                        }
                        // CurPage stays set after this; only SUB_CLOSE_OVER clears it.
                        IsNaviEnabled = true;
                    }

                    break;
                case MixWheelPageCmd.SUB_CLOSE_OVER:
                    // Clears CurPage without closing any view model or touching IsNaviEnabled;
                    // sent before SUB_CLOSE, it makes that SUB_CLOSE fail its null check and do
                    // nothing.
                    CurPage = null;
                    break;

            }
        }

        /// <summary>
        /// Starts true, so navigation stays on until a page case turns it off.
        /// </summary>
        bool _IsNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get
            {
                return _IsNaviEnabled;
            }
            // Raises the change notification on every assignment, even when the value is the same.
            set
            {
                _IsNaviEnabled = value;
                OnPropertyChanged("IsNaviEnabled");
            }
        }
    }
}
