/*
 * Edits the media-key action of one combo key. OPEN clones the stored MediaKey of the entry at
 * ComboKeyProgViewModel.Instance.new_cbk_index and ticks the matching flag in MediaKey_Checked.
 * Button presses through MeidaKeyCmd rewrite the index/data pair of that working copy. SAVE resets
 * the entry and sends the copy: the entry is refilled from CBKTrigViewModel's current trigger
 * keys, then three rows go into the connection's 512-row send ring, two carrying the six trigger
 * keys and one carrying mode and media code. Unloading deselects the current key, clears key-down
 * state and clears every checked flag.
 */
using RenraDex.Helpers;
using System;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System.Timers;
using System.Windows;
using System.Windows.Resources;
using System.Security.Principal;
using System.Windows.Interop;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Controls;

/*
 *
 * CBK MODE V-Detail View Model
 * 
 */

namespace RenraDex.Keyboard.U87
{
    public class CBKMediaViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Backing store for the shared instance; Instance creates it on first read, and the setter
        /// can replace it.
        /// </summary>
        private static CBKMediaViewModel instance = null;
        /// <summary>
        /// Working copy cloned on OPEN; edits reach cbkProg only when SAVE passes it to
        /// SendMediaData, which stores its own clone.
        /// </summary>
        private MediaKey media_key;

        /// <summary>
        /// One flag per media button, indexed as in the OPEN switch: 0–8 for index 1 codes, 9–11
        /// for index 2 codes. OPEN only ever sets a flag, so the array relies on
        /// UnloadedCmd_Execute clearing it between visits.
        /// </summary>
        private bool[] mediakey_checked = new bool[15];
        private RelayCommand meidaKeyCmd;
        #endregion


        #region Properties

        public static CBKMediaViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new CBKMediaViewModel();

