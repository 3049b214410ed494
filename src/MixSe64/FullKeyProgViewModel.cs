/*
 * Backs the full-keyboard programming page. It files the page's ProgKeyboardButton controls into
 * pkb by application row and column, and copies each stored key in
 * NavigationViewModel.Instance.fullKeyProg onto its button. Clicking a selected normal key saves
 * its physical position and shows a selector next to it. The selector commands either act on that
 * saved position (LOCK, RESET) or open a sub-page through CurPage (MOD, PROG, MEDIA). Lock, reset
 * and import changes reach a connected device as fixed-layout rows written into the hid send ring
 * buffer. LoadedCmd_Execute must run before the helpers that index pkb without a null check.
 */
namespace RenraDex.Keyboard.MixSe64
{
    using RenraDex.UserControl;
    using Helpers;
    using Microsoft.Win32;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class FullKeyProgViewModel : ViewModelBase
    {
        public FullKeyProgViewModel()
        {
            // Only these four commands are created here. PageCmd is reached through the base
            // class, and the Loaded, Unloaded and PageCmd handlers below override base methods.
            this.KeyLayerCmd = new RelayCommand(new Action<object>(this.KeyLayerCmd_Execute));
            this.MemCmd = new RelayCommand(new Action<object>(this.MemCmd_Execute));
            this.KeyCmd = new RelayCommand(new Action<object>(this.KeyCmd_Execute));
            this.KeyUpDown = new RelayCommand(new Action<object>(this.KeyUpDown_Execute));
        }

        /// <summary>
        /// Acts only while no sub-page is open (CurPage null) and only on a Normal-style key that
        /// is already selected. It saves the key and its physical row and column for a later LOCK
        /// or RESET, then places and shows the selector.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (base.CurPage == null)
            {
                // The parameter must be a ProgKeyboardButton, because button is used without a
                // null check.
                ProgKeyboardButton button = parameter as ProgKeyboardButton;
                if ((button.CurStyle == RenraDex.UserControl.KeyStyle.Normal) && button.IsSelected)
                {
                    this.curKey = parameter as ProgKeyboardButton;
                    this.curPhyRow = this.curKey.PhyRow;
                    this.curPhyCol = this.curKey.PhyCol;
                    double left = this.curKey.Margin.Left;
                    // Traced for a key with Margin.Left 100, Margin.Top 50, Width 40 and Height
                    // 40. num2 = 50 + 20 + 28 = 98 and num3 = 100 + 20 = 120, which is the key's
                    // horizontal centre. num4 = 98 - 95 = 3, so the selector margin becomes left
                    // 120 + 50 - 95 = 75 and top 3.
                    double num2 = (this.curKey.Margin.Top + (this.curKey.Height / 2.0)) + 28.0;
                    double num3 = left + (this.curKey.Width / 2.0);
                    double num4 = num2 - 95.0;
                    this.SelectorLocation = new Thickness((num3 + 50.0) - 95.0, num4, 0.0, 0.0);
                    this.ShowSelector();
                }
            }
        }

