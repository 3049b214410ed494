/*
 * Keeps the speed for the mix circle's STAR mode and queues it for the connected device. StarSpeed
 * reads and writes the shared mixCircle.star.speed1 field. OPEN calls PageThreadInit once, calls
 * mre.Set and sets MC_Mode to STAR; CLOSE calls mre.Reset. PageThread_Proc writes a header and the
 * speed into the next row of the send ring.
 */
using System;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.Mon65
{
    public class MC_StarViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazy singleton: it is created on the first read of Instance and can be replaced through
        /// the setter.
        /// </summary>
        private static MC_StarViewModel instance = null;
        public static MC_StarViewModel Instance
        {
            get 
            { 
                if (instance == null) 
                { 
                    instance = new MC_StarViewModel(); 
                } return MC_StarViewModel.instance; 
            }
            set 
            { 
                MC_StarViewModel.instance = value;
            }
        }

        public int StarSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.star.speed1; }
            set
            {
                // The comparison uses the int before it is cast to ushort, so an out-of-range
                // value such as 70000 is stored as 4464 (70000 - 65536). Only a differing value
                // bumps newTaskID, and no notification is raised.
                if (NavigationViewModel.Instance.mixCircle.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.star.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }




        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case; an unknown string throws, and a non-string parameter fails
            // the cast.
            MC_StarPageCmd command = (MC_StarPageCmd)Enum.Parse(typeof(MC_StarPageCmd), (string)parameter, true);
            switch (command)
            {
                case MC_StarPageCmd.OPEN:
                    {
                        // PageThreadInit runs only on the first OPEN; later opens only call
                        // mre.Set.
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }
                        this.mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STAR;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MC_StarPageCmd.CLOSE:
                    {
                        // CLOSE keeps tPage, so a later OPEN does not initialise the thread again.
                        this.mre.Reset();
                        IsEnabled = false;
                        break;
                    }
            }
        }

        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // With conn_index at -1 nothing is written. Otherwise row writeAddr gets a
                // three-byte header whose third byte, 0x07, differs from the other mode pages,
                // followed by the speed.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x07;
                // The speed is written low byte first: 300 (0x012C) is stored as 0x2C in slot 3
                // and 0x01 in slot 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StarSpeed >> 8);
                // Incrementing and then taking the value mod 512 wraps writeAddr from 511 back to
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}
