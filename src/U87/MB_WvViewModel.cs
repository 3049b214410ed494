/*
 * Edits the stored settings of one lighting effect and streams them to the connected keyboard. The
 * properties read and write straight through to NavigationViewModel.Instance.mixButtom.wv, so the
 * singleton keeps no copy of its own. OPEN builds the page thread on first use, resumes it,
 * selects this mode and enables editing. CLOSE pauses the thread and disables editing.
 * PageThread_Proc packs the current speed, custom-color flag and color into the next slot of the
 * connected device's send buffer.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Input;
using System.Windows.Media;

namespace RenraDex.Keyboard.U87
{
    public class MB_WvViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily by the Instance getter; the public setter can replace it, and setting it
        /// to null makes the next read build a fresh instance.
        /// </summary>
        private static MB_WvViewModel instance = null;
        public static MB_WvViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_WvViewModel();
                }
                return MB_WvViewModel.instance;
            }
            set
            {
                MB_WvViewModel.instance = value;
            }
        }

        #region MyRegion

        /// <summary>
        /// Speed is held as a ushort in the shared settings. The setter casts unchecked, so 70000
        /// is stored as 4464, and it increments newTaskID only when the stored value actually
        /// differs.
        /// </summary>
        public int WvSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wv.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.wv.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wv.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// The getter builds a new SolidColorBrush from the stored r, g and b on every read, so
        /// changing a returned brush never reaches the settings; assign a new brush through the
        /// setter instead.
        /// </summary>
        public SolidColorBrush WvColor
        {
            get
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.wv.r,
                                                                   NavigationViewModel.Instance.mixButtom.wv.g,
                                                                   NavigationViewModel.Instance.mixButtom.wv.b));
            }
            set
            {
                // While the page is closed (IsEnabled false), any assigned color is dropped and
                // the stored color stays as it was.
                if (IsEnabled == true)    //改变 选框 会影响 颜色框的值
                {
                    // Alpha is ignored; only a change in R, G or B stores the color and increments
                    // newTaskID.
                    if (NavigationViewModel.Instance.mixButtom.wv.r != value.Color.R ||
                        NavigationViewModel.Instance.mixButtom.wv.g != value.Color.G ||
                        NavigationViewModel.Instance.mixButtom.wv.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.wv.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.wv.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.wv.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        /// <summary>
        /// Sent unchanged as byte 8 of each queued packet; unlike the other setters, this one
        /// increments newTaskID on every assignment, even an unchanged one.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wv.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.wv.isCustomRGB = value;
                newTaskID++;
            }
        }

        #endregion

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(Define.OPEN);    //界面加载完毕后 开启页面
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parses the command name case-insensitively; a non-string parameter or a name outside
            // MB_WvPageCmd throws.
            MB_WvPageCmd cmd = (MB_WvPageCmd)Enum.Parse(typeof(MB_WvPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_WvPageCmd.OPEN:
                    // Only the first OPEN builds the thread; later opens just resume it through
                    // mre.Set.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();  //线程继续执行
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WV;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_WvPageCmd.CLOSE:
                    mre.Reset();    //线程暂停执行
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // While conn_index is -1 nothing is queued and writeAddr stays put.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;         //灯效模式                    
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x10;         //子模式

                // Speed goes out low byte first in bytes 4 and 5: a speed of 300 gives 44 in byte
                // 4 and 1 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WvSpeed;                    //速度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WvSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;             //是否用自定义颜色                    
                // WvColor is read once per channel, and each read builds a new brush from the
                // stored r, g and b.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WvColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WvColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WvColor.Color.B;

                // Advances the write slot and wraps it at 512, so slot 511 is followed by slot 0;
                // each call fills one slot.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Public, so instances besides Instance can be created; all of them read and write the
        /// same settings through NavigationViewModel.
        /// </summary>
        public MB_WvViewModel()
        {
        }
    }
}
