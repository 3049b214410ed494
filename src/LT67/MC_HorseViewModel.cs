/*
 * Exposes the Horse effect's speed, RGB colour and custom-colour flag as bindable properties that
 * read and write NavigationViewModel.Instance.mixCircle.horse directly, and packs them into one
 * row of the connected device's send buffer. Each effective change increments newTaskID. The OPEN
 * page command creates the page thread once, sets mre, switches NavigationViewModel's MC_Mode to
 * HORSE and enables the page, while CLOSE resets mre and disables it. PageThread_Proc writes the
 * row at sendBuf.writeAddr and then advances writeAddr around a 512-row ring.
 */
using RenraDex.Properties;
using Microsoft.Win32;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Timer = System.Windows.Forms.Timer;

namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// Reached through the shared Instance; its effect settings live in mixCircle.horse rather than
    /// in fields, so any second instance would edit the same values.
    /// </summary>
    public class MC_HorseViewModel : Helpers.ViewModelBase
    {

        private static MC_HorseViewModel _Instance = null;
        /// <summary>
        /// Created on first read; the setter can replace it, and assigning null makes the next read
        /// build a new one.
        /// </summary>
        public static MC_HorseViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_HorseViewModel();
                }
                return _Instance;
            }
            set => _Instance = value;
        }


        #region *** 속성 ***

        // 재생 속도
        public int HorseSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.horse.speed1;
            }
            set
            {
                // The comparison is made as int before the UInt16 cast, so assigning the current
                // value leaves newTaskID alone. Values outside 0 to 65535 wrap: 65536 is stored as
                // 0, and -1 as 65535.
                if (NavigationViewModel.Instance.mixCircle.horse.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.horse.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        // 색
        public SolidColorBrush HorseColor {
            get
            {
                // Builds a new opaque brush (alpha 255) from the stored channels on every read, so
                // each of PageThread_Proc's three reads sees the r, g and b current at that
                // moment.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.horse.r, NavigationViewModel.Instance.mixCircle.horse.g, NavigationViewModel.Instance.mixCircle.horse.b));
            }
            set
            {
                // Only R, G and B are compared and stored; the brush's alpha is dropped, so
                // changing alpha alone does nothing.
                if( 
                    NavigationViewModel.Instance.mixCircle.horse.r != value.Color.R 
                    || NavigationViewModel.Instance.mixCircle.horse.g != value.Color.G 
                    || NavigationViewModel.Instance.mixCircle.horse.b != value.Color.B 
                )
                {                    
                    NavigationViewModel.Instance.mixCircle.horse.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.horse.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.horse.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        // 사용자 지정 색상 사용 여부
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.horse.isCustomRGB;
            }
            set
            {
                // Unlike speed and colour, this setter has no equality check and bumps newTaskID
                // even when the same value is assigned again.
                NavigationViewModel.Instance.mixCircle.horse.isCustomRGB = value;
                newTaskID++;
            }
        }



        #endregion



        #region *** 명렁어 ***

        override public void LoadedCmd_Execute(object parameter)
        {

            // Sends the string from EncodedStrings.Get(16800) through PageCmd, so loading the page
            // takes the same parse and switch path as an explicit command.
            PageCmd.Execute(EncodedStrings.Get(16800));
        }

        override public bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        override public void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case and throws if parameter is null or names no MC_HorsePageCmd
            // member; any member other than OPEN or CLOSE matches no case and does nothing.
            switch ((MC_HorsePageCmd)Enum.Parse(typeof(MC_HorsePageCmd), parameter as string, true))
            {
                case MC_HorsePageCmd.OPEN:

                    // The page thread is created only once; CLOSE leaves tPage set, so a later
                    // OPEN skips PageThreadInit and only sets mre again.
                    if (tPage == null) PageThreadInit(30);

                    mre.Set();

                    // Marks Horse as the active mode in NavigationViewModel before the page
                    // reports itself enabled.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.HORSE;
                    newTaskID++;

                    IsEnabled = true;
                    break;

                case MC_HorsePageCmd.CLOSE:

                    // CLOSE leaves MC_Mode and the stored horse settings untouched.
                    mre.Reset();

                    IsEnabled = false;
                    break;
            }
        }
        

        #endregion



        #region *** 다른 스레드에서의 명령 ***
               
        /// <summary>
        /// Writes a row only while a connection is selected; with conn_index at -1 nothing is
        /// written and writeAddr does not move.
        /// </summary>
        override public void PageThread_Proc()
        {
            // 스위치가 있을 경우
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // 데이타 입력
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;         // ary[0]  - id, 키보드: 8
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;      // ary[1]  - cmd, 키보드설정 제어: 0x0B(11)
                // Byte 3 holds a constant that differs between these view models (0x0D here, 0x0C
                // for Lazer, 0x0A for Timer).
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x0D;
                // Speed is split little-endian across bytes 4 and 5: 300 (0x012C) gives 0x2C in
                // byte 4 and 0x01 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)HorseSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(HorseSpeed >> 8);

                // Bytes 8 to 11 carry the custom-colour flag and then R, G and B, each read from
                // mixCircle.horse at the time of writing.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = HorseColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = HorseColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = HorseColor.Color.B;

                // 버퍼 쓰기 번지 수정
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Keeps the write index within 0 to 511: from 511 the increment gives 512, which
                // wraps to 0 so the first row is reused.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion
    }
}
