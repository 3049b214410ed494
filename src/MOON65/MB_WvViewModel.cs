/*
 * Exposes one lighting effect's speed, custom-colour flag and RGB colour, stored in
 * NavigationViewModel.Instance.mixButtom.wv, as bindable properties and copies them into the
 * connected device's outgoing HID buffer. Each setter that changes a value increments newTaskID,
 * and so does the OPEN page command. OPEN also starts the page thread once, sets mre, selects this
 * effect in MB_Mode and enables the page. CLOSE resets mre and disables the page. PageThread_Proc
 * writes the current values into the send-buffer row at writeAddr and advances that index around a
 * ring of 512 rows.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Media;

namespace RenraDex.Keyboard.MOON65
{
    //**************************************
    //抽象类ViewModelBase
    //-初始化操作：
    //-绑定数据变化
    //**************************************
    public class MB_WvViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily on first read of Instance; the public setter lets callers replace or
        /// clear it, and a later read then builds a fresh one.
        /// </summary>
        private static MB_WvViewModel _instance;
        /// <summary>
        /// 获取当前视图模型单例实例
        /// </summary>
        public static MB_WvViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_WvViewModel();//如果没有实例则创建一个实例
                }

                return _instance;//返回当前实例
            }

            set
            {
                _instance = value;
            }
        }

        //当前视图模型用到的并需要和UI交互的属性和字段
        public int WvSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.wv.speed1; }
            set
            {
                // Comparing before writing keeps a repeated assignment of the same speed from
                // incrementing newTaskID.
                if (NavigationViewModel.Instance.mixButtom.wv.speed1 != value)
                {
                    // The ushort cast keeps only the low 16 bits in an unchecked context, e.g.
                    // 70000 is stored as 4464.
                    NavigationViewModel.Instance.mixButtom.wv.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        public System.Windows.Media.SolidColorBrush WvColor
        {
            // Each read builds a new opaque brush (FromRgb sets alpha to 255) from the stored
            // channels. PageThread_Proc reads this property three times, so it allocates three
            // brushes per record.
            get { return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.wv.r, NavigationViewModel.Instance.mixButtom.wv.g, NavigationViewModel.Instance.mixButtom.wv.b)); }

            set
            {
                // While the page is closed (IsEnabled false), colour assignments are dropped
                // without storing anything or incrementing newTaskID.
                if (IsEnabled)
                {
                    // Only R, G and B are compared; a brush that differs only in alpha counts as
                    // no change.
                    if ((NavigationViewModel.Instance.mixButtom.wv.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.wv.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.wv.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.wv.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.wv.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.wv.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public byte IsCustomRGB
        {
            // Unlike the other setters, there is no equality check, so every assignment increments
            // newTaskID even when the flag is unchanged.
            get { return NavigationViewModel.Instance.mixButtom.wv.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixButtom.wv.isCustomRGB = value;
                newTaskID++;
            }
        }

        //业务逻辑函数
        public override void LoadedCmd_Execute(Object parameter)
        {
            // Sends PAGE_CMD_INIT through PageCmd. PageCmd_Execute parses it as mb_wv_page_cmd, so
            // it must name a member of that enum. Any member other than OPEN or CLOSE falls
            // through the switch with no effect.
            PageCmd.Execute(GlobalValue.PAGE_CMD_INIT);
        }

        public override bool PageCmd_CanExecute(Object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(Object parameter)
        {
            //判断参数
            mb_wv_page_cmd cmd = (mb_wv_page_cmd)System.Enum.Parse(typeof(mb_wv_page_cmd), (String)parameter, true);

            switch (cmd)
            {
                case mb_wv_page_cmd.OPEN:
                    // The page thread is created only on the first OPEN; later OPENs reuse it and
                    // only signal mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);//初始化线程
                    }

                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WV;
                    // OPEN increments newTaskID even when no setting changed.
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case mb_wv_page_cmd.CLOSE:
                    // CLOSE only resets the signal and disables the page; the thread created by
                    // PageThreadInit is kept for the next OPEN.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With conn_index at -1 nothing is written and writeAddr stays where it is.
            if (NavigationViewModel.Instance.conn_index != -1)//如果处于已连接状态
            {
                // Fills row writeAddr of the two-dimensional sendBuf.data. Bytes 3, 6 and 7 are
                // not written, so they keep whatever that row held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 16;//标识位
                // Speed is split low byte first: 300 puts 44 in byte 4 and 1 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WvSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WvSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WvColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WvColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WvColor.Color.B;
                // Advances the ring index and wraps it, so 511 becomes 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
