/*
 * Exposes the breathing-light settings in the shared NavigationViewModel.Instance.mixButtom.breath
 * record as bindable properties and packs them into device reports. Nothing is cached here: each
 * getter reads that record, and each setter writes into it and bumps newTaskID when it stores a
 * change. OPEN calls PageThreadInit(30) the first time, sets mre, switches MB_Mode to breathing
 * and sets IsEnabled. CLOSE resets mre and clears IsEnabled. PageThread_Proc writes speed, color
 * type and color into the next row of the connected device's send ring.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenraDex.Keyboard.Mon65 {
    public class MB_BreathViewModel : ViewModelBase {
        static MB_BreathViewModel instance;
        /// <summary>
        /// Creates the instance lazily on first read. The setter can replace it, and assigning null
        /// makes the next read build a fresh one.
        /// </summary>
        public static MB_BreathViewModel Instance {
            get {
                if (instance == null)
                    instance = new MB_BreathViewModel();
                return instance;
            }
            set {
                instance = value;
            }
        }
        #region 呼吸

        /// <summary>
        /// An int wrapper over the 16-bit speed1. The (ushort) cast keeps only the low 16 bits, so
        /// 70000 is stored as 4464.
        /// </summary>
        public int BreathSpeed {
            get {
                return NavigationViewModel.Instance.mixButtom.breath.speed1;
            }
            set {
                if (NavigationViewModel.Instance.mixButtom.breath.speed1 != value) {
                    NavigationViewModel.Instance.mixButtom.breath.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// The getter builds a new brush from the stored r, g and b on every read. The setter
        /// ignores input unless IsEnabled is true, so a color set before OPEN or after CLOSE is
        /// dropped; otherwise it bumps newTaskID once if any channel differs.
        /// </summary>
        public SolidColorBrush BreathColor {
            get {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.breath.r, NavigationViewModel.Instance.mixButtom.breath.g, NavigationViewModel.Instance.mixButtom.breath.b));
            }
            set {
                if (IsEnabled) {
                    if (NavigationViewModel.Instance.mixButtom.breath.r != value.Color.R || NavigationViewModel.Instance.mixButtom.breath.g != value.Color.G || NavigationViewModel.Instance.mixButtom.breath.b != value.Color.B) {
                        NavigationViewModel.Instance.mixButtom.breath.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.breath.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.breath.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        public byte IsCustomRGB {
            get {
                return NavigationViewModel.Instance.mixButtom.breath.isCustomRGB;
            }
            // Unlike the other setters, this one stores the value and bumps newTaskID even when
            // the value is unchanged.
            set {
                NavigationViewModel.Instance.mixButtom.breath.isCustomRGB = value;
                newTaskID++;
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
            // Parsing ignores case, so "open" matches OPEN. A name outside MB_BreathPageCmd
            // throws, and a parameter that is not a string fails the cast.
            MB_BreathPageCmd commandType = (MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd), (string)parameter, true);
            switch (commandType) {
                case MB_BreathPageCmd.OPEN:
                    // tPage stays set after the first OPEN, so later OPENs skip PageThreadInit and
                    // only set mre again.
                    if (tPage == null) {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BREATH; // 呼吸灯模式
                    newTaskID++;
                    // IsEnabled is set last, and BreathColor accepts writes only from this point
                    // on.
                    IsEnabled = true;
                    break;
                case MB_BreathPageCmd.CLOSE: {
                        // The stored settings are left untouched, so a later OPEN resumes with
                        // them.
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
                // Byte 2 is the constant 0x03 here, while the EQ and gradient pages copy
                // mixButtom.mode into it. Bytes 5 and 6 are not written by this page.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x03;
                // Speed goes out low byte first: 300 (0x012C) puts 0x2C in byte 3 and 0x01 in byte
                // 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(this.BreathSpeed); // 速度  
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(this.BreathSpeed >> 8);  // 速度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = this.IsCustomRGB; // 颜色类型
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.BreathColor.Color.R;  // r
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.BreathColor.Color.G;  // g
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.BreathColor.Color.B;  // b
                // The increment followed by % 512 makes the buffer a 512-row ring, so after row
                // 511 the next report lands in row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
