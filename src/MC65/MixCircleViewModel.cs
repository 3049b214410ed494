/*
 * Switches between thirteen effect pages and a navigation state. Each MC_* command clears
 * NavigationViewModel's MC_Sync, points CurPage at that effect's page and turns IsNaviEnabled off.
 * SUB_CLOSE asks the matching effect view model's singleton to close and turns IsNaviEnabled back
 * on. SUB_CLOSE_OVER then clears CurPage. The close commands must come in that order for the close
 * request to reach the effect view model, because SUB_CLOSE does nothing once CurPage is null.
 * Loading the view only enables this view model.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.MC65
{
    public class MixCircleViewModel : ViewModelBase
    {
        //1. singleton model
        static MixCircleViewModel mMixCircleViewModel = null;

        /// <summary>
        /// Lazily created shared instance that the effect pages' view models can reach without a
        /// reference. The setter can replace it; setting null makes the next get build a new one.
        /// </summary>
        public static MixCircleViewModel Instance
        {
            get
            {
                if (mMixCircleViewModel == null)
                {
                    mMixCircleViewModel = new MixCircleViewModel();
                }
                return mMixCircleViewModel;
            }

            set
            {
                mMixCircleViewModel = value;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // The lowercase "open" matches MixCirclePageCmd.OPEN only because PageCmd_Execute
            // parses with ignoreCase set to true.
            PageCmd.Execute("open");

        }

        /// <summary>
        /// Returns true for every parameter, so any string can be sent. An unparsable one throws
        /// inside PageCmd_Execute.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MixCirclePageCmd member. A non-string throws
            // InvalidCastException, null throws ArgumentNullException, and an unknown name throws
            // ArgumentException. A parsed value with no case below falls through with no effect,
            // since this switch has no default.
            switch ((MixCirclePageCmd)Enum.Parse(typeof(MixCirclePageCmd), (string)parameter, true))
            {
                case MixCirclePageCmd.OPEN:
                    {
                        IsEnabled = true;
                        break;
                    }
                case MixCirclePageCmd.MC_APM_STREAM:
                    {
                        // Every MC_* case repeats the same three steps, differing only in the page
                        // path. A new effect needs a case here plus a case with the identical path
                        // string under SUB_CLOSE, or closing it will not reach its view model.
                        NavigationViewModel.Instance.MC_Sync = false;

                        // The path is relative, so CurPage.ToString() later returns exactly this
                        // text. The SUB_CLOSE switch compares against it character for character.
                        CurPage = new Uri("Keyboard/MC65/Mix_Circle/Page_Type_ApmStream/MC_ApmStreamPage.xaml", UriKind.Relative);
                        // Turning IsNaviEnabled off marks an effect page as open. SUB_CLOSE acts
                        // only while this flag is false.
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_STREAM:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;

                        CurPage = new Uri("Keyboard/MC65/Mix_Circle/Page_Type_Stream/MC_StreamPage.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_GRADIENT:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;

                        CurPage = new Uri("Keyboard/MC65/Mix_Circle/Page_Type_Gradient/MC_GradientPage.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_STAR:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;

                        CurPage = new Uri("Keyboard/MC65/Mix_Circle/Page_Type_Star/MC_StarPage.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_NORMALLY:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;

                        CurPage = new Uri("Keyboard/MC65/Mix_Circle/Page_Type_Normally/MC_NormallyPage.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_BREATH:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;

                        CurPage = new Uri("Keyboard/MC65/Mix_Circle/Page_Type_Breath/MC_BreathPage.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_APM_GRADIENT:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;

                        CurPage = new Uri("Keyboard/MC65/Mix_Circle/Page_Type_ApmGradient/MC_ApmGradientPage.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_BLINK:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;

                        CurPage = new Uri("Keyboard/MC65/Mix_Circle/Page_Type_Blink/MC_BlinkPage.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_APM_REPTILE:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;

                        CurPage = new Uri("Keyboard/MC65/Mix_Circle/Page_Type_ApmReptile/MC_ApmReptilePage.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_TIMER:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;

                        CurPage = new Uri("Keyboard/MC65/Mix_Circle/Page_Type_Timer/MC_TimerPage.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_BUMP:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;

                        CurPage = new Uri("Keyboard/MC65/Mix_Circle/Page_Type_Bump/MC_BumpPage.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_LAZER:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;

                        CurPage = new Uri("Keyboard/MC65/Mix_Circle/Page_Type_Lazer/MC_LazerPage.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixCirclePageCmd.MC_HORSE:
                    {
                        NavigationViewModel.Instance.MC_Sync = false;

                        CurPage = new Uri("Keyboard/MC65/Mix_Circle/Page_Type_Horse/MC_HorsePage.xaml", UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }



                //close
                case MixCirclePageCmd.SUB_CLOSE:
                    {
                        // This guard makes a repeated SUB_CLOSE harmless. For example, after
                        // MC_STAR sets CurPage to the Star path and IsNaviEnabled to false, the
                        // first SUB_CLOSE closes the Star view model and sets the flag true, so a
                        // second SUB_CLOSE skips this block. It also does nothing before any page
                        // has been opened, or after SUB_CLOSE_OVER has cleared CurPage.
                        if (CurPage != null && IsNaviEnabled == false)
                        {
                            // CurPage.ToString() is read once, before any close call runs. A
                            // callback that changes CurPage during the close therefore cannot
                            // change which case is taken. A CurPage whose text matches no case
                            // sends no close request but still reaches the reset of IsNaviEnabled
                            // below.
                            switch (CurPage.ToString())
                            {
                                //APM Stream
                                case "Keyboard/MC65/Mix_Circle/Page_Type_ApmStream/MC_ApmStreamPage.xaml":
                                    {
                                        // Sending "close" goes to the editor's singleton,
                                        // which may call back into this view model while this
                                        // method is still running.
                                        MC_ApmStreamViewModel.Instance.PageCmd.Execute("close");
                                        break;
                                    }

                                //Stream
                                case "Keyboard/MC65/Mix_Circle/Page_Type_Stream/MC_StreamPage.xaml":
                                    {
                                        MC_StreamViewModel.Instance.PageCmd.Execute("close");
                                        break;
                                    }

                                //Gradient
                                case "Keyboard/MC65/Mix_Circle/Page_Type_Gradient/MC_GradientPage.xaml":
                                    {
                                        MC_GradientViewModel.Instance.PageCmd.Execute("close");
                                        break;
                                    }

                                //Star
                                case "Keyboard/MC65/Mix_Circle/Page_Type_Star/MC_StarPage.xaml":
                                    {
                                        MC_StarViewModel.Instance.PageCmd.Execute("close");
                                        break;
                                    }

                                //Breath
                                case "Keyboard/MC65/Mix_Circle/Page_Type_Breath/MC_BreathPage.xaml":
                                    {
                                        MC_BreathViewModel.Instance.PageCmd.Execute("close");
                                        break;
                                    }

                                //ApmGradient
                                case "Keyboard/MC65/Mix_Circle/Page_Type_ApmGradient/MC_ApmGradientPage.xaml":
                                    {
                                        MC_ApmGradientViewModel.Instance.PageCmd.Execute("close");
                                        break;
                                    }

                                //Normally
                                case "Keyboard/MC65/Mix_Circle/Page_Type_Normally/MC_NormallyPage.xaml":
                                    {
                                        MC_NormallyViewModel.Instance.PageCmd.Execute("close");
                                        break;
                                    }

                                //Blink
                                case "Keyboard/MC65/Mix_Circle/Page_Type_Blink/MC_BlinkPage.xaml":
                                    {
                                        MC_BlinkViewModel.Instance.PageCmd.Execute("close");
                                        break;
                                    }

                                //ApmReptile
                                case "Keyboard/MC65/Mix_Circle/Page_Type_ApmReptile/MC_ApmReptilePage.xaml":
                                    {
                                        MC_ApmReptileViewModel.Instance.PageCmd.Execute("close");
                                        break;
                                    }

                                //Timer
                                case "Keyboard/MC65/Mix_Circle/Page_Type_Timer/MC_TimerPage.xaml":
                                    {
                                        MC_TimerViewModel.Instance.PageCmd.Execute("close");
                                        break;
                                    }

                                //Bump
                                case "Keyboard/MC65/Mix_Circle/Page_Type_Bump/MC_BumpPage.xaml":
                                    {
                                        MC_BumpViewModel.Instance.PageCmd.Execute("close");
                                        break;
                                    }

                                //Lazer
                                case "Keyboard/MC65/Mix_Circle/Page_Type_Lazer/MC_LazerPage.xaml":
                                    {
                                        MC_LazerViewModel.Instance.PageCmd.Execute("close");
                                        break;
                                    }

                                //Horse
                                case "Keyboard/MC65/Mix_Circle/Page_Type_Horse/MC_HorsePage.xaml":
                                    {
                                        MC_HorseViewModel.Instance.PageCmd.Execute("close");
                                        break;
                                    }
                            }

                            // The flag is set only after the inner switch, so any callback made
                            // during a close call still sees IsNaviEnabled as false. CurPage is
                            // deliberately left set here; SUB_CLOSE_OVER clears it.
                            IsNaviEnabled = true;
                        }

                        break;
                    }

                case MixCirclePageCmd.SUB_CLOSE_OVER:
                    {
                        // Only CurPage is cleared; IsNaviEnabled keeps its value. If this runs
                        // while a page is still open, the flag stays false, and a later SUB_CLOSE
                        // finds CurPage null and does nothing.
                        CurPage = null;
                        break;
                    }

            }
        }


        //5. NaviBtn available check
        private bool _IsNaviEnabled = true;
        /// <summary>
        /// Starts true, meaning no effect page is open. Every MC_* command sets it false and
        /// SUB_CLOSE sets it true again, and SUB_CLOSE reads it to decide whether a close is
        /// pending.
        /// </summary>
        public bool IsNaviEnabled
        {
            get
            {
                return _IsNaviEnabled;
            }

            set
            {
                _IsNaviEnabled = value;
                // Change notification is raised on every assignment, even when the value is
                // unchanged.
                OnPropertyChanged("IsNaviEnabled");
            }
        }



    }
}
