/*
 * Edits the lazer lighting mode's speed, colour and custom-colour flag, storing them in the shared
 * NavigationViewModel.Instance.mixCircle.lazer record. Setters that store a change bump the
 * inherited newTaskID counter. Opening the page starts the page thread on first use, resumes it
 * and selects LAZER as MC_Mode, while closing only pauses it. PageThread_Proc writes mode, speed
 * and colour into the current row of the active connection's send buffer and then moves its write
 * index on.
 */
using Helpers;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Media;

namespace RenraDex.Keyboard.MOON65
{
    public class MC_LazerViewModel : ViewModelBase
    {
        #region --- NotifyProperty definitions ---

        /// <summary>
        /// Remains null until the first read of Instance or an explicit assignment.
        /// </summary>
        private static MC_LazerViewModel instance = null;

        /// <summary>
        /// Lazily constructs on first read; the setter can swap in another instance or clear it.
        /// </summary>
        public static MC_LazerViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_LazerViewModel();
                }
                return instance;
            }

            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Writes only on change. The ushort cast wraps values above 65535, so 65536 is stored as
        /// 0.
        /// </summary>
        public int LazerSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.lazer.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.lazer.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.lazer.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Each read yields a new fully opaque brush. Only R, G and B are compared and stored, so
        /// alpha is dropped. A null brush fails at value.Color with NullReferenceException.
        /// </summary>
        public SolidColorBrush LazerColor
        {
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.lazer.r, NavigationViewModel.Instance.mixCircle.lazer.g, NavigationViewModel.Instance.mixCircle.lazer.b)); }
            set
            {
                if (
                        NavigationViewModel.Instance.mixCircle.lazer.r != value.Color.R ||
                        NavigationViewModel.Instance.mixCircle.lazer.g != value.Color.G ||
                        NavigationViewModel.Instance.mixCircle.lazer.b != value.Color.B
                    )
                {
                    NavigationViewModel.Instance.mixCircle.lazer.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.lazer.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.lazer.b = value.Color.B;
                    newTaskID++;
                }

            }
        }

        /// <summary>
        /// newTaskID rises on every assignment, including one that repeats the current byte.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.lazer.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixCircle.lazer.isCustomRGB = value;
                newTaskID++;
            }
        }

        #endregion

        #region --- Page Init ---
        /// <summary>
        /// Loading the page is handled as an OPEN command through PageCmd.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter) { PageCmd.Execute(mc_lazer_page_cmd.OPEN.ToString()); }

        public override bool PageCmd_CanExecute(object parameter) { return true; }
        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse of a string parameter. A name that is not a mc_lazer_page_cmd
            // member makes Enum.Parse throw ArgumentException.
            switch ((mc_lazer_page_cmd)Enum.Parse(typeof(mc_lazer_page_cmd), (string)parameter, true))
            {
                case mc_lazer_page_cmd.OPEN:
                    // The thread is created only once; reopening after CLOSE resumes that same
                    // thread.
                    if (tPage == null) PageThreadInit(30);      //如果子线程尚未初始化，首先初始化子线程
                    mre.Set();                                  //子线程假死恢复
                    // CLOSE does not restore any previous MC_Mode, so the mode stays LAZER until
                    // another page opens.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.LAZER; newTaskID++;
                    IsEnabled = true;
                    break;
                case mc_lazer_page_cmd.CLOSE:
                    mre.Reset();                                //子线程假死开始
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is queued when conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Targets row writeAddr of the connection's 2D send buffer. Bytes 2, 6 and 7 are
                // left as they were.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.LAZER;

                // Low byte first: a speed of 513 gives 1 in byte 4 and 2 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)LazerSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(LazerSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = LazerColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = LazerColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = LazerColor.Color.B;

                // The modulo keeps the index in 0 to 511, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
