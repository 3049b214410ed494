/*
 * Lets a page edit the speed, an RGB colour and a custom-colour flag stored in
 * NavigationViewModel.Instance.mixCircle.blink. While the page is open, the page thread queues
 * them into the connected device's send buffer. OPEN creates the page thread on first use, sets
 * mre, sets the shared MC_Mode to 0x08 and bumps newTaskID. CLOSE resets mre and clears IsEnabled.
 * Nothing is cached in this class: every property reads and writes the shared blink record, so the
 * row written by PageThread_Proc reflects its contents at the moment of writing.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64SE
{
    public class MC_BlinkViewModel : Helpers.ViewModelBase
    {
        private static MC_BlinkViewModel _Instance = null;
        /// <summary>
        /// Built on first read. The setter replaces the shared instance, and setting null makes the
        /// next read build a new one.
        /// </summary>
        public static MC_BlinkViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MC_BlinkViewModel();
                return _Instance;
            }
            set { _Instance = value; }
        }

        #region Properties

        public int BlinkSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.blink.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.blink.speed1 != value)
                {
                    // Cast to ushort: values outside 0 to 65535 wrap, so 70000 is stored as 4464.
                    NavigationViewModel.Instance.mixCircle.blink.speed1 = (ushort)value;
                    // newTaskID is bumped only on a real change of speed.
                    newTaskID++;
                }
            }
        }


        public SolidColorBrush BlinkColor
        {
            get
            {
                // A new brush is built from the stored bytes on every read, always fully opaque
                // because Color.FromRgb sets alpha to 255.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.blink.r,
                    NavigationViewModel.Instance.mixCircle.blink.g,
                    NavigationViewModel.Instance.mixCircle.blink.b));
            }
            set
            {
                // Alpha and brush opacity are ignored: only R, G and B decide whether anything
                // changes. A null value throws here, since its Color is read.
                if (NavigationViewModel.Instance.mixCircle.blink.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.blink.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.blink.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.blink.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.blink.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.blink.b = value.Color.B;
                    // A single bump covers however many channels changed.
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
                // This setter bumps newTaskID on every assignment, even when the same value is
                // written again.
                NavigationViewModel.Instance.mixCircle.blink.isCustomRGB = value;
                newTaskID++;
            }
        }
        #endregion

        #region Method declaration
        public override void LoadedCmd_Execute(object parameter)
        {
            // The OPEN name from PageThreadCmd is parsed into MC_BlinkPageCmd, so both enums need
            // a member named OPEN.
            PageCmd.Execute(PageThreadCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. An unknown name throws, and a non-string parameter fails the
            // cast.
            MC_BlinkPageCmd e = (MC_BlinkPageCmd)Enum.Parse(typeof(MC_BlinkPageCmd), (string)parameter, true);
            switch (e)
            {
                case MC_BlinkPageCmd.OPEN:
                    // The thread is built once. Reopening the page only sets mre again.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = 0x08;
                    newTaskID++;
                    IsEnabled = true; break;

                case MC_BlinkPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false; break;
            }
        }
        #endregion  //Method declaration

        #region Thread declaration

        public override void PageThread_Proc()
        {
            // With conn_index at -1 nothing is written and writeAddr is left unchanged.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x08;
                // Low byte first: a speed of 500 (0x01F4) gives 0xF4 in column 4 and 0x01 in
                // column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BlinkSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Columns 9 to 11 each call BlinkColor, so each builds its own brush from the
                // stored r, g and b.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // writeAddr cycles through 512 rows: 511 becomes 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion  //Thread declaration
    }
}
