/*
 * Exposes the breathing lighting mode's speed, colour and custom-RGB flag to the UI without
 * storing them itself: every property reads and writes
 * NavigationViewModel.Instance.mixButtom.breath directly. Changes bump newTaskID. OPEN via PageCmd
 * calls PageThreadInit(30) if tPage is still null, calls mre.Set(), selects MB_MODE_CMD.BREATH and
 * sets IsEnabled. CLOSE resets mre and clears IsEnabled. PageThread_Proc packs the current values
 * into one row of the active connection's send ring and then advances its write index.
 */
using RenraDex.Helpers;
using System.Windows.Media;
using System;

namespace RenraDex.Keyboard.Pro21
{
    public class MB_BreathViewModel : ViewModelBase
    {
        private static MB_BreathViewModel instance = null;
        /// <summary>
        /// Created on the first read of Instance. The setter replaces the shared object, and
        /// assigning null makes the next read build a new one.
        /// </summary>
        public static MB_BreathViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_BreathViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        /// <summary>
        /// Backed by the ushort breath.speed1, so the setter's cast truncates: 70000 is stored as
        /// 4464 (70000 − 65536). newTaskID rises only when the stored value differs from the one
        /// assigned.
        /// </summary>
        public int BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.breath.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.breath.speed1 =(ushort)value;
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush BreathColor
        {
            get
            {
                // Builds a new brush from the stored r, g, b bytes on every read. PageThread_Proc
                // reads it three times per row.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.breath.r, NavigationViewModel.Instance.mixButtom.breath.g, NavigationViewModel.Instance.mixButtom.breath.b));
            }
            set
            {
                // Colour assignments are taken only while IsEnabled is true, so a colour set while
                // the page is closed is dropped. When enabled, newTaskID rises only if at least
                // one of R, G or B differs.
                if(IsEnabled==true)
                if (NavigationViewModel.Instance.mixButtom.breath.r != value.Color.R || NavigationViewModel.Instance.mixButtom.breath.g != value.Color.G || NavigationViewModel.Instance.mixButtom.breath.b != value.Color.B)
                {
                        NavigationViewModel.Instance.mixButtom.breath.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.breath.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.breath.b = value.Color.B;
                        newTaskID++;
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
                // Unlike the other setters here, this one has no equality check, so assigning the
                // same flag again still bumps newTaskID.
                NavigationViewModel.Instance.mixButtom.breath.isCustomRGB = value;
                newTaskID++;
            }
        }
        /// <summary>
        /// Opening the page is routed through PageCmd with OPEN, which selects this mode and
        /// queues its row.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MB_BreathPageCmd.OPEN.ToString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "open" matches OPEN. A name that is not in the enum
            // throws ArgumentException, and a non-string parameter fails the cast.
            var p = (MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd), (string)parameter, true);
            switch (p)
            {
                case MB_BreathPageCmd.OPEN:
                    // PageThreadInit(30) is called only while tPage is null, so later OPENs skip
                    // it and only call mre.Set() again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BREATH;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_BreathPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // A conn_index of −1 means no active connection, and no row is written.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Each row is the slot data[writeAddr, n]. Bytes 0–2 here are the fixed 8, 5 and
                // 3, whereas the gradient and EQ models put mixButtom.mode in byte 2.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
                // Speed is written little-endian: 1000 (0x03E8) gives byte 3 = 232 and byte 4 = 3.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BreathSpeed >> 8);
                // Bytes 5 and 6 are not written for this mode. Byte 7 carries the custom-RGB flag
                // and bytes 8–10 the colour.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.B;
                // writeAddr advances only after the whole row is filled, and the modulo wraps it
                // over 512 slots: 511 goes to 512 and then to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
