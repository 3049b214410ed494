/*
 * Exposes the gradient effect's speed, stored in NavigationViewModel.Instance.mixCircle.gradient,
 * and writes it to the connected device's send ring. Opening the page starts the page thread when
 * tPage is null, sets mre, switches MC_Mode to the gradient mode and increments newTaskID; closing
 * resets mre and clears IsEnabled. PageThread_Proc writes one report row holding the current
 * MC_Mode and the speed, then advances the write pointer.
 */
using System;

namespace RenraDex.Keyboard.SK87
{
    public class MC_GradientViewModel : Helpers.ViewModelBase
    {
        static MC_GradientViewModel _instance = null;
        /// <summary>
        /// Created lazily on the first get; assigning null through the setter makes the next get
        /// build a new instance.
        /// </summary>
        public static MC_GradientViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_GradientViewModel();
                }
                return _instance;
            }
            set => _instance = value;
        }

        /// <summary>
        /// Stores only on change and then increments newTaskID; the value is cut to UInt16, so a
        /// set of 65536 reads back as 0.
        /// </summary>
        public int GradientSpeed
        {
            set
            {
                if (NavigationViewModel.Instance.mixCircle.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.gradient.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
            get => NavigationViewModel.Instance.mixCircle.gradient.speed1;
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page routes a looked-up command string through PageCmd and its parsing.
            PageCmd.Execute(CalvaTec_Language.Language.ChineseStringMatch(16800));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse; an unknown name, a null or a non-string parameter throws
            // before anything changes.
            MC_GradientPageCmd pageCmd = (MC_GradientPageCmd)Enum.Parse(typeof(MC_GradientPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case MC_GradientPageCmd.OPEN:
                    // The thread is initialised with 30 only while tPage is null, so a second OPEN
                    // reuses it.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.GRADIENT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_GradientPageCmd.CLOSE:
                    // CLOSE leaves MC_Mode, the speed and tPage untouched.
                    mre.Reset();
                    {
                        IsEnabled = false;
                    }
                    break;
            }

        }
        public override void PageThread_Proc()
        {
            // Nothing is written while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;//同步传输报文0x08指令
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;//配置指令


                // Unlike the other effect pages, column 3 takes the current MC_Mode instead of a
                // constant, so the row carries whatever mode NavigationViewModel holds when the
                // thread runs.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)NavigationViewModel.Instance.MC_Mode;//灯光指示 混合光环渐变光  
                // Low byte first: a speed of 1000 (0x03E8) gives 232 in column 4 and 3 in column
                // 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(GradientSpeed);//速度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(GradientSpeed >> 8);//速度

                // Advanced only after the row is complete; the modulo wraps 511 + 1 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;//写指针加1
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;//控制在指定范围内
            }
        }

    }
}
