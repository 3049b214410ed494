/*
 * Backs the equalizer light page by exposing the eq block of
 * NavigationViewModel.Instance.light_sync as bindable properties, so the view reads and writes
 * that shared object directly and keeps no copy. Each setter writes only when the value differs
 * and then increments the inherited newTaskID, instead of calling
 * SyncDeviceViewModel.Instance.SyncCmdSend as the other mode pages do. Loading the view runs the
 * open command, which calls PageThreadInit(30) while tPage is null, sets mre, writes mode 1 into
 * LightSync_Mode and enables the page; unloading resets mre. The reset command rewrites the speeds
 * and six spectrum gains and raises change notices itself, because the setters raise none.
 */
using System;
using System.Windows;
using Helpers;

namespace RenraDex.LightSync
{
    public class MB_EqViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first get of Instance; the setter can replace it, and later gets return
        /// whatever was stored.
        /// </summary>
        private static MB_EqViewModel _instance;

        private string _tttt;

        public static MB_EqViewModel Instance { 
            get
            {
                if (_instance == null)
                    _instance = new MB_EqViewModel();
                return _instance; 
            }
            set
            {
                _instance = value;
            }
        }
        /// <summary>
        /// Every setter below follows this pattern: the value goes straight into the shared eq
        /// object, and newTaskID is bumped only on a real change. Assigning EqMode = 3 when mode is
        /// already 3 leaves newTaskID untouched. None of these setters raises PropertyChanged.
        /// </summary>
        public byte EqMode
        {
            get
            {
                return NavigationViewModel.Instance.light_sync.eq.mode;
            }
            set
            {
                if (NavigationViewModel.Instance.light_sync.eq.mode != value)
                {
                    NavigationViewModel.Instance.light_sync.eq.mode = value;
                    newTaskID++;
                }
            }
        }
        public byte EqButtomMode
        {
            get
            {
                return NavigationViewModel.Instance.light_sync.eq.buttomMode;
            }
            set
            {
                if (NavigationViewModel.Instance.light_sync.eq.buttomMode != value)
                {
                    NavigationViewModel.Instance.light_sync.eq.buttomMode = value;
                    newTaskID++;
                }
            }
        }
        public UInt16 StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.light_sync.eq.stream_speed;
            }
            set
            {
                if (NavigationViewModel.Instance.light_sync.eq.stream_speed != value)
                {
                    NavigationViewModel.Instance.light_sync.eq.stream_speed = value;
                    newTaskID++;
                }
            }
        }
        public UInt16 SpecSpeed
        { 
            get
            {
                return NavigationViewModel.Instance.light_sync.eq.spec_speed;
            }
            set
            {
                if (NavigationViewModel.Instance.light_sync.eq.spec_speed != value)
                {
                    NavigationViewModel.Instance.light_sync.eq.spec_speed = value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Gains are SByte, so -128 to 127; EqRestEX leaves main_gain as it is.
        /// </summary>
        public SByte MainGain
        {
            get
            {
                return NavigationViewModel.Instance.light_sync.eq.main_gain;
            }
            set
            {
                if (NavigationViewModel.Instance.light_sync.eq.main_gain != value)
                {
                    NavigationViewModel.Instance.light_sync.eq.main_gain = value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// SpecGain1 through SpecGain6 map in order to spec_gain1 through spec_gain6; the reset
        /// sets gain 1 to -10 and the other five to 0.
        /// </summary>
        public SByte SpecGain1
        {
            get
            {
                return NavigationViewModel.Instance.light_sync.eq.spec_gain1;
            }
            set
            {
                if (NavigationViewModel.Instance.light_sync.eq.spec_gain1 != value)
                {
                    NavigationViewModel.Instance.light_sync.eq.spec_gain1 = value;
                    newTaskID++;
                }
            }
        }
        public SByte SpecGain2
        {
            get
            {
                return NavigationViewModel.Instance.light_sync.eq.spec_gain2;
            }
            set
            {
                if (NavigationViewModel.Instance.light_sync.eq.spec_gain2 != value)
                {
                    NavigationViewModel.Instance.light_sync.eq.spec_gain2 = value;
                    newTaskID++;
                }
            }
        }
        public SByte SpecGain3
        {
            get
            {
                return NavigationViewModel.Instance.light_sync.eq.spec_gain3;
            }
            set
            {
                if (NavigationViewModel.Instance.light_sync.eq.spec_gain3 != value)
                {
                    NavigationViewModel.Instance.light_sync.eq.spec_gain3 = value;
                    newTaskID++;
                }
            }
        }
        public SByte SpecGain4
        {
            get
            {
                return NavigationViewModel.Instance.light_sync.eq.spec_gain4;
            }
            set
            {
                if (NavigationViewModel.Instance.light_sync.eq.spec_gain4 != value)
                {
                    NavigationViewModel.Instance.light_sync.eq.spec_gain4 = value;
                    newTaskID++;
                }
            }
        }
        public SByte SpecGain5
        {
            get
            {
                return NavigationViewModel.Instance.light_sync.eq.spec_gain5;
            }
            set
            {
                if (NavigationViewModel.Instance.light_sync.eq.spec_gain5 != value)
                {
                    NavigationViewModel.Instance.light_sync.eq.spec_gain5 = value;
                    newTaskID++;
                }
            }
        }
        public SByte SpecGain6
        {
            get
            {
                return NavigationViewModel.Instance.light_sync.eq.spec_gain6;
            }
            set
            {
                if (NavigationViewModel.Instance.light_sync.eq.spec_gain6 != value)
                {
                    NavigationViewModel.Instance.light_sync.eq.spec_gain6 = value;
                    newTaskID++;
                }
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("open");
        }

        /// <summary>
        /// Only resets mre; IsEnabled and LightSync_Mode stay as the CLOSE or OPEN commands left
        /// them.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            mre.Reset();
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse with ignoreCase true turns "open" into OPEN; a string that matches no
            // name throws ArgumentException, and a non-string parameter becomes null and throws
            // ArgumentNullException.
            switch ((MB_EqPageCmd)Enum.Parse(typeof(MB_EqPageCmd), parameter as string, true))
            {
                case MB_EqPageCmd.OPEN:
                    // PageThreadInit(30) runs only while tPage is null, so a reopen skips it,
                    // while mre is set on every open.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    // Writes this page's mode value 1 into the shared LightSync_Mode, then bumps
                    // newTaskID the same way a property change does.
                    NavigationViewModel.Instance.LightSync_Mode = 1;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_EqPageCmd.SET_RECORD_DEVICE:
                    try
                    {
                        // Starts the Windows Sound control panel applet mmsys.cpl through the
                        // shell with ",1" as its argument; any exception from the start is caught
                        // and a message box is shown, so this command does not throw.
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mmsys.cpl", ",1"));
                    }
                    catch
                    {
                        MessageBox.Show("进入系统声音设置路径出错");
                    }
                    break;
                case MB_EqPageCmd.CLOSE:
                    // CLOSE only clears IsEnabled; mre stays set until the view unloads.
                    IsEnabled = false;
                    break;
                case MB_EqPageCmd.EQ_EXT_RESET:
                    EqRestEX();
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {

        }

        /// <summary>
        /// Writes the fields directly rather than through the properties, so newTaskID rises once
        /// for the whole reset instead of up to eight times. PropertyChanged is then raised for
        /// each of the eight properties, since no setter would have done it. EqMode, EqButtomMode
        /// and MainGain keep their values.
        /// </summary>
        private void EqRestEX()
        {
            NavigationViewModel.Instance.light_sync.eq.stream_speed = 12000;
            NavigationViewModel.Instance.light_sync.eq.spec_speed = 1500;
            NavigationViewModel.Instance.light_sync.eq.spec_gain1 = -10;
            NavigationViewModel.Instance.light_sync.eq.spec_gain2 = 0;
            NavigationViewModel.Instance.light_sync.eq.spec_gain3 = 0;
            NavigationViewModel.Instance.light_sync.eq.spec_gain4 = 0;
            NavigationViewModel.Instance.light_sync.eq.spec_gain5 = 0;
            NavigationViewModel.Instance.light_sync.eq.spec_gain6 = 0;
            newTaskID++;
            RaisePropertyChanged("StreamSpeed");
            RaisePropertyChanged("SpecSpeed");
            RaisePropertyChanged("SpecGain1");
            RaisePropertyChanged("SpecGain2");
            RaisePropertyChanged("SpecGain3");
            RaisePropertyChanged("SpecGain4");
            RaisePropertyChanged("SpecGain5");
            RaisePropertyChanged("SpecGain6");
        }

        public string TTTT
        {
            get { return _tttt; }
            // Raises PropertyChanged on every assignment, even an unchanged one, so each pass of
            // EQ_UI notifies bindings.
            set { _tttt=value; RaisePropertyChanged("TTTT"); }
        }


        void EQ_UI_refsh()
        {
            // A new Thread is a foreground thread by default.
            System.Threading.Thread t_3 = new System.Threading.Thread(EQ_UI);
            t_3.Start();
        }

        void EQ_UI()
        {
            // Loops with no exit, copying CommonMusic.Instance.TestValue into TTTT and sleeping
            // about 1 ms between passes.
            while (true)
            {
                TTTT = CommonMusic.Instance.TestValue;
                System.Threading.Thread.Sleep(1);
            }
        }

    }
}
