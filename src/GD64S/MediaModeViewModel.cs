/*
 * Edits the media or consumer function of the currently selected physical key and sends it to the
 * connected device. OPEN clones the key's stored media from fullKeyProg into Media_tmp and ticks
 * the check flag matching its index and data. Each media button passes a string to
 * MeidaKeyCmd_Execute, which rewrites Media_tmp's index and data. SAVE calls MeidaKeyCmd_End,
 * which resets the key's other programming, stores it in media mode and queues one packet; SAVE,
 * CLOSE and unload each deselect the key.
 */
using System;
using RenraDex.Helpers;
namespace RenraDex.Keyboard.GD64S
{
    public class MediaModeViewModel:ViewModelBase
    {
        /// <summary>
        /// Lazily created shared instance; the public setter can replace it.
        /// </summary>
        private static MediaModeViewModel instance = null;
        public static MediaModeViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MediaModeViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        /// <summary>
        /// Pending media setting, filled on OPEN from the selected key and written back on SAVE.
        /// </summary>
        private MediaKey Media_tmp;
        /// <summary>
        /// Fifteen flags bound to the page; OPEN only ever sets flags 0 through 11.
        /// </summary>
        private bool[] mediaKey_checked = new bool[15];
        private RelayCommand _MeidaKeyCmd;
        public MediaModeViewModel()
        {
            // The button command is created once here, so bindings made later all see the same
            // command.
            MeidaKeyCmd = new RelayCommand(MeidaKeyCmd_Execute);
        }
        /// <summary>
        /// The setter notifies only when the whole array is replaced; writes to single elements do
        /// not, which is why OPEN raises the notification itself.
        /// </summary>
        public bool[] MediaKey_Checked
        {
            get { return this.mediaKey_checked; }
            set
            {
                this.mediaKey_checked = value;
                this.NotifyPropertyChanged("MediaKey_Checked");
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
            // Clears the flags in place without notifying. OPEN only sets a flag and never clears
            // one, so this reset is what keeps a previous key's tick from carrying over.
            for (int i = 0; i < mediaKey_checked.Length; i++)
            {
                mediaKey_checked[i] = false;
            }
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse; an unknown command string throws, as does a non-string
            // parameter.
            MediaModePageCmd a = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);

            switch (a)
            {
                case MediaModePageCmd.OPEN:
                    // The key is addressed by the physical row and column currently selected in
                    // FullKeyProgViewModel.
                    Media_tmp = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();
                    // Index 1 is checked against MediaUnitEnum and index 2 against
                    // ConsumerUnitEnum; any other index, or data matching none of the listed
                    // values, ticks no flag. Flag positions do not follow enum order: mute is 0,
                    // volume up 1, back 2, volume down 3, then forward through mute-calc take 4 to
                    // 8.
                    if (Media_tmp.index == 1)
                    {
                        if (Media_tmp.data == (byte)MediaUnitEnum.mMUTE)
                        {
                            mediaKey_checked[0] = true;
                            
                        }
                        else if (Media_tmp.data == (byte)MediaUnitEnum.mVOLUME_DEC)
                        {
                            mediaKey_checked[3] = true;
                            
                        }
                        else if (Media_tmp.data == (byte)MediaUnitEnum.mVOLUME_INC)
                        {
	                        mediaKey_checked[1] = true;
                            
                        }
                        else if (Media_tmp.data == (byte)MediaUnitEnum.mBACK)
                        {
                            mediaKey_checked[2] = true;                          
                        }
                        else if (Media_tmp.data == (byte)MediaUnitEnum.mFORWARD)
                        {
                            mediaKey_checked[4] = true;                         
                        }
                        else if (Media_tmp.data == (byte)MediaUnitEnum.mSTOP)
                        {
                            mediaKey_checked[5] = true;                     
                        }
                        else if (Media_tmp.data == (byte)MediaUnitEnum.mPLAY)
                        {
                            mediaKey_checked[6] = true;                        
                        }
                        else if (Media_tmp.data == (byte)MediaUnitEnum.mPAUSE)
                        {
                            mediaKey_checked[7] = true;                          
                        }
                        else if (Media_tmp.data == (byte)MediaUnitEnum.mMUTE_CALC)
                        {
                            mediaKey_checked[8] = true;                      
                        }
                    }
                    else if (Media_tmp.index == 2)
                    {
                        // Consumer functions use flags 9 to 11: home, search and bookmarks.
                        if (Media_tmp.data == (byte)ConsumerUnitEnum.cHome)
                        {
                            mediaKey_checked[9] = true;
                            
                        }
                        else if (Media_tmp.data == (byte)ConsumerUnitEnum.cAC_SEARCH)
                        {
                            mediaKey_checked[10] = true;
                           
                        }
                        else if (Media_tmp.data == (byte)ConsumerUnitEnum.cAC_BOOKMARKS)
                        {
                            mediaKey_checked[11] = true;
                            
                        }
                    }
                    // Needed because the flags above were changed element by element.
                    NotifyPropertyChanged("MediaKey_Checked");
                    IsEnabled = true;
                    break;
                case MediaModePageCmd.SAVE:
                    // The send runs before the key is deselected, since MeidaKeyCmd_End reads
                    // curPhyRow and curPhyCol.
                    MeidaKeyCmd_End();
                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                case MediaModePageCmd.CLOSE:
                    // No data is sent; Media_tmp is left as it is and is replaced on the next
                    // OPEN.
                    IsEnabled = false;
                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
            }
        }
        /// <summary>
        /// Bound to the media buttons; each button passes its own command string as the parameter.
        /// </summary>
        public RelayCommand MeidaKeyCmd
        {
            get { return this._MeidaKeyCmd; }
            set { this._MeidaKeyCmd = value; }
        }
        /// <summary>
        /// Every click sets is_up_clear to 1, even for an unknown string, which leaves index and
        /// data unchanged. The check flags are not updated here, so they show the key's state as of
        /// OPEN rather than the latest click.
        /// </summary>
        public void MeidaKeyCmd_Execute(Object parameter)
        {
            Media_tmp.is_up_clear = 1;
            switch (parameter.ToString())
            {
                case "VOLUME_MUTE":
                    Media_tmp.index = (byte)data_index_enum.MEDIA_UNIT;
                    Media_tmp.data = (byte)MediaUnitEnum.mMUTE;
                    break;
                case "VOLUME_DOWN":
                    Media_tmp.index = (byte)data_index_enum.MEDIA_UNIT;
                    Media_tmp.data = (byte)MediaUnitEnum.mVOLUME_DEC;
                    Media_tmp.is_up_clear = 1;
                    break;
                case "VOLUME_UP":
                    Media_tmp.index = (byte)data_index_enum.MEDIA_UNIT;
                    Media_tmp.data = (byte)MediaUnitEnum.mVOLUME_INC;
                    Media_tmp.is_up_clear = 1;
                    break;
                case "MEDIA_PREVIOUS":
                    Media_tmp.index = (byte)data_index_enum.MEDIA_UNIT;
                    Media_tmp.data = (byte)MediaUnitEnum.mBACK;
                    Media_tmp.is_up_clear = 1;
                    break;
                case "MEDIA_NEXT":
                    Media_tmp.index = (byte)data_index_enum.MEDIA_UNIT;
                    Media_tmp.data = (byte)MediaUnitEnum.mFORWARD;
                    break;
                case "MEDIA_STOP":
                    Media_tmp.index = (byte)data_index_enum.MEDIA_UNIT;
                    Media_tmp.data = (byte)MediaUnitEnum.mSTOP;
                    break;
                case "MEDIA_PLAY":
                    Media_tmp.index = (byte)data_index_enum.MEDIA_UNIT;
                    Media_tmp.data = (byte)MediaUnitEnum.mPLAY;
                    break;
                case "MEDIA_PAUSE":
                    Media_tmp.index = (byte)data_index_enum.MEDIA_UNIT;
                    Media_tmp.data = (byte)MediaUnitEnum.mPAUSE;
                    break;
                case "MEDIA_VOLUME":
                    Media_tmp.index = (byte)data_index_enum.MEDIA_UNIT;
                    Media_tmp.data = (byte)MediaUnitEnum.mMUTE_CALC;
                    break;
                case "MEDIA_HOME":
                    Media_tmp.index = (byte)data_index_enum.CNSUMER_UNIT;
                    Media_tmp.data = (byte)ConsumerUnitEnum.cHome;
                    break;
                case "MEDIA_SEARCH":
                    Media_tmp.index = (byte)data_index_enum.CNSUMER_UNIT;
                    Media_tmp.data = (byte)ConsumerUnitEnum.cAC_SEARCH;
                    break;
                case "MEDIA_COLLECT":
                    Media_tmp.index = (byte)data_index_enum.CNSUMER_UNIT;
                    Media_tmp.data = (byte)ConsumerUnitEnum.cAC_BOOKMARKS;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Stores and sends only when a device is selected (conn_index not -1); otherwise SAVE
        /// changes nothing in fullKeyProg.
        /// </summary>
        private void MeidaKeyCmd_End()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel WM = MainWindowViewModel.Instance;
                // Lowers MainWindowViewModel.EnabledLevel by one before the key is rewritten.
                WM.EnabledLevel = WM.EnabledLevel - 1;
                // Both resets run on the selected key before its mode and media are assigned, so
                // the assignments below are applied last.
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = (byte)KeyModeEnum.MEDIA;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = Media_tmp.Clone();
                // Bytes 0 and 1 are the command header of this packet.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                // UpdateAllStep returns a 16-bit value that is split low byte first into bytes 18
                // and 19; 0x1234 gives 0x34 then 0x12.
                UInt16 csry = FullKeyProgViewModel.Instance.UpdateAllStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)csry;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(csry >> 8);
                // Byte 2 is zero, byte 3 the physical row and byte 4 the physical column.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                // Byte 5 packs the lock flag into the upper four bits and the mode into the lower
                // four; a locked value of 1 with mode 5 gives 0x15.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4) | NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode);
                // Bytes 6 to 8 carry the media index, data and is_up_clear exactly as chosen on
                // the page.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = Media_tmp.index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = Media_tmp.data;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = Media_tmp.is_up_clear;
                // Advances the shared send ring's write index, wrapping to 0 after 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                // Called after fullKeyProg holds the new mode and media, with the same row and
                // column.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                return;
            }
        }
    }
}
