/*
 * Exposes the star effect's speed, stored in NavigationViewModel.Instance.mixCircle.star, and
 * writes it to the connected device's send ring. Opening the page starts the page thread when
 * tPage is null, sets mre, switches MC_Mode to the star mode and increments newTaskID; closing
 * resets mre and clears IsEnabled. PageThread_Proc writes one report row with a fixed mode byte
 * and the speed, then advances the write pointer.
 */
using System;

namespace RenraDex.Keyboard.SK87
{
    public class MC_StarViewModel : Helpers.ViewModelBase
    {
        static MC_StarViewModel _instance = null;
        /// <summary>
        /// Created lazily on the first get; assigning null makes the next get build a new one.
        /// </summary>
        public static MC_StarViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_StarViewModel();
                }
                return _instance;
            }
            set => _instance = value;
        }

        /// <summary>
        /// Stores only on change and then increments newTaskID; the UInt16 cast keeps the low 16
        /// bits, so 65537 reads back as 1.
        /// </summary>
        public int StarSpeed
        {
            set
            {
                if (NavigationViewModel.Instance.mixCircle.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.star.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
            get => NavigationViewModel.Instance.mixCircle.star.speed1;
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page sends a looked-up command string through PageCmd.
            PageCmd.Execute(CalvaTec_Language.Language.ChineseStringMatch(16800));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse; an unknown name, a null or a non-string parameter throws.
            MC_StarPageCmd pageCmd = (MC_StarPageCmd)Enum.Parse(typeof(MC_StarPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case MC_StarPageCmd.OPEN:
                    // Initialised with 30 only while tPage is null.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STAR;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_StarPageCmd.CLOSE:
                    // CLOSE keeps MC_Mode, the speed and tPage as they are.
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


                // Column 3 is a constant here, not MC_Mode, so the row names this effect even if
                // MC_Mode has since changed.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 6;//灯光指示 混合光环流星  
                // Low byte first: a speed of 512 (0x0200) gives 0 in column 4 and 2 in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StarSpeed);//速度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StarSpeed >> 8);//速度

                // Advanced only after the row is complete; the modulo wraps 511 + 1 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;//写指针加1
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;//控制在指定范围内



            }
        }

    }
}
