/*
 * Holds the donut lighting settings for the page and turns them into device reports. The three
 * properties read and write straight through NavigationViewModel.Instance.mixButtom.donut, so this
 * view model keeps no copy of its own, and a change bumps newTaskID. OPEN through PageCmd starts
 * the page thread once, calls mre.Set, switches MB_Mode to the donut mode and enables editing.
 * CLOSE calls mre.Reset and disables editing. PageThread_Proc packs the current speed,
 * custom-colour flag and colour into the next row of the connected device's send buffer.
 */
using Helpers;
using System;
using System.Windows;
using System.Windows.Media;

using System.Windows.Controls;

namespace RenraDex.Keyboard.M96F
{
    public class MB_DonutViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on first read of Instance. The setter can swap in another object, and assigning
        /// null makes the next read build a fresh one.
        /// </summary>
        private static MB_DonutViewModel _instance = null;
        public static MB_DonutViewModel Instance 
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_DonutViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        /// <summary>
        /// Exposed as int but stored as the ushort speed1. The setter casts, so values outside
        /// 0–65535 wrap; 65536 is stored as 0 and -1 as 65535.
        /// </summary>
        public int DonutSpeed 
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.donut.speed1;
            }
            set
            {
                if(NavigationViewModel.Instance.mixButtom.donut.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.donut.speed1 = (ushort)value;
                    // Only bumped when the stored value really changes, so rebinding the same
                    // speed does nothing.
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush DonutColor 
        {
            get
            {
                // Each read builds a new brush from the stored r, g and b. Color.FromRgb gives
                // alpha 255, so any alpha in an assigned brush is lost.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.donut.r,
                                                         NavigationViewModel.Instance.mixButtom.donut.g,
                                                         NavigationViewModel.Instance.mixButtom.donut.b));
            }
            set
            {
                // Colour edits are ignored while IsEnabled is false, which is before OPEN and
                // after CLOSE. The stored colour then stays as it was.
                if(IsEnabled)
                {
                    // Compared channel by channel, so a new brush object with the same colour does
                    // not count as a change.
                    if (NavigationViewModel.Instance.mixButtom.donut.r != value.Color.R ||
                        NavigationViewModel.Instance.mixButtom.donut.g != value.Color.G ||
                        NavigationViewModel.Instance.mixButtom.donut.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.donut.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.donut.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.donut.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        public byte IsCustomRGB 
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.donut.isCustomRGB;
            }
            set
            {
                // Unlike the other setters, this one bumps newTaskID even when the value is
                // unchanged.
                NavigationViewModel.Instance.mixButtom.donut.isCustomRGB = value;
                newTaskID++;
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page goes through the same OPEN path as an explicit command.
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "open" and "OPEN" both match. A non-string parameter
            // becomes null, and null or an unknown name makes Enum.Parse throw.
            MB_DonutPageCmd cmdValue2 = (MB_DonutPageCmd)Enum.Parse(typeof(MB_DonutPageCmd), parameter as string, true);
            switch (cmdValue2)
            {
                case MB_DonutPageCmd.OPEN:
                    {
                        // PageThreadInit is only called while tPage is null. A later OPEN reuses
                        // what exists and only calls mre.Set again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.DONUT;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_DonutPageCmd.CLOSE:
                    {
                        // CLOSE leaves tPage and the stored settings in place and only changes mre
                        // and IsEnabled, so a later OPEN resumes with the same values.
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is queued while no device is connected, which is when conn_index is -1.
            if(NavigationViewModel.Instance.conn_index != -1)
            {
                // Each call fills one row of the connected device's send buffer, the row at
                // writeAddr. Slots 0 to 2 hold the fixed header for this effect.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;//vendor传输数据
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;//写入效果
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x13;//甜甜圈效果
                // Speed goes out low byte first: 500 (0x01F4) puts 0xF4 in slot 4 and 0x01 in slot
                // 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(DonutSpeed & 0xff);//甜甜圈速度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((DonutSpeed & 0xff00) >> 8);//甜甜圈速度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;//是否自定义颜色
                // DonutColor is read three times, and each read builds a new brush from the same
                // stored r, g and b.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = DonutColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = DonutColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = DonutColor.Color.B;
                // writeAddr moves on by one and wraps at 512, so the buffer is used as a ring of
                // 512 rows: after row 511 comes row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
