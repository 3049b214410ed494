/*
 * Lets the user assign a multimedia function to the key currently selected in FullKeyProgViewModel
 * and writes it to the device. OPEN loads the key's stored media setting into mediaKey and ticks
 * the matching entry in MediaKey_Checked. MeidaKeyCmd_Execute changes mediaKey when an option is
 * chosen. SAVE calls SaveMedia, which stores mediaKey on the key, switches the key to mode 0x2 and
 * queues one write-key packet in the device's send buffer. Each index/data pair set by
 * MeidaKeyCmd_Execute maps to one checkbox index in OPEN.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using RenraDex.Helpers;
using Microsoft.Win32;
using System.Windows.Media.Media3D;
using Exception = System.Exception;
using System.Windows.Threading;
using System.Windows.Forms;

namespace RenraDex.Keyboard.Pro21
{
    public class MediaModeViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily on first read of Instance; the setter lets other code replace it.
        /// </summary>
        static MediaModeViewModel instance;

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
        /// 多媒体键参数
        /// </summary>
        MediaKey mediaKey;

        /// <summary>
        /// One flag per option. The array has 15 entries, but OPEN sets at most one of entries
        /// 0–11.
        /// </summary>
        bool[] mediaKeyChecked = new bool[15];
        /// <summary>
        /// 多媒体键选中状态
        /// </summary>
        public bool[] MediaKey_Checked
        {
            get { return mediaKeyChecked; }
            set { mediaKeyChecked = value; RaisePropertyChanged("MediaKey_Checked"); }
        }
        /// <summary>
        /// MeidaKeyCmd is created here because it is the only command this class adds.
        /// </summary>
        public MediaModeViewModel()
        {
            MeidaKeyCmd = new RelayCommand(MeidaKeyCmd_Execute);
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Clears all the checkbox flags here because OPEN only sets flags to true and never clears
        /// the flag of an earlier choice.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            FullKeyProgViewModel.Instance.KeyDownClear();

            for (int i = 0; i < MediaKey_Checked.Length; i++)
            {
                MediaKey_Checked[i] = false;
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse; text that is not a member of MediaModePageCmd throws.
            MediaModePageCmd cmd = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MediaModePageCmd.OPEN:
                    // Edits go to mediaKey; the key's stored media is replaced only in SaveMedia.
                    mediaKey = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();

                    // Group 0x01 is matched by data value, not in order. For example, 0x00
                    // ("媒体停止") sets entry 0, 0x01 ("媒体播放/暂停") sets entry 3, and 0x08 ("音量加") sets
                    // entry 4. A data value not listed ticks nothing.
                    if (mediaKey.index == 0x01)
                    {
                        switch (mediaKey.data)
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
                    else if (mediaKey.index == 0x02)
                    {
                        // Group 0x02: data 0x02, 0x08 and 0x04 tick entries 9, 10 and 11, matching
                        // the "浏览器Home", "浏览器刷新" and "浏览器搜索" options.
                        switch (mediaKey.data)
                        {
                            case 0x02:
                                MediaKey_Checked[9] = true;
                                break;
                            case 0x08:
                                MediaKey_Checked[10] = true;
                                break;
                            case 0x04:
                                MediaKey_Checked[11] = true;
                                break;

                        }
                    }

                    // Changing array elements raises no notification by itself, so the whole
                    // property is raised once after the flags are set.
                    RaisePropertyChanged("MediaKey_Checked");

                    IsEnabled = true;
                    break;
                case MediaModePageCmd.SAVE:
                    // Saves first, then deselects the key on screen.
                    SaveMedia();
                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                case MediaModePageCmd.CLOSE:
                    // Closes without saving, so mediaKey changes are dropped and the key keeps its
                    // stored media.
                    IsEnabled = false;
                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
            }
        }

        public RelayCommand MeidaKeyCmd { get; set; }
        /// <summary>
        /// 设置多媒体键
        /// </summary>
        /// <param name="parameter"></param>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            // Every option leaves is_up_clear at 1. An unknown parameter changes only that byte
            // and leaves index and data as they were.
            mediaKey.is_up_clear = 1;
            string paramter = parameter.ToString();
            switch (paramter)
            {
                case "媒体停止":
                    mediaKey.index = 0x01;
                    mediaKey.data = 0x00;
                    break;
                case "媒体播放/暂停":
                    mediaKey.index = 0x01;
                    mediaKey.data = 0x01;
                    mediaKey.is_up_clear = 0x01;
                    break;
                case "上一首":
                    mediaKey.index = 0x01;
                    mediaKey.data = 0x02;
                    mediaKey.is_up_clear = 0x01;
                    break;
                case "下一首":
                    mediaKey.index = 0x01;
                    mediaKey.data = 0x04;
                    mediaKey.is_up_clear = 0x01;
                    break;
                case "音量加":
                    mediaKey.index = 0x01;
                    mediaKey.data = 0x08;
                    break;
                case "音量减":
                    mediaKey.index = 0x01;
                    mediaKey.data = 0x10;
                    break;
                case "静音":
                    mediaKey.index = 0x01;
                    mediaKey.data = 0x20;
                    break;
                case "麦克风静音":
                    mediaKey.index = 0x01;
                    mediaKey.data = 0x40;
                    break;
                case "扩音器静音":
                    mediaKey.index = 0x01;
                    mediaKey.data = 0x80;
                    break;
                case "浏览器Home":
                    mediaKey.index = 0x02;
                    mediaKey.data = 0x02;
                    break;
                case "浏览器刷新":
                    mediaKey.index = 0x02;
                    mediaKey.data = 0x08;
                    break;
                case "浏览器搜索":
                    mediaKey.index = 0x02;
                    mediaKey.data = 0x04;
                    break;
            }
        }

        /// <summary>
        /// 保存多媒体键
        /// </summary>
        private void SaveMedia()
        {
            // Needs an open connection; without one, nothing is stored or sent.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // The key's other settings are reset first; then mode 0x2 and the new media value
                // are assigned.
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 0x2;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = mediaKey.Clone();

                // Write-key packet in the current writeAddr row of sendBuf: byte 0 is 0x08 and
                // byte 1 is 0x03.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08; // 驱动模式
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03; // 写入按键命令
                // The 16-bit hash from UpdateAllStep goes in low byte first. For example, 0x1234
                // puts 0x34 in byte 18 and 0x12 in byte 19.
                UInt16 hash = FullKeyProgViewModel.Instance.UpdateAllStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)hash;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(hash >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0; // 写入远端Flash
                // Byte 3 is the row and byte 4 is the column, both physical indices of the
                // selected key.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                // Packs locked into the high nibble and mode into the low nibble. With locked 1
                // and mode 0x2 the byte is 0x12; a locked value above 15 would lose its upper bits
                // in the byte cast.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4 |
                                                                                                                                     NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode);
                // Bytes 6–8 carry the media group, the data value and is_up_clear.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = mediaKey.index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = mediaKey.data;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = mediaKey.is_up_clear;
                // Advances the 512-row send ring; after row 511, writeAddr wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                // Runs after the packet is queued, so the on-screen key is reloaded from the
                // fullKeyProg entry that was just updated.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }
    }
}
