/*
 * Exposes the stream effect's speed, stored in NavigationViewModel.Instance.mixCircle.stream, and
 * writes it to the connected device's send ring. Opening the page starts the page thread when
 * tPage is null, sets mre, switches MC_Mode to the stream mode and increments newTaskID; closing
 * resets mre and clears IsEnabled. PageThread_Proc writes one report row with a fixed mode byte
 * and the speed, then advances the write pointer.
 */
using System;

namespace RenraDex.Keyboard.SK87
{
    public class MC_StreamViewModel : Helpers.ViewModelBase
    {
        static MC_StreamViewModel _instance = null;
        /// <summary>
        /// Created lazily on the first get; assigning null makes the next get build a new one.
        /// </summary>
        public static MC_StreamViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_StreamViewModel();
                }
                return _instance;
            }
            set => _instance = value;
        }

        /// <summary>
        /// Stores only on change and then increments newTaskID; the UInt16 cast keeps the low 16
        /// bits, so 65536 reads back as 0.
        /// </summary>
        public int StreamSpeed
        {
            set
            {
                if (NavigationViewModel.Instance.mixCircle.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.stream.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
            get => NavigationViewModel.Instance.mixCircle.stream.speed1;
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
            MC_StreamPageCmd pageCmd = (MC_StreamPageCmd)Enum.Parse(typeof(MC_StreamPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case MC_StreamPageCmd.OPEN:
                    // Initialised with 30 only while tPage is null.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STREAM;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_StreamPageCmd.CLOSE:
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

                // A constant mode byte, so the row names this effect regardless of the current
                // MC_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 5;//灯光指示 混合光环流光  
                // Low byte first: a speed of 258 (0x0102) gives 2 in column 4 and 1 in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed);//速度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);//速度

                // Advanced only after the row is complete; the modulo keeps it in 0..511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;//写指针加1
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;//控制在指定范围内



            }
        }

    }
}
