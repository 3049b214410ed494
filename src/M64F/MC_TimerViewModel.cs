/*
 * Binds the timer effect's speed, colour and custom-colour flag to the shared
 * NavigationViewModel.Instance.mixCircle.timer record, with no copy held here. Any accepted change
 * increments newTaskID. OPEN makes timer the current MC_Mode and initialises the page thread once.
 * PageThread_Proc lays the current values out as one row in the selected connection's send buffer,
 * in the same layout the horse and lazer pages use.
 */
using RenraDex;
using RenraDex.Helpers;
using RenraDex.Keyboard.M64F;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Management;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.M64F
{
    public class MC_TimerViewModel : RenraDex.Helpers.ViewModelBase
    {
        /// <summary>
        /// Created on the first Instance read with no lock; the setter can replace it, and
        /// assigning null makes the next read create a new one.
        /// </summary>
        private static MC_TimerViewModel instance;

        public static MC_TimerViewModel Instance
        {
            get
            {

                if (instance == null)
                {
                    instance = new MC_TimerViewModel();
                }
                return instance;
            }
            set
            {
               instance = value;
            }
        }
        public int TimerSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.timer.speed1;
            set
            {
                if (NavigationViewModel.Instance.mixCircle.timer.speed1 != value)
                {
                    // The cast wraps, so 65537 is stored as 1. The stored value then differs from
                    // the argument, so repeating 65537 increments newTaskID again.
                    NavigationViewModel.Instance.mixCircle.timer.speed1 = (ushort)value;


                    newTaskID++;
                }

            }
        }
        public System.Windows.Media.SolidColorBrush TimerColor
        {
            // A new brush with alpha 255 is built from the stored components on every read.
            get => new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.timer.r, NavigationViewModel.Instance.mixCircle.timer.g, NavigationViewModel.Instance.mixCircle.timer.b)));
            set
            {
                // Only R, G and B take part in the comparison, so an alpha-only change is dropped.
                if (NavigationViewModel.Instance.mixCircle.timer.r != value.Color.R
                  || NavigationViewModel.Instance.mixCircle.timer.g != value.Color.G      //不相等时才发值
                  || NavigationViewModel.Instance.mixCircle.timer.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.timer.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.timer.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.timer.b = value.Color.B;


                    newTaskID++;
                }
            }
        }
        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixCircle.timer.isCustomRGB;
            set
            {
                // No equality check, so rewriting the same flag still increments newTaskID.
                NavigationViewModel.Instance.mixCircle.timer.isCustomRGB = value;


                newTaskID++;
            }
        }
        ///////////页面命令////////////////////
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {

            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse. An unknown name throws ArgumentException, null throws
            // ArgumentNullException, and a non-string parameter fails at the cast.
            MC_TimerPageCmd para_enum = (MC_TimerPageCmd)Enum.Parse(typeof(MC_TimerPageCmd), (string)parameter, true);
            switch (para_enum)
            {
                case MC_TimerPageCmd.OPEN:
                    // PageThreadInit(30) runs only while tPage is null, so repeat opens reuse the
                    // existing setup.
                    if (tPage == null)
                    {

                        PageThreadInit(30);
                    }
                    mre.Set();
                    // OPEN always selects timer and increments newTaskID, even with nothing
                    // changed.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.TIMER;
                    newTaskID++;


                    IsEnabled = true;
                    break;
                case MC_TimerPageCmd.CLOSE:
                    // CLOSE does not reset MC_Mode or the stored timer values.
                    mre.Reset();

                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // Nothing is written while conn_index is -1. Otherwise the row at writeAddr gets 0x08,
            // 11 and 10 at bytes 0, 1 and 3, the speed at bytes 4–5 low byte first, the flag at 8
            // and R, G, B at 9–11. Bytes 2, 6 and 7 keep their previous contents.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 10;
                // Speed 4660 (0x1234) gives 52 (0x34) here and 18 (0x12) in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)TimerSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(TimerSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // TimerColor is read three times, and each read builds a new brush from the same
                // stored components.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = TimerColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = TimerColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = TimerColor.Color.B;

                // The index advances only after the row is filled, then wraps modulo 512, so 511
                // goes back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}
