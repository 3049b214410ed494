/*
 * Exposes one speed value kept in NavigationViewModel.Instance.mixButtom.roll.speed1 and encodes
 * it into records for the connected device. OPEN starts the page worker once, sets MB_Mode to
 * ROLL, increments newTaskID and enables the page. CLOSE calls mre.Reset() and disables the page.
 * PageThread_Proc copies the mode and speed into the slot at writeAddr of a 512-slot send ring and
 * advances it.
 */
using System;
using System.Windows.Input;
using RenraDex.Keyboard;
using RenraDex.Helpers;
using System.Windows;
using RenraDex;

namespace RenraDex.Keyboard.IFD68
{
    public class MB_RollViewModel : ViewModelBase
    {
        /// <summary>
        /// Filled lazily on first read of Instance. It can be replaced or cleared through the
        /// setter.
        /// </summary>
        static MB_RollViewModel m_Instance;
        public static MB_RollViewModel Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new MB_RollViewModel();
                }
                return m_Instance;
            }
            set { m_Instance = value; }
        }



        
        /// <summary>
        /// The value is read back widened from ushort. On write, an unchanged value is skipped; a
        /// changed one is cast to ushort, keeping only its low 16 bits, and increments newTaskID.
        /// </summary>
        public int RollSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.roll.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.roll.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.roll.speed1 = (ushort)value;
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

        /// <summary>
        /// The string parameter is matched case-insensitively against MB_RollPageCmd. Unknown names
        /// throw ArgumentException, and members other than OPEN and CLOSE fall through to default.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((MB_RollPageCmd)Enum.Parse(typeof(MB_RollPageCmd), (String)parameter, true))
            {
                case MB_RollPageCmd.OPEN:
                    {
                        // A null tPage means no worker exists yet, so only the first OPEN builds
                        // one.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROLL;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;

                case MB_RollPageCmd.CLOSE:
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
            // No slot is written while conn_index is -1.
            if (index != -1)
            {
                var data = NavigationViewModel.Instance.fastConnList[index].hidDev.sendBuf.data;
                var addr = NavigationViewModel.Instance.fastConnList[index].hidDev.sendBuf.writeAddr;
                // Bytes 0 and 1 are constant header values and byte 2 is mixButtom.mode. Only
                // bytes 0 to 4 are set.
                data[addr, 0] = 8;
                data[addr, 1] = 5;
                data[addr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Little-endian split: a speed of 1000 (0x03E8) becomes byte 3 = 0xE8 and byte 4 =
                // 0x03.
                data[addr, 3] = (byte)RollSpeed;
                data[addr, 4] = (byte)(RollSpeed >> 8);
                // Wrapping at 512 means a writeAddr of 511 moves to 0 rather than past the end.
                NavigationViewModel.Instance.fastConnList[index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
