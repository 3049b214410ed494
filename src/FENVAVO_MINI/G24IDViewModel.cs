/*
 * Lets the user edit the 2.4G address and channel of the selected device and queues them for
 * sending. A singleton view model takes an ID typed or pasted as hex and validates it in SAVE by
 * converting it to exactly four bytes. SAVE compares the result with the address and channel that
 * NavigationViewModel last read from the device. When something differs, SAVE keeps the bytes in
 * idCmdToSend and advances newTaskID, and PageThread_Proc writes them with NewChannel as one
 * record into the selected connection's sendBuf ring. OPEN starts the page thread once and sets
 * mre; UnloadedCmd_Execute resets mre and brings oldTaskID level with newTaskID.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Threading;

namespace RenraDex.Keyboard.FENVAVO_MINI
{
    /// <summary>
    /// G24设置页面输入与下载
    /// </summary>
    public class G24IDViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance. NavigationViewModel writes NewChannel through
        /// this same instance when the device reports its address, so the page and the receive code
        /// share one object.
        /// </summary>
        private static G24IDViewModel instance = null;
        public static G24IDViewModel Instance
        {
            get { if (instance == null) { instance = new G24IDViewModel(); } return G24IDViewModel.instance; }
            set { G24IDViewModel.instance = value; }
        }

        //标准字段
        private bool saveEnable = false;
        /// <summary>
        /// The raw channel byte, sent as byte 6 of the record. NavigationViewModel seeds it from
        /// the device's stored channel once all address packets have arrived.
        /// </summary>
        private byte newChannel;
        /// <summary>
        /// Hex text as entered. An empty value at SAVE time means keep the current address.
        /// </summary>
        private string newID;

        //标准属性
        public bool SaveEnable
        {
            get { return saveEnable; }
            set
            {
                this.saveEnable = value;
                this.RaisePropertyChanged("SaveEnable");
            }
        }
        public byte NewChannel
        {
            get { return newChannel; }
            set
            {
                this.newChannel = value;
                this.RaisePropertyChanged("NewChannel");
            }
        }
        public string NewID
        {
            get { return newID; }
            set
            {
                this.newID = value;
                this.RaisePropertyChanged("NewID");
            }
        }

        //构造函数
        public G24IDViewModel() { }

        /// <summary>
        /// 5.12 键盘事件UnloadedCmd
        /// </summary>
        /// <param name="parameter"></param>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Dropping CurPage and resetting mre pairs with the Set in OPEN. Matching oldTaskID to
            // newTaskID leaves the two counters equal before the page is gone.
            this.CurPage = null;
            if (tPage != null)
            {
                this.mre.Reset();
                this.oldTaskID = this.newTaskID;
            }
        }
        /// <summary>
        /// 5.13 键盘事件LoadedCmd
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// 5.14 页面跳转的命令限制
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// 5.15 页面跳转的命令执行
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a G24IDPageCmd member, ignoring case; any
            // other value makes Enum.Parse throw.
            G24IDPageCmd cmd = (G24IDPageCmd)Enum.Parse(typeof(G24IDPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case G24IDPageCmd.OPEN:
                    // Each open starts with an empty field. PageThreadInit runs only while tPage
                    // is null.
                    this.NewID = "";
                    if (tPage == null)
                        this.PageThreadInit(30);
                    this.mre.Set();
                    this.IsEnabled = true;
                    this.SaveEnable = true;
                    break;
                case G24IDPageCmd.PASTE_ID:
                    IDataObject da = Clipboard.GetDataObject();
                    // Only text content is taken. The pasted string is not checked until SAVE.
                    if (da.GetDataPresent(DataFormats.StringFormat))//如果是粘贴的文本
                    {
                        this.NewID = (String)da.GetData(DataFormats.StringFormat);
                    }
                    break;
                case G24IDPageCmd.SAVE:
                    // An empty field falls back to the current address. G24_ADDR formats it as
                    // eight hex digits, so it always converts to four bytes, and the save then
                    // goes ahead only if the channel differs.
                    if (this.NewID == "")
                        this.NewID = NavigationViewModel.Instance.G24_ADDR;
                    //校验输入
                    idCmdToSend = HexStringToBytes(this.NewID);
                    // Anything that is not exactly four bytes after conversion is rejected. For
                    // example, "1a2b3c" gives three bytes, "1a2b3c4d5e" gives five, and bad hex
                    // yields null.
                    if (idCmdToSend == null || idCmdToSend.Length != 4)
                    {
                        this.NewID = "";
                        MessageBox.Show(Language.MK_KEYBOARD.FENVAVOMINI_G24_INVALID, Language.MK_KEYBOARD.FENVAVOMINI_TIP);
                    }
                    else
                    {
                        // A send is queued only if the address text or the channel differs from
                        // what the device last reported. SaveEnable goes false here, and only OPEN
                        // sets it true again, so one open allows one queued save.
                        if (this.NewID != NavigationViewModel.Instance.G24_ADDR ||
                            this.NewChannel != NavigationViewModel.Instance.G24_CHANNEL)
                        {
                            this.SaveEnable = false;
                            //发送至下位机
                            this.newTaskID++;
                        }
                        else
                        {
                            this.NewID = "";
                            MessageBox.Show(Language.MK_KEYBOARD.FENVAVOMINI_G24_NO_CHANGE, Language.MK_KEYBOARD.FENVAVOMINI_TIP);
                        }
                    }
                    break;
                case G24IDPageCmd.CLOSE:
                    this.IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        private byte[] idCmdToSend;
        /// <summary>
        /// Parses hex text into bytes in reverse pair order, so "12345678" becomes
        /// {0x78,0x56,0x34,0x12}. That matches the little-endian in-memory layout of the uint that
        /// G24_ADDR formats. Spaces are removed, and an odd length gets a leading zero: "abc"
        /// becomes "0abc", giving {0xbc,0x0a}. A non-hex character makes Convert.ToByte throw, and
        /// the catch turns that into null. Empty text returns an empty array.
        /// </summary>
        private byte[] HexStringToBytes(string text)
        {
            try
            {
                //将字符里面的空格去掉
                string hex = text.Replace(" ", "");
                //如果为奇数，则最高位补0，变为偶数
                if ((hex.Length % 2) != 0)
                {
                    hex = hex.Insert(0, "0");
                }
                byte[] result = new byte[hex.Length / 2];
                for (int i = 0; i < result.Length; i++)
                {
                    result[result.Length - 1 - i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
                }
                return result;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 5.18 定时线程函数
        /// </summary>
        public override void PageThread_Proc()
        {
            // Writes one 7-byte record into the sendBuf row at writeAddr for the selected
            // connection: byte 1 is the 0x0F command, bytes 2 to 5 the address and byte 6 the
            // channel. It relies on SAVE having set idCmdToSend and on conn_index pointing at an
            // opened connection.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;//USB端点1
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0F;//命令0x0F

            for (int i = 0; i < 4; i++)
            {
                // Arrays shorter than four bytes are padded with zeros, so all four address bytes
                // of the row are always written.
                if (idCmdToSend.Length > i)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, i + 2] = idCmdToSend[i];
                }
                else
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, i + 2] = 0;
                }
            }

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = this.NewChannel;//频道

            // Advancing and wrapping at 512 makes sendBuf a ring of 512 rows. The ring and its
            // writeAddr are shared with NavigationViewModel.MY_INIT_CMD.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
    }
}
