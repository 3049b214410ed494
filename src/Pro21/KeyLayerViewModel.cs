/*
 * Lets the user choose which physical key each of four layer slots uses, either by pressing the
 * key on the keyboard or by clicking it on screen, and then sends all four slots to the connected
 * device. OPEN loads the slot selected by FullKeyProgViewModel.cur_layer_key_index into layerKey,
 * calls HOOK_OP_CMD on the device, creates a Hook and, on first use, starts a worker thread. The
 * thread polls the Hook's two ring buffers and passes key events to hookCaptureKeyboard and clicks
 * to ClickKeyboard. Those handlers light the key on screen and store its physical row and column
 * in layerKey. SAVE writes layerKey back into NavigationViewModel.layer_key and queues one layer
 * packet; CLOSE and unloading drop the hook without saving.
 */
using RenraDex.Helpers;
using System.Windows;
using System;
using System.Threading;
using System.Windows.Input;
using System.Management;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.Web;
using System.Windows.Controls.Primitives;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media.Media3D;

namespace RenraDex.Keyboard.Pro21
{
    public class KeyLayerViewModel : ViewModelBase
    {
        static KeyLayerViewModel instance;

        /// <summary>
        /// Creates the shared instance lazily on first read; the setter lets other code replace it.
        /// </summary>
        public static KeyLayerViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new KeyLayerViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        /// <summary>
        /// 是否停止钩子捕获按键
        /// </summary>
        bool isHookStop;
        /// <summary>
        /// 是否停止钩子捕获按键
        /// </summary>
        public bool IsHookStop
        {
            get { return isHookStop; }
            // Plain flag with no change notification; both capture handlers check it on every
            // event and ignore input while it is true.
            set { isHookStop = value; ; }
        }

        /// <summary>
        /// 输出
        /// </summary>
        string desContent;

        /// <summary>
        /// 钩子
        /// </summary>
        public Hook hook;
        /// <summary>
        /// 输出
        /// </summary>
        public string DesContent
        {
            get { return desContent; }
            set { desContent = value; RaisePropertyChanged("DesContent"); }
        }

        /// <summary>
        /// Working copy of the slot being edited. Captures change it here, and it reaches
        /// NavigationViewModel.layer_key only in SaveLayerJson.
        /// </summary>
        layer_key_t layerKey;

        /// <summary>
        /// Worker created once by InitThread and reused by later OPENs; the null check in OPEN
        /// keeps a second thread from starting.
        /// </summary>
        Thread thr;

        /// <summary>
        /// Starts unsignalled, so the worker blocks until the first OPEN calls Set. Nothing in this
        /// class resets it, so from then on WaitOne returns at once on every pass.
        /// </summary>
        ManualResetEvent autoEvent;

        /// <summary>
        /// Maps the stored byte to a bool: any nonzero value reads as true, and the setter stores 1
        /// or 0. When it is false, key presses and clicks are ignored.
        /// </summary>
        public bool IsActiced
        {
            get { return Convert.ToBoolean(layerKey.is_actived); }
            set { layerKey.is_actived = Convert.ToByte(value); RaisePropertyChanged("IsActiced"); }
        }

        public KeyLayerViewModel()
        {

        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Drops the hook so the worker's next pass finds null and stops consuming events. It then
        /// sends HOOK_ED_CMD to the device if one is connected and clears the keys highlighted on
        /// screen.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                }
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parses the command text case-insensitively, so "open" and "OPEN" both match; text
            // that is not a member of the enum throws.
            KeyLayerPageCmd cmd = (KeyLayerPageCmd)Enum.Parse(typeof(KeyLayerPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case KeyLayerPageCmd.OPEN:
                    layerKey = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];
                    RaisePropertyChanged("IsActiced");

                    // The slot stores physical coordinates; PhyToAppIndex turns them into the
                    // app's grid position so keyStr can supply the name to show.
                    byte column = layerKey.col;
                    byte row = layerKey.row;
                    KeyList.PhyToAppIndex(ref row, ref column);
                    DesContent = KeyList.keyStr[row, column].ToString();

                    if (NavigationViewModel.Instance.conn_index != -1)
                    {
                        if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                    }

                    // The Hook must exist before the event is set; otherwise the released worker
                    // would find a null hook and have nothing to read.
                    if (thr == null)
                        InitThread();
                    hook = new Hook(HookMode.KB);
                    autoEvent.Set();

                    IsEnabled = true;
                    break;
                case KeyLayerPageCmd.SAVE:
                    // Dropping the hook first stops the worker from taking further captures that
                    // could change layerKey while it is being saved.
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    SaveLayerJson();
                    break;
                case KeyLayerPageCmd.CLOSE:
                    // Nothing is written back here, so any key picked since OPEN stays only in
                    // layerKey; the next OPEN reloads the slot from layer_key.
                    IsEnabled = false;
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    break;
            }
        }


