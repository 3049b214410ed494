/*
 * Binds the speed, colour and custom-RGB flag held in
 * NavigationViewModel.Instance.mix_enter.breath to a page, and packs them into records in the
 * active connection's send ring. Every property reads and writes that shared struct directly, so
 * this page and NavigationViewModel see the same values, and accepted changes bump newTaskID. The
 * OPEN command creates the page thread once, signals mre, sets ME_Mode to 1 and enables editing.
 * CLOSE resets mre and disables editing. PageThread_Proc builds one record per call from the
 * current property values.
 */
using System;
using System.Windows;
using System.Windows.Media;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.BraveRel_Max
{
    public class ME_BreathViewModel : ViewModelBase
    {
        #region "单例模式"
        private static ME_BreathViewModel instance = null;
        /// <summary>
        /// Created on first read. The setter lets the shared instance be replaced, and later reads
        /// return the replacement.
        /// </summary>
        public static ME_BreathViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ME_BreathViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }
        #endregion
        #region "接口"
        /// <summary>
        /// The inequality check runs on the int before the cast to ushort, so only the low 16 bits
        /// are stored. For example, writing 65536 while speed1 is 0 stores 0 and still bumps
        /// newTaskID.
        /// </summary>
        public int BreathSpeed { 
            get => NavigationViewModel.Instance.mix_enter.breath.speed1;
            set
            {
                if (NavigationViewModel.Instance.mix_enter.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mix_enter.breath.speed1 = (ushort)value;
                    newTaskID++;
                }
            } 
        }
        /// <summary>
        /// Each read builds a new brush from the stored r, g, b bytes, so PageThread_Proc's three
        /// reads make three separate brushes. Writes are dropped unless IsEnabled is true, so
        /// colour edits before OPEN or after CLOSE are ignored. Only the RGB channels are kept, and
        /// the brush's alpha is not stored.
        /// </summary>
        public SolidColorBrush BreathColor { 
            get => new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mix_enter.breath.r, NavigationViewModel.Instance.mix_enter.breath.g, NavigationViewModel.Instance.mix_enter.breath.b));
            set
            {
                if (IsEnabled == true)
                {
                    if ((NavigationViewModel.Instance.mix_enter.breath.r != value.Color.R) ||
                        (NavigationViewModel.Instance.mix_enter.breath.g != value.Color.G) ||
                        (NavigationViewModel.Instance.mix_enter.breath.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mix_enter.breath.r = value.Color.R;
                        NavigationViewModel.Instance.mix_enter.breath.g = value.Color.G;
                        NavigationViewModel.Instance.mix_enter.breath.b = value.Color.B;
                        newTaskID++;
                    }
                }
            } 
        }
        /// <summary>
        /// Unlike the speed and colour setters, this one bumps newTaskID even when the same value
        /// is written again.
        /// </summary>
        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mix_enter.breath.isCustomRGB;
            set
            {
                NavigationViewModel.Instance.mix_enter.breath.isCustomRGB = value;
                newTaskID++;
            }
        }
        #endregion
        #region "全局"
        /// <summary>
        /// Loading the page runs OPEN, so the thread, mode and enable steps in PageCmd_Execute
        /// repeat on every load.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        #endregion

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case is ignored, so "open" works too. A string matching no member makes Enum.Parse
            // throw, and a non-string parameter fails the cast.
            ME_BreathPageCmd curCmd = (ME_BreathPageCmd)Enum.Parse(typeof(ME_BreathPageCmd), (string)parameter, true);
            switch (curCmd)
            {
                case ME_BreathPageCmd.OPEN:
                    // tPage is only null before the first OPEN. Later OPENs skip thread creation
                    // and just signal mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // The number written to ME_Mode here is the same value this page writes into
                    // column 2 of each record.
                    NavigationViewModel.Instance.ME_Mode = 1;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case ME_BreathPageCmd.CLOSE:
                    //最后关掉线程。防止关闭页面后修改参数，导致写缓冲变动
                    mre.Reset();
                    // mre is reset before IsEnabled goes false.
                    IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Writes one record into row writeAddr of the active connection's sendBuf and then
        /// advances writeAddr. Speed is split low byte first: 300 (0x012C) puts 0x2C in column 3
        /// and 0x01 in column 4. Columns 5 and 6 are not written here.
        /// </summary>
        public override void PageThread_Proc()
        {
            //多页面时，断开连接也会触发线程，不判断Conn_index会溢出
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BreathSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.B;
                // Incrementing and then taking the remainder makes sendBuf a 512-row ring: after
                // row 511, writeAddr becomes 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
