/*
 * Holds the speed, colour and custom-colour flag of the APM_REPTILE lighting mode in
 * NavigationViewModel.Instance.mixCircle.apm_reptile. Each time the page thread runs, it writes
 * them into one row of the active HID device's send ring. Every property reads straight from that
 * shared struct, so nothing is cached here, and edits other code makes to the same fields show up
 * on the next run. OPEN starts the page thread once, sets mre, selects APM_REPTILE as MC_Mode and
 * enables the page; CLOSE resets mre and disables it. Each setter bumps newTaskID when it stores a
 * value.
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
    public class MC_ApmReptileViewModel : ViewModelBase
    {


        private static MC_ApmReptileViewModel instance;
        /// <summary>
        /// Created lazily on first access; assigning it swaps the object every later caller gets.
        /// </summary>
        public static MC_ApmReptileViewModel Instance
        {
            get { if (instance == null) instance = new MC_ApmReptileViewModel(); return instance; }
            set { instance = value; }
        }

        public int ApmReptileSpeed
        {
            get
            {


                return NavigationViewModel.Instance.mixCircle.apm_reptile.speed1;
            }
            set
            {
                // Skips equal values. Otherwise it keeps the low 16 bits through the ushort cast,
                // so 65537 becomes 1, and bumps newTaskID.
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 != value)
                {



                    NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 = (ushort)value;
                    newTaskID++;


                }

            }
        }

        /// <summary>
        /// Each get builds a new SolidColorBrush from the stored r, g and b. Color.FromRgb makes it
        /// fully opaque.
        /// </summary>
        public SolidColorBrush ApmReptileColor
        {
            get
            {


                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.apm_reptile.r, NavigationViewModel.Instance.mixCircle.apm_reptile.g, NavigationViewModel.Instance.mixCircle.apm_reptile.b));
            }
            set
            {
                // Only R, G and B are compared and stored, so a brush that differs just in alpha
                // counts as no change. A null brush throws when value.Color is read.
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.r != value.Color.R || NavigationViewModel.Instance.mixCircle.apm_reptile.g != value.Color.G || NavigationViewModel.Instance.mixCircle.apm_reptile.b != value.Color.B)
                {


                    NavigationViewModel.Instance.mixCircle.apm_reptile.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b = value.Color.B;
                    newTaskID++;

                }

            }
        }
        /// <summary>
        /// Unlike the speed and colour setters, this one stores the value and bumps newTaskID even
        /// when it is unchanged.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {

                return NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB;
            }
            set
            {


                NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB = value;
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
            // Case is ignored when parsing. An unknown name throws ArgumentException, and a
            // parameter that is not a string fails the cast.
            MC_ApmReptilePageCmd cmd = (MC_ApmReptilePageCmd)Enum.Parse(typeof(MC_ApmReptilePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_ApmReptilePageCmd.OPEN:
                    // The thread is created only on the first OPEN; later OPENs just set mre
                    // again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);

                    }

                    mre.Set();

                    // MC_Mode is shared by the MC pages, so opening this one replaces the mode
                    // another page selected.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_REPTILE;

                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_ApmReptilePageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;

            }
        }
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row layout: bytes 0 and 1 are fixed as in the other MC pages, byte 3 = 9 for
                // this mode, speed low byte in 4 and high byte in 5, flag in 8, and R, G, B in 9
                // to 11. A speed of 600 writes 88 and 2.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)ApmReptileSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(ApmReptileSpeed >> 8);



                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // ApmReptileColor is read three times here, building three brushes, but all of
                // them come from the same shared r, g and b.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = ApmReptileColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = ApmReptileColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = ApmReptileColor.Color.B;

                // Advancing after the row is filled, then taking modulo 512, keeps writeAddr in
                // 0..511 and wraps from 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }



    }

}
