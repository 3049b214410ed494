/*
 * Holds an RGB colour and a custom-colour flag for one display mode, and turns them into records
 * for the connected device. Both values live in NavigationViewModel.Instance.mixButtom.normally,
 * so this class only reads and writes that shared object. OPEN starts the page worker the first
 * time, sets MB_Mode to NORMALLY and enables the page. CLOSE calls mre.Reset() and disables the
 * page. PageThread_Proc writes the current values into the next slot of the active connection's
 * 512-slot send ring.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using RenraDex.Keyboard;
using RenraDex.Helpers;
using System.Windows;
using RenraDex;

namespace RenraDex.Keyboard.IFD68
{
    public class MB_NormallyViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance. The getter creates it on first use. Assigning null through
        /// the setter makes the next get build a fresh instance.
        /// </summary>
        static MB_NormallyViewModel m_Instance;
        public static MB_NormallyViewModel Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new MB_NormallyViewModel();
                }
                return m_Instance;
            }
            set { m_Instance = value; }
        }


        /// <summary>
        /// Each read builds a new brush from the three stored bytes. The setter compares only R, G
        /// and B, so alpha is ignored. When any channel differs, it stores all three, increments
        /// newTaskID and raises the change under the NORMALLY_RGB name.
        /// </summary>
        public SolidColorBrush NormallyColor
        {
            get
            {
                return new System.Windows.Media.SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.normally.r,
                    NavigationViewModel.Instance.mixButtom.normally.g,
                    NavigationViewModel.Instance.mixButtom.normally.b));
            }
            set
            {
                if ((NavigationViewModel.Instance.mixButtom.normally.r != value.Color.R)||
                    (NavigationViewModel.Instance.mixButtom.normally.g != value.Color.G)||
                    (NavigationViewModel.Instance.mixButtom.normally.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B;
                    newTaskID++;
                    OnPropertyChanged(RenraDex.IFD68CMD.NORMALLY_RGB);
                }
            }
        }
        /// <summary>
        /// Unlike NormallyColor, the setter increments newTaskID on every assignment, even when the
        /// value is the same. It raises no change notification.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.normally.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.normally.isCustomRGB = value;
                newTaskID++;
            }
        }
       
        /// <summary>
        /// On page load, sends the LOAD_CONFIG command through PageCmd rather than calling
        /// PageCmd_Execute directly.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(RenraDex.IFD68CMD.LOAD_CONFIG);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The parameter is cast to string and parsed case-insensitively as an MB_NormallyPageCmd.
        /// A non-string throws InvalidCastException and an unknown name throws ArgumentException.
        /// Enum members other than OPEN and CLOSE reach default and change nothing.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), (String)parameter, true))
            {
                case MB_NormallyPageCmd.OPEN:
                    {
                        // Only the first OPEN creates the worker. Later OPENs reuse it and only
                        // call mre.Set().
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.NORMALLY;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;

                case MB_NormallyPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;

                default:break;
            }
        }

        /// <summary>
        /// Fills the slot at writeAddr, then advances writeAddr. When conn_index is -1, nothing is
        /// written and writeAddr stays where it is.
        /// </summary>
        public override void PageThread_Proc()
        {
            int index = NavigationViewModel.Instance.conn_index;
            if (index != -1)
            {
                var data = NavigationViewModel.Instance.fastConnList[index].hidDev.sendBuf.data;
                var addr = NavigationViewModel.Instance.fastConnList[index].hidDev.sendBuf.writeAddr;
                // Bytes 0 and 1 are fixed header values. Byte 2 is MB_Mode, byte 7 is the flag,
                // and bytes 8 to 10 are R, G and B. Bytes 3 to 6 keep whatever that slot already
                // held.
                data[addr, 0] = 8;
                data[addr, 1] = 5;
                data[addr, 2] = (byte)NavigationViewModel.Instance.MB_Mode;
                data[addr, 7] = IsCustomRGB;
                data[addr, 8] = NormallyColor.Color.R;
                data[addr, 9] = NormallyColor.Color.G;
                data[addr, 10] = NormallyColor.Color.B;
                // With 512 slots, a writeAddr of 511 becomes 512 and the modulo wraps it to 0, so
                // the next record goes to slot 0.
                NavigationViewModel.Instance.fastConnList[index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        
    }
}