        /// <summary>
        /// Handles one keyboard entry from the hook FIFO. wParam values 256 and 260 are treated as
        /// a press, and 257 and 261 as a release.
        /// </summary>
        private void hookCaptureKeyboard(int keyId, int virtualKeyCode)
        {
            if (IsActiced == false)
                return;
            if (IsHookStop == true)
                return;

            if (keyId == 256 || keyId == 260)
            {
                // The virtual key code is masked to its low byte (0–255) before looking up the app
                // row and column. EnterDetected may then adjust them for the Enter key.
                byte r = KeyList.VK_TO_INDEX[virtualKeyCode & 0xff, 0];
                byte c = KeyList.VK_TO_INDEX[virtualKeyCode & 0xff, 1];

                KeyList.EnterDetected(virtualKeyCode, ref r, ref c);

                if (KeyList.IsPhyKey(r, c))
                {
                    DesContent = KeyList.keyStr[r, c].ToString();

                    // The key visuals are UI objects, and this runs on the worker thread, so the
                    // update is marshalled through the dispatcher. Invoke is synchronous, so the
                    // lambda reads r and c before AppToPhyIndex changes them; with an asynchronous
                    // call the captured variables could already be physical indices.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[r, c].IsKeyDown = true;
                    });

                    // layerKey stores physical coordinates, the reverse of the PhyToAppIndex step
                    // in OPEN.
                    KeyList.AppToPhyIndex(ref r, ref c);

                    layerKey.row= r;
                    layerKey.col = c ;

                }
            }
            else if (keyId == 257 || keyId == 261)
            {
                // On release, only the on-screen highlight is cleared; layerKey keeps the key
                // chosen by the last press.
                byte r = KeyList.VK_TO_INDEX[virtualKeyCode & 0xff, 0];
                byte c = KeyList.VK_TO_INDEX[virtualKeyCode & 0xff, 1];
                KeyList.EnterDetected(virtualKeyCode, ref r, ref c);
                if (KeyList.IsPhyKey(r, c))
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[r, c].IsKeyDown = false;
                    });
                }
            }
        }

        /// <summary>
        /// Same as hookCaptureKeyboard, but the FIFO entry already holds app row and column, so no
        /// virtual-key lookup is needed. A state of 1 is a press, and any other value is a release.
        /// </summary>
        private void ClickKeyboard(byte state, byte r, byte c)
        {
            if (IsActiced == false)
                return;
            if (IsHookStop == true)
                return;

            if (state == 1)
            {
                if (KeyList.IsPhyKey(r, c))
                {
                    DesContent = KeyList.keyStr[r, c].ToString();

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[r, c].IsKeyDown = true;
                    });

                    KeyList.AppToPhyIndex(ref r, ref c);

                    layerKey.row = r;
                    layerKey.col = c;

                }
            }
            else
            {
                if (KeyList.IsPhyKey(r, c))
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[r, c].IsKeyDown = false;
                    });
                }
            }
        }

        #region Method
        /// <summary>
        /// 初始化线程,开始钩子
        /// </summary>
        private void InitThread()
        {
            // BelowNormal priority keeps this polling loop behind UI work.
            autoEvent = new ManualResetEvent(false);
            thr = new Thread(new ThreadStart(ThreadJob));
            thr.Priority = ThreadPriority.BelowNormal;
            thr.Start();
        }

        /// <summary>
        /// 保存层级键并发送到设备
        /// </summary>
        private void SaveLayerJson()
        {
            // Does nothing without a connected device that has a hidDev, so layer_key and the UI
            // are left unchanged in that case.
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // No key may belong to two active slots. Example: if slot 2 is active at row 3,
                // col 5 and the current slot 0 is saved active at row 3, col 5, slot 2 becomes
                // inactive with row and col set to 0.
                if (layerKey.is_actived == 1)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (i != FullKeyProgViewModel.Instance.cur_layer_key_index && NavigationViewModel.Instance.layer_key[i].is_actived == 1 &&
                            NavigationViewModel.Instance.layer_key[i].row == layerKey.row && NavigationViewModel.Instance.layer_key[i].col == layerKey.col)
                        {
                            NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                            NavigationViewModel.Instance.layer_key[i].row = 0;
                            NavigationViewModel.Instance.layer_key[i].col = 0;
                        }
                    }
                }
                // Stored only after the duplicate pass, whose loop skips this index, so the
                // current slot is never cleared by it.
                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = layerKey;

                //刷新按键UI信息
                FullKeyProgViewModel.Instance.RaisePropertyChanged("UpdateKeyLayerImage");

                // The packet goes into the current writeAddr row of sendBuf. Byte 0 is 0x08 and
                // byte 1 is 0x0C, followed by the four slots.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08; // 驱动模式
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0C; // 层级模式命令
                for (int i = 0; i < 4; i++)
                {
                    // Each slot takes three bytes at a stride of four: is_actived, row, col. Slot
                    // 0 uses bytes 2–4 and slot 3 uses bytes 14–16.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_actived;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + i * 4] = NavigationViewModel.Instance.layer_key[i].row;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + i * 4] = NavigationViewModel.Instance.layer_key[i].col;
                }
                // sendBuf is a 512-row ring: after row 511, writeAddr wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// 线程执行逻辑
        /// </summary>
        private void ThreadJob()
        {
            // Each pass handles at most one entry from each FIFO and then sleeps about 1 ms. A
            // FIFO is empty when its readAddr equals its writeAddr.
            while (true)
            {
                autoEvent.WaitOne();
                // Reads the field once, so the UI thread setting this.hook to null partway through
                // a pass cannot affect the Hook being read.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0x00)
                        {

                            // The entry's hwnd field is passed as virtualKeyCode.
                            hookCaptureKeyboard(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);

                        }
                        else
                        {
                            while (true)
                            {

                            }
                        }

                        // The read index advances only after the entry is handled and wraps at
                        // MAX_PROG_STEP, matching the size of the ring.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        // Entries of type 0 carry a click state and app row and column for
                        // ClickKeyboard.
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            ClickKeyboard(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                           hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                           hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true)
                            {

                            }
                        }

                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                Thread.Sleep(1);
            }
        }

        #endregion
    }
}
