/*
 * Holds the speed, colour and custom-colour flag of the BLINK lighting mode in
 * NavigationViewModel.Instance.mixCircle.blink. While the page thread runs, it copies them into a
 * row of the active HID device's send ring. The properties read and write that shared struct
 * directly, so the thread always sends the latest stored values. Speed and colour setters bump
 * newTaskID only on a real change; IsCustomRGB bumps it on every set. OPEN creates the page thread
 * once, sets mre, makes BLINK the shared MC_Mode and enables the page; CLOSE resets mre and
 * disables the page.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using RenraDex.Helpers;
using System.Windows.Input;
using System.IO.Ports;
using System.Windows;

using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace RenraDex.Keyboard.GAS68
{
    public class MC_BlinkViewModel : ViewModelBase
    {


        private static MC_BlinkViewModel instance;
        /// <summary>
        /// Created on first access; the setter lets another object take its place for later
        /// callers.
        /// </summary>
        public static MC_BlinkViewModel Instance
        {
            get { if (instance == null) instance = new MC_BlinkViewModel(); return instance; }
            set { instance = value; }
        }

        public int BlinkSpeed
        {
            get
            {


                return NavigationViewModel.Instance.mixCircle.blink.speed1;
            }
            set
            {
                // An unchanged value skips both the store and the newTaskID bump.
                if (NavigationViewModel.Instance.mixCircle.blink.speed1 != value)
                {



                    // The ushort cast keeps the low 16 bits, so 70000 is stored as 4464.
                    NavigationViewModel.Instance.mixCircle.blink.speed1 = (ushort)value;
                    newTaskID++;


                }

            }
        }

        /// <summary>
        /// A fresh opaque brush is built on every get from the stored r, g and b; changing that
        /// brush does not change the stored colour.
        /// </summary>
        public SolidColorBrush BlinkColor
        {
            get
            {


                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.blink.r, NavigationViewModel.Instance.mixCircle.blink.g, NavigationViewModel.Instance.mixCircle.blink.b));
            }
            set
            {
                // Compares only R, G and B, so a brush with a new alpha alone is ignored. Passing
                // null throws on value.Color.
                if (NavigationViewModel.Instance.mixCircle.blink.r != value.Color.R || NavigationViewModel.Instance.mixCircle.blink.g != value.Color.G || NavigationViewModel.Instance.mixCircle.blink.b != value.Color.B)
                {


                    NavigationViewModel.Instance.mixCircle.blink.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.blink.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.blink.b = value.Color.B;
                    newTaskID++;

                }

            }
        }
        public byte IsCustomRGB
        {
            get
            {

                return NavigationViewModel.Instance.mixCircle.blink.isCustomRGB;
            }
            set
            {


                // Stored as given, with no range check, and newTaskID is bumped even if the flag
                // is the same.
                NavigationViewModel.Instance.mixCircle.blink.isCustomRGB = value;
                newTaskID++;


            }
        }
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
            // Ignores case; throws ArgumentException for a name not in MC_BlinkPageCmd, and fails
            // the cast for a non-string parameter.
            MC_BlinkPageCmd cmd = (MC_BlinkPageCmd)Enum.Parse(typeof(MC_BlinkPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_BlinkPageCmd.OPEN:
                    // Only the first OPEN creates the thread; later OPENs set mre on the existing
                    // one.
                    if (tPage == null)
                    {
                        PageThreadInit(30);

                    }

                    mre.Set();

                    // Switches the shared MC_Mode away from whichever MC page set it last.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BLINK;

                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_BlinkPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;

            }
        }
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row layout: bytes 0 and 1 fixed, byte 3 = 8 for this mode, speed in 4 (low) and
                // 5 (high), flag in 8, and R, G, B in 9, 10 and 11. A speed of 256 writes 0 then
                // 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BlinkSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);



                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // BlinkColor is evaluated once per channel, creating a brush each time from the
                // same stored values.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;


                // The index moves on only once the whole row is filled, and wraps from 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }



    }

}
