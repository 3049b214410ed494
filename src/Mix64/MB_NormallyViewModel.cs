/*
 * Backs the static-color lighting page. Its custom-color flag and RGB value live in
 * NavigationViewModel.Instance.mixButtom.normally, and there is no speed or direction. OPEN
 * creates the page thread once, stores NORMALLY in the shared MB_Mode and enables the page.
 * PageThread_Proc then writes the mode, flag and color into the current row of the connection's
 * 512-row send ring. Color and flag changes bump the newTaskID counter inherited from
 * ViewModelBase.
 */
using System;
using RenraDex.Helpers;
using System.Windows.Media;

namespace RenraDex.Keyboard.Mix64
{
    public class MB_NormallyViewModel : ViewModelBase
    {
        /// <summary>
        /// Null until the first Instance get creates the object. The Instance setter can overwrite
        /// it.
        /// </summary>
        private static MB_NormallyViewModel MB_NormallyVM;
        public static MB_NormallyViewModel Instance
        {
            get
            {
                if (MB_NormallyVM == null)
                {
                    MB_NormallyVM = new MB_NormallyViewModel();
                }
                return MB_NormallyVM;
            }
            set { MB_NormallyVM = value; }
        }

        public SolidColorBrush NormallyColor
        {
            set
            {
                // Unlike the ladder and rain pages, this setter accepts a colour even while the
                // page is disabled. It bumps newTaskID only if at least one channel differs. A
                // null brush throws on value.Color.
                if (NavigationViewModel.Instance.mixButtom.normally.r != value.Color.R ||
                    NavigationViewModel.Instance.mixButtom.normally.g != value.Color.G ||
                    NavigationViewModel.Instance.mixButtom.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B;
                    newTaskID ++;

                }
            }

            get
            {
                // A new brush is built on every read from the stored bytes; nothing is cached.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.normally.r,
                                                            NavigationViewModel.Instance.mixButtom.normally.g,
                                                            NavigationViewModel.Instance.mixButtom.normally.b));
            }
        }

        /// <summary>
        /// 是否自定义颜色
        /// </summary>
        public byte IsCustomRGB
        {
            set
            {
                // Every write bumps newTaskID, even when the flag already has that value.
                NavigationViewModel.Instance.mixButtom.normally.isCustomRGB = value;
                newTaskID++;
            }
            get
            {
                return NavigationViewModel.Instance.mixButtom.normally.isCustomRGB;
            }
        }


        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page runs the same path as PageCmd.Execute("OPEN").
            this.PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse of the command string. A non-string parameter fails on the
            // cast before any branch runs.
            switch ((MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), (string)parameter, true))
            {
                case MB_NormallyPageCmd.OPEN:
                    // PageThreadInit(30) runs only while tPage is null. CLOSE leaves tPage set, so
                    // later OPENs only set mre.
                    if (tPage == null)
                        this.PageThreadInit(30);
                    mre.Set();
                    // MB_Mode is shared by every page, and PageThread_Proc later reads it back for
                    // the mode byte.
                    NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.NORMALLY;
                    newTaskID = newTaskID + 1;
                    this.IsEnabled = true;
                    break;
                case MB_NormallyPageCmd.CLOSE:
                    // CLOSE only resets mre and disables the page. Mode, colour and the thread
                    // object stay as they are.
                    mre.Reset();
                    this.IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0/*包传输方式*/] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1/*设备号*/] = 0x05;

                // The mode byte is read from MB_Mode on each pass. It therefore carries whatever
                // mode the most recent OPEN of any of these pages stored there.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2/*灯光模式*/] = (byte)NavigationViewModel.Instance.MB_Mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8/*是否自定义颜色*/] = IsCustomRGB;

                // Offsets 9 to 11 receive R, G and B. Each NormallyColor read creates a fresh
                // brush from the stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9/*rgb*/] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10/*rgb*/] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11/*rgb*/] = NormallyColor.Color.B;

                // Wraps the write position: after row 511 the next packet lands in row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }          
        }
    }
}
