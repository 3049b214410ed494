/*
 * Exposes the stream effect's speed, stored in NavigationViewModel.Instance.mixCircle.stream, with
 * no colour or flag. Each speed change increments newTaskID. The OPEN command sets MC_Mode to
 * stream and initialises the page thread on first use. PageThread_Proc writes the speed into one
 * row of the send buffer belonging to the connection at conn_index.
 */
using RenraDex;
using RenraDex.Helpers;
using RenraDex.Keyboard;
using RenraDex.Keyboard.M64F;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Management;
using System.Windows.Controls;
using System.Windows.Input;


namespace RenraDex.Keyboard.M64F
{
  public  class MC_StreamViewModel : RenraDex.Helpers.ViewModelBase
    {
        /// <summary>
        /// Built on first Instance read with no lock; the setter can swap it, and null makes the
        /// next read build another.
        /// </summary>
        private static MC_StreamViewModel instance;

        public static MC_StreamViewModel Instance
        {
            get
            {

                if (instance == null)
                {
                    instance = new MC_StreamViewModel();
                }
                return instance;
            }
            set
            {
               instance = value;
            }
        }

        public int StreamSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.stream.speed1;
            set
            {
                if (NavigationViewModel.Instance.mixCircle.stream.speed1 != value)
                {
                    // Values wrap through the ushort cast, so 70000 is stored as 4464. Since that
                    // no longer equals the int argument, repeating 70000 increments newTaskID each
                    // time.
                    NavigationViewModel.Instance.mixCircle.stream.speed1 = (ushort)value;


                    newTaskID++;
                }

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
            // The parse is case-insensitive. An unmatched name throws ArgumentException, null
            // throws ArgumentNullException, and a non-string parameter fails at the cast.
            MC_StreamPageCmd para_enum = (MC_StreamPageCmd)Enum.Parse(typeof(MC_StreamPageCmd), (string)parameter, true);
            switch (para_enum)
            {
                case MC_StreamPageCmd.OPEN:
                    // The page thread is set up only once, while tPage is still null.
                    if (tPage == null)
                    {

                        PageThreadInit(30);
                    }
                    mre.Set();
                    // Every OPEN switches the mode to stream and increments newTaskID, whether or
                    // not the speed changed.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STREAM;
                    newTaskID++;


                    IsEnabled = true;
                    break;
                case MC_StreamPageCmd.CLOSE:
                    // CLOSE leaves the mode and the stored speed untouched.
                    mre.Reset();

                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // Skipped while conn_index is -1. Otherwise the row at writeAddr receives 0x08, 11 and
            // 5 at bytes 0, 1 and 3 and the speed at bytes 4–5, low byte first; every other byte
            // keeps what the row held.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 5;
                // Speed 255 gives 255 here and 0 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);

                // The index moves on only after the row is written and wraps at 512, so 511
                // becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}
