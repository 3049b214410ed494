/*
 * Keeps the colour and custom-colour flag of one lighting effect in
 * NavigationViewModel.Instance.mixButtom.normally. The page thread writes them, together with the
 * current MB_Mode, into the selected connection's send buffer. Setters change the shared fields
 * and increment newTaskID, and a colour change also reruns the OPEN page command. OPEN starts the
 * page thread once, sets MB_Mode to NORMALLY and sets IsEnabled; CLOSE resets mre and clears
 * IsEnabled.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.MC65
{
    public class MB_NormallyViewModel : ViewModelBase
    {
        #region 私有字段
        #endregion
        #region 公共字段
        #endregion
        #region 属性
        /// <summary>
        /// The getter creates the shared instance on first read, and assigning the property
        /// replaces it for all later reads.
        /// </summary>
        static MB_NormallyViewModel instance;
        public static MB_NormallyViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MB_NormallyViewModel();
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        public SolidColorBrush NormallyColor
        {
            // Each read returns a new brush, and PageThread_Proc reads this property three times
            // per record.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.normally.r, NavigationViewModel.Instance.mixButtom.normally.g, NavigationViewModel.Instance.mixButtom.normally.b)); }
            set
            {
                // The colour is stored whatever IsEnabled is. Because OPEN follows, a change made
                // while the page is closed opens it again, and newTaskID goes up twice: once here
                // and once inside OPEN.
                if ((NavigationViewModel.Instance.mixButtom.normally.r != value.Color.R) ||
                    (NavigationViewModel.Instance.mixButtom.normally.g != value.Color.G) ||
                    (NavigationViewModel.Instance.mixButtom.normally.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B;
                    newTaskID++;

                    // After a colour change, the page command runs with the OPEN command's
                    // description string.
                    PageCmd.Execute(NormallyPageCmd.OPEN.GetDescriptionString());
                }
            }
        }
        public Byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.normally.isCustomRGB; }
            // Setting the same value again still increments newTaskID.
            set
            {
                NavigationViewModel.Instance.mixButtom.normally.isCustomRGB = value;
                newTaskID++;
            }
        }
        #endregion
        #region 方法
        public override void LoadedCmd_Execute(object parameter)
        {
            // PageCmd_Execute parses its parameter by name, so the description string of
            // OpenCloseCommand.OPEN must also be the name of an MB_NormallyPageCmd member.
            PageCmd.Execute(OpenCloseCommand.OPEN.GetDescriptionString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The name is matched without regard to case. An unknown name throws
            // ArgumentException, null throws ArgumentNullException, and a parameter that is not a
            // string throws InvalidCastException.
            MB_NormallyPageCmd command = (MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), (string)parameter, true);
            switch (command)
            {
                case MB_NormallyPageCmd.OPEN:
                    {
                        // Only the first OPEN creates the page thread. CLOSE never clears tPage,
                        // so a later OPEN only sets mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        // Byte 2 of each record below carries this mode value.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.NORMALLY;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MB_NormallyPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
            }
        }
        public override void PageThread_Proc()
        {
            // While conn_index is -1, no record is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row layout: bytes 0 and 1 are fixed, byte 2 is MB_Mode, byte 8 the custom-colour
                // flag and bytes 9 to 11 the colour. This effect writes no speed, so bytes 3 to 7
                // are left as they were.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // The cast keeps only the low byte of the int MB_Mode, so only values from 0 to
                // 255 pass through unchanged.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)NavigationViewModel.Instance.MB_Mode;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;

                // writeAddr advances only once the row is complete, and wrapping at 512 turns 511
                // into 0 for the next record.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion
        /// <summary>
        /// The constructor is empty because the settings live in NavigationViewModel.Instance
        /// rather than in this object.
        /// </summary>
        public MB_NormallyViewModel()
        {
        }
    }
}
