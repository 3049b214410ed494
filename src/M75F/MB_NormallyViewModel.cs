/*
 * Binds the NORMALLY mode's colour and custom-RGB flag straight to the shared
 * NavigationViewModel.Instance.mixButtom.normally record, so this view model keeps no copy of its
 * own. OPEN starts the page thread once and sets MB_Mode and IsEnabled. CLOSE resets mre and
 * clears IsEnabled. Each PageThread_Proc tick packs the current values into the next row of the
 * connected device's send buffer.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.M75F
{
    public class MB_NormallyViewModel : ViewModelBase
    {
        private static MB_NormallyViewModel instance;

        /// <summary>
        /// The getter creates the instance on first read and returns that same object afterwards.
        /// Assigning replaces the object that later reads return.
        /// </summary>
        public static MB_NormallyViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_NormallyViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        #region 绑定属性

        /// <summary>
        /// The stored state is the three r, g, b bytes, and each read builds a new brush from them.
        /// The setter drops alpha. Only when some channel differs does it store the bytes,
        /// increment newTaskID and raise PropertyChanged.
        /// </summary>
        public SolidColorBrush NormallyColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.normally.r, 
                    NavigationViewModel.Instance.mixButtom.normally.g,
                    NavigationViewModel.Instance.mixButtom.normally.b));
            }

            set
            {
                if (NavigationViewModel.Instance.mixButtom.normally.r != value.Color.R 
                    || NavigationViewModel.Instance.mixButtom.normally.g != value.Color.G
                    || NavigationViewModel.Instance.mixButtom.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B;
                    newTaskID++;
                    OnPropertyChanged("NormallyColor");
                }
            }
        }

        /// <summary>
        /// Every assignment, even of the current value, stores the flag and increments newTaskID,
        /// and no change notification is raised.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.normally.isCustomRGB;
            }

            set
            {
                NavigationViewModel.Instance.mixButtom.normally.isCustomRGB = value;
                newTaskID++;
            }
        }

        #endregion

        #region 方法

        public override void LoadedCmd_Execute(Object parameter)
        {
            this.PageCmd.Execute(MB_NormallyPageCmd.OPEN.ToString());
        }

        public override Boolean PageCmd_CanExecute(Object parameter) { return true; }

        public override void PageCmd_Execute(Object parameter)
        {
            // The parameter must be a string naming a member, matched ignoring case, so "open"
            // selects OPEN. A non-string fails the cast, and an unknown name makes Enum.Parse
            // throw.
            switch ((MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), (String)parameter, true))
            {
                case MB_NormallyPageCmd.OPEN:
                    // CLOSE does not clear tPage, so PageThreadInit runs on the first OPEN only,
                    // and later opens just call mre.Set.
                    if (tPage == null) { PageThreadInit(30); }
                    mre.Set();
                    // MB_Mode is shared across pages, so the page opened last decides the mode
                    // byte that PageThread_Proc sends.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.NORMALLY;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_NormallyPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }


        #endregion

        #region 数据同步线程

        /// <summary>
        /// 周期执行的任务流程(非UI线程)
        /// </summary>
        public override void PageThread_Proc()
        {
            // When conn_index is -1, the tick queues nothing.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills row writeAddr as follows: columns 0 and 1 get fixed bytes, column 2 gets
                // the mode, column 8 the custom-RGB flag, and columns 9 to 11 red, green and blue.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] =
                    (byte)NavigationViewModel.Instance.MB_Mode;
                //模式设置
                // 颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                            [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                           [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                           [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;
                // Advancing only after every column is set keeps the record in one row. The modulo
                // wraps over 512 rows, so 511 becomes 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
