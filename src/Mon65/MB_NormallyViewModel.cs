/*
 * Backs the constant-on lighting page by reading and writing the shared colour settings in
 * NavigationViewModel.Instance.mixButtom.normally and turning them into rows of a HID send buffer.
 * Loading the view sends OPEN. OPEN starts the page thread the first time, stores mode 0x02 in
 * MB_Mode and increments newTaskID. CLOSE resets mre and clears IsEnabled. When PageThread_Proc
 * runs and a connection is selected, it writes one row holding the mode, the custom-RGB flag and
 * the colour, then advances the buffer's ring index.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using Helpers;
using Structs;

namespace RenraDex.Keyboard.Mon65
{
    public class MB_NormallyViewModel : ViewModelBase
    {
        private static MB_NormallyViewModel _instance;
        /// <summary>
        /// Built on the first read. The setter can replace the instance, and assigning null makes
        /// the next read build a new one.
        /// </summary>
        public static MB_NormallyViewModel Instance
        {
            get
            {
                if (_instance == null)
                { _instance = new MB_NormallyViewModel(); }
                return _instance;
            }
            set
            { _instance = value; }
        }

        #region Models

        /// <summary>
        /// Each get builds a new brush from the r, g and b bytes stored in mixButtom.normally.
        /// Changing the returned brush writes nothing back; only assigning a brush reaches the
        /// store.
        /// </summary>
        public System.Windows.Media.SolidColorBrush NormallyColor
        {
            get
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.normally.r, NavigationViewModel.Instance.mixButtom.normally.g, NavigationViewModel.Instance.mixButtom.normally.b));
            }
            set
            {
                // Alpha is not compared. A brush that matches the stored colour in R, G and B,
                // such as 255,0,0 over 255,0,0, counts as unchanged, so nothing is stored, counted
                // or raised.
                if (NavigationViewModel.Instance.mixButtom.normally.r != value.Color.R ||
                    NavigationViewModel.Instance.mixButtom.normally.g != value.Color.G ||
                    NavigationViewModel.Instance.mixButtom.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B;
                    newTaskID++;
                    // The notification carries the name "mixButtom.normally", not NormallyColor.
                    OnPropertyChanged("mixButtom.normally");
                }
            }
        }

        /// <summary>
        /// Passes the byte straight to mixButtom.normally.isCustomRGB. The setter has no equality
        /// check, so every assignment increments newTaskID, even one with the same value.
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

        #region Object

        /// <summary>
        /// Sends "OPEN" through PageCmd, so loading the view takes the same path as an explicit
        /// open.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Returns true for any parameter, so the command is never disabled.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse ignores case but throws on any text that is not a member name.
            MB_NormallyPageCmd request = (MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), (string)parameter, true);
            // Only OPEN and CLOSE have cases. Any other member the enum may have matches neither
            // and does nothing.
            switch (request)
            {
                case MB_NormallyPageCmd.OPEN:

                    // PageThreadInit is skipped once tPage is non-null, so an OPEN after a CLOSE
                    // reuses the existing tPage.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();
                    // PageThread_Proc copies this value into byte 2 of every row it writes.
                    NavigationViewModel.Instance.MB_Mode = 0x02;//灯效模式0:关闭1:闪烁2:常亮3:轻松灯效4:直接指令5:流光 6:星火7:滚动8:涟漪9:风车，业务操作
                    newTaskID++;
                    IsEnabled = true;

                    break;

                case MB_NormallyPageCmd.CLOSE:

                    // CLOSE changes only mre and IsEnabled. tPage and MB_Mode keep their values.
                    mre.Reset();
                    IsEnabled = false;

                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no connection is selected, so no row is written and
            // writeAddr stays put.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Each call fills the row at the current writeAddr in the selected connection's
                // sendBuf.data. Bytes 0 and 1 get the fixed values 8 and 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;

                // Byte 2 takes MB_Mode, which OPEN sets to 0x02. Bytes 3 to 6 are not written here
                // and keep whatever that slot already held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)NavigationViewModel.Instance.MB_Mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB;
                // NormallyColor is read once per channel, and each read builds a fresh brush from
                // the stored bytes to fill bytes 8, 9 and 10.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.B;

                // The row is committed by incrementing writeAddr and wrapping it with
                // HID_SENDBUF_LEN_512. The index after the last slot becomes 0, so later calls
                // overwrite the oldest rows in order.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= DataLength.HID_SENDBUF_LEN_512;
            }
        }

        #endregion
    }
}
