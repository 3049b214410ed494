/*
 * Holds the steady-colour settings for the SK108 mixed-circle lighting, a colour and a
 * custom-colour flag kept in NavigationViewModel.Instance.mixCircle.normally, and sends them as
 * one record on each page-thread pass. Changes made through the properties bump newTaskID, and
 * NormallyColor also raises a change notification. OPEN starts the page thread on first use, sets
 * mre, sets MC_Mode to NORMALLY and enables the page; CLOSE resets mre and disables it.
 * PageThread_Proc writes into the connected device's send buffer at writeAddr, then advances
 * writeAddr around a 512-slot ring.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK108
{
    public class MC_NormallyViewModel : Helpers.ViewModelBase
    {
        #region 单例

        private static MC_NormallyViewModel instance = (MC_NormallyViewModel)null;

        public static MC_NormallyViewModel Instance
        {
            get
            {
                if (MC_NormallyViewModel.instance == null)
                {
                    MC_NormallyViewModel.instance = new MC_NormallyViewModel();
                }
                return MC_NormallyViewModel.instance;
            }
            set { MC_NormallyViewModel.instance = value; }
        }
        #endregion

        #region 变量
        //颜色
        public SolidColorBrush NormallyColor
        {
            // Every read returns a new brush, so bindings that edit the brush itself do not reach
            // the shared r, g and b.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.normally.r, NavigationViewModel.Instance.mixCircle.normally.g, NavigationViewModel.Instance.mixCircle.normally.b)); }
            set
            {
                // Nothing happens unless at least one channel changed. Then all three channels are
                // stored, newTaskID is bumped, and a change is raised for NormallyColor.
                if (NavigationViewModel.Instance.mixCircle.normally.r != value.Color.R
                    || NavigationViewModel.Instance.mixCircle.normally.g != value.Color.G
                    || NavigationViewModel.Instance.mixCircle.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.normally.b = value.Color.B;
                    newTaskID++;

                    this.RaisePropertyChanged("NormallyColor");
                }
            }
        }

        //自定义颜色
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.normally.isCustomRGB; }
            set 
            { 
                // Stored without comparing, so even an unchanged value increments newTaskID.
                NavigationViewModel.Instance.mixCircle.normally.isCustomRGB = value; 
                newTaskID++;
            }
        }

        #endregion

        #region 命令
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse. A parameter that is not a string, or that names no
            // MC_NormallyPageCmd member, throws here.
            MC_NormallyPageCmd mC_NormallyPageCmd = (MC_NormallyPageCmd)System.Enum.Parse(typeof(MC_NormallyPageCmd), (string)parameter, true);
            switch (mC_NormallyPageCmd)
            {
                case MC_NormallyPageCmd.OPEN:
                    // Only the first OPEN creates the page thread; later ones reuse it.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (byte)MC_MODE_CMD.NORMALLY;
                    newTaskID++;
                    this.IsEnabled = true;
                    break;
                // Closing leaves the stored colour and MC_Mode untouched, so the next OPEN sends
                // the same settings.
                case MC_NormallyPageCmd.CLOSE:
                    mre.Reset();
                    this.IsEnabled = false;
                    break;
            }
        }
        #endregion

        #region 线程
        public override void PageThread_Proc()
        {
            // No record is produced and no slot is used while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // This effect writes the literal 7 at position 3 and no speed, so positions 2 and
                // 4 to 7 keep whatever the slot last held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 7;

                // The flag goes to position 8 and the colour to 9, 10 and 11. A stored colour of
                // (255, 128, 0) yields 255, 128 and 0 there, with one new brush built per channel
                // read.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.NormallyColor.Color.B;

                // The address advances only after the slot is filled. 511 plus one wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
