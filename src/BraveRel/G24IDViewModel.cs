/*
 * Lets the user enter a new hex ID and channel for the connected device, then writes them into a
 * row of that connection's send buffer. OPEN clears the entry and starts or resumes the page
 * thread. SAVE turns the text into Gu8_Tgm_ID_New through TransToID and, only when ID or channel
 * differ from the current ones, raises newTaskID so PageThread_Proc packs the ID bytes and
 * NewChannel into the buffer. Gu8_Tgm_ID_New is shared between the command handler and the thread
 * procedure, so a SAVE must have been accepted before the thread writes it.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.BraveRel
{
    public class G24IDViewModel : ViewModelBase
    {
        private static G24IDViewModel _Instance;
        /// <summary>
        /// Creates one shared instance on first read. The setter and the public constructor can
        /// still put a different instance in place, and later reads return whatever was last
        /// assigned.
        /// </summary>
        public static G24IDViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new G24IDViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        public G24IDViewModel() : base() { }

        private bool _SaveEnable;
        /// <summary>
        /// Set true by OPEN and false by an accepted SAVE; nothing else here changes it.
        /// </summary>
        public bool SaveEnable
        {
            get
            {
                return this._SaveEnable;
            }
            set
            {
                this._SaveEnable = value;
                this.RaisePropertyChanged("SaveEnable");
            }
        }

        private byte _NewChannel;
        /// <summary>
        /// Compared with the current channel in SAVE and copied to column 6 of the outgoing row.
        /// </summary>
        public byte NewChannel
        {
            get
            {
                return this._NewChannel;
            }
            set
            {
                this._NewChannel = value;
                this.RaisePropertyChanged("NewChannel");
            }
        }

        private string _NewID;
        /// <summary>
        /// Raw text as typed or pasted; spaces are allowed because TransToID strips them. An empty
        /// value at SAVE means the current address is kept.
        /// </summary>
        public string NewID
        {
            get
            {
                return this._NewID;
            }
            set
            {
                this._NewID = value;
                this.RaisePropertyChanged("NewID");
            }
        }

        /// <summary>
        /// Making oldTaskID equal newTaskID leaves no flagged change pending while the page thread
        /// is paused.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            CurPage = null;   //恢复当前页面为空
            if (tPage != null)
            {
                mre.Reset();   //线程挂起
                oldTaskID = newTaskID; //线程与当前页面异步执行
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a G24IDPageCmd, matched case-insensitively;
            // any other string makes Enum.Parse throw.
            G24IDPageCmd pageCmd = (G24IDPageCmd)Enum.Parse(typeof(G24IDPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case G24IDPageCmd.OPEN:
                    {
                        NewID = "";
                        if (tPage == null)
                        {
                            PageThreadInit(30);   //线程初始化
                        }
                        mre.Set();   //线程工作
                        IsEnabled = true;
                        SaveEnable = true;
                        break;
                    }
                case G24IDPageCmd.PASTE_ID:
                    {
                        // Only text content is taken. If the clipboard holds no string, NewID
                        // keeps its previous value.
                        IDataObject iData = Clipboard.GetDataObject();
                        if (iData.GetDataPresent(DataFormats.StringFormat))
                        {
                            NewID = (string)iData.GetData(DataFormats.StringFormat);
                        }
                        break;
                    }
                case G24IDPageCmd.SAVE:
                    {
                        if (NewID == "")
                        {
                            // Empty input falls back to the current address, so saving with only a
                            // new channel keeps the old ID.
                            NewID = NavigationViewModel.Instance.G24_ADDR;
                        }
                        // An accepted ID must parse to exactly 4 bytes, i.e. 8 hex digits once
                        // spaces are removed. "12 34 56 78" passes; "ABC" gives 2 bytes and bad
                        // hex gives null, and both are rejected with a message.
                        Gu8_Tgm_ID_New = TransToID(NewID);
                        if ((Gu8_Tgm_ID_New == null) || (Gu8_Tgm_ID_New.Length != 4))
                        {
                            NewID = "";
                            MessageBox.Show("ID敎朗끝쒼맡），헝路劤邱덜쯤，꼬賈痰！", "냥묘");
                            return;
                        }
                        else if((NewID != NavigationViewModel.Instance.G24_ADDR) || (NewChannel != NavigationViewModel.Instance.G24_CHANNEL))
                        {
                            // The ID check compares text, not parsed bytes. On a change the save
                            // control is disabled and newTaskID is raised to flag the page thread.
                            SaveEnable = false;
                            newTaskID++;
                        }
                        else
                        {
                            // Same ID and same channel: the entry is cleared and a message is
                            // shown instead of flagging a send.
                            NewID = "";
                            MessageBox.Show("劤ID敎朗崍謠寧蕨），헝路劤邱덜쯤！", "냥묘");
                            return;
                        }
                        break;
                    }
                case G24IDPageCmd.CLOSE:
                    {
                        IsEnabled = false;
                        break;
                    }
            }
        }

        /// <summary>
        /// Strips spaces and left-pads odd-length text with one '0'. It then parses two hex digits
        /// per byte and stores the bytes in reverse order, so the last pair becomes element 0.
        /// Example: "0A1B2C3D" gives {0x3D,0x2C,0x1B,0x0A}, and "ABC" becomes "0ABC", giving
        /// {0xBC,0x0A}. A parse failure or null input is caught and returns null, and empty text
        /// gives an empty array.
        /// </summary>
        byte[] TransToID(string s)
        {
            string hexstr;
            byte[] hex2;
            try
            {
                hexstr = s.Replace(" ", "");
                if ((hexstr.Length % 2) != 0)
                {
                    hexstr = hexstr.Insert(0, "0");
                }
                hex2 = new byte[hexstr.Length / 2];
                for (int i = 0; i < hex2.Length; i++)
                {
                    hex2[hex2.Length - 1 - i] = Convert.ToByte(hexstr.Substring(i * 2, 2), 16);
                }
                return hex2;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// ID bytes from the last accepted SAVE, lowest byte first, read by PageThread_Proc.
        /// </summary>
        byte[] Gu8_Tgm_ID_New;

        /// <summary>
        /// Fills the row at writeAddr in the current connection's send buffer: columns 0 and 1 get
        /// fixed bytes, 2 to 5 the ID bytes, and 6 the channel. writeAddr then advances modulo 512,
        /// so row 511 is followed by row 0.
        /// </summary>
        public override void PageThread_Proc()
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                1] = 0x0F;
            // Four ID columns are always written. Positions past the array's length get 0x00, but
            // SAVE only accepts 4-byte arrays.
            for (int i = 0; i < 4; i++)
            {
                if (Gu8_Tgm_ID_New.Length > i)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        2 + i] = Gu8_Tgm_ID_New[i];
                }
                else
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        2 + i] = 0x00;
                }
            }
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                6] = NewChannel;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
    }
}
