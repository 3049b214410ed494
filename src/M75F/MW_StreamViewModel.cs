/*
 * Backs the stream lighting page of the mix wheel. StreamSpeed reads and writes the speed1 byte in
 * NavigationViewModel.Instance.mixWheel.stream. Opening sets MW_Light_Mode to 3, creates the page
 * thread on first open and signals mre. PageThread_Proc then queues records with mode 3 and the
 * speed into the connected device's sendBuf, and closing clears mre and turns IsEnabled off.
 */
using System;
using System.Windows.Input;
using RenraDex;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.M75F
{   
    public class MW_StreamViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field of the lazy singleton; it is null until Instance is first read or
        /// assigned.
        /// </summary>
        private static MW_StreamViewModel instance;

        /// <summary>
        /// The getter creates the instance on first use. The setter can replace it, and null causes
        /// a rebuild on the next get.
        /// </summary>
        public static MW_StreamViewModel Instance
        {
            get
            {
                if (MW_StreamViewModel.instance == null)
                {
                    MW_StreamViewModel.instance = new MW_StreamViewModel();
                }
                return MW_StreamViewModel.instance;
            }
            set
            {
                MW_StreamViewModel.instance = value;
            }
        }

        /// <summary>
        /// The setter compares the int and then keeps only its low 8 bits: 256 differs from a
        /// stored 0, yet stores 0. Unchanged values do not bump newTaskID.
        /// </summary>
        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixWheel.stream.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixWheel.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixWheel.stream.speed1 = (byte)value;
                    newTaskID++;
                    return;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("Open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. Unknown names throw ArgumentException, non-string parameters
            // throw InvalidCastException, and a numeric string matching no case does nothing.
            switch ((MW_StreamPageCmd)System.Enum.Parse(typeof(MW_StreamPageCmd), (string)parameter, true))
            {
                case MW_StreamPageCmd.OPEN:
                    {
                        // The thread is built only while tPage is null; reopening reuses it.
                        if (this.tPage == null)
                        {
                            base.PageThreadInit(30);
                        }
                        this.mre.Set();
                        // Matches the literal 3 placed in byte 3 by PageThread_Proc.
                        NavigationViewModel.Instance.MW_Light_Mode = 3;
                        newTaskID++;
                        this.IsEnabled = true;
                        return;
                    }
                case MW_StreamPageCmd.CLOSE:
                    {
                        this.mre.Reset();
                        this.IsEnabled = false;
                        return;
                    }
            }
        }

        /// <summary>
        /// Adds one record at the device's current write slot, or does nothing while conn_index is
        /// -1.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 16;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 3;
                // Speed goes low byte first into bytes 4 and 5; a speed of 120 gives 120 and 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.StreamSpeed >> 8);
                // Advances the slot and wraps at 512, so 511 goes to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
