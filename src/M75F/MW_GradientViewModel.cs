/*
 * Backs the gradient lighting page of the mix wheel. GradientSpeed reads and writes the speed1
 * byte stored in NavigationViewModel.Instance.mixWheel.gradient, so the value lives in the shared
 * navigation model rather than in this class. Opening the page sets MW_Light_Mode to 2, creates
 * the page thread on the first open and signals mre. PageThread_Proc then queues one record in the
 * connected device's sendBuf with the mode and speed. Closing clears mre and disables the page.
 */
using System;
using System.Windows.Input;
using RenraDex;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.M75F
{   
    public class MW_GradientViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field of the lazy singleton; it is null until the first read of Instance or an
        /// explicit assignment.
        /// </summary>
        private static MW_GradientViewModel instance;

        /// <summary>
        /// The getter builds the instance on first use. The setter can replace it, and assigning
        /// null makes the next get build a fresh one.
        /// </summary>
        public static MW_GradientViewModel Instance
        {
            get
            {
                if (MW_GradientViewModel.instance == null)
                {
                    MW_GradientViewModel.instance = new MW_GradientViewModel();
                }
                return MW_GradientViewModel.instance;
            }
            set
            {
                MW_GradientViewModel.instance = value;
            }
        }

        /// <summary>
        /// The comparison uses the full int, but only the low 8 bits are stored: setting 300 stores
        /// 44. newTaskID is bumped only when the value differs from the stored one.
        /// </summary>
        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixWheel.gradient.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixWheel.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixWheel.gradient.speed1 = (byte)value;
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
            // Parsing ignores case, so "Open" matches OPEN. A name that matches no member throws
            // ArgumentException, a non-string parameter throws InvalidCastException, and a numeric
            // string that matches no case does nothing.
            switch ((MW_GradientPageCmd)System.Enum.Parse(typeof(MW_GradientPageCmd), (string)parameter, true))
            {
                case MW_GradientPageCmd.OPEN:
                    {
                        // The thread is created only when tPage is still null; later opens reuse
                        // it and only signal mre again.
                        if (this.tPage == null)
                        {
                            base.PageThreadInit(30);
                        }
                        this.mre.Set();
                        // PageThread_Proc copies MW_Light_Mode into byte 3, so this assignment
                        // decides which mode the queued records carry.
                        NavigationViewModel.Instance.MW_Light_Mode = 2;
                        newTaskID++;
                        this.IsEnabled = true;
                        return;
                    }
                case MW_GradientPageCmd.CLOSE:
                    {
                        this.mre.Reset();
                        this.IsEnabled = false;
                        return;
                    }
            }
        }

        /// <summary>
        /// Queues one record at slot writeAddr of the connected device's sendBuf and advances the
        /// slot. It writes nothing while conn_index is -1.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 16;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)NavigationViewModel.Instance.MW_Light_Mode;
                // Speed goes out low byte first in bytes 4 and 5; a speed of 200 gives 200 and 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.GradientSpeed >> 8);
                // Advances the write slot and wraps it at 512: slot 511 becomes 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
