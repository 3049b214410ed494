/*
 * Exposes the Normally effect's RGB colour and custom-colour flag as bindable properties backed by
 * NavigationViewModel.Instance.mixCircle.normally, and writes them into one row of the connected
 * device's send buffer. The page has no speed setting, so its row carries colour only. A colour
 * change bumps newTaskID and also raises a change notification named SimpleKeyboardSetI42Master.
 * OPEN creates the page thread once, sets mre, selects the NORMALLY mode and enables the page;
 * CLOSE resets mre and disables it.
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
    /// Accessed through the shared Instance; colour and flag live in mixCircle.normally, so they
    /// outlive this object.
    /// </summary>
    public class MC_NormallyViewModel : Helpers.ViewModelBase
    {

        private static MC_NormallyViewModel _Instance = null;
        /// <summary>
        /// Built on the first get if absent; assigning null leads to a fresh instance on the next
        /// get.
        /// </summary>
        public static MC_NormallyViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_NormallyViewModel();
                }
                return _Instance;
            }
            set => _Instance = value;
        }


        #region *** 속성 ***        
        
        // 색
        public SolidColorBrush NormallyColor {
            get
            {
                // Returns a new brush with alpha 255 on every read, so each of the three reads in
                // PageThread_Proc sees the current stored channel.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.normally.r, NavigationViewModel.Instance.mixCircle.normally.g, NavigationViewModel.Instance.mixCircle.normally.b));
            }
            set
            {
                // Only R, G and B are compared; a brush that differs in alpha alone leaves state
                // and newTaskID unchanged.
                if( 
                    NavigationViewModel.Instance.mixCircle.normally.r != value.Color.R 
                    || NavigationViewModel.Instance.mixCircle.normally.g != value.Color.G 
                    || NavigationViewModel.Instance.mixCircle.normally.b != value.Color.B 
                )
                {                    
                    NavigationViewModel.Instance.mixCircle.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.normally.b = value.Color.B;
                    newTaskID++;
                    // Raises the notification under the name SimpleKeyboardSetI42Master rather
                    // than NormallyColor, and only when a channel actually changed.
                    OnPropertyChanged("SimpleKeyboardSetI42Master");
                }
            }
        }

        // 사용자 지정 색상 사용 여부
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.normally.isCustomRGB;
            }
            set
            {
                // Assigns and bumps newTaskID unconditionally, even when the same flag is set
                // again.
                NavigationViewModel.Instance.mixCircle.normally.isCustomRGB = value;
                newTaskID++;
            }
        }



        #endregion



        #region *** 명렁어 ***

        override public void LoadedCmd_Execute(object parameter)
        {

            // Page load goes through PageCmd with the string from EncodedStrings.Get(16800), so it
            // takes the same parse and switch as other commands.
            PageCmd.Execute(EncodedStrings.Get(16800));
        }

        override public bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        override public void PageCmd_Execute(object parameter)
        {
            // Parse ignores case; a null or unknown name throws, and a member other than OPEN or
            // CLOSE does nothing.
            switch ((MC_NormallyPageCmd)Enum.Parse(typeof(MC_NormallyPageCmd), parameter as string, true))
            {
                case MC_NormallyPageCmd.OPEN:

                    // Because CLOSE never clears tPage, only the first OPEN creates the thread;
                    // later ones just set mre again.
                    if (tPage == null) PageThreadInit(30);

                    mre.Set();

                    // Makes NORMALLY the active mode in NavigationViewModel.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.NORMALLY;
                    newTaskID++;

                    IsEnabled = true;
                    break;

                case MC_NormallyPageCmd.CLOSE:

                    // Leaves MC_Mode and the normally settings as they are.
                    mre.Reset();

                    IsEnabled = false;
                    break;
            }
        }
        

        #endregion



        #region *** 다른 스레드에서의 명령 ***
               
        /// <summary>
        /// Queues a row only while conn_index is not -1; otherwise nothing is written and writeAddr
        /// stays put.
        /// </summary>
        override public void PageThread_Proc()
        {
            // 스위치가 있을 경우
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // 데이타 입력
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;         // ary[0]  - id, 키보드: 8
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;      // ary[1]  - cmd, 키보드설정 제어: 0x0B(11)
                // Byte 3 is 0x07 here, different from the other view models; bytes 4 and 5 are not
                // written, since this model has no speed.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x07;
                
                // Bytes 8 to 11 hold the custom-colour flag followed by R, G and B from
                // mixCircle.normally.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;

                // 버퍼 쓰기 번지 수정
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Keeps writeAddr within 0 to 511, wrapping from 511 back to row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion
    }
}