                return instance;
            }

            set { instance = value; }
        }
        /// <summary>
        /// The setter notifies only when the whole array is replaced; element writes such as those
        /// in OPEN need the explicit AnnounceAbout call made there.
        /// </summary>
        public bool[] MediaKey_Checked   //是否被选中
        {
            get { return mediakey_checked; }
            set
            {
                mediakey_checked = value;
                AnnounceAbout("MediaKey_Checked");
            }
        }

        #endregion


        #region Constructors

        public CBKMediaViewModel()
            : base()
        {
            // Routes every media button to MeidaKeyCmd_Execute with the button's parameter.
            MeidaKeyCmd = new RelayCommand(p => MeidaKeyCmd_Execute(p));
        }

        #endregion


        #region RelayCommands

        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            if (ComboKeyProgViewModel.Instance.curKey != null)
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false; //如果当前按键被选中-》按键恢复默认效果
            ComboKeyProgViewModel.Instance.KeyDownClear();
            // Clears in place without notifying; the next OPEN raises the change after setting its
            // flag.
            for (int i = 0; i < mediakey_checked.Length; i++)
                mediakey_checked[i] = false;
        }

        public override void PageCmd_Execute(object parameter)
        {
            MediaModePageCmd cmd;
            try
            {
                // Matching ignores case, so "save" selects SAVE.
                cmd = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);
            }
            catch (InvalidOperationException)
            {
                return;
            }

            switch (cmd)
            {
                case MediaModePageCmd.OPEN: 	//OPEN command
                    // A clone, so button presses before SAVE leave the stored entry unchanged, and
                    // CLOSE discards them.
                    media_key = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].media.Clone();
                    // The flag depends on both fields. For example, index 2 with data 0x008 ticks
                    // flag 10, while index 1 with data 0x008 ticks flag 4. Codes not listed, or
                    // any other index, tick nothing.
                    if (media_key.index == 1)
                    {
                        switch (media_key.data)
                        {
                            case 0x000:  //消费者电源控制
                                mediakey_checked[0] = true;
                                break;

                            case 0x0002://消费者睡眠控制
                                mediakey_checked[1] = true;
                                break;

                            case 0x0004:// 消费者唤醒控制
                                mediakey_checked[2] = true;
                                break;

                            case 0x0001: //消费者下一个         
                                mediakey_checked[3] = true;
                                break;

                            case 0x0008: //消费者暂停/播放   
                                mediakey_checked[4] = true;
                                break;

                            case 0x0010: //消费者暂停  
                                mediakey_checked[5] = true;
                                break;

                            case 0x0020: //消费者停止
                                mediakey_checked[6] = true;
                                break;

                            case 0x0040://消费者录制             
                                mediakey_checked[7] = true;
                                break;

                            case 0x0080: //消费者静音
                                mediakey_checked[8] = true;
                                break;
                        }
                    }
                    else if (media_key.index == 2)
                    {
                        switch (media_key.data)
                        {
                            case 0x002: //消费者音量加
                                mediakey_checked[9] = true;
                                break;

                            case 0x008://消费者音量减
                                mediakey_checked[10] = true;
                                break;

                            case 0x004: // 消费者静音
                                mediakey_checked[11] = true;
                                break;
                        }
                    }
                    // Needed because the writes above change array elements, which the property
                    // setter never sees.
                    AnnounceAbout("MediaKey_Checked");
                    this.IsEnabled = true;
                    break;

                case MediaModePageCmd.SAVE:	//SAVE command
                    {
                        CBKMedia_SAVE_COMMAND();
                        if (ComboKeyProgViewModel.Instance.curKey != null)
                            ComboKeyProgViewModel.Instance.curKey.IsSelected = false; //如果当前按键被选中-》按键恢复默认效果
                    }
                    break;

                case MediaModePageCmd.CLOSE:	  //CLOSE command
                    {
                        // CLOSE only disables the page and deselects the key; media_key is not
                        // written back.
                        this.IsEnabled = false;
                        if (ComboKeyProgViewModel.Instance.curKey != null)
                            ComboKeyProgViewModel.Instance.curKey.IsSelected = false;//如果当前按键被选中-》按键恢复默认效果
                    }
                    break;

            }
        }
        public RelayCommand MeidaKeyCmd
        {
            get
            {
                return meidaKeyCmd;
            }

            set
            {
                meidaKeyCmd = value;
            }
        }
        #endregion



        #region Commands Methods
        /// <summary>
        /// Maps the button's parameter text to an index/data pair on the working copy, matching the
        /// OPEN switch in reverse. For example, "VOLDOWN" gives index 2, data 0x008, which a later
        /// OPEN shows as flag 10. Unknown text leaves media_key unchanged, and a null parameter
        /// throws at ToString.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            String btn = parameter.ToString();
            switch (btn)
            {
                case "POWER":  //消费者电源控制
                    media_key.index = 1;
                    media_key.data = 0x000;
                    break;

                case "SLEEP"://消费者睡眠控制
                    media_key.index = 1;
                    media_key.data = 0x0002;
                    break;

                case "WAKE":// 消费者唤醒控制
                    media_key.index = 1;
                    media_key.data = 0x0004;
                    break;

                case "NextTrack": //消费者下一个         
                    media_key.index = 1;
                    media_key.data = 0x0001;
                    break;

                case "PlayPause": //消费者暂停/播放   
                    media_key.index = 1;
                    media_key.data = 0x0008;
                    break;

                case "PauseTrack": //消费者暂停  
                    media_key.index = 1;
                    media_key.data = 0x0010;
                    break;

                case "StopTrack": //消费者停止
                    media_key.index = 1;
                    media_key.data = 0x0020;
                    break;

                case "RecordTrack"://消费者录制             
                    media_key.index = 1;
                    media_key.data = 0x0040;
                    break;

                case "MuteTrack": //消费者静音
                    media_key.index = 1;
                    media_key.data = 0x0080;
                    break;

                case "VOLUP": //消费者音量加
                    media_key.index = 2;
                    media_key.data = 0x002;
                    break;

                case "VOLDOWN"://消费者音量减
                    media_key.index = 2;
                    media_key.data = 0x008;
                    break;

                case "USBSET": // 消费者静音
                    media_key.index = 2;
                    media_key.data = 0x004;
                    break;
            }
        }
        /// <summary>
        /// conn_index must not be -1 here, since it indexes fastConnList directly;
        /// CBKMedia_SAVE_COMMAND checks this before calling. The program entry at index is filled
        /// first, and only then are the rows queued, so the bytes sent come from the updated entry.
        /// </summary>
        public void SendMediaData(MediaKey _media_key, byte index, CBK_CMD cmd)
        {
            UInt16 crc16 = 0;
            for (int i = 0; i < 6; i++)
            {
                // Six trigger keys are copied from the trigger page's current entry.
                NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] = CBKTrigViewModel.Instance.cur_cbk.trig_key[i];
            }
            // The entry being saved is always marked active with 1.
            NavigationViewModel.Instance.cbkProg.key[index].is_actived = 1;
            NavigationViewModel.Instance.cbkProg.key[index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;
            NavigationViewModel.Instance.cbkProg.key[index].media = _media_key.Clone();
            // crc16 is fetched only after the entry is filled in. The same value goes, low byte
            // first, into bytes 3–4 of all three rows.
            crc16 = ComboKeyProgViewModel.Instance.UpdateCntStep();
            // Two rows of trigger data. Byte 1 is 13 in every row, byte 2 holds the row number 1
            // or 2, and byte 6 the key slot.
            for (int i = 0; i < 2; i++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(crc16);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(crc16 >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(i + 1); //发送几次
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                // Row i carries trig_key[3i] to trig_key[3i+2], each as four bytes low byte first
                // from offset 8. For i = 1, trig_key[3] fills bytes 8–11, trig_key[4] bytes 12–15
                // and trig_key[5] bytes 16–19. Only the low 32 bits of each value are sent.
                for (int j = i * 3; j < i * 3 + 3; j++)
                {
                    if (j < 6)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j]);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 24);
                    }
                }
                // Each row advances writeAddr and wraps it at 512 before the next row is written,
                // so the rows stay in order across the wrap.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

            // Final row: byte 2 carries cmd instead of a row number and byte 5 the program's
            // key_cnt. Bytes 6–10 then hold slot, active flag, mode, and the media index and data.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(crc16);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(crc16 >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;// cbk_cnt
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.cbkProg.key[index].media.index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].media.data;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Does nothing while conn_index is -1. Otherwise it lowers MainWindowViewModel's
        /// EnabledLevel by one and resets the entry at new_cbk_index with CBK_ProgReset and
        /// CBK_ModReset. It then queues the entry with CBK_SET and refreshes the combo key list.
        /// The resets run before SendMediaData, which then writes trigger keys, active flag, mode
        /// and media back into that entry.
        /// </summary>
        private void CBKMedia_SAVE_COMMAND()
        {
            if (NavigationViewModel.Instance.conn_index == -1)
                return;
            MainWindowViewModel mm = MainWindowViewModel.Instance;
            mm.EnabledLevel--;
            ComboKeyProgViewModel.Instance.CBK_ProgReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
            ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
            SendMediaData(media_key, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
            ComboKeyProgViewModel.Instance.UpdateCBKList();
        }
        #endregion

    }
}
