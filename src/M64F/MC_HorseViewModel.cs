/*
 * Binds the horse effect's speed, colour and custom-colour flag straight to the shared
 * NavigationViewModel.Instance.mixCircle.horse record, so nothing is stored in this view model
 * itself. Each accepted property change increments newTaskID. The OPEN page command selects horse
 * as MC_Mode and sets up the page thread once. PageThread_Proc packs the current values into one
 * row of the send buffer of the connection chosen by conn_index.
 */
using RenraDex;
using RenraDex.Helpers;
using RenraDex.Keyboard;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Management;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RenraDex.Keyboard.M64F
{
    public class MC_HorseViewModel : RenraDex.Helpers.ViewModelBase
    {
        /// <summary>
        /// Created on first read of Instance without locking; the setter can swap in another
        /// object, and assigning null makes the next read build a new one.
        /// </summary>
        private static MC_HorseViewModel instance;

        public static MC_HorseViewModel Instance
        {
            get
            {

                if (instance == null)
                {
                    instance = new MC_HorseViewModel();
                }
                return instance;
            }
            set
            {
               instance = value;
            }
        }
        public int HorseSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.horse.speed1;
            set
            {
                if (NavigationViewModel.Instance.mixCircle.horse.speed1 != value)
                {
                    // The cast wraps values outside 0–65535, so 70000 is stored as 4464. Because
                    // the guard compares that stored ushort with the int argument, setting 70000
                    // again still counts as a change and increments newTaskID again.
                    NavigationViewModel.Instance.mixCircle.horse.speed1 = (ushort)value;


                    newTaskID++;
                }

            }
        }
        public System.Windows.Media.SolidColorBrush HorseColor
        {
            // Every read builds a new brush from the stored components, and Color.FromRgb always
            // gives alpha 255.
            get => new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.horse.r, NavigationViewModel.Instance.mixCircle.horse.g, NavigationViewModel.Instance.mixCircle.horse.b)));
            set
            {
                // Only R, G and B are compared and stored, so a brush that differs in alpha alone
                // is ignored.
                if (NavigationViewModel.Instance.mixCircle.horse.r != value.Color.R
                  || NavigationViewModel.Instance.mixCircle.horse.g != value.Color.G      //不相等时才发值
                  || NavigationViewModel.Instance.mixCircle.horse.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.horse.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.horse.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.horse.b = value.Color.B;

                   
                    newTaskID++;
                }
            }
        }
        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixCircle.horse.isCustomRGB;
            set
            {
                // Unlike speed and colour, this setter has no equality check, so writing the same
                // value still increments newTaskID.
                NavigationViewModel.Instance.mixCircle.horse.isCustomRGB = value;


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
            // Parsing ignores case, so "open" matches OPEN. A name with no matching member throws
            // ArgumentException, null throws ArgumentNullException, and a non-string parameter
            // fails at the cast.
            MC_HorsePageCmd para_enum = (MC_HorsePageCmd)Enum.Parse(typeof(MC_HorsePageCmd), (string)parameter, true);
            switch (para_enum)
            {
                case MC_HorsePageCmd.OPEN:
                    // PageThreadInit(30) runs only while tPage is null, so later opens reuse what
                    // the first OPEN set up.
                    if (tPage == null)
                    {

                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.HORSE;
                    newTaskID++;


                    IsEnabled = true;
                    break;
                case MC_HorsePageCmd.CLOSE:
                    // CLOSE leaves MC_Mode and the stored horse values untouched.
                    mre.Reset();

                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // Nothing is queued while conn_index is -1. Otherwise every byte goes into the row of
            // sendBuf.data at the current writeAddr: byte 0 is 0x08, byte 1 is 11, byte 3 is 13,
            // bytes 4–5 hold the speed low byte first, byte 8 holds the flag and bytes 9–11 hold
            // the colour. Bytes 2, 6 and 7 are not written and keep whatever the row held.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 13;
                // Speed 300 gives byte 4 = 44 and byte 5 = 1, since 300 = 1 × 256 + 44.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)HorseSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(HorseSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = HorseColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = HorseColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = HorseColor.Color.B;

                // The position advances only after the row is complete, then wraps at 512, so 511
                // becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}
