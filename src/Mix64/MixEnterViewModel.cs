/*
 * Drives a keyboard lighting page built from a 14-column by 5-row grid of MixEnterButton controls
 * plus one whole-board button, shared through the lazily created Instance singleton.
 * LoadedCmd_Execute collects the buttons into meb and enb. When stored settings exist in
 * NavigationViewModel.Instance.mixEnter, it copies them onto the buttons through ReloadKey.
 * Clicking a key through KeyCmd makes it curKey, and string commands sent to PageCmd_Execute then
 * lock, reset, save or open sub-pages for that key. Every packet for the device goes into the
 * connected device's sendBuf at writeAddr, and the index then advances modulo 512. KeyLock,
 * KeyReset and ME_Save lower MainWindowViewModel.Instance.EnabledLevel once they find a
 * connection, and the import command lowers it at once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using RenraDex.UserControl;
using Helpers;
using Microsoft.Win32;
using static RenraDex.MainWindow;

namespace RenraDex.Keyboard.Mix64
{
    public class MixEnterViewModel : ViewModelBase
    {
        #region 全局变量
        /// <summary>
        /// Grid buttons indexed [ColNum, RowNum], 14 columns by 5 rows, rebuilt on each page load.
        /// Cells with no button stay null, which is why the loops below test each cell before use.
        /// </summary>
        public MixEnterButton[,] meb;
        /// <summary>
        /// The button whose IsEntireButton is true. If the grid held several, the last one met
        /// during loading is the one kept.
        /// </summary>
        public MixEnterButton enb;
        /// <summary>
        /// The last Common-style button clicked. It stays set after the selector is hidden, so
        /// LOCK, RESET and saves keep targeting it.
        /// </summary>
        public MixEnterButton curKey;
        /// <summary>
        /// Position of curKey, or MIX_ENTIRE in both this field and curKeyColNum when the
        /// whole-board button is selected.
        /// </summary>
        public byte curKeyRowNum;
        public byte curKeyColNum;
        #endregion

        #region 单例
        private static MixEnterViewModel _Instance;
        /// <summary>
        /// Created on first read. The setter can replace it, and the public constructor allows
        /// other instances. IsCustomRGB and CustomColor read Instance.curKey, not this object's own
        /// field.
        /// </summary>
        public static MixEnterViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MixEnterViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        #endregion 单例

        public MixEnterViewModel()
        {
            // All three commands are built here, so they exist before the view binds to them.
            KeyCmd = new RelayCommand(new Action<object>(KeyCmd_Execute));
            RecUpDown = new RelayCommand(new Action<object>(RecUpDown_Execute));
            KeyUpDown = new RelayCommand(new Action<object>(KeyUpDown_Execute));
        }

        #region 命令
        private RelayCommand _RecUpDown;
        public RelayCommand RecUpDown { get => _RecUpDown; set => _RecUpDown = value; }

		// 显示在按键上方的字母
		public void RecUpDown_Execute(object parameter)
        {
            // The tip is only toggled while the whole-board mode flag is on. The text "ClStation"
            // shows it; any other parameter hides it.
            if (NavigationViewModel.Instance.MixEnterEntire == true)
            {
                if (parameter.ToString() == "ClStation")
                {
                    IsEntireTipShow = true;
                }
                else
                {
                    IsEntireTipShow = false;
                }
            }
        }


        private RelayCommand _KeyUpDown;
        public RelayCommand KeyUpDown { get => _KeyUpDown; set => _KeyUpDown = value; }

		// 控制按键上方的字母
		public void KeyUpDown_Execute(object parameter)
        {
            // A non-null hook on the custom-programming view model means key presses are being
            // recorded into a program rather than just shown.
            Hook hook = null;
            if (ME_CustomViewModel.Instance.hook != null)
            {
                hook = ME_CustomViewModel.Instance.hook;
            }
            // The parameter is comma-separated: "state,row,col" when recording, or a first item
            // compared with "ClStation" otherwise. For example, "1,2,3" records state 1 at row 2,
            // column 3.
            string[] sArray = parameter.ToString().Split(',');

            if (hook != null)
            {
                // Convert.ToByte throws on text that is not a number from 0 to 255, and the
                // indexing throws if fewer than three items were sent.
                byte state = Convert.ToByte(sArray[0]);
                byte row = Convert.ToByte(sArray[1]);
                byte col = Convert.ToByte(sArray[2]);
                // Fills the record at the FIFO's write slot: type 0, the delay taken from the
                // program timer, then the key state and position.
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = (ushort)hook.progTim.GetDelay();
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;

                // Advances the write slot and wraps it at MAX_PROG_STEP, so with 100 steps, slot
                // 99 becomes 0.
                hook.clickKeyboardFIFO.writeAddr++;
                hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
            else
            {
                // With no recording under way, the tip on the key is only driven while the
                // custom-programming sub-page is shown.
                if (CurPage == new Uri("Keyboard/Mix64/ME_Custom.xaml", UriKind.Relative))
                {
                    if (sArray[0] == "ClStation")
                    {
                        ME_CustomViewModel.Instance.IsTipShow = true;
                    }
                    else
                    {
                        ME_CustomViewModel.Instance.IsTipShow = false;
                    }
                }
            }
        }

        /// <summary>
        /// Reads and writes the device configuration directly. A changed value bumps newTaskID, and
        /// an equal value changes nothing. No property-change event is raised.
        /// </summary>
        public UInt16 MixEnterArgbSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.meArgbSpeed;
            }
            set
            {
                if (NavigationViewModel.Instance.devCfg.meArgbSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meArgbSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        /// <summary>
        /// Same pattern as MixEnterArgbSpeed: a change to meSpreadSpeed bumps newTaskID.
        /// </summary>
        public UInt16 MixEnterSpreadSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.meSpreadSpeed;
            }
            set
            {
                if (NavigationViewModel.Instance.devCfg.meSpreadSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meSpreadSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        private Thickness _SelectorLocation;
        /// <summary>
        /// Margin used to place the selector indicator; each set raises a change notification even
        /// when the value is equal.
        /// </summary>
        public Thickness SelectorLocation
        {
            get => _SelectorLocation;
            set
            {
                _SelectorLocation = value;
                OnPropertyChanged("SelectorLocation");
            }
        }
        /// <summary>
        /// Starts hidden, so no selector shows until a key is clicked.
        /// </summary>
        private Visibility _SelectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get => _SelectorVisible;
            set
            {
                _SelectorVisible = value;
                OnPropertyChanged("SelectorVisible");
            }
        }

        /// <summary>
        /// Converts curKey's bool to 0 or 1 for the device record. On set, any nonzero byte becomes
        /// true, so 2 also turns custom colour on. curKey must be set before either accessor runs.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return Convert.ToByte(Instance.curKey.IsCustomRGB);
            }
            set
            {
                Instance.curKey.IsCustomRGB = Convert.ToBoolean(value);
            }
        }

        /// <summary>
        /// Hands out and stores curKey's own brush object; it requires curKey to be set.
        /// </summary>
        public SolidColorBrush CustomColor
        {
            get 
            {
                return Instance.curKey.CustomColor;
            }
            set 
            { 
                Instance.curKey.CustomColor = value; 
            } 
        }

        /// <summary>
        /// True while the whole-board button is the selected key, set in KeyCmd_Execute.
        /// </summary>
        private bool _IsEntireSelected;
        public bool IsEntireSelected
        {
            get => _IsEntireSelected;
            set 
            { 
                _IsEntireSelected = value; 
                OnPropertyChanged("IsEntireSelected");
            }
        }

        private bool _IsEntireTipShow;
        public bool IsEntireTipShow
        {
            get => _IsEntireTipShow;
            set
            {
                _IsEntireTipShow = value;
                OnPropertyChanged("IsEntireTipShow");
            }
        }

		/// <summary>
		/// Two fixed spots for the Fn and Alt keys. FnMargin and AltMargin hand them out in crossed
		/// order depending on FnAltSwap, so the two keys trade places when the flag is true.
		/// Neither property raises a change notification.
		/// </summary>
		private Thickness _FnMargin = new Thickness(481, 182, 0, 0);
		private Thickness _AltMargin = new Thickness(528, 182, 0, 0);
        public Thickness FnMargin { get {
				if (NavigationViewModel.Instance.FnAltSwap == true) {
					return _FnMargin;
				}
				else {
					return _AltMargin;
				}
			}
		}

		public Thickness AltMargin { get {
				if (NavigationViewModel.Instance.FnAltSwap == true) {
					return _AltMargin;
				}
				else {
					return _FnMargin;
				}
			}
		}

		#endregion 命令

		// 加载这页
		public override void LoadedCmd_Execute(object parameter)
        {
            // A fresh array on each load drops buttons from any earlier load.
            meb = new MixEnterButton[14, 5];

            //找出六十键的控件
            foreach (MixEnterButton element in (parameter as Grid).Children)
            {
                if (element.IsEntireButton == false)
                {
                    // A ColNum of 14 or more, or a RowNum of 5 or more, throws here.
                    meb[element.ColNum, element.RowNum] = element;
                }
                else
                {
                    enb = element;
                }
            }


            // 设备有已存储的设定则加载
            if (NavigationViewModel.Instance.mixEnter is not null)
            {
                // Without stored settings the buttons keep the look they were created with.
                AllKeysReload();
            }

            // Runs the OPEN branch of PageCmd_Execute, which enables the page.
            PageCmd.Execute("OPEN");
        }

		// 退出这页
		public override void UnloadedCmd_Execute(object parameter)
        {
            //清除按键选中的状态
            if (this.curKey is not null)
            {
                // The key is deselected, but curKey keeps pointing at it.
                this.curKey.IsSelected = false;
            }

            //清除子界面的跳转
            if (this.CurPage != null)
            {
                this.CurPage = null;
            }

            //隐藏选择指示器
            if (this.SelectorVisible == Visibility.Visible)
            {
                this.SelectorVisible = Visibility.Hidden;
            }

            // Relies on meb from LoadedCmd_Execute; it walks the 14 by 5 grid.
            ProgFlagClear();
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        //六十四键页面命令
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "lock" and "LOCK" match. An unknown name throws
            // ArgumentException, and a non-string parameter fails the cast.
            MixEnterPageCmd mixEnterPageCmd = (MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd), (string)parameter, true);

            // 关闭界面
            if (mixEnterPageCmd == MixEnterPageCmd.CLOSE)
            {
            }
            // 开启界面, 进入按键选择状态
            else if (mixEnterPageCmd == MixEnterPageCmd.OPEN)
            {
                IsEnabled = true;
            }
            // 锁定所选按键
            else if (mixEnterPageCmd == MixEnterPageCmd.LOCK)
            {
                // Works on the stored curKey position. When the whole board is selected, nothing
                // is locked.
                KeyLock(curKeyColNum, curKeyRowNum);
                // Calls back into this method to close the selector after the lock or reset packet is queued.
                PageCmd.Execute("SELECTOR_RETURN");
            }
            //按键指示器返回
            else if (mixEnterPageCmd == MixEnterPageCmd.SELECTOR_RETURN)
            {
                // Hides the indicator and deselects the key. The key's bindings and curKey stay as
                // they are.
                SelectorReturn();

                if (this.curKey is not null)
                {
                    this.curKey.IsSelected = false;

                }
            }
            // 重置所选按键
            else if (mixEnterPageCmd == MixEnterPageCmd.RESET)
            {
                // Resets the stored position, then closes the selector the same way LOCK does.
                KeyReset(curKeyColNum, curKeyRowNum);
                PageCmd.Execute("SELECTOR_RETURN");
            }
            //转到单键类型设定
            else if (mixEnterPageCmd == MixEnterPageCmd.SINGLE)
            {
                // Opens the single-key sub-page and hides the selector. The key stays current for
                // that page to edit.
                this.CurPage = new Uri("Keyboard/Mix64/ME_Single.xaml", UriKind.Relative);
                SelectorReturn();
            }
            //转到区域类型设定
            else if (mixEnterPageCmd == MixEnterPageCmd.AREA)
            {
                // Same as SINGLE, but opens the area sub-page.
                this.CurPage = new Uri("Keyboard/Mix64/ME_Area.xaml", UriKind.Relative);
                SelectorReturn();
            }
            // 设置光波等动态光效切换到对应的页面并保存
            else if (mixEnterPageCmd == MixEnterPageCmd.LAZER || mixEnterPageCmd == MixEnterPageCmd.RIPPLE)
            {
                // Stores and sends the chosen dynamic effect for the current key or for the whole
                // board.
                if (mixEnterPageCmd == MixEnterPageCmd.LAZER)
                {
                    ME_Save(ME_MODE.LAZER);
                }
                else
                {
                    ME_Save(ME_MODE.RIPPLE);
                }

                if (Instance.curKey is not null)
                {
                    Instance.curKey.IsSelected = false;
                    // Redraws from the stored record. With the whole board selected, both
                    // positions are MIX_ENTIRE, so ReloadKey updates enb.
                    Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                }
                SelectorReturn();
            }
            // 转到自定义编程界面
            else if (mixEnterPageCmd == MixEnterPageCmd.PROG)
            {
                // Opens the custom-programming sub-page, where KeyUpDown_Execute records key
                // presses while a hook exists.
                this.CurPage = new Uri("Keyboard/Mix64/ME_Custom.xaml", UriKind.Relative);
                SelectorReturn();
            }
            // 子页面关闭
            else if (mixEnterPageCmd == MixEnterPageCmd.SUB_CLOSE_OVER)
            {
                // Runs the same cleanup as leaving the page: deselect, clear the sub-page, hide
                // the selector, and clear the program flags.
                UnloadedCmd_Execute(null);
            }
            // 导出按键数据
            else if (mixEnterPageCmd == MixEnterPageCmd.EXPORT)
            {
                // Offers .bin files first, with a fallback that shows all files.
                SaveFileDialog dlg = new SaveFileDialog
                {
                    Filter = "二进制文件 (*.bin)|*.bin|所有格式 (*.*)|*.*" // Filter files by extension
                };

                // 弹出保存界面
                bool? result = dlg.ShowDialog();

                if (result == true)
                {
                    // Writes the ME_M1 memory image to the chosen file; a cancelled dialog writes
                    // nothing.
                    NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.ME_M1, true, dlg.FileName);
                }
            }
            // 导入按键数据
            else if (mixEnterPageCmd == MixEnterPageCmd.IMPORT)
            {
                // Lowered before the dialog opens. Each path below that queues no packet raises it
                // again, but only while it is below zero. When a device is connected and the
                // import succeeds, it stays lowered.
                MainWindowViewModel.Instance.EnabledLevel--;
                OpenFileDialog dlg = new OpenFileDialog
                {
                    Filter = "二进制文件 (*.bin)|*.bin|所有格式 (*.*)|*.*" // Filter files by extension
                };


                // Show open file dialog box   
                bool? result = dlg.ShowDialog();

                // Process open file dialog box results   
                if (result == true)
                {
                    // Open document   
                    if (NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.ME_M1, dlg.FileName) == false)
                    {
                        // A failed load leaves the keys as they were; no reload and no packet.
                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            MainWindowViewModel.Instance.EnabledLevel++;
                        }
                        return;
                    }

                    // MemToBinFile is called on ME_M1 with false and no file name. AllKeysReload
                    // then redraws every key and the whole-board button from the imported data.
                    NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.ME_M1, false, null);
                    AllKeysReload();
                    if (NavigationViewModel.Instance.conn_index != -1)
                    {
                        // Queues the CHANGE_OVER packet, since the device memory no longer matches
                        // the imported data.
                        ConfirmOverwritten();
                    }
                    else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    {
                        MainWindowViewModel.Instance.EnabledLevel++;
                    }
                }
                else
                {
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    {
                        MainWindowViewModel.Instance.EnabledLevel++;
                    }
                }
            }
            // 子页面关闭
            else if (mixEnterPageCmd == MixEnterPageCmd.SUB_CLOSE)
            {
            }
        }


        private RelayCommand _KeyCmd;
        public RelayCommand KeyCmd { get => _KeyCmd; set => _KeyCmd = value; }

        //控制当前选中的按键
        public void KeyCmd_Execute(object parameter)
        {
            // Only buttons in the Common style can be selected; clicks on other styles change nothing.
            if ((parameter as MixEnterButton).CurStyle == MixEnterButtonStyle.Common)
            {
                // 重置选中按键的自定义颜色绑定
                if (curKey is not null)
                {
                    // Before switching keys, the previous key's IsCustomRGB and CustomColor
                    // bindings are cleared. The values they held are written back as local values,
                    // so that key keeps its look but stops following later edits.
                    bool isCustomRGB = curKey.IsCustomRGB;
                    SolidColorBrush customColor = curKey.CustomColor;

                    BindingOperations.ClearBinding(curKey, MixEnterButton.IsCustomRGBProperty);
                    curKey.IsCustomRGB = isCustomRGB;

                    BindingOperations.ClearBinding(curKey, MixEnterButton.CustomColorProperty);
                    curKey.CustomColor = customColor;
                }

                // The parameter must be a MixEnterButton. The Common-style test above already
                // dereferenced it, so another type would have thrown there.
                curKey = parameter as MixEnterButton;

                if (curKey.IsEntireButton == true)
                {
                    // MIX_ENTIRE in both position fields is the marker that ReloadKey, KeyLock,
                    // KeyReset and SendMEData read as the whole board.
                    curKeyRowNum = Constants.MIX_ENTIRE;
                    curKeyColNum = Constants.MIX_ENTIRE;
                    IsEntireSelected = true;
                }
                else
                {
                    this.curKeyRowNum = curKey.RowNum;
                    this.curKeyColNum = curKey.ColNum;
                    IsEntireSelected = false;
                }

                // Only shows the indicator; SelectorLocation is not changed here.
                this.SelectorShow();
            }
        }

        //显示按键指示器
        private void SelectorShow()
        {
            // Sets the property only on change, so no extra notification fires.
            if (this.SelectorVisible != Visibility.Visible)
            {
                this.SelectorVisible = Visibility.Visible;
            }
        }
        //隐藏按键指示器
        private void SelectorReturn()
        {
            if (this.SelectorVisible == Visibility.Visible)
            {
                this.SelectorVisible = Visibility.Hidden;
            }
        }

        // 按键的按下标志清零
        public void KeyDownClear()
        {
            // Clears IsKeyDown on each grid button that exists; enb is not touched.
            for (int col = 0; col < 14; col++)
            {
                for (int row = 0; row < 5; row++)
                {
                    if (meb[col, row] is not null)
                    {
                        meb[col, row].IsKeyDown = false;
                    }
                }
            }
        }

        //刷新按键
        private void AllKeysReload()
        {
            // Redraws all 70 grid positions, skipping empty cells inside ReloadKey, then the
            // whole-board button.
            for (int col = 0; col < 14; col++)
            {
                for (int row = 0; row < 5; row++)
                {
                    ReloadKey(col, row);
                }
            }

            ReloadKey(Constants.MIX_ENTIRE, Constants.MIX_ENTIRE);
        }


        public void ReloadKey(int curCol, int curRow)
        {
            // The whole-board branch is taken only when both arguments are MIX_ENTIRE. Nothing
            // happens if enb or the stored settings are missing.
            if (curCol == Constants.MIX_ENTIRE && curRow == Constants.MIX_ENTIRE)
            {
                if (this.enb is not null && NavigationViewModel.Instance.mixEnter is not null)
                {
                    // Only 1 and 0 are mapped. Any other stored value leaves the button's flag as
                    // it was.
                    if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 1)
                    {
                        this.enb.IsCustomRGB = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 0)
                    {
                        this.enb.IsCustomRGB = false;
                    }
                    // Builds a new brush from the stored bytes; for example, r=255, g=0, b=255
                    // gives Color.FromRgb(255, 0, 255).
                    this.enb.CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.entireR, NavigationViewModel.Instance.mixEnter.entireG, NavigationViewModel.Instance.mixEnter.entireB));
                    this.enb.Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.entireMode; //修改按键模式
                }
            }
            else if (this.meb[curCol, curRow] is not null && NavigationViewModel.Instance.mixEnter is not null)
            {
                // Needs both a button at this cell and stored settings. The locked byte maps 1 to
                // true and 0 to false, and other values leave IsLocked unchanged.
                if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 1)
                {
                    this.meb[curCol, curRow].IsLocked = true;
                }
                else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 0)
                {
                    this.meb[curCol, curRow].IsLocked = false;
                }

                if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 1)
                {
                    this.meb[curCol, curRow].IsCustomRGB = true;
                }
                else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 0)
                {
                    this.meb[curCol, curRow].IsCustomRGB = false;
                }

                this.meb[curCol, curRow].CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b));
                // The stored mode byte is cast straight to the button's ME_MODE, so it must be one
                // of that enum's values to match a defined mode.
                this.meb[curCol, curRow].Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode; //修改按键模式
            }
        }

        //锁定选定按键
        private void KeyLock(byte _curKeyColNum, byte _curKeyRowNum)
        {
            // conn_index of -1 means no device is connected; the lock is then not applied at all,
            // not even locally. Nor is it with the whole board (MIX_ENTIRE) selected.
            if (NavigationViewModel.Instance.conn_index != -1 && (_curKeyColNum != Constants.MIX_ENTIRE || _curKeyRowNum != Constants.MIX_ENTIRE))
            {
                // Lowered only when a lock packet is actually about to be queued.
                MainWindowViewModel.Instance.EnabledLevel--;

                // Toggles the stored flag between 1 and 0 and mirrors it on the button. A value
                // other than 0 or 1 is left alone, but it is still sent in byte 7 below.
                if (NavigationViewModel.Instance.mixEnter.key[_curKeyColNum, _curKeyRowNum].locked == 1)
                {
                    NavigationViewModel.Instance.mixEnter.key[_curKeyColNum, _curKeyRowNum].locked = 0;

                    meb[_curKeyColNum, _curKeyRowNum].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.mixEnter.key[_curKeyColNum, _curKeyRowNum].locked == 0)
                {
                    NavigationViewModel.Instance.mixEnter.key[_curKeyColNum, _curKeyRowNum].locked = 1;

                    meb[_curKeyColNum, _curKeyRowNum].IsLocked = true;
                }

                // Lock packet: byte 0 MASTER_PROC, byte 1 ME, byte 2 PROG_SINGE_SET, bytes 5 and 6
                // column and row, and byte 7 the new locked value.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.ME;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)PROG_CMD.PROG_SINGE_SET;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = _curKeyColNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = _curKeyRowNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[_curKeyColNum, _curKeyRowNum].locked;

                // Moves to the next of the 512 slots and wraps, so slot 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        //重置选定按键
        private void KeyReset(byte _curKeyColNum, byte _curKeyRowNum)
        {
            // With no connection nothing is reset, not even the stored record.
            if (NavigationViewModel.Instance.conn_index == -1) return;
            MainWindowViewModel.Instance.EnabledLevel--;

            // Whole board: mode 1, custom colour off, colour 255, 0, 255. A single key gets the
            // same values, plus an unlocked state and an empty ME_Custom program whose rollDelay
            // is 200.
            if (_curKeyColNum == Constants.MIX_ENTIRE && _curKeyRowNum == Constants.MIX_ENTIRE)
            {
                NavigationViewModel.Instance.mixEnter.entireMode = 1;
                NavigationViewModel.Instance.mixEnter.entireCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.entireR = 255;
                NavigationViewModel.Instance.mixEnter.entireG = 0;
                NavigationViewModel.Instance.mixEnter.entireB = 255;
            }
            else
            {
                NavigationViewModel.Instance.mixEnter.key[_curKeyColNum, _curKeyRowNum].mode = 1;
                NavigationViewModel.Instance.mixEnter.key[_curKeyColNum, _curKeyRowNum].locked = 0;
                NavigationViewModel.Instance.mixEnter.key[_curKeyColNum, _curKeyRowNum].isCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.key[_curKeyColNum, _curKeyRowNum].r = 255;
                NavigationViewModel.Instance.mixEnter.key[_curKeyColNum, _curKeyRowNum].g = 0;
                NavigationViewModel.Instance.mixEnter.key[_curKeyColNum, _curKeyRowNum].b = 255;
                NavigationViewModel.Instance.mixEnter.key[_curKeyColNum, _curKeyRowNum].custom = new ME_Custom();
                NavigationViewModel.Instance.mixEnter.key[_curKeyColNum, _curKeyRowNum].custom.rollDelay = 200; //光波滚动速度
            }

            // Counted after the reset, so the total sent in bytes 3 and 4 no longer includes this
            // key's program steps. For example, 300 is sent as byte 3 = 44 and byte 4 = 1.
            UInt16 allStep = GetAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(allStep);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.ME;
            // Reset packet: bytes 0 to 2 give the command, and bytes 5 and 6 give the column and
            // row, or MIX_ENTIRE for both.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)PROG_CMD.PROG_SINGE_RESET;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = _curKeyColNum;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = _curKeyRowNum;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            // Redraws the button from the values just stored.
            ReloadKey(_curKeyColNum, _curKeyRowNum);
        }

        // 获取所有按键编程的总个数
        public UInt16 GetAllStep()
        {
            // Adds up custom.step only for keys whose mode is CUSTOM; those keys must have a
            // non-null custom. The total is kept in 16 bits and is also stored in
            // mixEnter.allStep.
            UInt16 all_step = 0;
            for (int row = 0; row < 5; row++)
            {
                for (int col = 0; col < 14; col++)
                {
                    if (NavigationViewModel.Instance.mixEnter.key[col, row].mode == (byte)ME_MODE.CUSTOM)
                    {
                        all_step += NavigationViewModel.Instance.mixEnter.key[col, row].custom.step;
                    }
                }
            }
            NavigationViewModel.Instance.mixEnter.allStep = all_step;
            return all_step;
        }

        // 编程标识初始化
        public void ProgFlagClear()
        {
            // Hides the program marker on every grid button that exists; empty cells are skipped.
            for (int col = 0; col < 14; col++)
            {
                for (int row = 0; row < 5; row++)
                {
                    if (meb[col, row] is not null)
                    {
                        meb[col, row].ProgFlagVisible = false;
                    }
                }
            }
        }
        // 显示编程标识
        public void ProgFlagInit(ME_Custom mecKey)
        {
            // Marks each key used by the first step entries of the program. Earlier markers stay
            // set, so ProgFlagClear is what removes them. A position outside the 14 by 5 grid
            // throws.
            for (int i = 0; i < mecKey.step; i++)
            {
                UInt32 col = mecKey.col[i];
                UInt32 row = mecKey.row[i];
                if (meb[col, row] is not null)
                {
                    meb[col, row].ProgFlagVisible = true;
                }
            }
        }

        /// <summary>
        /// The parameters list row before column, but the packet carries the column in byte 5 and
        /// the row in byte 6. No connection check is made here; conn_index must already point at a
        /// device, as ME_Save ensures.
        /// </summary>
        public void SendMEData(ME_MODE mode, byte phy_row, byte phy_col, PROG_CMD prog_cmd, byte is_custom_rgb, byte r, byte g, byte b)
        {
            // Also refreshes mixEnter.allStep as a side effect. Bytes 3 and 4 carry the total, low
            // byte first.
            UInt16 allStep = Instance.GetAllStep();

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.ME;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);

            // Bytes 5 and 6 carry the key position, or MIX_ENTIRE,MIX_ENTIRE for the whole board.
            // Byte 7 is read from the key array only for a real key; for the whole board it is 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            if (phy_col != Constants.MIX_ENTIRE || phy_row != Constants.MIX_ENTIRE)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked;
            }
            else
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 0;
            }

            // Bytes 8 to 12 carry the mode, the custom-colour flag and the red, green and blue
            // values.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = is_custom_rgb;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = r;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = g;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = b;

            // Moves to the next of the 512 slots and wraps, so slot 511 becomes 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        //保存六十八键有颜色编辑的按键
        public void ME_Save(ME_MODE mode)
        {
            // With no device connected, nothing is stored or sent.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                // The choice follows the navigation view model's whole-board flag, not
                // IsEntireSelected. IsCustomRGB and CustomColor are read from curKey in both
                // branches.
                if (NavigationViewModel.Instance.MixEnterEntire == true)
                {
                    NavigationViewModel.Instance.mixEnter.entireMode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.entireCustomRGB = IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.entireR = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.entireG = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.entireB = CustomColor.Color.B;
                }
                else
                {
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].mode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].isCustomRGB = IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].r = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].g = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].b = CustomColor.Color.B;
                }

                // In whole-board mode the current row and column are MIX_ENTIRE after the
                // whole-board button is picked, which SendMEData sends as the whole-board marker.
                SendMEData(mode, Instance.curKeyRowNum, Instance.curKeyColNum, PROG_CMD.PROG_SINGE_SET, IsCustomRGB, CustomColor.Color.R, CustomColor.Color.G, CustomColor.Color.B);
            }
        }

        // 确定下裁剪, 更新按键
        private void ConfirmOverwritten()
        {
            // Carries only bytes 0 to 2 with CHANGE_OVER. It is called after a successful import
            // with a device connected, so conn_index is valid here.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.ME;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)PROG_CMD.CHANGE_OVER;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
    }
}
