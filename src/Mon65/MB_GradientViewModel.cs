/*
 * Exposes the gradient-light speed in NavigationViewModel.Instance.mixButtom.gradient and packs it
 * into device reports. The setter writes the shared record and bumps newTaskID on a change. OPEN
 * calls PageThreadInit(30) the first time, sets mre, switches MB_Mode to gradient and sets
 * IsEnabled. CLOSE resets mre and clears IsEnabled. PageThread_Proc writes the mode and speed into
 * the next row of the connected device's send ring.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.Mon65 {
    public class MB_GradientViewModel : ViewModelBase {
        static MB_GradientViewModel instance;
        /// <summary>
        /// Creates the instance lazily on first read. The setter can replace it, and assigning null
        /// makes the next read build a fresh one.
        /// </summary>
        public static MB_GradientViewModel Instance {
            get {
                if (instance == null)
                    instance = new MB_GradientViewModel();
                return instance;
            }
            set {
                instance = value;
            }
        }
        #region 渐变
        /// <summary>
        /// An int wrapper over the 16-bit speed1. The (ushort) cast keeps only the low 16 bits, so
        /// 70000 is stored as 4464.
        /// </summary>
        public int GradientSpeed {
            get {
                return NavigationViewModel.Instance.mixButtom.gradient.speed1;
            }
            set {
                if (NavigationViewModel.Instance.mixButtom.gradient.speed1 != value) {
                    NavigationViewModel.Instance.mixButtom.gradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        #endregion
        public override void LoadedCmd_Execute(object parameter) {
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter) {
            return true;
        }
        public override void PageCmd_Execute(object parameter) {
            // Parsing ignores case. A name outside MB_GradientPageCmd throws, and a parameter that
            // is not a string fails the cast.
            MB_GradientPageCmd commandType = (MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), (string)parameter, true);
            switch (commandType) {
                case MB_GradientPageCmd.OPEN:
                    // tPage stays set after the first OPEN, so later OPENs only set mre again.
                    if (tPage == null) {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.GRADIENT; // 渐变模式
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_GradientPageCmd.CLOSE: {
                        // The stored speed is kept, so a later OPEN resumes with it.
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
            }
        }
        public override void PageThread_Proc() {
            // When conn_index is -1 no row is written and writeAddr does not move.
            if ((NavigationViewModel.Instance.conn_index != -1)) {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;  // 功能码
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 copies mixButtom.mode as it stands when the row is built. Only columns 0
                // to 4 are written by this page.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Speed goes out low byte first: 1000 (0x03E8) puts 0xE8 in byte 3 and 0x03 in
                // byte 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(this.GradientSpeed); // 速度  
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(this.GradientSpeed >> 8);  // 速度
                // The increment followed by % 512 makes the buffer a 512-row ring, so after row
                // 511 the next report lands in row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
