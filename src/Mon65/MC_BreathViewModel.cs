/*
 * Exposes the breathing-mode background light settings (speed, color and custom-color flag) as
 * bindable properties that read and write the shared NavigationViewModel.Instance.mixCircle.breath
 * record, so the view model keeps no settings of its own. Setters increment newTaskID when they
 * store a value. OPEN, which LoadedCmd also issues, creates the page thread once, sets mre,
 * switches MC_Mode to BREATH and enables the page; CLOSE resets mre and disables it. Each
 * PageThread_Proc cycle packs the current settings into the next slot of the selected device's
 * send ring buffer.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;
using System.Timers;

namespace RenraDex.Keyboard.Mon65
{
    //
    //背景灯光的呼吸模式的ViewModel
    //

    public class MC_BreathViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first get and shared by every caller; the setter replaces the shared
        /// instance, and setting null makes the next get build a new one.
        /// </summary>
        public static MC_BreathViewModel Instance
        {
            get
            {
                if (_Instance == null) _Instance = new MC_BreathViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        private static MC_BreathViewModel _Instance;//背景呼吸ViewModel实例

        //背景灯光呼吸的速度
        public int BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.breath.speed1;
            }
            set
            {
                // Compares before storing so an unchanged value does not bump newTaskID; the cast
                // narrows the int to the ushort range 0 to 65535.
                if (NavigationViewModel.Instance.mixCircle.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.breath.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }


        //背景灯光呼吸的颜色
        public SolidColorBrush BreathColor
        {
            get
            {
                // Builds a new opaque brush from the stored r, g and b on every read, so the three
                // BreathColor reads in the send cycle create three brushes.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.breath.r, NavigationViewModel.Instance.mixCircle.breath.g, NavigationViewModel.Instance.mixCircle.breath.b));
            }
            set
            {
                // Only the RGB channels are compared and stored; a brush that differs only in
                // alpha leaves both the record and newTaskID untouched.
                if (NavigationViewModel.Instance.mixCircle.breath.r != value.Color.R || NavigationViewModel.Instance.mixCircle.breath.g != value.Color.G || NavigationViewModel.Instance.mixCircle.breath.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.breath.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        //自定义颜色
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.breath.isCustomRGB;
            }
            set
            {
                // Unlike the other setters, this one stores and increments newTaskID even when the
                // value is unchanged.
                NavigationViewModel.Instance.mixCircle.breath.isCustomRGB = value;
                newTaskID++;
            }
        }

        //背景灯光呼吸的LoadedCmd命令
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");//执行打开背景灯光呼吸的PageCmd命令
        }


        //背景灯光呼吸的PageCmd命令CanExecute检查
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        //背景灯光呼吸的PageCmd命令
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an MC_BreathPageCmd member, matched
            // case-insensitively, so "open" works; a non-string throws InvalidCastException and an
            // unknown name throws ArgumentException.
            switch ((MC_BreathPageCmd)Enum.Parse(typeof(MC_BreathPageCmd), (String)parameter,true))
            {
                //打开背景灯光呼吸
                case MC_BreathPageCmd.OPEN:
                    // PageThreadInit runs only while tPage is null, so the thread is set up once
                    // and later OPENs only set mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (byte)MC_MODE_CMD.BREATH;
                    newTaskID++;
                    //至少发送一次
                    IsEnabled = true;
                    break;

                //关闭背景灯光呼吸
                case MC_BreathPageCmd.CLOSE:
                    // CLOSE leaves the thread in place, so a later OPEN skips PageThreadInit and
                    // just sets mre again.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        //背景灯光呼吸的PageThread线程的一个Cycle函数
        public override void PageThread_Proc()
        {
            // With conn_index at -1 the cycle writes nothing and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x04;
                // Speed goes out low byte first: 1000 (0x03E8) puts 0xE8 in byte 3 and 0x03 in
                // byte 4. This mode does not write bytes 5 and 6.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(BreathSpeed & 0xff);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BreathSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.B;
                // writeAddr advances only after the whole slot is filled and then wraps with %
                // 512, so slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

        }
    }
}
