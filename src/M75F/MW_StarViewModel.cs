/*
 * Backs the star lighting page of the mix wheel. StarSpeed reads and writes the speed1 byte in
 * NavigationViewModel.Instance.mixWheel.star. Opening sets MW_Light_Mode to 4, creates the page
 * thread on first open and signals mre. PageThread_Proc then queues records carrying mode 4 and
 * the speed into the connected device's sendBuf, and closing clears mre and disables the page.
 */
using System;
using System.Windows.Input;
using RenraDex;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.M75F
{   
    public class MW_StarViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field of the lazy singleton; it is null until Instance is first read or
        /// assigned.
        /// </summary>
        private static MW_StarViewModel instance;

        /// <summary>
        /// The getter builds the instance on demand. The setter can swap it, and null triggers a
        /// rebuild on the next get.
        /// </summary>
        public static MW_StarViewModel Instance
        {
            get
            {
                if (MW_StarViewModel.instance == null)
                {
                    MW_StarViewModel.instance = new MW_StarViewModel();
                }
                return MW_StarViewModel.instance;
            }
            set
            {
                MW_StarViewModel.instance = value;
            }
        }

        /// <summary>
        /// The int is compared before truncation, then stored as a byte: 260 is stored as 4.
        /// newTaskID is bumped only when the value differs.
        /// </summary>
        public int StarSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixWheel.star.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixWheel.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixWheel.star.speed1 = (byte)value;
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
            switch ((MW_StarPageCmd)System.Enum.Parse(typeof(MW_StarPageCmd), (string)parameter, true))
            {
                case MW_StarPageCmd.OPEN:
                    {
                        // The page thread is created only once; later opens just signal mre again.
                        if (this.tPage == null)
                        {
                            base.PageThreadInit(30);
                        }
                        this.mre.Set();
                        // Matches the literal 4 that PageThread_Proc writes into byte 3.
                        NavigationViewModel.Instance.MW_Light_Mode = 4;
                        newTaskID++;
                        this.IsEnabled = true;
                        return;
                    }
                case MW_StarPageCmd.CLOSE:
                    {
                        this.mre.Reset();
                        this.IsEnabled = false;
                        return;
                    }
            }
        }

        /// <summary>
        /// Appends one record to the connected device's sendBuf, or does nothing while conn_index
        /// is -1.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 16;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 4;
                // Speed is written low byte first into bytes 4 and 5; a speed of 90 gives 90 and
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.StarSpeed >> 8);
                // Advances and wraps the write slot at 512, so 511 goes to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
