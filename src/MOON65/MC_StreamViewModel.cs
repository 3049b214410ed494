/*
 * Edits only the speed of the stream lighting mode. The speed is held in
 * NavigationViewModel.Instance.mixCircle.stream, and a change bumps the inherited newTaskID
 * counter. Opening the page starts the page thread on first use, resumes it and selects STREAM as
 * MC_Mode, while closing pauses it. PageThread_Proc places mode and speed into the active
 * connection's send ring and leaves the colour bytes untouched.
 */
using Helpers;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace RenraDex.Keyboard.MOON65
{
    public class MC_StreamViewModel : ViewModelBase
    {
        #region --- NotifyProperty definitions ---

        /// <summary>
        /// Null until the first read or an assignment of Instance.
        /// </summary>
        private static MC_StreamViewModel instance = null;

        /// <summary>
        /// Lazily created on first read; the setter can replace it.
        /// </summary>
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
        /// Stored only on change. The ushort cast keeps the low 16 bits, so 70000 becomes 4464.
        /// </summary>
        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.stream.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.stream.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        #endregion

        #region --- Page Init ---
        /// <summary>
        /// Treats loading the page as an OPEN command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter) { PageCmd.Execute(mc_stream_page_cmd.OPEN.ToString()); }

        public override bool PageCmd_CanExecute(object parameter) { return true; }
        public override void PageCmd_Execute(object parameter)
        {
            // The string parameter is parsed ignoring case. A name outside mc_stream_page_cmd
            // makes Enum.Parse throw ArgumentException.
            switch ((mc_stream_page_cmd)Enum.Parse(typeof(mc_stream_page_cmd), (string)parameter, true))
            {
                case mc_stream_page_cmd.OPEN:
                    // Later opens skip creation and only resume the existing thread.
                    if (tPage == null) PageThreadInit(30);      //如果子线程尚未初始化，首先初始化子线程
                    mre.Set();                                  //子线程假死恢复
                    // CLOSE leaves this mode selected.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STREAM; newTaskID++;
                    IsEnabled = true;
                    break;
                case mc_stream_page_cmd.CLOSE:
                    mre.Reset();                                //子线程假死开始
                    IsEnabled = false;
                    break;
            }

        }

        public override void PageThread_Proc()
        {   
            // Nothing is written while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Writes bytes 0, 1, 3, 4 and 5 of row writeAddr; the other bytes keep old
                // contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.STREAM;

                // Low byte first: 1000 gives 232 in byte 4 and 3 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);

                // After row 511 the index returns to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
