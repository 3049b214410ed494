/*
 * Exposes the breathing-light settings kept in mix_buttom.breath on NavigationViewModel and writes
 * them into the current connection's send buffer. Setters store straight into that shared block
 * and raise newTaskID to flag the page thread. PageThread_Proc reads the same values back through
 * the properties and packs them into one row. OPEN starts or resumes the thread, switches MB_Mode
 * to breathing and flags a send; CLOSE pauses the thread.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Input;

namespace RenraDex.Keyboard.BraveRel
{
    public class MB_BreathViewModel : ViewModelBase
    {
        private static MB_BreathViewModel _Instance;
        /// <summary>
        /// Creates one shared instance on first read; the setter can replace it.
        /// </summary>
        public static MB_BreathViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_BreathViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Backed by the ushort speed1, so only 0 to 65535 round-trips; larger values wrap in the
        /// cast, e.g. 65536 stores 0. newTaskID is raised only when the stored value differs from
        /// the new one.
        /// </summary>
        public int BreathSpeed
        {
            get
            {
                return (int)NavigationViewModel.Instance.mix_buttom.breath.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mix_buttom.breath.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Each read builds a new brush from the stored r, g and b, so alpha is never kept. The
        /// setter does nothing while IsEnabled is false, and only a real RGB change raises
        /// newTaskID.
        /// </summary>
        public System.Windows.Media.SolidColorBrush BreathColor
        {
            get
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mix_buttom.breath.r,
                    NavigationViewModel.Instance.mix_buttom.breath.g,
                    NavigationViewModel.Instance.mix_buttom.breath.b));
            }
            set
            {
                if (IsEnabled)
                {
                    if ((NavigationViewModel.Instance.mix_buttom.breath.r != value.Color.R) ||
                        (NavigationViewModel.Instance.mix_buttom.breath.g != value.Color.G) ||
                        (NavigationViewModel.Instance.mix_buttom.breath.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mix_buttom.breath.r = value.Color.R;
                        NavigationViewModel.Instance.mix_buttom.breath.g = value.Color.G;
                        NavigationViewModel.Instance.mix_buttom.breath.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        /// <summary>
        /// Every assignment raises newTaskID, even when the value is unchanged.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.breath.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mix_buttom.breath.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Loading the page runs the same steps as an OPEN command.
        /// </summary>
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
            // An unknown command string makes Enum.Parse throw; case is ignored.
            MB_BreathPageCmd pageCmd = (MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case MB_BreathPageCmd.OPEN:
                    {
                        if (tPage == null)
                        {
                            PageThreadInit(30);   //线程初始化
                        }
                        mre.Set();   //线程工作
                        // Switches the shared mode to breathing and flags a send of the current
                        // settings.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BREATH;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MB_BreathPageCmd.CLOSE:
                    {
                        // Closing also disables the page, so BreathColor then ignores colour edits
                        // until the next OPEN.
                        mre.Reset();   //线程挂起
                        IsEnabled = false;
                        break;
                    }
            }
        }

        /// <summary>
        /// Writes nothing when conn_index is -1. Otherwise it fills one row: columns 0 to 2 get
        /// fixed bytes, 3 and 4 the speed low byte first, 7 the custom-RGB flag, and 8 to 10 red,
        /// green and blue. Columns 5 and 6 are not written. Example: speed 1500 = 0x05DC puts 0xDC
        /// in column 3 and 0x05 in column 4.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    2] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    3] = (byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    4] = (byte)(BreathSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    7] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    8] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    9] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    10] = BreathColor.Color.B;
                // Advancing modulo 512 wraps the row index, so the next write after row 511 lands
                // in row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
