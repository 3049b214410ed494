using System;
using System.Windows;
using RenraDex.UserControl;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.Pro21
{
    public class FullKeyProgViewModel : ViewModelBase
    {
        #region 单一实例，从主窗体传递消息，使用静态属性获得主窗体实例
        //该属性使用并发模式初始化单例对象
        private static FullKeyProgViewModel _this;
        //通过这个属性把唯一的实例传递给用户界面
        public static FullKeyProgViewModel Instance
        {
            get
            {
                if (_this == null)
                {
                    _this = new FullKeyProgViewModel();
                }

                return _this;
            }
            set { _this = value; }
        }
        #endregion

        public FullKeyProgViewModel()
        {
            KeyLayerCmd = new RelayCommand(KeyLayerCmd_Execute);
            //MEM
            MemCmd = new RelayCommand(MemCmd_Execute);
            //KEY
            KeyCmd = new RelayCommand(KeyCmd_Execute);
            //KEY UP DOWN
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
        }

        public RelayCommand KeyUpDown { get; set; }
        public void KeyUpDown_Execute(object parameter)
        {

            if (CurPage != null)
            {
                Hook hook = null;
                if (ModModeViewModel.Instance.hook != null)
                {
                    hook = ModModeViewModel.Instance.hook;
                }
                else if (ProgModeViewModel.Instance.hook != null)
                {
                    hook = ProgModeViewModel.Instance.hook;
                }
                else if (KeyLayerViewModel.Instance.hook != null)
                {
                    hook = KeyLayerViewModel.Instance.hook;
                }

                string[] sa = parameter.ToString().Split(',');
                if (hook != null)
                {
                    byte state = Convert.ToByte(sa[0]);
                    byte row = Convert.ToByte(sa[1]);
                    byte col = Convert.ToByte(sa[2]);
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;
                    hook.clickKeyboardFIFO.writeAddr++;
                    hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
                }
                else
                {

                    if (CurPage == new Uri("/Keyboard/Pro21/Prog/ProgMode.xaml", UriKind.Relative))
                    {
                        if (sa[0] == "1")
                        {
                              ProgModeViewModel.Instance.IsTipShow = true;
                        }
                        else
                        {
                            ProgModeViewModel.Instance.IsTipShow = false;
                        }         
                    }

                }
            }

        }

        //is mod mode
        private KBMode _mode;
        //adjust func key distance for diff rom
        private Thickness _fnMargin = new Thickness(528, 237, 0, 0);
        private Thickness _fnMargin_IPhone = new Thickness(481, 237, 0, 0);
        public KBMode KeyMode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        public Thickness FnMargin
        {
            get
            {
                //悬浮窗口位置
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "1")
                {
                    return _fnMargin_IPhone;
                }
                return _fnMargin;
            }
        }

        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "1")
                {
                    return _fnMargin;
                }
                return _fnMargin_IPhone;
            }
        }

        //光标坐标
        private Thickness _selectorLocation = new Thickness(0, 0, 0, 0);
        //隐藏光标
        private Visibility _selectorVisible = Visibility.Hidden;
        public Thickness SelectorLocation
        {
            get { return _selectorLocation; }
            set
            {
                _selectorLocation = value;
                RaisePropertyChanged("SelectorLocation");
            }
        }
        public Visibility SelectorVisible
        {
            get { return _selectorVisible; }
            set
            {
                _selectorVisible = value;
                RaisePropertyChanged("SelectorVisible");
            }
        }

        public byte KeyMemNum
        {
            get { return NavigationViewModel.Instance.devCfg.keyMemNum; }
        }

        //键值初始化为-1
        public int cur_layer_key_index = -1;
        //第四层显示不同值
        private string[] LayerKeyText_Value = new string[] { "", "", "", "" };
        public string[] LayerKeyText
        {
            get
            {
                for (int i = 0; i < 4; i++)
                {
                    if (NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                    {
                        byte row = NavigationViewModel.Instance.layer_key[i].row;
                        byte col = NavigationViewModel.Instance.layer_key[i].col;
                        KeyList.PhyToAppIndex(ref row, ref col);
                        LayerKeyText_Value[i] = KeyList.keyStr[row, col].ToString();
                    }
                    else
                    {
                        LayerKeyText_Value[i] = "";
                    }
                }
                return LayerKeyText_Value;
            }
        }

        //此属性是方法，方便控件绑定 
        public bool IsLayerKeyChecked { get { return false; } }

        public override void LoadedCmd_Execute(object parameter)
        {
            pkb = new ProgKeyboardButton[6, 21];
            foreach (ProgKeyboardButton pkbTmp in (parameter as System.Windows.Controls.Grid).Children)
            {
                pkb[pkbTmp.AppRow, pkbTmp.AppCol] = pkbTmp;
            }
            if (NavigationViewModel.Instance.fullKeyProg != null)
            {
                ReloadAllKey();
            }

            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            if (CurPage != null)
            {
                CurPage = null;
            }
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
            ProgFlagClear();
            RaisePropertyChanged("IsLayerKeyChecked");
        }

        #region 页面Cmd处理区
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(Object parameter)
        {
            FullKeyProgPageCmd cmd = (FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case FullKeyProgPageCmd.OPEN:
                    #region OPEN
                    //页面启用
                    IsEnabled = true;
                    #endregion
                    break;
                case FullKeyProgPageCmd.LOCK:
                    #region LOCKER
                    //键锁定
                    KeyLocker(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute("SELECTOR_RETURN");
                    #endregion
                    break;
                case FullKeyProgPageCmd.SELECTOR_RETURN:
                    #region SELECTOR_RETURN
                    //点击光标返回按钮
                    HideSelector();
                    if (curKey != null)
                    {
                        curKey.IsSelected = false;
                    }
                    #endregion
                    break;
                case FullKeyProgPageCmd.RESET:
                    #region RESET
                    //恢复初始值
                    ResetKey(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute("SELECTOR_RETURN");
                    #endregion
                    break;
                case FullKeyProgPageCmd.MOD:
                    #region SOURCE MODE
                    //源码模式按钮
                    CurPage = new Uri("/Keyboard/Pro21/FullKeyProg/ModPage/ModMode.xaml", UriKind.Relative);
                    HideSelector();
                    #endregion
                    break;
                case FullKeyProgPageCmd.PROG:
                    #region PROG
                    //程控模式按钮
                    CurPage = new Uri("/Keyboard/Pro21/Prog/ProgMode.xaml", UriKind.Relative);
                    HideSelector();
                    #endregion
                    break;
                case FullKeyProgPageCmd.MEDIA:
                    #region MEDIA
                    //媒体模式按钮
                    CurPage = new Uri("/Keyboard/Pro21/FullKeyProg/MediaMode/MediaMode.xaml", UriKind.Relative);
                    HideSelector();
                    #endregion
                    break;
                case FullKeyProgPageCmd.SUB_CLOSE_OVER:
                    UnloadedCmd_Execute(null);
                    break;
            }
        }
        #endregion

        //模式键
        public enum KBMode
        {
            Select = 1,
            Record = 2
        }

        //弹出窗口控件
        public ProgKeyboardButton[,] pkb;
        //当前选择的键
        public ProgKeyboardButton curKey;
        //当前选择的键
        public byte curPhyRow;
        public byte curPhyCol;

        public RelayCommand KeyCmd { get; set; }
        public RelayCommand MemCmd { get; set; }
        public RelayCommand KeyLayerCmd { get; set; }

        public void KeyCmd_Execute(Object parameter)
        {
            //其他页面开启的情况下，不再打开新页面
            if (CurPage != null)
            {
                return;
            }


            ProgKeyboardButton key = parameter as ProgKeyboardButton;
            //第四层处理
            if (key.CurStyle != KeyStyle.Normal)
            {
                return;
            }

            //光标返回按钮只执行光标消失功能
            if (key.IsSelected == false)
            {
                return;
            }

            curKey = key;
            curPhyRow = curKey.PhyRow;
            curPhyCol = curKey.PhyCol;
            SelectorLocation = new Thickness(curKey.Margin.Left + (curKey.Width / 2) + 50 - 95,
                curKey.Margin.Top + (curKey.Height / 2) + 28 - 95,
                0, 0);

            ShowSelector();
        }

        public void KeyLayerCmd_Execute(Object parameter)
        {
            //需要判断当前键是不是有键被选中，需要把键位取消选中

            HideSelector();
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            cur_layer_key_index = Convert.ToInt32(parameter);
            CurPage = new Uri("/Keyboard/Pro21/FullKeyProg/KeyLayer/KeyLayerSet.xaml", UriKind.Relative);

        }

        public void MemCmd_Execute(Object parameter)
        {
            CurPage = null;

            HideSelector();
            if (pkb != null) KeySelectedClear();

            string pStr = parameter.ToString();

            switch (pStr)
            {
                case "M1":
                case "0":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 0;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                    ReloadAllKey();
                    break;
                case "M2":
                case "1":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 1;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                    ReloadAllKey();
                    break;
                case "M3":
                case "2":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 2;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM3;
                    ReloadAllKey();
                    break;
                case "M4":
                case "3":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 3;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM4;
                    ReloadAllKey();
                    break;
            }

            if (parameter.ToString().Length > 1)
            {
                //软件属性页面保存按钮的启用
                NavigationViewModel.Instance.newTaskID++;
                return;
            }

            //存储区编号被修改
            RaisePropertyChanged("KeyMemNum");
        }
        #region 命令执行函数

        //弹出键，准备按键设置
        private void ShowSelector()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        //返回键，撤销按键设置按钮
        private void HideSelector()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 锁定其他键
        /// </summary>
        /// <param name="phyRow"></param>
        /// <param name="phyCol"></param>
        private void KeyLocker(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                byte row = phyRow;
                byte col = phyCol;
                fnAppPhyIndex(ref row, ref col);
                //更新键盘结构
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                    //更新UI界面
                    pkb[row, col].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 1;
                    //更新UI界面
                    pkb[row, col].IsLocked = true;
                }

                //锁定信息发送到设备中

                /*###################################################################################
                          0              1             2             3         4          5
                 |       0x08           tag         status         row       col      lock
                 |        6              7          8-9          10~17     18-19        20
                 |      mode         interval      length         data       length      none
                -------------------------------------------------------------------------------
	             |      count        command==0123==see pro17	              0x04xxxxxx
                -------|--------------0x02(键盘)-------------|--------0x01(鼠标)-----|---0x08(媒体)---
                --------------------0x06(frame-layer)-------|------keyNum==25------|--------------
                ###################################################################################*/
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = phyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked << 4);

                /*这里 20 byte跳过去了*/
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion

        #region 服务函数

        /// <summary> 复位按键
        /// </summary>
        /// <param name="phyRow">物理行</param>
        /// <param name="phyCol">物理列</param>
        public void Key_ModReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.interval = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode = 0;


            byte a = phyRow;
            byte b = phyCol;

            fnAppPhyIndex(ref a, ref b);
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyCol = pkb[a, b].AppCol;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyRow = pkb[a, b].AppRow;

            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseButton = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseWheel = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseX = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseY = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.type = 0;
        }

        public void Key_ProgReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.isRoll = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.rollDelay = 30;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.step = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.interval = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.keyCol = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.keyRow = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.mouseButton = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.status = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.type = null;
        }

        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 1;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.is_up_clear = 0;
        }

        /// <summary>
        /// 恢复初始值
        /// </summary>
        /// <param name="phyRow"></param>
        /// <param name="phyCol"></param>
        public void ResetKey(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode = 0;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                Key_ModReset(phyRow, phyCol);
                Key_ProgReset(phyRow, phyCol);
                Key_MediaReset(phyRow, phyCol);
                byte a = 1;//tag

                //1.更新数据结构中的 step
                ushort totalStepNum = UpdateAllStep();

                //2.发送消息
                /*###################################################################################
                          0              1             2             3         4          5
                 |       0x08           tag         status         row       col      mode
                 |        6              7          8-9          10~17     18-19
                 |      interval      length         data       length      step			   
                ---------------------------------------------------------------------------------------------------------
	             |      count        command==0123==see pro17	              0x04xxxxxx
                -------|--------------0x02(键盘)-------------|--------0x01(鼠标)-----|---0x08(媒体)----------
                --------------------0x06(frame-layer)-------|------keyNum==25------|-----------send step = 1--------    
                ###################################################################################*/

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)totalStepNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(totalStepNum >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = a;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = phyRow;

                /*这里 20 byte跳过去了*/
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;


                //上位机更新结构体中对应的各种模式的默认常规信息
                ReloadKey(phyRow, phyCol);
            }
        }

        /// <summary>
        /// 检查全局需要更新的step数，比对母核计算结果
        /// </summary>
        public ushort UpdateAllStep()
        {
            ushort allStep = 0;
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    if (NavigationViewModel.Instance.fullKeyProg.key[i, j].mode == 1)
                    {
                        allStep += NavigationViewModel.Instance.fullKeyProg.key[i, j].prog.step;
                    }

                }
            }
            NavigationViewModel.Instance.fullKeyProg.allStep = allStep;
            return allStep;
        }

        //重新初始化键显示
        private void ReloadAllKey()
        {
            for (byte i = 0; i < 6; i++)
            {
                for (byte j = 0; j < 4; j++)
                {
                    ReloadKey(i, j);
                }
            }
        }

        //清空选择的键
        public void KeySelectedClear()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 21; j++)
                {
                    if (pkb[i, j] != null)
                        pkb[i, j].IsSelected = false;
                }
            }
        }

        //清空按下的键
        public void KeyDownClear()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 21; j++)
                {
                    if (pkb[i, j] != null)
                        pkb[i, j].IsKeyDown = false;
                }
            }
        }

        //清空程控标志
        public void ProgFlagClear()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 21; j++)
                {
                    if (pkb[i, j] != null)
                        pkb[i, j].ProgFlagVisible = false;
                }
            }
        }

        //初始化程控模式下的所有按键的显示标志
        public void ProgFlagInit(ProgKey progKey)
        {
            for (int i = 0; i < progKey.step; i++)
            {
                int col = progKey.keyCol[i];
                int row = progKey.keyRow[i];
                if (progKey.type[i] == 0 && pkb[row, col] != null)
                {
                    pkb[row, col].ProgFlagVisible = true;
                }
            }
        }

        //重置物理键位[m,n]，并设置按键的物理行列
        //更新键盘结构
        public void ReloadKey(byte phyRow, byte phyCol)
        {
            byte a = phyRow;
            byte b = phyCol;

            fnAppPhyIndex(ref a, ref b);
            if (pkb != null && pkb[a, b] != null && NavigationViewModel.Instance.fullKeyProg != null)
            {
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                {
                    pkb[a, b].IsLocked = true;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                {
                    pkb[a, b].IsLocked = false;
                }
                switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode)
                {
                    case 0:
                        switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode)
                        {
                            case 0://正常模式
                                pkb[a, b].Mode = ProgMode.Normal;
                                break;
                            case 1://切键模式
                                pkb[a, b].Mode = ProgMode.Change;
                                break;
                            case 2://热键模式
                                pkb[a, b].Mode = ProgMode.Hot;
                                break;
                        }
                        break;
                    case 1://程控模式
                        pkb[a, b].Mode = ProgMode.Prog;
                        break;
                    case 2:
                        pkb[a, b].Mode = ProgMode.Media;
                        break;
                }
            }
        }

        /// <summary>
        /// 物理列号偏移 17 得到界面键位列号
        /// </summary>
        /// <param name="row">row</param>
        /// <param name="col">col</param>
        private void fnAppPhyIndex(ref byte row, ref byte col)
        {
            col = (byte)(col + 17);
        }
        #endregion
    }
}
