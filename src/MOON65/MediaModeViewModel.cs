/*
 * Edits the media function of the physical key selected in FullKeyProgViewModel. OPEN clones that
 * key's media setting from NavigationViewModel.fullKeyProg and ticks the matching flag in
 * MediaKey_Checked. Option buttons bound to MeidaKeyCmd change only the local clone. SAVE resets
 * the key, sets it to media mode, stores a clone and queues a single-key program packet for the
 * connected device. Unloading deselects the key and clears every flag, because OPEN only sets
 * flags and never clears them.
 */
using RenraDex.Helpers;
using System;
using System.Windows;

namespace RenraDex.Keyboard.MOON65
{
    /// <summary>
    /// 媒体键编辑窗口
    /// </summary>
    public class MediaModeViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared instance, created on the first read of Instance; the setter replaces it.
        /// </summary>
        private static MediaModeViewModel instance;
        public static MediaModeViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MediaModeViewModel();
                return instance;
            }
            set { instance = value; }
        }
        /// <summary>
        /// Fifteen flags, of which OPEN sets only positions 0 to 11. Writing an element raises no
        /// change notification, so OPEN raises it once at the end.
        /// </summary>
        private bool[] _MediaKey_Checked = new bool[15];
        public bool[] MediaKey_Checked
        {
            get => _MediaKey_Checked;
            set
            {
                _MediaKey_Checked = value;
                RaisePropertyChanged(nameof(MediaKey_Checked));
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Clears every flag here because OPEN only ever sets one flag and never resets the others.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (FullKeyProgViewModel.Instance.curKey != null)
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            FullKeyProgViewModel.Instance.KeyDownClear();
            for (int i = 0; i < MediaKey_Checked.Length; i++)
                MediaKey_Checked[i] = false;

        }
        /// <summary>
        /// The clone being edited. Option clicks change only this copy until SAVE stores a fresh
        /// clone into fullKeyProg.
        /// </summary>
        media_key media_key;
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a media_key_page_cmd member, matched without
            // regard to case; otherwise Enum.Parse throws.
            media_key_page_cmd temp = (media_key_page_cmd)Enum.Parse(typeof(media_key_page_cmd), (string)parameter, true);
            switch (temp)
            {
                case media_key_page_cmd.OPEN:
                    {
                        media_key = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.clone();
                        // For index 1, each data bit maps to a fixed flag position, which is not
                        // the bit order: 0x01 sets position 3 and 0x02 sets position 1. A data
                        // value not listed sets no flag.
                        if (media_key.index == 1)
                        {
                            switch (media_key.data)
                            {
                                case 0x00:
                                    MediaKey_Checked[0] = true;
                                    break;
                                case 0x02:
                                    MediaKey_Checked[1] = true;
                                    break;
                                case 0x04:
                                    MediaKey_Checked[2] = true;
                                    break;
                                case 0x01:
                                    MediaKey_Checked[3] = true;
                                    break;
                                case 0x08:
                                    MediaKey_Checked[4] = true;
                                    break;
                                case 0x10:
                                    MediaKey_Checked[5] = true;
                                    break;
                                case 0x20:
                                    MediaKey_Checked[6] = true;
                                    break;
                                case 0x40:
                                    MediaKey_Checked[7] = true;
                                    break;
                                case 0x80:
                                    MediaKey_Checked[8] = true;
                                    break;
                            }
                        }
                        // For index 2, data 2, 8 and 4 map to positions 9, 10 and 11. Any other
                        // index or data leaves every flag false.
                        if (media_key.index == 2)

                        {
                            switch (media_key.data)
                            {
                                case 2:
                                    MediaKey_Checked[9] = true;
                                    break;
                                case 8:
                                    MediaKey_Checked[10] = true;
                                    break;
                                case 4:
                                    MediaKey_Checked[11] = true;
                                    break;
                            }
                        }
                        RaisePropertyChanged(nameof(MediaKey_Checked));
                        IsEnabled = true;
                    }
                    break;
                // Stores and sends, then deselects the key; IsEnabled is left unchanged here.
                case media_key_page_cmd.SAVE:
                    {
                        MediaMode_Reset();
                        if (FullKeyProgViewModel.Instance.curKey != null)
                            FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                case media_key_page_cmd.CLOSE:
                    {
                        IsEnabled = false;
                        if (FullKeyProgViewModel.Instance.curKey != null)
                            FullKeyProgViewModel.Instance.curKey.IsSelected = false;

                    }
                    break;
            }
        }



        /// <summary>
        /// 媒体键选项选定命令
        /// </summary>
        private RelayCommand meidaKeyCmd;

        public RelayCommand MeidaKeyCmd
        {
            get => meidaKeyCmd;
            set => meidaKeyCmd = value;
        }


        public MediaModeViewModel()
        {
            MeidaKeyCmd = new RelayCommand(MeidaKeyCmd_Execute);
        }
        /// <summary>
        /// Matches the button's parameter text exactly against the labels below and sets
        /// media_key's index and data; a label with no case leaves media_key unchanged. The values
        /// mirror the table in OPEN, so "静音" gives index 1, data 0x80, which re-opens with flag 8
        /// set.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter) //处理发送逻辑
        {
            string p = parameter.ToString();
            switch (p)
            {
                case "电源":
                    {
                        media_key.index = 1;
                        media_key.data = 0x00;
                    }
                    break;
                case "屏幕休眠":
                    {
                        media_key.index = 1;
                        media_key.data = 0x01;
                    }
                    break;
                case "系统唤醒":
                    {
                        media_key.index = 1;
                        media_key.data = 0x02;
                    }
                    break;
                case "减速":
                    {
                        media_key.index = 1;
                        media_key.data = 0x04;
                    }
                    break;
                case "加速":
                    {
                        media_key.index = 1;
                        media_key.data = 0x08;
                    }
                    break;
                case "停止":
                    {
                        media_key.index = 1;
                        media_key.data = 0x10;
                    }
                    break;
                case "复位":
                    {
                        media_key.index = 1;
                        media_key.data = 0x20;
                    }
                    break;
                case "推出CD-ROM":
                    {
                        media_key.index = 1;
                        media_key.data = 0x40;
                    }
                    break;
                case "静音":
                    {
                        media_key.index = 1;
                        media_key.data = 0x80;
                    }
                    break;

                // The second group uses index 2; data 0x02, 0x08 and 0x04 match flags 9, 10 and 11
                // in OPEN.
                case "增加音量":
                    {
                        media_key.index = 2;
                        media_key.data = 0x02;
                    }
                    break;
                case "减小音量":
                    {
                        media_key.index = 2;
                        media_key.data = 0x08;
                    }
                    break;
                case "打开邮箱":
                    {
                        media_key.index = 2;
                        media_key.data = 0x04;
                    }
                    break;
            }
        }

        /// <summary>
        /// 连接发送
        /// </summary>
        public void SendMediaData(media_key _media_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {

            // Writes one row into the device's send ring; the caller must already have checked
            // conn_index, because nothing here does. Layout: byte 0 is MASTER_PROC, 1 is 0x03, 2
            // is prog_cmd, 4 and 5 are addr low and high, 6 is row, 7 is col, 8 is locked and
            // mode, 9 is index and 10 is data. Byte 3 is not written.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
            ushort addr = FullKeyProgViewModel.Instance.UpdateAllStep();
            // Little-endian split of the value from UpdateAllStep: addr 0x0123 puts 0x23 in byte 4
            // and 0x01 in byte 5.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)addr;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(addr >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // locked goes in the high nibble and mode in the low nibble: locked 1 gives 0x10 OR
            // mode. A mode above 15 would spill into the locked bits.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4) | (NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].mode));
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = _media_key.index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _media_key.data;
            // Commits the row by advancing writeAddr, wrapping at 512.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
         
        }

        /// <summary>
        /// Does nothing while conn_index is -1, so a selection made with no device connected is
        /// neither stored nor sent.
        /// </summary>
        private void MediaMode_Reset()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {

                MainWindowViewModel.Instance.EnabledLevel--;
                //单键重置
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                // Mode is set before SendMediaData, whose byte 8 reads mode from fullKeyProg, so
                // the packet carries MEDIA.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = (byte)key_mode_t.MEDIA;
                // Stores a copy, so later option clicks before the next SAVE leave the stored key.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = media_key.clone();
                // Sends the local media_key, which holds the same values as the clone just stored.
                SendMediaData(media_key, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                // After sending, ReloadKey runs for the same row and column.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

            }
        }


    }






}
