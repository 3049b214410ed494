/*
 * Exposes two 16-bit values, a speed in mixButtom.star.speed1 and a count in
 * mixButtom.star.speed2, and packs both into records for the connected device. OPEN starts the
 * page worker once, sets MB_Mode to STAR, increments newTaskID and enables the page. CLOSE resets
 * mre and disables the page. PageThread_Proc writes the mode, speed and count into the next slot
 * of a 512-slot send ring.
 */
using System;
using System.Windows.Input;
using RenraDex.Keyboard;
using RenraDex.Helpers;
using System.Windows;
using RenraDex;

namespace RenraDex.Keyboard.IFD68
{
    public class MB_StarViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on first access to Instance. It can be overwritten or set to null via the
        /// setter, after which the next get builds another.
        /// </summary>
        static MB_StarViewModel m_Instance;
        public static MB_StarViewModel Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new MB_StarViewModel();
                }
                return m_Instance;
            }
            set { m_Instance = value; }
        }


        
        /// <summary>
        /// Changes are compared before the ushort cast. Only a different value is stored, keeping
        /// its low 16 bits, and increments newTaskID.
        /// </summary>
        public int StarSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.star.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Stored in the speed2 field of the star settings, not in a field of its own. It uses the
        /// same compare, cast and newTaskID rule as StarSpeed.
        /// </summary>
        public int StarCnt
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.star.speed2;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed2 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed2 = (ushort)value;
                    newTaskID++;
                }
            }
        }


        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(RenraDex.IFD68CMD.LOAD_CONFIG);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an MB_StarPageCmd member, matched without
            // regard to case. Unknown names throw, and other members are ignored.
            switch ((MB_StarPageCmd)Enum.Parse(typeof(MB_StarPageCmd), (String)parameter, true))
            {
                case MB_StarPageCmd.OPEN:
                    {
                        // Later OPENs skip creation and reuse the existing worker.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STAR;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;

                case MB_StarPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;

                default:break;
            }
        }

        public override void PageThread_Proc()
        {
            int index = NavigationViewModel.Instance.conn_index;
            // A conn_index of -1 leaves the send ring untouched.
            if (index != -1)
            {
                var data = NavigationViewModel.Instance.fastConnList[index].hidDev.sendBuf.data;
                var addr = NavigationViewModel.Instance.fastConnList[index].hidDev.sendBuf.writeAddr;
                data[addr, 0] = 8;
                data[addr, 1] = 5;
                // Byte 2 is mixButtom.mode rather than MB_Mode.
                data[addr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Speed fills bytes 3 and 4 and the count fills bytes 5 and 6, each low byte
                // first. For example, a count of 20 gives byte 5 = 20 and byte 6 = 0.
                data[addr, 3] = (byte)StarSpeed;
                data[addr, 4] = (byte)(StarSpeed >> 8);
                data[addr, 5] = (byte)StarCnt;
                data[addr, 6] = (byte)(StarCnt >> 8);
                // The modulo keeps writeAddr in 0 to 511, so it wraps from 511 to 0.
                NavigationViewModel.Instance.fastConnList[index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        
    }
}
