/*
 * Exposes the Stream effect's speed as a bindable property backed by
 * NavigationViewModel.Instance.mixCircle.stream, and packs it into one row of the connected
 * device's send buffer. There are no colour fields, so the row carries only speed. OPEN starts the
 * page thread on first use, sets mre, selects STREAM as MC_Mode and enables the page; CLOSE resets
 * mre and disables it. PageThread_Proc fills the row at sendBuf.writeAddr and steps writeAddr
 * through a 512-row ring.
 */
using RenraDex.Properties;
using Microsoft.Win32;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using Timer = System.Windows.Forms.Timer;

namespace RenraDex.Keyboard.LT67
{
    public class MC_StreamViewModel : Helpers.ViewModelBase
    {

        private static MC_StreamViewModel _Instance = null;
        /// <summary>
        /// Lazily created on first get; setting null makes the next get create a replacement.
        /// </summary>
        public static MC_StreamViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_StreamViewModel();
                }
                return _Instance;
            }
            set => _Instance = value;
        }


        #region *** 속성 ***

        // 재생 속도
        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.stream.speed1;
            }
            set
            {
                // An unchanged int value leaves newTaskID alone; the UInt16 cast wraps anything
                // outside 0 to 65535, so -2 becomes 65534.
                if (NavigationViewModel.Instance.mixCircle.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.stream.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        #endregion



        #region *** 명렁어 ***

        override public void LoadedCmd_Execute(object parameter)
        {

            // Loading the page runs PageCmd with the string from EncodedStrings.Get(16800).
            PageCmd.Execute(EncodedStrings.Get(16800));
        }

        override public bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        override public void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse; a null or unknown name throws, and a member other than OPEN
            // or CLOSE has no effect.
            switch ((MC_StreamPageCmd)Enum.Parse(typeof(MC_StreamPageCmd), parameter as string, true))
            {
                case MC_StreamPageCmd.OPEN:

                    // tPage survives CLOSE, so PageThreadInit runs only on the first OPEN.
                    if (tPage == null) PageThreadInit(30);

                    mre.Set();

                    // Records STREAM as the active mode in NavigationViewModel.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STREAM;
                    newTaskID++;

                    IsEnabled = true;
                    break;

                case MC_StreamPageCmd.CLOSE:

                    // MC_Mode and the stream speed stay as they were.
                    mre.Reset();

                    IsEnabled = false;
                    break;
            }
        }
        

        #endregion



        #region *** 다른 스레드에서의 명령 ***
               
        /// <summary>
        /// Writes nothing, and leaves writeAddr alone, while conn_index is -1.
        /// </summary>
        override public void PageThread_Proc()
        {
            // 스위치가 있을 경우
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // 데이타 입력
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;         // ary[0]  - id, 키보드: 8
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;      // ary[1]  - cmd, 키보드설정 제어: 0x0B(11)
                // Byte 3 is 0x05 for this model; no colour bytes are written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x05;
                // Little-endian split of speed: 258 (0x0102) gives 0x02 in byte 4 and 0x01 in byte
                // 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);

                // 버퍼 쓰기 번지 수정
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Keeps writeAddr in 0 to 511, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion
    }
}
