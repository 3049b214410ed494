/*
 * Backs the breath settings page. Its properties read and write
 * NavigationViewModel.Instance.mixButtom.breath directly, and real changes increment newTaskID.
 * OPEN runs PageThreadInit once, sets mre, switches MB_Mode to breath and enables the page; CLOSE
 * resets mre and disables it. PageThread_Proc packs the mode, speed, custom-colour flag and colour
 * into one row of the selected connection's 512-row send ring. The properties hold no copy of
 * their own, so each packet carries whatever mixButtom.breath holds at the moment it is built.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace RenraDex.Keyboard.Mix64
{
    public class MB_BreathViewModel : ViewModelBase
    {
        static MB_BreathViewModel _instance;

        /// <summary>
        /// Lazily created on the first read. Assigning null makes the next read build a new
        /// instance.
        /// </summary>
        public static MB_BreathViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MB_BreathViewModel();
                return _instance;
            }
            set { _instance = value; }
        }

        /// <summary>
        /// Stored as UInt16 in speed1 but exposed as int, so the cast truncates values above 65535;
        /// for example, 70000 is stored as 4464. This setter raises no change notification.
        /// </summary>
        public int BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.breath.speed1;
            }
            set
            {
                // An equal value leaves both speed1 and newTaskID untouched.
                if (NavigationViewModel.Instance.mixButtom.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.breath.speed1 = (UInt16)value;

                    newTaskID++;
                }
            }
        }

        public SolidColorBrush BreathColor
        {
            get
            {
                // A new brush is built on every read from the three stored bytes, so values
                // written straight into mixButtom.breath show up on the next read.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.breath.r, 
                    NavigationViewModel.Instance.mixButtom.breath.g, 
                    NavigationViewModel.Instance.mixButtom.breath.b));
            }
            set
            {
                // Ignored while the page is disabled, so colour changes only land between OPEN and
                // CLOSE.
                if (IsEnabled)
                {
                    // Only the R, G and B channels are compared and stored; the incoming alpha is
                    // dropped. An unchanged colour does not increment newTaskID.
                    if ((NavigationViewModel.Instance.mixButtom.breath.r != value.Color.R) ||
                        (NavigationViewModel.Instance.mixButtom.breath.g != value.Color.G) ||
                       (NavigationViewModel.Instance.mixButtom.breath.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.breath.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.breath.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.breath.b = value.Color.B;

                        newTaskID++;
                    }
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.breath.isCustomRGB;
            }
            set
            {
                // There is no equality check here, so every assignment increments newTaskID, even
                // one with the same value.
                NavigationViewModel.Instance.mixButtom.breath.isCustomRGB = value;

                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Routed through PageCmd so that loading follows the same OPEN path as a command from
            // the view.
            PageCmd.Execute(MB_BreathPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case is ignored, and an unknown name makes Enum.Parse throw. Members other than OPEN
            // and CLOSE match no case and change nothing.
            MB_BreathPageCmd IDStr = (MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd), (string)parameter, true);
            switch (IDStr)
            {
                case MB_BreathPageCmd.OPEN:
                    {
                        // PageThreadInit runs only while tPage is null, that is, on the first
                        // OPEN.
                        if (tPage == null)
                        {
                            PageThreadInit((int)FPSType.MB);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.BREATH;
                        newTaskID++;
                        
                        IsEnabled = true;                        
                    }
                    break;

                case MB_BreathPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;                        
                    }
                    break;
            }

        }

        public override void PageThread_Proc()
        {
            // Nothing is queued while conn_index is -1, meaning no connection is selected.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;   //长度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;   //类型
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)MB_MODE_CMD.BREATH;     //状态模式

                // The speed goes little-endian into bytes 4 and 5. For example, 1500 is sent as
                // 220 then 5, since 5 × 256 + 220 = 1500.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BreathSpeed;     //呼吸速度低8Bit
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BreathSpeed >> 8);     //呼吸速度高8Bit

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;     //是否定制颜色

                // Each of these three reads goes through the BreathColor getter, which builds a
                // fresh brush from mixButtom.breath.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;     //单色颜色R
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;     //单色颜色G
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;     //单色颜色B

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Advances to the next of 512 rows, wrapping from 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
