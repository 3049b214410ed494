/*
 * Exposes the rotation effect's speed, colour and custom-colour flag, all stored in
 * NavigationViewModel.Instance.mixButtom.rotation, and queues them as one record in the connected
 * device's send buffer. Setters that store a new value increment the inherited newTaskID. OPEN
 * creates the page thread once, sets mre, selects ROTATION as MB_Mode and enables colour edits,
 * while CLOSE resets mre and disables them. PageThread_Proc writes the current values into row
 * writeAddr of sendBuf.data and then advances that index around a ring of 512 rows.
 */
using System;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Timers;
using Microsoft.Win32;
using RenraDex.Helpers;


namespace RenraDex.Keyboard.M96F
{
    public class MB_RotationViewModel : ViewModelBase
    {
        private static MB_RotationViewModel instance;
        /// <summary>
        /// Built on first read with no locking. Assigning replaces the shared object, and assigning
        /// null makes the next read build a new one.
        /// </summary>
        public static MB_RotationViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_RotationViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        /// <summary>
        /// The value is stored as a ushort, so the cast wraps: 70000 is stored as 4464 and -1 as
        /// 65535. An equal value leaves newTaskID unchanged.
        /// </summary>
        public int RotationSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.rotation.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.rotation.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.rotation.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Each read builds a new opaque brush from the stored r, g and b bytes.
        /// </summary>
        public SolidColorBrush RotationColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(
                    NavigationViewModel.Instance.mixButtom.rotation.r,
                    NavigationViewModel.Instance.mixButtom.rotation.g,
                    NavigationViewModel.Instance.mixButtom.rotation.b
                    ));
            }
            set
            {
                // Colour edits are dropped while IsEnabled is false. While it is true, value must
                // not be null, because value.Color is read.
                if (IsEnabled == false) return;
                // Only R, G and B are compared, so a brush that differs only in opacity counts as
                // unchanged.
                if (
                    NavigationViewModel.Instance.mixButtom.rotation.r != value.Color.R ||
                    NavigationViewModel.Instance.mixButtom.rotation.g != value.Color.G ||
                    NavigationViewModel.Instance.mixButtom.rotation.b != value.Color.B
                    )
                {
                    NavigationViewModel.Instance.mixButtom.rotation.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.rotation.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.rotation.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// There is no equality check, so assigning the current value still increments newTaskID.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.rotation.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.rotation.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(((int)MB_RotationPageCmd.OPEN).ToString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string. Names match regardless of case, and numeric strings
            // such as the one LoadedCmd_Execute sends are accepted. An unknown name throws
            // ArgumentException, and a number that matches neither case does nothing.
            MB_RotationPageCmd cmd = (MB_RotationPageCmd)Enum.Parse(typeof(MB_RotationPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_RotationPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                case MB_RotationPageCmd.OPEN:
                    // tPage stays set after the first OPEN, so later OPENs reuse that thread.
                    if (tPage == null)
                    {
                        this.PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROTATION;
                    newTaskID++;
                    IsEnabled = true;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // When conn_index is -1, nothing is written and writeAddr stays where it is.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Bytes 0 to 2 are fixed values. Indexes 3, 6 and 7 are not written and keep
                // whatever that row held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 17;
                // Speed is split low byte first: 300 (0x012C) puts 44 at index 4 and 1 at index 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RotationSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RotationSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                //自定义颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RotationColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RotationColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RotationColor.Color.B;
                // The index advances only after the row is filled. The % 512 wraps 511 + 1 back to
                // 0, so the next record overwrites the row written 512 records earlier.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
