/*
 * Keeps the speed of the APM_STREAM lighting mode in
 * NavigationViewModel.Instance.mixCircle.apmStream and, while the page runs, writes it into the
 * active HID device's send ring. The StreamSpeed setter changes the shared value and bumps
 * newTaskID. PageThread_Proc reads the shared value back each time it fills a row. OPEN starts the
 * page thread only if none exists, sets mre, makes APM_STREAM the shared MC_Mode and enables the
 * page; CLOSE resets mre and disables the page.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using RenraDex.Helpers;
using System.Windows.Input;
using System.IO.Ports;
using System.Windows;

using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace RenraDex.Keyboard.GAS68
{
    public class MC_ApmStreamViewModel : ViewModelBase
    {


        private static MC_ApmStreamViewModel instance;
        /// <summary>
        /// Lazily created on first get; the setter replaces it for all later callers.
        /// </summary>
        public static MC_ApmStreamViewModel Instance
        {
            get { if (instance == null) instance = new MC_ApmStreamViewModel(); return instance; }
            set { instance = value; }
        }

        public int StreamSpeed
        {
            get
            {


                return NavigationViewModel.Instance.mixCircle.apmStream.speed1;
            }
            set
            {
                // Equal values are ignored, so re-binding the same speed does not bump newTaskID.
                if (NavigationViewModel.Instance.mixCircle.apmStream.speed1 != value)
                {



                    // Only the low 16 bits survive the ushort cast: 65536 is stored as 0.
                    NavigationViewModel.Instance.mixCircle.apmStream.speed1 = (ushort)value;
                    newTaskID++;


                }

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
            // Case-insensitive parse. An unknown command name throws ArgumentException, and a
            // non-string parameter throws on the cast.
            MC_ApmStreamPageCmd cmd = (MC_ApmStreamPageCmd)Enum.Parse(typeof(MC_ApmStreamPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_ApmStreamPageCmd.OPEN:
                    // Guarded so repeated OPEN commands reuse the first page thread.
                    if (tPage == null)
                    {
                        PageThreadInit(30);

                    }

                    mre.Set();
                    // Overwrites the shared MC_Mode that any other MC page may have set.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_STREAM;


                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_ApmStreamPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;

            }
        }

        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills the current row: fixed bytes 0 and 1, byte 3 = 2 for this mode, then the
                // speed low byte first. A speed of 1000 writes 232 and 3. Nothing is written when
                // conn_index is -1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);


                // Step and wrap happen after the row is complete; index 511 wraps to 0, giving 512
                // rows.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }



    }

}
