/*
 * Holds the mix-wheel light mode numbered 1 (speed, RGB colour, custom-colour flag) in
 * NavigationViewModel.Instance.mixWheel.breath, bumping newTaskID on each change. On OPEN the page
 * thread is started once with PageThreadInit(30), mre.Set is called, mode 1 is selected and the
 * page is enabled; CLOSE calls mre.Reset and disables the page. PageThread_Proc lays the current
 * values into the send-buffer row at writeAddr of the connected device and then advances
 * writeAddr, wrapping at 512.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    public class MW_BreathViewModel : ViewModelBase
    {
        static private MW_BreathViewModel _Instance;
        /// <summary>
        /// The first read creates the instance and the setter can replace it. Property values come
        /// from the shared breath store either way.
        /// </summary>
        static public MW_BreathViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MW_BreathViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Surfaces the stored speed1 as an int. The setter narrows to byte, so 300 lands as 44,
        /// and it bumps newTaskID only when the value differs from what is stored.
        /// </summary>
        public int BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixWheel.breath.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixWheel.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixWheel.breath.speed1 = (byte)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// A fresh opaque brush is built from r, g and b on every read. The setter compares and
        /// stores only R, G and B, so alpha is never kept.
        /// </summary>
        public System.Windows.Media.SolidColorBrush BreathColor
        {
            get
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixWheel.breath.r,
                    NavigationViewModel.Instance.mixWheel.breath.g,
                    NavigationViewModel.Instance.mixWheel.breath.b));
            }
            set
            {
                if (NavigationViewModel.Instance.mixWheel.breath.r != value.Color.R ||
                    NavigationViewModel.Instance.mixWheel.breath.g != value.Color.G ||
                    NavigationViewModel.Instance.mixWheel.breath.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixWheel.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixWheel.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixWheel.breath.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            MW_BreathPageCmd cmd = (MW_BreathPageCmd)Enum.Parse(typeof(MW_BreathPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MW_BreathPageCmd.OPEN:
                    // The thread is created on the first OPEN only. After that OPEN just calls
                    // mre.Set on the thread that already exists.
                    if (tPage == null) { PageThreadInit(30); }
                    mre.Set();
                    // Mode 1 is what PageThread_Proc writes into column 3. Switching to it bumps
                    // newTaskID as a setting change would.
                    NavigationViewModel.Instance.MW_Light_Mode = 1;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MW_BreathPageCmd.CLOSE:

                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Written to column 8. Unlike the other setters, this one bumps newTaskID on every
        /// assignment, even an unchanged one.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixWheel.breath.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixWheel.breath.isCustomRGB = value;
                newTaskID++;
            }
        }


        public override void PageThread_Proc()
        {
            // Skips the write when conn_index is -1. Otherwise it fills the buffer of fastConnList
            // at that index.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x10;
                
                // Column 3 is mode 1, and columns 4 and 5 carry the speed low byte first, so a
                // speed of 50 gives 50 and 0. Columns 2, 6 and 7 are untouched and keep their
                // earlier contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BreathSpeed >> 8);

                // The flag goes into column 8 and the colour into columns 9, 10 and 11. Each
                // BreathColor read builds its own brush from the stored channels.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;

                // Moves to the next row and wraps with mod 512, so after row 511 the next write
                // goes to row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
