/*
 * Keeps the mix button's breath lighting settings in the shared
 * NavigationViewModel.Instance.mixButtom.breath record and turns them into output reports for the
 * connected device. The speed, color and custom-color flag properties read and write that record
 * directly, and they increment newTaskID when a stored value is assigned. The OPEN page command
 * creates the page thread only if tPage is null, then sets mre, selects breath mode and enables
 * the page. CLOSE resets mre and disables the page. PageThread_Proc packs the current settings
 * into the next slot of the selected device's send ring buffer and then advances its write index.
 */
using RenraDex.Helpers;
using RenraDex.Keyboard;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK98
{
    public class MB_BreathViewModel : ViewModelBase
    {
        //单列自引用
        private static MB_BreathViewModel _instance = null;
        /// <summary>
        /// The instance is created on the first read. Assigning null makes the next read build a
        /// fresh instance, and assigning another object replaces the one every caller sees.
        /// </summary>
        public static MB_BreathViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_BreathViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// The value is stored as a ushort in the breath record, so the setter keeps only the low
        /// 16 bits: 65536 is stored as 0. The comparison is done on int, so assigning the stored
        /// value again does not touch newTaskID.
        /// </summary>
        public int BreathSpeed
        {
            get => NavigationViewModel.Instance.mixButtom.breath.speed1;
            set
            {
                if (NavigationViewModel.Instance.mixButtom.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.breath.speed1 = (ushort)value;
                    newTaskID += 1;
                }
            }
        }
        public SolidColorBrush BreathColor
        {
            // Each read builds a new brush from the stored r, g and b bytes, with nothing cached.
            // Changes made to the record elsewhere therefore show up on the next read.
            get => new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.breath.r, NavigationViewModel.Instance.mixButtom.breath.g, NavigationViewModel.Instance.mixButtom.breath.b));
            set
            {
                if (IsEnabled == true)//事件触发时取色器在后台也会触发修改，fix
                {
                    // If at least one channel differs, all three are written and newTaskID is
                    // incremented once. The alpha channel of the incoming brush is ignored.
                    if (!(NavigationViewModel.Instance.mixButtom.breath.r == value.Color.R && NavigationViewModel.Instance.mixButtom.breath.g == value.Color.G && NavigationViewModel.Instance.mixButtom.breath.b == value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.breath.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.breath.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.breath.b = value.Color.B;
                        newTaskID += 1;
                    }
                }
            }
        }

        public byte IsCustomRGB
        {
            // Unlike BreathSpeed and BreathColor, this setter has no equality check, so every
            // assignment increments newTaskID, even one that repeats the same byte.
            get => NavigationViewModel.Instance.mixButtom.breath.isCustomRGB;
            set
            {
                NavigationViewModel.Instance.mixButtom.breath.isCustomRGB = value;
                newTaskID += 1;
            }
        }


        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page goes through PageCmd with the OPEN name, so it runs the same
            // start-up path as an explicit OPEN command.
            PageCmd.Execute(MB_BreathPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MB_BreathPageCmd member, matched without
            // regard to case, so "open" works. A non-string parameter fails the cast, and an
            // unknown name makes Enum.Parse throw.
            switch ((MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd), (string)parameter, true))
            {
                case MB_BreathPageCmd.OPEN:
                    {
                        // The page thread is created only on the first OPEN; later opens reuse it
                        // and only set mre again.
                        if (tPage == null)
                            PageThreadInit(30);
                        mre.Set();

                        // IsEnabled is set last, so BreathColor assignments are still dropped
                        // while the mode is switched and newTaskID is bumped.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BREATH;
                        newTaskID += 1;
                        IsEnabled = true;
                        break;
                    }
                case MB_BreathPageCmd.CLOSE:
                    {
                        // After CLOSE, BreathColor assignments are ignored until the next OPEN
                        // sets IsEnabled again.
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no device entry is selected; in that case nothing is
            // written and the write index stays where it is.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;//Report ID(恒为0x08)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;//report_data_length - 1(恒为0x05)
                // Byte 2 is written as the constant 0x03 here rather than read from
                // mixButtom.mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x03;//mix_button_mode
                // The speed goes out across bytes 3 and 4: 1500 (0x05DC) gives 0xDC, then 0x05.
                // Bytes 5 and 6 are not written by this method.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)this.BreathSpeed;//merge_value_1_1(低位在前，故只发送低8位)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(this.BreathSpeed >> 8);//merge_value_1_1(高位在后)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = this.IsCustomRGB;//custom_color_flag
                // Each channel byte reads BreathColor again, which builds a new brush for every
                // read.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.BreathColor.Color.R; ;//custom_color_R
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.BreathColor.Color.G;//custom_color_G
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.BreathColor.Color.B;//custom_color_B
                // The index moves only after every byte of the slot is filled. It then wraps at
                // 512, so a slot at 511 advances to 0 and the buffer is reused as a ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
