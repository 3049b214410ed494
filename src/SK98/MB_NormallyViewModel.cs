/*
 * Binds the normal mixed-button lighting page to the custom-RGB flag and colour held in
 * NavigationViewModel.Instance.mixButtom.normally, so this view model keeps no colour of its own.
 * Loading runs the open command, which starts the page thread once, calls mre.Set, sets MB_Mode to
 * 0x02 and bumps newTaskID. Closing calls mre.Reset and disables the page. The property setters
 * only change the shared settings. PageThread_Proc copies the mode, flag and colour into the next
 * row of the connected device's send buffer.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK98
{
    public class MB_NormallyViewModel : ViewModelBase
    {
        #region 单例

        static MB_NormallyViewModel _instance;

        public static MB_NormallyViewModel Instance
        {
            get
            {
                // Created on first read. Assigning null through the setter makes the next read
                // build a fresh instance.
                if (_instance == null)
                {
                    _instance = new MB_NormallyViewModel();
                }

                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        #endregion

        public SolidColorBrush NormallyColor
        {
            get
            {
                // Builds a new brush from the shared r, g and b bytes on every read, so alpha is
                // always 255 and two reads never return the same object.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.normally.r, NavigationViewModel.Instance.mixButtom.normally.g, NavigationViewModel.Instance.mixButtom.normally.b));
            }
            set
            {
                // Stores the colour and counts a change only when at least one channel differs,
                // and alpha is not compared. Setting 255,0,0 over 255,0,0 leaves newTaskID and the
                // log untouched.
                if (NavigationViewModel.Instance.mixButtom.normally.r != value.Color.R
                    || NavigationViewModel.Instance.mixButtom.normally.g != value.Color.G
                    || NavigationViewModel.Instance.mixButtom.normally.b != value.Color.B)
                {

                    NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B;

                    ++newTaskID;
                    log4net.LogHelper.WriteInfo(log4net.LogHelper.LoggerRepository.Logger, "成功触发 MB_NormallyViewModel 的NormallyColor属性的回调：  ");
                }
            }
        }


        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.normally.isCustomRGB;
            }
            set
            {
                // Unlike the colour setter, this stores the value and bumps newTaskID on every
                // assignment, even an unchanged one.
                NavigationViewModel.Instance.mixButtom.normally.isCustomRGB = value;
                ++newTaskID;
            }
        }

        /// <summary>
        /// A page opens when loaded.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Matches the string case-insensitively, so the "open" sent by LoadedCmd_Execute
            // selects OPEN. An unknown name makes Enum.Parse throw, and a non-string parameter
            // fails the cast.
            switch ((MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), (string)parameter, true))
            {
                case MB_NormallyPageCmd.OPEN:
                    {

                        // The thread is created only on the first open. Later opens reuse it and
                        // only call mre.Set again.
                        if (this.tPage == null)
                        {
                            PageThreadInit(30);
                        }

                        this.mre.Set();
                        NavigationViewModel.Instance.MB_Mode = 0x02;
                        ++newTaskID;

                        this.IsEnabled = true;
                        return;

                    }
                case MB_NormallyPageCmd.CLOSE:
                    {
                        this.mre.Reset();
                        this.IsEnabled = false;
                        return;
                    }
            }
        }

        public override void PageThread_Proc()
        {
            var nav = NavigationViewModel.Instance;
            if (nav.conn_index != -1)
            {
                // Fills the row at writeAddr: bytes 0 and 1 are always 0x08 and 0x05, and byte 2
                // is MB_Mode cut to a byte. Bytes 3 to 6 are not written, so they keep whatever
                // that row already held.
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.data[nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.data[nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.data[nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)nav.MB_Mode;
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.data[nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB;
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.data[nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr, 8] = NormallyColor.Color.R;
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.data[nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.G;
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.data[nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.B;
                // Moves on one row and wraps at 512, so after row 511 writeAddr becomes 512 and
                // then 0, and the next call overwrites row 0.
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr++;
                nav.fastConnList[nav.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}
