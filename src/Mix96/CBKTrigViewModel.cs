/*
 * Collects the trigger keys of a ComboKey and shows them as text in TrigList. Keys are stored in
 * cur_cbk.trig_key as six uint bitmasks, indexed by physical row, with each bit taken from
 * KeyList.ScanValueList by column. PageCmd_Execute drives the page: OPEN either starts a new
 * ComboKey and begins capture, or clones a stored entry and refills the list; NEXT stops capture
 * and shows the selector; MOD, PROG and MEDIA set the mode and the page. Capture runs on a
 * background thread that ThreadStar starts once; a ManualResetEvent gates it, and it drains the
 * hook's FIFOs, passing each event to the UI thread through HookIn or Mouse_send_to_ui. State is
 * shared with the NavigationViewModel and ComboKeyProgViewModel singletons, notably new_cbk_index,
 * where -1 marks a new entry.
 */
using RenraDex.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.Mix96
{
    /// <summary>
    /// Instance creates one object on first read and can be replaced through its setter; the public
    /// constructor also allows separate objects, each with its own empty TrigList.
    /// </summary>
    public class CBKTrigViewModel : ViewModelBase
    {
        //构造函数
        public CBKTrigViewModel()
        {
            // TrigList starts as an empty collection, so the Count and Clear calls in OPEN and
            // unload never meet null.
            TrigList = new ObservableCollection<TrigText>();
        }

        private static CBKTrigViewModel _instance;
        public static CBKTrigViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CBKTrigViewModel();
                }
                return _instance;
            }
            set { _instance = value; }
        }
        //Combo组合热键
        public ComboKey cur_cbk;

        /// <summary>
        /// Holds one display entry per bit set in cur_cbk.trig_key: in press order while capturing,
        /// or in row-then-column order when an existing entry is loaded.
        /// </summary>
        private ObservableCollection<TrigText> _trigList;
        //触发键集合
        public ObservableCollection<TrigText> TrigList
        {
            get { return _trigList; }
            set
            {
                _trigList = value;
                this.RaisePropertyChanged("TrigList");//更新绑定值
            }
        }

        private bool _isTipShow;
        public bool IsTipShow
        {
            get { return _isTipShow; }
            set
            {
                _isTipShow = value;
                this.RaisePropertyChanged("IsTipShow");
            }
        }

        private bool _progFullTipShow;
        public bool ProgFullTipShow
        {
            get { return _progFullTipShow; }
            set
            {
                _progFullTipShow = value;
                this.RaisePropertyChanged("ProgFullTipShow");
            }
        }

        /// <summary>
        /// Set true by CLOSE and SELECTOR_RETURN, and set back to false by OPEN and when recording
        /// stops.
        /// </summary>
        private bool isFinish;

        /// <summary>
        /// Starts Hidden; only SelectorPageShowHide makes it Visible, and SelectorPageReturn hides
        /// it again.
        /// </summary>
        private Visibility _selectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get { return _selectorVisible; }
            set
            {
                _selectorVisible = value;
                this.RaisePropertyChanged("SelectorVisible");
            }
        }

        private bool _isRecording;
        public bool IsRecording
        {
            get { return _isRecording; }
            set
            {
                // Setting the same value again neither reruns the teardown below nor raises a
                // change notification.
                if (_isRecording != value)
                {
                    _isRecording = value;
                    if (!_isRecording)
                    {
                        if (hook != null)
                        {
                            // Resetting first makes the worker block at WaitOne; the worker copies
                            // this.hook into a local, so clearing the field mid-pass only takes
                            // effect on its next pass.
                            ManualResetEvent.Reset();
                            hook.HookClear();
                            hook = null;
                        }

                        //停止键盘Hook
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            // conn_index of -1 means no connection is chosen; even with a valid
                            // index, the entry's hidDev may be null, so both are checked before
                            // sending the stop command.
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                            }
                        }

                        if (isFinish)
                        {
                            isFinish = false;
                        }

                        //按键记录清零
                        ComboKeyProgViewModel.Instance.KeyDownClear();//按键信息清零
                        ProgFullTipShow = false;//看门狗超时提示   
                    }

                    //通知界面
                    this.RaisePropertyChanged("IsRecording");
                }
            }
        }

        //加载触发页
        public override void LoadedCmd_Execute(object parameter)
        {
            IsTipShow = false;
            // The resource string is routed through PageCmd_Execute, so it must parse as a
            // CBKTrigPageCmd name or Enum.Parse throws.
            PageCmd.Execute(MyResources.Res.key_cc);//加载标准键
        }

        //卸载触发页
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Unloading repeats the capture teardown of the IsRecording setter, but leaves
            // _isRecording itself unchanged.
            if (hook != null)
            {
                ManualResetEvent.Reset();
                hook.HookClear();
                hook = null;
            }

            //停止键盘Hook
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                }
            }

            //释放按下的键
            ComboKeyProgViewModel.Instance.KeyDownClear();//按键信息清零
            ProgFullTipShow = false;//看门狗超时提示   

            //退按键绑定重置当前选择绑定
            if (ComboKeyProgViewModel.Instance.curKey != null)
            {
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            }

            //退出清除记录的触发按键列表
            if (TrigList.Count > 0)
            {
                TrigList.Clear();
            }
            // Returning to -1 makes the next OPEN build a new ComboKey instead of editing a stored
            // one.
            ComboKeyProgViewModel.Instance.new_cbk_index = -1;//改成当前模式

            //返回基本页
            SelectorPageReturn();
        }

        public override void PageCmd_Execute(object parameter)
        {
            CBKTrigPageCmd msg;
            // The parse ignores case; a string that matches no name throws ArgumentException, and
            // a non-string parameter throws InvalidCastException.
            msg = (CBKTrigPageCmd)Enum.Parse(typeof(CBKTrigPageCmd), (string)parameter, true);
            switch(msg)
            {
                case CBKTrigPageCmd.OPEN:
                    {
                        isFinish = false;//点击打开就是重新触发过
                        //清除记录的触发按键列表
                        if (TrigList.Count > 0)
                        {
                            TrigList.Clear();
                        }
                        ComboKeyProgViewModel.Instance.TrigFlagClear();//清理触发标志界面显示
                        last_tkey = null;//清除上一次的记录值

                        //如果写入的是新建则创建一个新键值
                        if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
                        {
                            // A new entry starts from a fresh ComboKey; the capture thread is
                            // created only on the first OPEN, because myThread stays non-null
                            // afterwards and later opens reuse it.
                            cur_cbk = new ComboKey();
                            //线程启动
                            if (myThread == null)
                            {                                
                                ThreadStar();//线程启动
                            }

                            //开启键盘Hook
                            if (NavigationViewModel.Instance.conn_index != -1)
                            {
                                if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                                {
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                                }
                            }
                            // The hook is assigned before Set, so the worker finds a non-null hook
                            // as soon as it wakes.
                            hook = new Hook(HookMode.KB);//USB键盘模式
                            ManualResetEvent.Set();//线程工作                  
                        }
                        else//否则拷贝一个修改原来的            
                        {
                            // Editing works on a clone, so the stored entry in cbkProg.key is not
                            // touched until it is written back; cloning the uint array copies its
                            // values into last_tkey.
                            cur_cbk = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].Clone();
                            // last_tkey then drives the rebuild of TrigList, one entry per set
                            // bit.
                            last_tkey = (uint[])cur_cbk.trig_key.Clone();//初始化上一次的记录值

                            //填充绑定按键列表
                            FromHidKeyToIndexAndShow(last_tkey);

                            //初始化触发按键标志
                            ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);//初始化触发标志
                            PageCmd_Execute(MyResources.Res.key_t);
                        }

                        //触发允许
                        IsEnabled = true;
                        break;
                    }
                case CBKTrigPageCmd.CLEAR:
                    {
                        // Replaces the masks with six zeroed rows; this needs cur_cbk to have been
                        // set by an earlier OPEN.
                        cur_cbk.trig_key = new uint[6];//清零储存
                        TrigList.Clear();//清零显示键位
                        break;
                    }

                case CBKTrigPageCmd.NEXT:
                    {
                        //在cbk界面下包含列表的增减选项
                        if (hook != null)
                        {
                            ManualResetEvent.Reset();
                            hook.HookClear();
                            hook = null;
                        }

                        //任何页效果主动修改当前为添加本次进入设置的新按键效果
                        if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
                        {
                            // Only a new entry gets here; it is given the index key_cnt, the slot
                            // after the existing entries, so a second NEXT skips this block.
                            ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);//初始化触发标志
                            ComboKeyProgViewModel.Instance.new_cbk_index = NavigationViewModel.Instance.cbkProg.key_cnt;
                        }

                        //进入下一层
                        SelectorPageShowHide();//触发显示子菜单
                        break;
                    }

                case CBKTrigPageCmd.MOD:
                    {
                        // MOD, PROG and MEDIA each set the mode on cur_cbk, navigate to that
                        // mode's page and hide the selector.
                        cur_cbk.mode = KEY_MODE.MOD;
                        CurPage = new Uri(MyResources.Res.cbktrig_mod, UriKind.Relative);
                        SelectorPageReturn();
                        break;
                    }
                case CBKTrigPageCmd.PROG:
                    {
                        cur_cbk.mode = KEY_MODE.PROG;
                        CurPage = new Uri(MyResources.Res.cbktrig_prog, UriKind.Relative);
                        SelectorPageReturn();
                        break;
                    }
                case CBKTrigPageCmd.MEDIA:
                    {
                        cur_cbk.mode = KEY_MODE.MEDIA;
                        CurPage = new Uri(MyResources.Res.cbktrig_media, UriKind.Relative);
                        SelectorPageReturn();
                        break;
                    }
                case CBKTrigPageCmd.SAVE://新序列储存完成
                    {
                        SaveProc();
                        break;
                    }

                case CBKTrigPageCmd.SELECTOR_RETURN:
                case CBKTrigPageCmd.CLOSE:
                    {
                        // Both commands turn triggering off and mark the session finished;
                        // isFinish stays true until the next OPEN or the end of recording.
                        IsEnabled = false;
                        isFinish = true;
                        break;
                    }
                default:
                    break;
            }
        }

        //选择器打开
        private void SelectorPageShowHide()
        {
            // The guard means a notification is raised only when the visibility really changes.
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        //选择器关闭
        private void SelectorPageReturn()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }

        }

        //把当前触发序列的值填充触发列表
        private void ShowCurCBKTrigField(ProgKey prog_key)
        {
            // A ProgKey with at least one step only empties TrigList; a zero step count throws.
            if (prog_key.step > 0)
            {
                //清空触发键列表
                if (TrigList.Count > 0)
                {
                    TrigList.Clear();
                }
            }
            else
            {
                throw new Exception("加载CBK过程完整键为空！");
            }
        }

        //键盘值与读数快速转换   
        private void FromHidKeyToIndexAndShow(uint[] tri_key)
        {
            string str = "";
            byte pkey_row_s = 0;
            byte pkey_col_s = 0;

            // Scans six rows by 18 columns; a key counts when every bit of its ScanValueList mask
            // is set in that row. For example, if trig_key[2] contains ScanValueList[5], physical
            // (2,5) is mapped to app coordinates and its keyStr text is added.
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 18; j++)
                {
                    if ((tri_key[i] & (KeyList.ScanValueList[j])) == (KeyList.ScanValueList[j]))
                    {
                        if (str != "")
                        {
                            str += "+";
                        }
                        // The indices are copied into byte locals because PhyToAppIndex rewrites
                        // its arguments by reference, and the loop counters must stay untouched.
                        pkey_row_s = (byte)i;
                        pkey_col_s = (byte)j;
                        KeyList.PhyToAppIndex(ref pkey_row_s, ref pkey_col_s);
                        TrigList.Add(new TrigText(KeyList.keyStr[pkey_row_s, pkey_col_s]));
                    }
                }
            }
        }

        /// <summary>
        /// Called on the worker thread for each keyboard FIFO entry; only the low byte of vkCode
        /// indexes VK_TO_INDEX, so 0x141 is looked up as 0x41, and codes beyond the table are
        /// dropped.
        /// </summary>
        private void HookIn(uint delay, int wParam, int vkCode, bool IsMouse)
        {
            byte row = 0;
            byte col = 0;
            //等同下面寻找map表
            if ((vkCode & 0xff) < KeyList.VK_TO_INDEX.GetLength(0))//寻找键码
            {
                //有效键获取
                row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];

                // A table entry with 0xff in either coordinate, or one that IsPhyKey rejects, is
                // ignored.
                if ((KeyList.IsPhyKey(row, col) == true) && (row != 0xff) && (col != 0xff))
                {
                    // Invoke is synchronous, so the worker waits for the UI thread, and events are
                    // applied in FIFO order.
                    App.Current.Dispatcher.Invoke(() =>
                    {
                        if (((wParam == Hook.WM_KEYDOWN) || (wParam == Hook.WM_SYSKEYDOWN)) || (wParam == Hook.WM_SYSKEYDOWN))
                        {//按键按下
                            //发生过Enter键值
                            if (!(ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown || ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown))
                            {
                                // Only a key not already marked down goes through EnterDetected,
                                // which may rewrite row and col for this vkCode, and raises
                                // ProgFullTipShow.
                                KeyList.EnterDetected(vkCode, ref row, ref col);//获取转换后的物理值
                                ProgFullTipShow = true;
                            }
                            //虚拟键值获取
                            if (IsMouse == true)
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                            }
                            else
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                            }

                            //更新列表信息以及trigkey记录值
                            KeyList.AppToPhyIndex(ref row, ref col);//转换物理point的位置
                            // The bit test is done in physical coordinates; a key already recorded
                            // adds nothing, so repeated key-down events for a held key leave
                            // TrigList unchanged.
                            if ((cur_cbk.trig_key[row] & (KeyList.ScanValueList[col])) == 0)//剔除重复
                            {
                                cur_cbk.trig_key[row] |= KeyList.ScanValueList[col];//叠加显示
                                // keyStr is indexed by app coordinates, so the conversion is
                                // undone before the text lookup.
                                KeyList.PhyToAppIndex(ref row, ref col);//还原App位置
                                TrigList.Add(new TrigText(KeyList.keyStr[row, col]));
                            }
                        }
                        else if (((wParam == Hook.WM_KEYUP) || (wParam == Hook.WM_SYSKEYUP)) || (wParam == Hook.WM_SYSKEYUP))
                        {//按键释放

                            // Release always passes through EnterDetected first, so it clears the
                            // same cell that the press marked.
                            KeyList.EnterDetected(vkCode, ref row, ref col);//获取转换后的物理值

                            //清空当前按键                
                            if (IsMouse == true)
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                            }
                            else
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Runs on the worker for clickKeyboardFIFO entries; row and col arrive in app coordinates,
        /// state 1 is a press, and any other state only clears IsMouseDown.
        /// </summary>
        private void Mouse_send_to_ui(uint delay, byte state, byte row, byte col)
        {
            //记录坐标信息
            App.Current.Dispatcher.Invoke(() =>
            {
                if (state == 1)
                {
                    // A press is recorded only when the cell is marked neither key-down nor
                    // mouse-down, and the cell is a physical key.
                    if ((!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown) && (!ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown))
                    {
                        if (KeyList.IsPhyKey(row, col) == true)
                        {
                            //更新list信息和trigkey kryvalue记录数据
                            KeyList.AppToPhyIndex(ref row, ref col);//转换物理point的位置
                            if ((cur_cbk.trig_key[row] & (KeyList.ScanValueList[col])) == 0)//剔除重复
                            {
                                cur_cbk.trig_key[row] |= KeyList.ScanValueList[col];//更新trigkey

                                KeyList.PhyToAppIndex(ref row, ref col);//还原App位置
                                TrigList.Add(new TrigText(KeyList.keyStr[row, col]));//在显示分类加上键值                                
                            }
                        }
                    }
                }

                else
                {
                    //清空当前按键
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                }
            });
        }

        //发送为已下载键值，不需要发送
        public void SendProgData(ProgKey prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {

        }

        /*储存*/
        private void SaveProc()
        {
        }

        private void ThreadStar()
        {
            // The event starts unsignaled, so the new thread blocks at WaitOne until OPEN calls
            // Set.
            ManualResetEvent = new ManualResetEvent(false);//默认无信号量-不工作
            myThread = new Thread(new ThreadStart(ThreadProc));//新建线程
            myThread.Priority = ThreadPriority.Highest;//设置线程最高优先级
            myThread.Start();//启动线程    
        }

        /// <summary>
        /// Loops for as long as the process runs; between Reset and the next Set it waits at
        /// WaitOne.
        /// </summary>
        private void ThreadProc()
        {
            while (true)
            {
                ManualResetEvent.WaitOne();
                Hook hook = this.hook;
                if (hook != null)
                {
                    //先处理键盘事件
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // The entry's hwnd field is passed as the key code, and IsMouse is
                            // false for this FIFO.
                            HookIn(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay,
                                         hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                                       hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    //处理外设鼠标键盘事件
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        Mouse_send_to_ui(
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // Sleeps 1 ms only when hookFIFO, clickKeyboardFIFO and clickMouseFIFO are all
                    // empty, so a signaled but idle thread doesn't spin.
                    if ((hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr) &&
                            (hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr) &&
                                (hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr))
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }

        /// <summary>
        /// Non-null only while capture is running; each teardown clears it and sets it to null.
        /// </summary>
        public Hook hook;//键盘事件数据记录
        /// <summary>
        /// Holds a copy of the edited entry's trig_key after OPEN on an existing key, and null
        /// after OPEN on a new one.
        /// </summary>
        private uint[] last_tkey;//一次trig记录值
        private Thread myThread;
        /// <summary>
        /// The field shares its type's name; Set lets the worker drain the FIFOs, and Reset parks
        /// it.
        /// </summary>
        private ManualResetEvent ManualResetEvent;
    }

}
