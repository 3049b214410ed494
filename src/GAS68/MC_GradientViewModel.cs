/*
 * Exposes the gradient speed stored in NavigationViewModel.Instance.mixCircle.gradient and
 * increments newTaskID when it changes. String commands are parsed into MC_GradientPageCmd. OPEN
 * calls PageThreadInit(30) the first time, sets mre and sets MC_Mode to the gradient mode, while
 * CLOSE resets mre. PageThread_Proc writes the current MC_Mode and the speed into one row of the
 * active connection's 512-row send buffer, then advances the write position.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace RenraDex.Keyboard.GAS68
{
    public class MC_GradientViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazily created shared instance. Assigning null through Instance forces a fresh view
        /// model on the next read.
        /// </summary>
        private static MC_GradientViewModel instance;
        public static MC_GradientViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_GradientViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Assigning the same value again leaves newTaskID unchanged. A value outside 0..65535
        /// wraps on the ushort cast and, because it never equals the stored value, always counts as
        /// a change.
        /// </summary>
        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.gradient.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.gradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        override public void LoadedCmd_Execute(Object parameter)
        {
            // Sends a command name produced by StringCalcUtil.DecryptString through PageCmd, so
            // the loaded event uses the same parse path as other commands.
            PageCmd.Execute(StringCalcUtil.DecryptString("T032q625r20606n2i679wi112v23z36G4918875C95J8aa94b77d75B74b0669874Ac74f12i40N"));
        }

        override public bool PageCmd_CanExecute(Object parameter)
        {
            return true;
        }
        override public void PageCmd_Execute(Object parameter)
        {
            // The parse ignores case. A non-string parameter throws InvalidCastException, and an
            // unknown name throws from Enum.Parse.
            MC_GradientPageCmd action = (MC_GradientPageCmd)Enum.Parse(typeof(MC_GradientPageCmd), (string)parameter, true);
            switch (action)
            {
                case MC_GradientPageCmd.OPEN:
                    // PageThreadInit runs only once, while tPage is still null. Later opens just
                    // set mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    this.mre.Set();
                    // PageThread_Proc writes MC_Mode itself into byte 3. The mode set here is
                    // therefore what the row carries, as long as no other page changes MC_Mode in
                    // the meantime.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.GRADIENT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_GradientPageCmd.CLOSE:
                    this.mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        override public void PageThread_Proc()
        {
            // Nothing is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                // The cast to byte keeps only the low 8 bits of MC_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)NavigationViewModel.Instance.MC_Mode;
                // Low byte of the speed goes to byte 4 and high byte to byte 5. For example, 513
                // (0x0201) gives 0x01 and 0x02.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((ushort)GradientSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(((ushort)GradientSpeed) >> 8);
                // The write position wraps at 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
