/*
 * Edits one layer-key entry, the one chosen by FullKeyProgViewModel.cur_layer_key_index, by
 * capturing a physical key press. OPEN takes that entry from NavigationViewModel.layer_key into
 * curKeyLayerKey and calls HOOK_OP_CMD on the connected device. It also starts a polling thread
 * once and creates a keyboard Hook. The thread drains the hook's two ring buffers. Each accepted
 * key press becomes the entry's row and column, and its highlight in FullKeyProgViewModel.pkb is
 * set through the dispatcher. SAVE and CLOSE drop the hook; SAVE also stores the entry, clears the
 * same key from the other active slots, and queues a packet describing all four slots.
 */
using Microsoft.Win32;
using System;
using System.CodeDom;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.U98
{
    #region keyLayerViewModel
    public class KeyLayerViewModel : Helpers.ViewModelBase
    {

        #region 成员变量

        /// <summary>
        /// Created on OPEN and cleared and set to null by SAVE, CLOSE and unload; the polling
        /// thread rereads it each pass, so a null value leaves that thread idle.
        /// </summary>
        public Hook hook;               //HOOK处理类
        /// <summary>
        /// The layer_key entry being edited, taken from NavigationViewModel.layer_key on OPEN and
        /// assigned back to its slot only on SAVE.
        /// </summary>
        private layer_key_t curKeyLayerKey;  //处理复合键的定义
        /// <summary>
        /// Created by KeyLayerHookInit on the first OPEN and reused by later OPENs, which only
        /// initialize while this is null.
        /// </summary>
        private Thread _hookThread;          //hook处理线程
        //用来挂起和关闭跨线程
        private ManualResetEvent _waitHandle;
        /// <summary>
        /// Both key handlers return early while this is true; it is changed through IsHookStop.
        /// </summary>
        private bool _isHookStop;
        public bool IsHookStop
        {
            get
            {
                return _isHookStop;
            }
            set
            {
                _isHookStop = value;
            }
        }
        /// <summary>
        /// Name of the captured key, looked up from KeyList.keyStr by row and column; it is set
        /// from the polling thread as well as the UI thread.
        /// </summary>
        private string _desContent;
        public string DesContent
        {
            get
            {
                return _desContent;
            }
            set
            {
                _desContent = value;
                this.RaisePropertyChanged("DesContent");
            }
        }

        /// <summary>
        /// Created on first read if nothing has been assigned through the setter.
        /// </summary>
        private static KeyLayerViewModel _instance;
        public static KeyLayerViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new KeyLayerViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        public KeyLayerViewModel()
        {

        }
        #endregion

        #region 感应界面属性
        /// <summary>
        /// Maps the byte flag is_actived to a bool: any nonzero value reads as true, and writing
        /// stores exactly 1 or 0, which is the value DataProceesForSave compares against.
        /// </summary>
        public bool IsActiced
        {
            get
            {
                if (curKeyLayerKey.is_actived == 0)
                    return false;
                else
                    return true;
            }
            set
            {
                if (value)
                    curKeyLayerKey.is_actived = 1;
                else
                    curKeyLayerKey.is_actived = 0;
                this.RaisePropertyChanged("IsActiced");
            }
        }

        /// <summary>
        /// Same byte-to-bool mapping for is_up_trig, which SAVE sends as the fourth byte of each
        /// slot.
        /// </summary>
        public bool IsKeyUpTrig
        {
            get
            {
                if (curKeyLayerKey.is_up_trig == 0)
                    return false;
                else
                    return true;
            }
            set
            {
                if (value)
                    curKeyLayerKey.is_up_trig = 1;
                else
                    curKeyLayerKey.is_up_trig = 0;
                this.RaisePropertyChanged("IsKeyUpTrig");
            }
        }
        #endregion

        #region 界面按键Command命令
        //页面加载
        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load runs the OPEN branch of PageCmd_Execute, passing the command as a string.
            this.PageCmd.Execute("OPEN");
        }

        //页面卸载
        public override void UnloadedCmd_Execute(object parameter)
        {
            // The hook is dropped first so the polling thread finds null and stops handing
            // captured keys to the handlers.
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }

            // Runs only when a connection is selected and its device object exists; HOOK_ED_CMD
            // pairs with the HOOK_OP_CMD sent on OPEN.
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }


            // Releases the key-down highlights set through pkb while capturing.
            FullKeyProgViewModel.Instance.KeyDownClear();
        }

        //页面状态
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" selects OPEN; a string naming no member throws, and
            // a parameter that is not a string fails the cast.
            KeyLayerPageCmd layerCmd = (KeyLayerPageCmd)Enum.Parse(typeof(KeyLayerPageCmd), (string)parameter, true);

            switch (layerCmd)
            {
                case KeyLayerPageCmd.OPEN:

                    //初始化界面
                    curKeyLayerKey = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];
                    
                    // Both checkbox properties read curKeyLayerKey, so they are re-raised after it
                    // has been loaded from layer_key at cur_layer_key_index.
                    this.RaisePropertyChanged("IsActiced");
                    this.RaisePropertyChanged("IsKeyUpTrig");
                    // Shows the stored key's name before any new key is pressed.
                    DesContent = KeyList.keyStr[curKeyLayerKey.row, curKeyLayerKey.col].ToString();

                    //通知驱动
                    if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }

                    //线程
                    if (_hookThread == null)
                        KeyLayerHookInit();
                    // A new Hook is made on every OPEN; the thread picks it up on its next pass
                    // because it reads this field anew each time.
                    hook = new Hook(HookMode.KB);
                    // A ManualResetEvent stays signaled once set, and nothing here resets it, so
                    // from the first OPEN the thread loops continuously, sleeping 1 ms per pass.
                    _waitHandle.Set();

                    this.IsEnabled = true;
                    break;

                case KeyLayerPageCmd.SAVE:
                    // The hook is released before storing, so later passes of the thread read no
                    // new keys into curKeyLayerKey.
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }

                    DataProceesForSave();       //处理系统重置数据
                    break;

                case KeyLayerPageCmd.CLOSE:
                    // Unlike SAVE, CLOSE leaves layer_key and the device send buffer untouched.
                    this.IsEnabled = false;

                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    break;
            }
        }
        #endregion

        #region 系统hook按键事件处理
        /// <summary>
        /// Handles one keyboard message from hookFIFO: wParam is the message id, and the low byte
        /// of hwnd indexes KeyList.VK_TO_INDEX, whose two columns give row and column.
        /// </summary>
        private void KeyOneKeyHook(int wParam, int hwnd)
        {
            if (!IsActiced)
                return;

            if (IsHookStop)
                return;

            // Key-down and system-key-down both count as a press, so keys pressed together with
            // Alt are captured too.
            if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)    //键盘按下
            {
                byte downRow;
                // Masking with 0xff keeps the index within 0..255; for example, 0x141 reads the
                // entry for 0x41.
                downRow = KeyList.VK_TO_INDEX[hwnd & 0xff, 0];
                byte downCol;
                downCol = KeyList.VK_TO_INDEX[hwnd & 0xff, 1];

                // EnterDetected receives the full hwnd and may adjust the row and column, which is
                // why they are passed by ref.
                KeyList.EnterDetected(hwnd, ref downRow, ref downCol);

                // Only keys that IsPhyKey accepts become the layer key; others are ignored.
                if (KeyList.IsPhyKey(downRow, downCol))
                {
                    
                    // This runs on the polling thread, so the entry and DesContent change off the
                    // UI thread; only the pkb highlight is marshalled.
                    curKeyLayerKey.row = downRow;
                    curKeyLayerKey.col = downCol;
                    DesContent = KeyList.keyStr[curKeyLayerKey.row, curKeyLayerKey.col].ToString();

                    // Invoke blocks the polling thread until the UI thread has set the flag.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[downRow, downCol].IsKeyDown = true;
                    });
                }
            }
            else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)  //键盘弹起
            {
                // A release only clears the highlight; the entry keeps the key chosen at press
                // time.
                byte upRow;
                upRow = KeyList.VK_TO_INDEX[hwnd & 0xff, 0];
                byte upCol;
                upCol = KeyList.VK_TO_INDEX[hwnd & 0xff, 1];

                KeyList.EnterDetected(hwnd, ref upRow, ref upCol);

                if (KeyList.IsPhyKey(upRow, upCol))
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[upRow, upCol].IsKeyDown = false;
                    });
                }
            }
        }
        #endregion

        #region 键盘catch处理
        //处理映射模式
        private void kbKeyClick_Mapping(byte state, byte row, byte col)
        {
            // Entries from clickKeyboardFIFO already carry row and column, so no virtual-key
            // lookup is done; state 0x01 is a press and any other value is a release.
            byte _row = row;
            byte _col = col;

            if (!IsActiced)
                return;

            if (IsHookStop)
                return;

            if (state == 0x01)  //键盘按下
            {
                if (KeyList.IsPhyKey(_row, _col))
                {
                    curKeyLayerKey.row = _row;
                    curKeyLayerKey.col = _col;
                    DesContent = KeyList.keyStr[curKeyLayerKey.row, curKeyLayerKey.col].ToString();
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[_row, _col].IsKeyDown = true;
                    });
                }
            }
            else
            {
                if (KeyList.IsPhyKey(_row, _col))
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[_row, _col].IsKeyDown = false;
                    });
                }
            }
        }
        #endregion

        #region 数据处理
        //感应线程初始化
        private void KeyLayerHookInit()
        {
            // The event starts unsignaled, so the new thread blocks until OPEN calls Set right
            // after this returns; the thread runs at below-normal priority.
            _waitHandle = new ManualResetEvent(false);
            _hookThread = new Thread(KeyLayerHookThread)
            {
                Priority = ThreadPriority.BelowNormal
            };
            _hookThread.Start();
        }

        //数据保存处理
        private void DataProceesForSave()
        {
            // With no connection selected (conn_index of -1), nothing is stored or sent, not even
            // into layer_key.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                // When the edited entry is active, any other slot that is active on the same row
                // and column is switched off and zeroed; for example, saving slot 1 with key (2,3)
                // clears slot 3 if it also holds (2,3).
                if (curKeyLayerKey.is_actived == 1)
                {
                    //如果其他组合键有设置过此按键复合定义，清空之前定义
                    for (int i = 0; i < 4; i++)
                    {
                        if (i != FullKeyProgViewModel.Instance.cur_layer_key_index)
                        {
                            if (NavigationViewModel.Instance.layer_key[i].is_actived == 1 && NavigationViewModel.Instance.layer_key[i].row == curKeyLayerKey.row && NavigationViewModel.Instance.layer_key[i].col == curKeyLayerKey.col)
                            {
                                NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                                NavigationViewModel.Instance.layer_key[i].row = 0;
                                NavigationViewModel.Instance.layer_key[i].col = 0;
                            }
                        }
                    }
                }

                //APP保存
                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = curKeyLayerKey;
                //更新所有按键
                FullKeyProgViewModel.Instance.RaisePropertyChanged("AllStep");

                //发送数据
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                // Packet in the current send-buffer row: bytes 0 and 1 hold the fixed header 0x08,
                // 0x0C. Then each of the four slots takes four bytes (active flag, row, column,
                // up-trigger) starting at 2 + i*4, so slot 3 fills bytes 14 to 17.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0C;

                for (int i = 0; i < 4; i++)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_actived;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + i * 4] = NavigationViewModel.Instance.layer_key[i].row;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + i * 4] = NavigationViewModel.Instance.layer_key[i].col;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_up_trig;

                }

                // writeAddr moves only after the row is filled, and wraps at 512, so the send
                // buffer is used as a 512-row ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion

        //感应线程
        private void KeyLayerHookThread()
        {
            // Polling loop that never exits; each pass handles at most one entry from each of the
            // hook's two ring buffers.
            while (true)
            {
                _waitHandle.WaitOne();              //等待
                Hook hook = this.hook;

                // hook is replaced or nulled from the UI thread, so each pass reads it once into a
                // local and checks that.
                if (hook != null)
                {
                    // Equal read and write addresses mean the buffer is empty; readAddr wraps at
                    // hook.MAX_PROG_STEP.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Only type 0 entries are passed to KeyOneKeyHook.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            KeyOneKeyHook(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true) ;
                        }
                        // readAddr advances only after the handler returns, including its
                        // Dispatcher.Invoke wait.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    //click one key mapping
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        // Same pattern for clicked keys: type 0 entries go to kbKeyClick_Mapping,
                        // then readAddr advances and wraps at MAX_PROG_STEP.
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            kbKeyClick_Mapping(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                               hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                               hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true) ;
                        }
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }

                Thread.Sleep(1);
            }
        }
    }
    #endregion
}
