/*
 * Holds the speed, custom-colour flag and colour of one lighting effect in the shared
 * NavigationViewModel.Instance.mixButtom.rain fields. Each setter writes those fields and
 * increments newTaskID, and the getters read them back. Once the page is loaded it runs the OPEN
 * page command, which starts the page thread a single time, sets MB_Mode to RAIN and allows colour
 * edits; CLOSE resets mre and blocks them. On each run of PageThread_Proc one record built from
 * the current values goes into the row at writeAddr of the selected connection's send buffer, and
 * writeAddr then advances.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.MC65
{
    public class MB_RainViewModel : ViewModelBase
    {
        #region 私有字段
        #endregion
        #region 公共字段
        #endregion
        #region 属性
        /// <summary>
        /// The getter creates the instance on first access, and the setter lets another object take
        /// its place.
        /// </summary>
        static MB_RainViewModel instance;
        public static MB_RainViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MB_RainViewModel();
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        /// <summary>
        /// The speed is backed by a ushort, so values are cut to 16 bits: 65536 is stored as 0.
        /// Because the stored ushort is compared with the raw int, setting 65536 again passes the
        /// change test and increments newTaskID once more.
        /// </summary>
        public int RainSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.rain.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.rain.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.rain.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush RainColor
        {
            // Each read returns a new brush made from the stored r, g and b bytes.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.rain.r, NavigationViewModel.Instance.mixButtom.rain.g, NavigationViewModel.Instance.mixButtom.rain.b)); }
            set
            {
                // Colour edits are ignored until OPEN has set IsEnabled, and again after CLOSE
                // clears it.
                if (IsEnabled)
                {
                    // Only R, G and B are compared and stored, and the alpha of the incoming brush
                    // has no effect. An unchanged colour does not touch newTaskID.
                    if ((NavigationViewModel.Instance.mixButtom.rain.r != value.Color.R) ||
                                        (NavigationViewModel.Instance.mixButtom.rain.g != value.Color.G) ||
                                        (NavigationViewModel.Instance.mixButtom.rain.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.rain.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.rain.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.rain.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        public Byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.rain.isCustomRGB; }
            // This setter has no change test, so setting the same flag again still increments
            // newTaskID.
            set
            {
                NavigationViewModel.Instance.mixButtom.rain.isCustomRGB = value;
                newTaskID++;
            }
        }
        #endregion
        #region 方法
        public override void LoadedCmd_Execute(object parameter)
        {
            // PageCmd_Execute parses its parameter by name, so the description string of
            // OpenCloseCommand.OPEN has to match an MB_RainPageCmd member name.
            PageCmd.Execute(OpenCloseCommand.OPEN.GetDescriptionString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The match is case-insensitive. Unknown names throw ArgumentException, a null string
            // throws ArgumentNullException, and a non-string parameter throws InvalidCastException
            // at the cast.
            MB_RainPageCmd command = (MB_RainPageCmd)Enum.Parse(typeof(MB_RainPageCmd), (string)parameter, true);
            switch (command)
            {
                case MB_RainPageCmd.OPEN:
                    {
                        // The page thread is created on the first OPEN only. CLOSE leaves tPage
                        // set, so reopening only sets mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        // MB_Mode is shared across effect pages, and opening this page overwrites
                        // whatever another page stored there.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RAIN;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MB_RainPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
            }
        }
        public override void PageThread_Proc()
        {
            // No record is queued while conn_index is -1, and writeAddr keeps its value.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // One row per call: bytes 0 to 2 are fixed values, 4 and 5 the speed, 8 the
                // custom-colour flag and 9 to 11 the colour. Bytes 3, 6 and 7 are not written by
                // this method.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x0c;

                // Low byte first: a speed of 1000 (0x03E8) puts 0xE8 in byte 4 and 0x03 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RainSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RainSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RainColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RainColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RainColor.Color.B;

                // writeAddr moves on only after every byte of the row is set, and the modulo keeps
                // it within 512 rows, so 511 is followed by 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
        /// <summary>
        /// The constructor is empty because every setting is read from and written to
        /// NavigationViewModel.Instance.
        /// </summary>
        public MB_RainViewModel()
        {
        }
    }
}
