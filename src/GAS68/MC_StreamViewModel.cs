/*
 * Exposes the stream effect speed stored in NavigationViewModel.Instance.mixCircle.stream and
 * increments newTaskID on a change. String commands are parsed into MC_StreamPageCmd. OPEN calls
 * PageThreadInit(30) when tPage is null, sets mre and sets MC_Mode, while CLOSE resets mre.
 * PageThread_Proc writes the speed into one row of the active connection's 512-row send buffer,
 * then advances the write position.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace RenraDex.Keyboard.GAS68
{
    public class MC_StreamViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for the lazily created instance. Setting Instance to null causes a new one
        /// to be built on the next read.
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

        /// <summary>
        /// Repeating the stored value leaves newTaskID alone. Values outside 0..65535 wrap on the
        /// ushort cast and always count as a change.
        /// </summary>
        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.stream.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.stream.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        override public void LoadedCmd_Execute(Object parameter)
        {
            // Routes a command name from StringCalcUtil.DecryptString through PageCmd, giving
            // loading the same parse path as other commands.
            PageCmd.Execute(StringCalcUtil.DecryptString("T032q625r20606n2i679wi112v23z36G4918875C95J8aa94b77d75B74b0669874Ac74f12i40N"));
        }

        override public bool PageCmd_CanExecute(Object parameter)
        {
            return true;
        }
        override public void PageCmd_Execute(Object parameter)
        {
            // Case-insensitive parse. A non-string parameter throws InvalidCastException, and an
            // unknown name throws from Enum.Parse.
            MC_StreamPageCmd action = (MC_StreamPageCmd)Enum.Parse(typeof(MC_StreamPageCmd), (string)parameter, true);
            switch (action)
            {
                case MC_StreamPageCmd.OPEN:
                    // PageThreadInit is called only while tPage is null, so repeated opens share
                    // one page thread.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    this.mre.Set();
                    // MC_Mode is assigned before newTaskID is incremented.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STREAM;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_StreamPageCmd.CLOSE:
                    this.mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        override public void PageThread_Proc()
        {
            // While conn_index is -1 the send buffer is not touched.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                // Byte 3 holds the constant 5 for this page. Bytes 2, 6 and up are not written and
                // keep their earlier contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)5;
                // Low byte first. For example, speed 256 (0x0100) gives byte 4 = 0 and byte 5 = 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((ushort)StreamSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(((ushort)StreamSpeed) >> 8);
                // Taking writeAddr modulo 512 after the increment wraps it from 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
