/*
 * Keeps the lazer effect's speed, colour and custom-colour flag in
 * NavigationViewModel.Instance.mixCircle.lazer, reading and writing that shared record directly.
 * Any accepted change increments newTaskID. The OPEN page command makes lazer the current MC_Mode,
 * initialises the page thread on first use and signals mre. PageThread_Proc writes those values as
 * one row in the send buffer of the connection indexed by conn_index.
 */
using RenraDex;
using RenraDex.Helpers;
using RenraDex.Keyboard;
using RenraDex.Keyboard.M64F;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace RenraDex.Keyboard.M64F
{
  public  class MC_LazerViewModel : RenraDex.Helpers.ViewModelBase
    {
        /// <summary>
        /// Filled lazily on the first Instance read with no lock; assigning through the setter
        /// replaces it, and null forces a new object on the next read.
        /// </summary>
        private static MC_LazerViewModel instance;

        public static MC_LazerViewModel Instance
        {
            get
            {

                if (instance == null)
                {
                    instance = new MC_LazerViewModel();
                }
                return instance;
            }
            set
            {
               instance = value;
            }
        }

        public int LazerSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.lazer.speed1;
            set
            {
                if (NavigationViewModel.Instance.mixCircle.lazer.speed1 != value)
                {
                    // The ushort cast wraps, so 65536 becomes 0. The stored value then differs
                    // from the int argument, so repeating 65536 increments newTaskID each time.
                    NavigationViewModel.Instance.mixCircle.lazer.speed1 = (ushort)value;


                    newTaskID++;
                }

            }
        }
        public System.Windows.Media.SolidColorBrush LazerColor
        {
            // A fresh opaque brush is returned on every read; the stored components are the only
            // state.
            get => new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.lazer.r, NavigationViewModel.Instance.mixCircle.lazer.g, NavigationViewModel.Instance.mixCircle.lazer.b)));
            set
            {
                // The comparison covers R, G and B only; an alpha-only change is neither stored
                // nor counted.
                if (NavigationViewModel.Instance.mixCircle.lazer.r != value.Color.R
                  || NavigationViewModel.Instance.mixCircle.lazer.g != value.Color.G      //不相等时才发值
                  || NavigationViewModel.Instance.mixCircle.lazer.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.lazer.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.lazer.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.lazer.b = value.Color.B;

                   
                    newTaskID++;
                }
            }
        }
        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixCircle.lazer.isCustomRGB;
            set
            {
                // There is no equality check here, so assigning the current value still increments
                // newTaskID.
                NavigationViewModel.Instance.mixCircle.lazer.isCustomRGB = value;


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
            // Matching is case-insensitive. An unknown name throws ArgumentException, null throws
            // ArgumentNullException, and a parameter that is not a string fails at the cast.
            MC_LazerPageCmd para_enum = (MC_LazerPageCmd)Enum.Parse(typeof(MC_LazerPageCmd), (string)parameter, true);
            switch (para_enum)
            {
                case MC_LazerPageCmd.OPEN:
                    // The thread is set up once; while tPage is non-null, OPEN only signals mre
                    // and updates state.
                    if (tPage == null)
                    {

                        PageThreadInit(30);
                    }
                    mre.Set();
                    // Selecting lazer as the mode and incrementing newTaskID happens on every
                    // OPEN, even with no property change.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.LAZER;
                    newTaskID++;


                    IsEnabled = true;
                    break;
                case MC_LazerPageCmd.CLOSE:
                    // CLOSE changes neither MC_Mode nor the lazer values.
                    mre.Reset();

                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // With conn_index at -1 nothing is written. Otherwise the row at writeAddr gets 0x08,
            // 11, and 12 at bytes 0, 1 and 3; the speed at bytes 4–5, low byte first; the flag at
            // 8; and R, G, B at 9–11. Bytes 2, 6 and 7 keep their earlier contents.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 12;
                // Speed 1000 gives 232 here and 3 in byte 5, because 1000 = 3 × 256 + 232.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)LazerSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(LazerSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = LazerColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = LazerColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = LazerColor.Color.B;

                // The row index moves on only once all bytes are in place, and wraps modulo 512,
                // so 511 returns to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}
