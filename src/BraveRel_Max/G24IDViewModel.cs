/*
 * Lets the user enter a new address and channel for the connected device and queues them as one
 * packet. OPEN clears the entry, starts the base page thread once with PageThreadInit(30) and sets
 * mre. PASTE_ID fills NewID from the clipboard. SAVE parses the text into tmpID with GetAddr; when
 * the address or channel differs from NavigationViewModel's current values, it disables saving and
 * increments newTaskID. PageThread_Proc builds the packet from tmpID and NewChannel, which SAVE
 * must have filled first.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Controls;

namespace RenraDex.Keyboard.BraveRel_Max
{
    public class G24IDViewModel : Helpers.ViewModelBase
    {
        //Singleton
        private static G24IDViewModel _Instance = null;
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

        private bool _SaveEnable = false;
        private byte _NewChannel = 0;
        private string _NewID = null;
        /// <summary>
        /// Holds the parsed address in little-endian byte order; SAVE writes it and PageThread_Proc
        /// reads it.
        /// </summary>
        private byte[] tmpID = null;

        public G24IDViewModel()
        {

        }

        public bool SaveEnable
        {
            get { return this._SaveEnable; }
            set
            {
                this._SaveEnable = value;
                OnPropertyChanged("SaveEnable");
            }
        }

        public byte NewChannel
        {
            get { return this._NewChannel; }
            set
            {
                this._NewChannel = value;
                OnPropertyChanged("NewChannel");
            }
        }

        public string NewID
        {
            get { return this._NewID; }
            set
            {
                this._NewID = value;
                OnPropertyChanged("NewID");
            }
        }


        /// <summary>
        /// This runs only when the page thread exists: mre is reset and oldTaskID is brought level
        /// with newTaskID, so the two counters agree after unload.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            this.CurPage = null;
            if (this.tPage != null)
            {
                mre.Reset();
                this.oldTaskID = this.newTaskID;
            }
        }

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
            G24IDPageCmd cmd = (G24IDPageCmd)Enum.Parse(typeof(G24IDPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case G24IDPageCmd.OPEN:
                    {
                        // Clears any previous entry, so leaving the box empty on SAVE falls back
                        // to the current address.
                        this.NewID = "";
                        if (this.tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        this.IsEnabled = true;
                        this.SaveEnable = true;
                    }
                    break;
                case G24IDPageCmd.PASTE_ID:
                    {
                        // If the clipboard holds no text, NewID keeps its current value.
                        IDataObject iData = Clipboard.GetDataObject();
                        if (!iData.GetDataPresent(DataFormats.StringFormat))
                        {
                            return;
                        }
                        this.NewID = (string)iData.GetData(DataFormats.StringFormat);
                    }
                    break;
                case G24IDPageCmd.SAVE:
                    {
                        // An empty entry means keep the current address, which lets a channel-only
                        // change go through.
                        if (this.NewID == "")
                        {
                            NewID = NavigationViewModel.Instance.G24_ADDR;
                        }
                        tmpID = GetAddr(NewID);
                        // Anything other than exactly four bytes is rejected. For example, "ABC"
                        // pads to "0ABC" and yields only two bytes.
                        if ((tmpID == null) || (tmpID.Length != 4))
                        {
                            NewID = "";
                            MessageBox.Show("无效地址", "错误");
                            return;
                        }
                        // The address is compared as a string, so the entered text must match
                        // G24_ADDR exactly to count as unchanged. When both address and channel
                        // match, nothing is incremented and an error message is shown.
                        if ((NewID != NavigationViewModel.Instance.G24_ADDR) ||
                            (NewChannel != NavigationViewModel.Instance.G24_CHANNEL))
                        {
                            // Saving stays disabled until the next OPEN sets SaveEnable back to
                            // true.
                            this.SaveEnable = false;
                            this.newTaskID++;
                        }
                        else
                        {
                            NewID = "";
                            MessageBox.Show("和当前ID相同", "错误");
                        }
                    }
                    break;
                case G24IDPageCmd.CLOSE:
                    {
                        this.IsEnabled = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Strips colons, left-pads an odd digit count with "0", then parses hex pairs into the
        /// array back to front: "12:34:56:78" gives {0x78, 0x56, 0x34, 0x12}. Bad hex digits or a
        /// null input land in the catch and return null. An empty string returns an empty array.
        /// </summary>
        byte[] GetAddr(string a)
        {
            try
            {
                string id = a.Replace(":", "");
                if (id.Length % 2 != 0) { id = id.Insert(0, "0"); }
                byte[] tmp = new byte[id.Length / 2];
                for (int i = 0; i < tmp.Length; i++)
                {
                    tmp[tmp.Length - 1 - i] = Convert.ToByte(id.Substring(i * 2, 2), 16);
                }
                return tmp;
            }
            catch
            {
                return null;
            }
        }

        public override void PageThread_Proc()
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0F;
            // Bytes 2–5 take tmpID in its stored order; if tmpID has fewer than four bytes, the
            // remaining positions are zero.
            for (int i = 0; i < 0x04; i++)
            {
                if (tmpID.Length > i)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i] = tmpID[i];
                }
                else
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i] = 0x00;
                }
            }
            // Byte 6 carries the channel. Advancing writeAddr modulo 512 then moves on to the next
            // slot, wrapping from 511 to 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = NewChannel;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
    }
}
