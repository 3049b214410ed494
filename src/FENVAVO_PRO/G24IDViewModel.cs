/*
 * Lets the user enter a new ID and channel for the connected device and queues them as one
 * command. OPEN clears the typed ID, starts the base-class page thread on first use and sets its
 * event, while PASTE_ID copies clipboard text into NewID. SAVE parses NewID as hexadecimal into
 * four bytes kept in newAddr and rejects malformed or unchanged input with a message box.
 * Otherwise SAVE disables saving and increments newTaskID. PageThread_Proc writes one send-buffer
 * slot from newAddr and NewChannel, and unloading resets the event and sets oldTaskID equal to
 * newTaskID.
 */
using Helpers;
using System;
using System.Windows;

namespace RenraDex.Keyboard.FENVAVO_PRO
{
    public class G24IDViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance; the setter can replace it.
        /// </summary>
        private static G24IDViewModel _instance;
        public static G24IDViewModel Instance {
            get
            {
                if (_instance == null)
                {

                    _instance = new G24IDViewModel();
                }
                return _instance;
            }
            set { _instance = value; }
        }

        public G24IDViewModel() { }

        /// <summary>
        /// Goes false once SAVE accepts a change and becomes true again only on the next OPEN.
        /// </summary>
        bool saveEnable =false;
        public bool SaveEnable
        {
            get
            {
                return saveEnable;
            }
            set
            {
                this.saveEnable = value;
                this.OnPropertyChanged(Resource.str_SaveEnable);
            }
        }

        byte newChannel;
        public byte NewChannel
        {
            get
            {
                return newChannel;
            }
            set
            {
                this.newChannel = value;
                this.OnPropertyChanged(Resource.str_NewChannel);
            }
        }

        string newID;
        public string NewID
        {
            get
            {
                return newID;
            }
            set
            {
                this.newID = value;
                this.OnPropertyChanged(Resource.str_NewID);
            }
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // CurPage is cleared on every unload; the event and the task counters are touched only
            // if the page thread exists.
            this.CurPage = null;

            if (this.tPage != null)
            {
                this.mre.Reset();
                // After this assignment the two counters are equal.
                this.oldTaskID = this.newTaskID;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(Resource.CommandParameter_Open);
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// SAVE assigns this before validating, so after rejected input it holds null or an array
        /// of the wrong length. It is null until the first SAVE.
        /// </summary>
        byte[] newAddr;
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case; a name that is not a G24IDPageCmd member throws
            // ArgumentException.
            G24IDPageCmd pageCmd = (G24IDPageCmd)Enum.Parse(typeof(G24IDPageCmd), (string)parameter, true);

            switch (pageCmd)
            {
                case G24IDPageCmd.OPEN:
                    {
                        // Each OPEN starts with an empty ID, and SAVE reads an empty ID as the
                        // current G24_ADDR.
                        this.NewID = "";

                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }

                        mre.Set();

                        this.IsEnabled = true;
                        this.SaveEnable = true;
                        break;
                    }
                case G24IDPageCmd.PASTE_ID:
                    {
                        // Only string clipboard data replaces NewID; any other content leaves it
                        // as it was.
                        System.Windows.IDataObject iData = Clipboard.GetDataObject();

                        // Determines whether the data is in a format you can use.
                        if (iData.GetDataPresent(System.Windows.DataFormats.StringFormat))
                        {
                            this.NewID = (string)iData.GetData(System.Windows.DataFormats.StringFormat);
                        }
                        break;
                    }
                case G24IDPageCmd.SAVE:
                    {
                        if (this.NewID == "")
                        {
                            // With the current address filled in, a save that only changes the
                            // channel still passes the four-byte check.
                            this.NewID = NavigationViewModel.Instance.G24_ADDR;
                        }

                        this.newAddr = getAddrArrayFromString(this.NewID);

                        // The ID must decode to exactly four bytes. '11 22 33 44' passes, while
                        // 'ABCDE' is padded to '0ABCDE', decodes to three bytes and is rejected,
                        // as is any text with non-hex characters.
                        if (this.newAddr == null || this.newAddr.Length != 4)
                        {
                            this.NewID = "";
                            MessageBox.Show(Resource.str_ID_Format_Error, Resource.str_Title_Prompts);
                            break;
                        }

                        // The address is compared as text, not as parsed bytes, and a difference
                        // in either the address or the channel is enough to queue the command.
                        if (this.NewID != NavigationViewModel.Instance.G24_ADDR
                            || this.NewChannel != NavigationViewModel.Instance.G24_CHANNEL)
                        {
                            this.SaveEnable = false;

                            // An accepted SAVE only changes SaveEnable and newTaskID here; the
                            // bytes to send wait in newAddr.
                            this.newTaskID++;
                        }
                        else
                        {
                            // Nothing differs, so the typed ID is cleared and a warning is shown.
                            this.NewID = "";
                            MessageBox.Show(Resource.str_Hit_Nochange_Warn, Resource.str_Title_Prompts);
                        }

                        break;
                    }

                case G24IDPageCmd.CLOSE:
                    {
                        this.IsEnabled = false;
                        break;
                    }
            }
        }

        /// <summary>
        /// Removes spaces, pads an odd-length string with a leading '0', and converts each pair of
        /// hex digits into a byte. Pairs are stored in reverse, so the last pair lands at index 0.
        /// Any exception, including one from null text or a non-hex pair, makes it return null, and
        /// an empty or all-space string gives an empty array.
        /// </summary>
        byte[] getAddrArrayFromString(String text)
        {
            try
            {
                string addrStr = text.Replace(" ", "");

                if ((addrStr.Length % 2) != 0)
                {
                    addrStr = addrStr.Insert(0, "0");
                }

                byte[] addrArray = new byte[(addrStr.Length / 2)];
                for (int i = 0; i < addrArray.Length; i++)
                {
                    // Example: '12345678' puts '12' at index 3, '34' at 2, '56' at 1 and '78' at
                    // 0, giving {0x78, 0x56, 0x34, 0x12}.
                    addrArray[(addrArray.Length - 1) - i] = Convert.ToByte(addrStr.Substring(i * 2, 2), 16);
                }

                return addrArray;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Fills the slot at writeAddr in the send buffer of the device at conn_index. Bytes 0 and
        /// 1 are fixed command values, bytes 2 to 5 hold the address starting with newAddr[0], and
        /// byte 6 holds the channel.
        /// </summary>
        public override void PageThread_Proc()
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 15;

            for (int i = 0; i < 4; i++)
            {
                // Address bytes beyond newAddr's length are zero-filled, although SAVE itself
                // accepts only four-byte arrays.
                if (this.newAddr.Length > i)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i] = this.newAddr[i];
                }
                else
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i] = 0;
                }
            }
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = this.NewChannel;
            // writeAddr advances only after every byte of the slot is filled, and the modulo wraps
            // it from 511 back to 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

    }
}