        /// <summary>
        /// Clears the key-down highlight on every cell of the 6 by 21 application grid and skips
        /// empty cells. pkb must already exist.
        /// </summary>
        public void KeyDownClear()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 0x15; j++)
                {
                    if (this.pkb[i, j] != null)
                    {
                        this.pkb[i, j].IsKeyDown = false;
                    }
                }
            }
        }

        /// <summary>
        /// Hides the selector and deselects the current key, then opens the layer-key sub-page.
        /// Convert.ToInt32 accepts an int or a numeric string, and the resulting index is kept in
        /// cur_layer_key_index.
        /// </summary>
        public void KeyLayerCmd_Execute(object parameter)
        {
            this.HideSelector();
            if (this.curKey != null)
            {
                this.curKey.IsSelected = false;
            }
            this.cur_layer_key_index = Convert.ToInt32(parameter);
            base.CurPage = new Uri("Keyboard/MixSe64/FullKeyProg_S.xaml", UriKind.Relative);
        }

        /// <summary>
        /// Deselects every button. MemCmd_Execute checks pkb before calling this, because this loop
        /// does not.
        /// </summary>
        public void KeySelectedClear()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 0x15; j++)
                {
                    if (this.pkb[i, j] != null)
                    {
                        this.pkb[i, j].IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// Acts only while a sub-page is open. The parameter text is split on commas. If a
        /// recording hook exists, the first three fields become a keyboard event in the hook's
        /// FIFO. If no hook exists and the page is ProgLayout, the first field decides whether the
        /// tip is shown.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            if (base.CurPage != null)
            {
                Hook hook = null;
                // Takes the hook from the first of the ModMode, ProgMode and KeyLayer view models
                // that has one, in that order. If none has one, hook stays null.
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
                string[] strArray = parameter.ToString().Split(new char[] { ',' });
                if (hook != null)
                {
                    // Convert.ToByte throws on a missing, non-numeric or out-of-range field, so
                    // with a hook present the text needs at least three numeric fields, such as
                    // "1,2,3".
                    byte state = Convert.ToByte(strArray[0]);
                    byte row = Convert.ToByte(strArray[1]);
                    byte col = Convert.ToByte(strArray[2]);
                    // The event is written at writeAddr, and then writeAddr advances and wraps at
                    // MAX_PROG_STEP, so the FIFO is a ring. With a MAX_PROG_STEP of 100 and
                    // writeAddr 99, the next event lands at 0. The delay comes from the hook's
                    // progTim at the time of the call.
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;
                    hook.clickKeyboardFIFO.writeAddr++;
                    hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
                }
                else if (base.CurPage == new Uri("Keyboard/MixSe64/ProgLayout.xaml", UriKind.Relative))
                {
                    // Uri equality compares the URIs themselves, so this matches a CurPage set to
                    // the same relative path by PageCmd PROG. A first field of "kb" shows the tip,
                    // and any other value hides it.
                    if (strArray[0] == "kb")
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

        /// <summary>
        /// Restores the media part of the stored physical key to index 1 and data 0. Only the model
        /// changes; the caller refreshes the button.
        /// </summary>
        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 1;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0;
        }

        /// <summary>
        /// Resets the stored mod settings of a physical key to zero. The exceptions are keyRow and
        /// keyCol, which are set to the key's own application row and column, read from its button.
        /// This requires pkb to be loaded and a button to sit at the mapped cell.
        /// </summary>
        public void Key_ModReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.interval = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode = 0;
            byte appRow = phyRow;
            byte appCol = phyCol;
            // PhyToAppIndex rewrites the copies in place, which leaves phyRow and phyCol unchanged
            // for indexing fullKeyProg.key.
            KeyList.PhyToAppIndex(ref appRow, ref appCol);
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyCol = this.pkb[appRow, appCol].AppCol;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyRow = this.pkb[appRow, appCol].AppRow;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseButton = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseWheel = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseX = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseY = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.type = 0;
        }

        /// <summary>
        /// Clears the recorded program. The step count becomes 0, every per-step array becomes
        /// null, rolling is turned off and rollDelay returns to 30. Readers such as ProgFlagInit
        /// loop only up to step, so with step 0 they never touch the null arrays.
        /// </summary>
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

        /// <summary>
        /// Receives the Grid holding the key buttons and rebuilds pkb from scratch on each load.
        /// Each child is filed under its AppRow and AppCol, and if two children share a cell the
        /// later one wins. The foreach casts each child, so every child must be a
        /// ProgKeyboardButton. Buttons are then synced only if a configuration exists, and "OPEN"
        /// sets IsEnabled.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.pkb = new ProgKeyboardButton[6, 0x15];
            foreach (ProgKeyboardButton button in (parameter as Grid).Children)
            {
                this.pkb[button.AppRow, button.AppCol] = button;
            }
            if (NavigationViewModel.Instance.fullKeyProg != null)
            {
                this.ReloadKeyAll();
            }
            base.PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Switches the active key memory slot. "0"/"MEM_0" and "1"/"MEM_1" also point fullKeyProg
        /// at fullKeyProgM1 or fullKeyProgM2 and refresh all buttons. "2" and "3", or their MEM_
        /// forms, only set keyMemNum and leave fullKeyProg and the buttons as they were. An
        /// unmatched value changes no slot, but the steps before and after the switch still run.
        /// </summary>
        public void MemCmd_Execute(object parameter)
        {
            // Closing any sub-page, the selector and all selections first means no key chosen
            // under the previous slot stays selected after the switch.
            base.CurPage = null;
            this.HideSelector();
            if (this.pkb != null) this.KeySelectedClear();
            string strA = parameter.ToString();
            switch (strA)
            {
                case "MEM_0":
                case "0":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 0;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                    this.ReloadKeyAll();
                    break;

                case "MEM_1":
                case "1":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 1;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                    this.ReloadKeyAll();
                    break;

                case "MEM_2":
                case "2":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 2;
                    break;

                case "MEM_3":
                case "3":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 3;
                    break;
            }
            // The MEM_ form increments newTaskID, while the one-character form only raises the
            // KeyMemNum change. For example, "MEM_1" has length 5 and takes the first branch, and
            // "1" takes the second.
            if (parameter.ToString().Length > 1)
            {
                NavigationViewModel.Instance.newTaskID++;
            }
            else
            {
                base.RaisePropertyChanged("KeyMemNum");
            }
        }

        /// <summary>
        /// Page commands can always run.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter) =>
            true;

        /// <summary>
        /// Dispatches page commands by name. Enum.Parse ignores case, so "lock" works like "LOCK".
        /// A name outside FullKeyProgPageCmd throws ArgumentException, and a non-string parameter
        /// fails the cast.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            SaveFileDialog dialog;
            bool? nullable;
            FullKeyProgPageCmd cmd = (FullKeyProgPageCmd) Enum.Parse(typeof(FullKeyProgPageCmd), (string) parameter, true);
            switch (cmd)
            {
                case FullKeyProgPageCmd.OPEN:
                    base.IsEnabled = true;
                    return;

                // LOCK and RESET act on the position saved by KeyCmd_Execute on the shared
                // Instance. Both then reuse SELECTOR_RETURN to hide the selector and deselect the
                // key.
                case FullKeyProgPageCmd.LOCK:
                    this.KeyLockSetOne(Instance.curPhyRow, Instance.curPhyCol);
                    base.PageCmd.Execute("SELECTOR_RETURN");
                    return;

                case FullKeyProgPageCmd.SELECTOR_RETURN:
                    this.HideSelector();
                    if (this.curKey != null)
                    {
                        this.curKey.IsSelected = false;
                    }
                    return;

                case FullKeyProgPageCmd.RESET:
                    this.ResetKey(Instance.curPhyRow, Instance.curPhyCol);
                    base.PageCmd.Execute("SELECTOR_RETURN");
                    return;

                // MOD, PROG and MEDIA open the matching sub-page and hide the selector. The key
                // stays selected, and its position stays in curPhyRow and curPhyCol for the
                // sub-page to use.
                case FullKeyProgPageCmd.MOD:
                    base.CurPage = new Uri("Keyboard/MixSe64/ModLayout.xaml", UriKind.Relative);
                    this.HideSelector();
                    return;

                case FullKeyProgPageCmd.PROG:
                    base.CurPage = new Uri("Keyboard/MixSe64/ProgLayout.xaml", UriKind.Relative);
                    this.HideSelector();
                    return;

                case FullKeyProgPageCmd.MEDIA:
                    base.CurPage = new Uri("Keyboard/MixSe64/MediaLayout.xaml", UriKind.Relative);
                    this.HideSelector();
                    return;

                // Resets the page state through the same path as unloading.
                case FullKeyProgPageCmd.SUB_CLOSE_OVER:
                    this.UnloadedCmd_Execute(null);
                    return;

                // Writes the active slot (keyMemNum cast to MEM_NUM) to the chosen .bin file.
                // Cancelling the dialog writes nothing.
                case FullKeyProgPageCmd.EXPORT:
                    dialog = new SaveFileDialog {
                        Filter = "Bin file (*.bin)|*.bin"
                    };
                    nullable = dialog.ShowDialog();
                    // GetValueOrDefault turns a null dialog result into false, so only an explicit
                    // confirmation proceeds.
                    if (((nullable.GetValueOrDefault() == true) ? 1 : 0) != 0)
                    {
                        NavigationViewModel.Instance.MemToBinFile((NavigationViewModel.MEM_NUM) NavigationViewModel.Instance.devCfg.keyMemNum, true, dialog.FileName);
                    }
                    return;

                // Lowers EnabledLevel by one before the dialog opens. Every outcome that queues
                // nothing raises it again, but only while it is below zero. A successful import
                // with a connected device leaves it lowered while the update row waits in the send
                // buffer.
                case FullKeyProgPageCmd.IMPORT:
                {
                    MainWindowViewModel viewModel = MainWindowViewModel.Instance;
                    int enabledLevel = viewModel.EnabledLevel - 1;
                    viewModel.EnabledLevel--;
                    OpenFileDialog dialog1 = new OpenFileDialog {
                        Filter = "Bin file (*.bin)|*.bin"
                    };
                    if (dialog1.ShowDialog() == true)
                    {
                        // BinFileToMem loads the file into the active slot, and its return value
                        // decides which branch runs.
                        if (!NavigationViewModel.Instance.BinFileToMem((NavigationViewModel.MEM_NUM) NavigationViewModel.Instance.devCfg.keyMemNum, dialog1.FileName))
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                MainWindowViewModel instance = MainWindowViewModel.Instance;
                                enabledLevel = instance.EnabledLevel + 1;
                                instance.EnabledLevel = enabledLevel;
                            }
                        }
                        else
                        {
                            // On success the slot goes back through MemToBinFile with false and no
                            // file name. The buttons are then refreshed from the new data, and an
                            // update row is queued if a device is connected (conn_index is not
                            // -1).
                            NavigationViewModel.Instance.MemToBinFile((NavigationViewModel.MEM_NUM) NavigationViewModel.Instance.devCfg.keyMemNum, false, null);
                            this.ReloadKeyAll();
                            if (NavigationViewModel.Instance.conn_index != -1)
                            {
                                this.sendKeyProgUpdateCmd();
                            }
                            else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                MainWindowViewModel.Instance.EnabledLevel++;
                            }
                        }
                    }
                    else
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            MainWindowViewModel instance = MainWindowViewModel.Instance;
                            enabledLevel = instance.EnabledLevel + 1;
                            instance.EnabledLevel = enabledLevel;
                        }
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Hides the program-step marker on every button. Unloading calls this, so markers do not
        /// carry over to the next visit.
        /// </summary>
        public void ProgFlagClear()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 0x15; j++)
                {
                    if (this.pkb[i, j] != null)
                    {
                        this.pkb[i, j].ProgFlagVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Marks each button that a program presses. For each of the first step entries of type 0,
        /// keyRow and keyCol index pkb directly. They must therefore be application coordinates
        /// within 6 by 21, and the arrays must hold at least step entries. Other types and empty
        /// cells are skipped. Markers accumulate across calls until ProgFlagClear runs.
        /// </summary>
        public void ProgFlagInit(ProgKey progKey)
        {
            for (int i = 0; i < progKey.step; i++)
            {
                int index = progKey.keyCol[i];
                int row = progKey.keyRow[i];
                if ((progKey.type[i] == 0) && (this.pkb[row, index] != null))
                {
                    this.pkb[row, index].ProgFlagVisible = true;
                }
            }
        }

        /// <summary>
        /// Copies one stored key's lock flag and mode onto its button. pkb is indexed by
        /// application coordinates, while fullKeyProg.key keeps physical ones. Nothing happens
        /// unless pkb, the mapped button and fullKeyProg all exist.
        /// </summary>
        public void ReloadKey(byte phyRow, byte phyCol)
        {
            byte row = phyRow;
            byte col = phyCol;
            KeyList.PhyToAppIndex(ref row, ref col);
            if ((this.pkb != null) && (this.pkb[row, col] != null) && (NavigationViewModel.Instance.fullKeyProg != null))
            {
                // Only locked values 1 and 0 change IsLocked; any other value leaves the button as
                // it was.
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                {
                    this.pkb[row, col].IsLocked = true;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                {
                    this.pkb[row, col].IsLocked = false;
                }
                // Key mode 0 takes the style from mod.mode: 0 is Normal, 1 is Change and 2 is Hot.
                // Key mode 1 is Prog and key mode 2 is Media. Values outside these cases leave
                // Mode unchanged, for example mode 0 with mod.mode 3.
                switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode)
                {
                    case 0:
                        switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode)
                        {
                            case 0:
                                this.pkb[row, col].Mode = RenraDex.UserControl.ProgMode.Normal;
                                break;

                            case 1:
                                this.pkb[row, col].Mode = RenraDex.UserControl.ProgMode.Change;
                                break;

                            case 2:
                                this.pkb[row, col].Mode = RenraDex.UserControl.ProgMode.Hot;
                                break;
                        }
                        break;

                    case 1:
                        this.pkb[row, col].Mode = RenraDex.UserControl.ProgMode.Prog;
                        break;

                    case 2:
                        this.pkb[row, col].Mode = RenraDex.UserControl.ProgMode.Media;
                        break;
                }
            }
        }

        /// <summary>
        /// Resets one key only while a device is connected; otherwise even the stored model stays
        /// untouched. It zeroes mode and lock, resets the mod, prog and media parts, recomputes the
        /// total step count, queues a reset row and refreshes the button.
        /// </summary>
        public void ResetKey(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel viewModel = MainWindowViewModel.Instance;
                int enabledLevel = viewModel.EnabledLevel - 1;
                // EnabledLevel drops by one for each queued device command; the local enabledLevel holds
                // the expected new level and is not used further.
                viewModel.EnabledLevel--;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode = 0;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                this.Key_ModReset(phyRow, phyCol);
                this.Key_ProgReset(phyRow, phyCol);
                this.Key_MediaReset(phyRow, phyCol);
                // Recomputing after Key_ProgReset means the total sent already excludes this key's
                // cleared steps.
                ushort allStep = this.UpdateAllStep();
                // The row is built at the current writeAddr. Bytes 0 to 2 are 8, 3 and 2, bytes 4
                // and 5 hold allStep low then high, byte 6 holds the physical row and byte 7 the
                // physical column. For allStep 300, byte 4 is 44 and byte 5 is 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte) allStep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte) (allStep >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phyRow;
                // Advancing writeAddr modulo 0x200 makes sendBuf a ring of 512 rows, so after row
                // 511 the next row is 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 0x200;
                this.ReloadKey(phyRow, phyCol);
            }
        }

        /// <summary>
        /// Sums prog.step over the 5 by 14 physical keys whose mode is 1, stores the total in
        /// fullKeyProg.allStep and returns it. The total is kept as a ushort, so it wraps past
        /// 65535.
        /// </summary>
        public ushort UpdateAllStep()
        {
            ushort allStep = 0;
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 14; j++)
                {
                    if (NavigationViewModel.Instance.fullKeyProg.key[i, j].mode == 1)
                    {
                        allStep = (ushort) (allStep + NavigationViewModel.Instance.fullKeyProg.key[i, j].prog.step);
                    }
                }
            }
            NavigationViewModel.Instance.fullKeyProg.allStep = allStep;
            return allStep;
        }

        /// <summary>
        /// Returns the page to idle: it closes any sub-page, deselects the current key, hides the
        /// selector and clears program markers. pkb must be set, because ProgFlagClear indexes it.
        /// It then raises IsLayerKeyChecked, which reads false every time.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (base.CurPage != null)
            {
                base.CurPage = null;
            }
            if (this.curKey != null)
            {
                this.curKey.IsSelected = false;
            }
            if (this.SelectorVisible == Visibility.Visible)
            {
                this.SelectorVisible = Visibility.Hidden;
            }
            this.ProgFlagClear();
            base.RaisePropertyChanged("IsLayerKeyChecked");
        }

        /// <summary>
        /// Assigns SelectorVisible only when the value actually changes, so the setter's change
        /// notification does not fire for nothing.
        /// </summary>
        private void ShowSelector()
        {
            if (this.SelectorVisible != Visibility.Visible)
            {
                this.SelectorVisible = Visibility.Visible;
            }
        }

        private void HideSelector()
        {
            if (this.SelectorVisible == Visibility.Visible)
            {
                this.SelectorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Refreshes every physical key in the 5 by 14 range. Byte counters match ReloadKey's
        /// parameters, and the bounds stay well below 256.
        /// </summary>
        private void ReloadKeyAll()
        {
            for (byte i = 0; i < 5; i = (byte) (i + 1))
            {
                for (byte j = 0; j < 14; j = (byte) (j + 1))
                {
                    this.ReloadKey(i, j);
                }
            }
        }

        /// <summary>
        /// Toggles one key's lock, but only while a device is connected. A stored locked value of 1
        /// becomes 0 and 0 becomes 1, and the button follows. Any other value is left as it is but
        /// still sent.
        /// </summary>
        private void KeyLockSetOne(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel viewModel = MainWindowViewModel.Instance;
                int enabledLevel = viewModel.EnabledLevel - 1;
                viewModel.EnabledLevel--;
                byte appRow = phyRow;
                byte appCol = phyCol;
                KeyList.PhyToAppIndex(ref appRow, ref appCol);
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                    this.pkb[appRow, appCol].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 1;
                    this.pkb[appRow, appCol].IsLocked = true;
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phyRow;
                // The row uses bytes 8, 3 and 1, with the physical row in byte 6 and the column in
                // byte 7. Byte 8 carries the new lock value shifted four bits, so locked 1 is sent
                // as 16 and 0 as 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte) (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked << 4);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 0x200;
            }
        }

        /// <summary>
        /// Queues a row with bytes 8, 3 and 5 and the active slot number in byte 3, then advances
        /// the ring. It reads conn_index without checking it, so the caller must first confirm it
        /// is not -1, as IMPORT does.
        /// </summary>
        private void sendKeyProgUpdateCmd()
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 5;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = NavigationViewModel.Instance.devCfg.keyMemNum;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 0x200;
        }

        /// <summary>
        /// Creates the shared instance on first read. The setter can replace it, and LOCK and RESET
        /// read their key position from whatever instance this returns.
        /// </summary>
        public static FullKeyProgViewModel Instance
        {
            get
            {
                if (FullKeyProgViewModel._instance == null)
                {
                    FullKeyProgViewModel._instance = new FullKeyProgViewModel();
                }
                return FullKeyProgViewModel._instance;
            }
            set
            {
                FullKeyProgViewModel._instance = value;
            }
        }

        public RelayCommand KeyUpDown
        {
            get => 
                this._keyUpDown;
            set
            {
                this._keyUpDown = value;
            }
        }

        public RelayCommand KeyCmd
        {
            get => 
                this._keyCmd;
            set
            {
                this._keyCmd = value;
            }
        }

        public RelayCommand MemCmd
        {
            get => 
                this._memCmd;
            set
            {
                this._memCmd = value;
            }
        }

        public RelayCommand KeyLayerCmd
        {
            get => 
                this._keyLayerCmd;
            set
            {
                this._keyLayerCmd = value;
            }
        }

        public KBMode KeyMode { get; set; }

        /// <summary>
        /// When FnAltSwap is set, the Fn and Alt positions trade places: FnMargin returns altMargin
        /// and AltMargin returns fnMargin.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap)
                {
                    return this.altMargin;
                }
                return this.fnMargin;
            }
        }

        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap)
                {
                    return this.fnMargin;
                }
                return this.altMargin;
            }
        }

        /// <summary>
        /// Raises a change notification on every assignment, even when the value is the same.
        /// </summary>
        public Thickness SelectorLocation
        {
            get => 
                this.selectorLocation;
            set
            {
                this.selectorLocation = value;
                base.RaisePropertyChanged("SelectorLocation");
            }
        }

        public Visibility SelectorVisible
        {
            get => 
                this.selectorVisible;
            set
            {
                this.selectorVisible = value;
                base.RaisePropertyChanged("SelectorVisible");
            }
        }

        /// <summary>
        /// Reads straight from the device configuration. MemCmd_Execute raises its change
        /// notification after a one-character slot switch.
        /// </summary>
        public byte KeyMemNum =>
            NavigationViewModel.Instance.devCfg.keyMemNum;

        /// <summary>
        /// Rebuilt on each read, one entry per layer key. An active key shows KeyList.keyStr at row
        /// + 1 and its column, so row 0, column 3 reads keyStr[1, 3]. An inactive key shows
        /// "NoSet". The same array is refilled and returned on each read.
        /// </summary>
        public string[] LayerKeyText
        {
            get
            {
                for (int i = 0; i < 4; i++)
                {
                    if (NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                    {
                        int row = NavigationViewModel.Instance.layer_key[i].row + 1;
                        int col = NavigationViewModel.Instance.layer_key[i].col;
                        this._layerKeyText[i] = KeyList.keyStr[row, col].ToString();
                    }
                    else
                    {
                        this._layerKeyText[i] = "NoSet";
                    }
                }
                return this._layerKeyText;
            }
        }

        /// <summary>
        /// Buttons indexed by application row and column (6 by 21), filled in LoadedCmd_Execute.
        /// Cells without a button stay null.
        /// </summary>
        public ProgKeyboardButton[,] pkb;

        /// <summary>
        /// The key last opened by KeyCmd_Execute, kept so later commands can deselect it.
        /// </summary>
        public ProgKeyboardButton curKey =  null;

        /// <summary>
        /// Physical position of curKey, read by LOCK and RESET.
        /// </summary>
        public byte curPhyRow = 0;
        public byte curPhyCol = 0;
        public bool IsLayerKeyChecked =>
            false;

        /// <summary>
        /// Index passed to KeyLayerCmd; it stays -1 until the layer page is first opened.
        /// </summary>
        public int cur_layer_key_index = -1;
        private static FullKeyProgViewModel _instance;
        private RelayCommand _keyUpDown = null;
        private RelayCommand _keyCmd = null;
        private RelayCommand _memCmd = null;
        private RelayCommand _keyLayerCmd = null;
        /// <summary>
        /// Base Fn and Alt button margins, which FnMargin and AltMargin may swap.
        /// </summary>
        private Thickness fnMargin = new Thickness(528.0, 237.0, 0.0, 0.0);
        private Thickness altMargin = new Thickness(481.0, 237.0, 0.0, 0.0);
        private Thickness selectorLocation = new Thickness();
        private Visibility selectorVisible = Visibility.Hidden;
        /// <summary>
        /// Backing array for LayerKeyText, one entry per layer key.
        /// </summary>
        private string[] _layerKeyText = new string[4];

        public enum KBMode
        {
            Select = 1,
            Record = 2
        }
    }
}
