/*
 * Holds the speed, custom-colour flag and colour of one lighting effect in
 * NavigationViewModel.Instance.mixButtom.ripple, and while the page is open queues them as records
 * in the selected connection's send buffer. The properties own no storage: getters read the shared
 * fields, and setters write them and increment newTaskID. The OPEN page command, run when the page
 * loads, starts the page thread once, sets MB_Mode to RIPPLE and allows colour edits, while CLOSE
 * resets mre and blocks them. PageThread_Proc fills the buffer row at writeAddr from the current
 * values and then advances writeAddr.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.MC65
{
    public class MB_RippleViewModel : ViewModelBase
    {
        #region 私有字段
        #endregion
        #region 公共字段
        #endregion
        #region 属性
        /// <summary>
        /// The getter creates the instance on first read, and the setter can replace it.
        /// </summary>
        static MB_RippleViewModel instance;
        public static MB_RippleViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MB_RippleViewModel();
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        /// <summary>
        /// The speed is kept as a ushort, so values are cut to 16 bits: 66000 becomes 464. Since
        /// the stored ushort is compared with the raw int, repeating 66000 keeps counting as a
        /// change and increments newTaskID each time.
        /// </summary>
        public int RippleSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.ripple.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.ripple.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.ripple.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        public Byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.ripple.isCustomRGB; }
            // Even an unchanged value increments newTaskID, because this setter has no change
            // test.
            set
            {
                NavigationViewModel.Instance.mixButtom.ripple.isCustomRGB = value;
                newTaskID++;
            }
        }
        public SolidColorBrush RippleColor
        {
            // Each read builds a new brush, so the three reads in PageThread_Proc make three
            // brushes.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.ripple.r, NavigationViewModel.Instance.mixButtom.ripple.g, NavigationViewModel.Instance.mixButtom.ripple.b)); }
            set
            {
                // While IsEnabled is false, the new colour is discarded.
                if (IsEnabled)
                {
                    // Only R, G and B are compared and stored, and alpha is ignored. An identical
                    // colour leaves newTaskID as it is.
                    if ((NavigationViewModel.Instance.mixButtom.ripple.r != value.Color.R) ||
                    (NavigationViewModel.Instance.mixButtom.ripple.g != value.Color.G) ||
                    (NavigationViewModel.Instance.mixButtom.ripple.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.ripple.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.ripple.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.ripple.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        #endregion
        #region 方法
        public override void LoadedCmd_Execute(object parameter)
        {
            // The description string of OpenCloseCommand.OPEN must be the name of an
            // MB_RipplePageCmd member, because PageCmd_Execute parses it by name.
            PageCmd.Execute(OpenCloseCommand.OPEN.GetDescriptionString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. An unknown name raises ArgumentException, null raises
            // ArgumentNullException, and a non-string parameter raises InvalidCastException.
            MB_RipplePageCmd command = (MB_RipplePageCmd)Enum.Parse(typeof(MB_RipplePageCmd), (string)parameter, true);
            switch (command)
            {
                case MB_RipplePageCmd.OPEN:
                    {
                        // The page thread is created only on the first OPEN. CLOSE keeps tPage, so
                        // a later OPEN only sets mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        // Opening this page overwrites the single shared MB_Mode value, whichever
                        // effect set it before.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RIPPLE;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MB_RipplePageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
            }
        }
        public override void PageThread_Proc()
        {
            // While conn_index is -1, nothing is written and writeAddr is left alone.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row layout: bytes 0 and 1 are fixed, byte 2 the mode, 4 and 5 the speed, 8 the
                // custom-colour flag and 9 to 11 the colour. Byte 3 and bytes 6 and 7 are not
                // written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 is taken from mixButtom.mode rather than from the MB_Mode that OPEN sets,
                // so it carries whatever that field holds at write time.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;

                // The speed goes low byte first: 258 (0x0102) gives 0x02 in byte 4 and 0x01 in
                // byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RippleSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RippleSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RippleColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RippleColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RippleColor.Color.B;

                // The flag is written after the colour, but the order inside the row has no
                // effect, because writeAddr only moves once all bytes are in place.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;

                // Advancing and then taking the value modulo 512 makes the rows a ring: after row
                // 511 the next record goes to row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
        /// <summary>
        /// The constructor is empty because the settings live in NavigationViewModel.Instance
        /// rather than in this object.
        /// </summary>
        public MB_RippleViewModel()
        {
        }
    }
}
