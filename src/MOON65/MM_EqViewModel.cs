/*
 * Exposes the equalizer display settings and the per-band gains to the UI. It reads and writes
 * shared state held by NavigationViewModel: eq_cfg for display settings and eq_gain for gains.
 * Display-setting setters act only on a real change, and then increment
 * MixMonitorViewModel.Instance.newTaskID. Gain setters instead copy the value into the selected
 * fastConnList entry when conn_index is not -1. PageCmd_Execute parses a command string, and can
 * open or close the page, launch the system sound control panel, or reset all gains through the
 * same property setters.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Media;

namespace RenraDex.Keyboard.MOON65
{
    /// <summary>
    /// 麦克风混合-均衡器界面视图模型
    /// </summary>
    public class MM_EqViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// 麦克风混合-均衡器界面视图模型单例
        /// </summary>
        private static MM_EqViewModel instance;
        public MM_EqViewModel() { }

        /// <summary>
        /// 单例
        /// </summary>
        public static MM_EqViewModel Instance
        {
            get
            {
                // Created lazily on first read. The setter can replace it, and assigning null
                // makes the next read build a fresh instance.
                if (instance == null)
                    instance = new MM_EqViewModel();
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        /// <summary>
        ///模式
        /// </summary>
        public byte SpecMode
        {
            get
            {
                return NavigationViewModel.Instance.monitor.eq_cfg.spec_mode;
            }
            set
            {
                // Change guard: newTaskID is incremented only when the stored byte differs, so
                // writing the same value again leaves it untouched. SpecSpeed, DropSpeed and
                // BackGradientSpeed follow the same pattern.
                if (NavigationViewModel.Instance.monitor.eq_cfg.spec_mode != value)
                {
                    NavigationViewModel.Instance.monitor.eq_cfg.spec_mode = value;
                    // newTaskID is a field of the other view model's singleton, so every eq_cfg
                    // change here is visible to MixMonitorViewModel without any call into it.
                    MixMonitorViewModel.Instance.newTaskID++;//更新mm_task任务
                }
            }
        }
        /// <summary>
        ///速度
        /// </summary>
        public byte SpecSpeed
        {
            get
            {
                return NavigationViewModel.Instance.monitor.eq_cfg.spec_speed;
            }
            set
            {
                if (NavigationViewModel.Instance.monitor.eq_cfg.spec_speed != value)
                {
                    NavigationViewModel.Instance.monitor.eq_cfg.spec_speed = value;
                    MixMonitorViewModel.Instance.newTaskID++;
                }
            }
        }

        //mm_drop_speed
        public byte DropSpeed
        {
            get
            {
                return NavigationViewModel.Instance.monitor.eq_cfg.drop_speed;
            }
            set
            {
                if (NavigationViewModel.Instance.monitor.eq_cfg.drop_speed != value)
                {
                    NavigationViewModel.Instance.monitor.eq_cfg.drop_speed = value;
                    MixMonitorViewModel.Instance.newTaskID++;
                }
            }
        }

        //mm_back_mode
        public byte BackMode
        {
            get
            {
                return NavigationViewModel.Instance.monitor.eq_cfg.back_mode;
            }
            set
            {
                if (NavigationViewModel.Instance.monitor.eq_cfg.back_mode != value)
                {
                    NavigationViewModel.Instance.monitor.eq_cfg.back_mode = value;
                    MixMonitorViewModel.Instance.newTaskID++;
                    // Of the eq_cfg setters, only BackMode, BackColor and BackStreamSpeed also
                    // call setParaChangedState. The others update storage and newTaskID only.
                    setParaChangedState(RenraDex.Resources.Language.UI_96);
                }
            }
        }

        //mm_back_r/g/b
        public SolidColorBrush BackColor
        {
            get
            {
                // A new brush is built on every read from the three stored channels. Color.FromRgb
                // sets alpha to 255, so the returned brush is always opaque.
                SolidColorBrush brush = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.monitor.eq_cfg.back_r,
                   NavigationViewModel.Instance.monitor.eq_cfg.back_g,
                   NavigationViewModel.Instance.monitor.eq_cfg.back_b));
                return brush;
            }
            set
            {
                // Only R, G and B are compared and stored, and alpha is ignored. For example,
                // assigning #80FF0000 while (255,0,0) is stored changes nothing. A null brush
                // throws here when value.Color is read.
                if (NavigationViewModel.Instance.monitor.eq_cfg.back_r != value.Color.R ||
                    NavigationViewModel.Instance.monitor.eq_cfg.back_g != value.Color.G ||
                    NavigationViewModel.Instance.monitor.eq_cfg.back_b != value.Color.B)
                {
                    // All three channels are written before newTaskID is incremented, so the
                    // change is flagged once per colour rather than once per channel.
                    NavigationViewModel.Instance.monitor.eq_cfg.back_r = value.Color.R;
                    NavigationViewModel.Instance.monitor.eq_cfg.back_g = value.Color.G;
                    NavigationViewModel.Instance.monitor.eq_cfg.back_b = value.Color.B;
                    MixMonitorViewModel.Instance.newTaskID++;
                    setParaChangedState(RenraDex.Resources.Language.UI_97);
                }
            }
        }

        //mm_back_gradient_speed
        public byte BackGradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.monitor.eq_cfg.back_gradient_speed;
            }
            set
            {
                if (NavigationViewModel.Instance.monitor.eq_cfg.back_gradient_speed != value)
                {
                    NavigationViewModel.Instance.monitor.eq_cfg.back_gradient_speed = value;
                    MixMonitorViewModel.Instance.newTaskID++;
                }
            }
        }

        //mm_back_stream_speed
        public byte BackStreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.monitor.eq_cfg.back_stream_speed;
            }
            set
            {
                if (NavigationViewModel.Instance.monitor.eq_cfg.back_stream_speed != value)
                {
                    NavigationViewModel.Instance.monitor.eq_cfg.back_stream_speed = value;
                    MixMonitorViewModel.Instance.newTaskID++;
                    setParaChangedState(RenraDex.Resources.Language.UI_98);
                }
            }
        }

        //主增益
        public sbyte MainGain
        {
            get
            {
                // Main gain lives in eq_gain.mm_main_gain[0], not in eq_cfg. Unlike the eq_cfg
                // setters, the gain setters neither increment newTaskID nor call
                // setParaChangedState.
                return NavigationViewModel.Instance.eq_gain.mm_main_gain[0];
            }
            set
            {
                // The guard only skips a same-value write, so after it the slot holds value in
                // either case.
                if (NavigationViewModel.Instance.eq_gain.mm_main_gain[0] != value)
                    NavigationViewModel.Instance.eq_gain.mm_main_gain[0] = value;
                // When conn_index is not -1, the gain is copied into that fastConnList entry's
                // monitor_eq_main_gain. At -1, only eq_gain is updated.
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].monitor_eq_main_gain != value)
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].monitor_eq_main_gain = value;
                }
            }
        }
        //单区增益			
        public sbyte SpecGain1
        {
            get
            {
                // SpecGain1 to SpecGain8 map to columns 0 to 7 of row 0 in the two-dimensional
                // mm_spec_gain, and to indexes 0 to 7 of the connection's monitor_spec_gain. For
                // example, SpecGain3 uses mm_spec_gain[0, 2] and monitor_spec_gain[2].
                return NavigationViewModel.Instance.eq_gain.mm_spec_gain[0, 0];
            }
            set
            {
                if (NavigationViewModel.Instance.eq_gain.mm_spec_gain[0, 0] != value)
                    NavigationViewModel.Instance.eq_gain.mm_spec_gain[0, 0] = value;
                // Same mirroring rule as MainGain: the copy into the connection happens only when
                // conn_index is not -1.
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].monitor_spec_gain[0] != value)
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].monitor_spec_gain[0] = value;
                }
            }
        }

        public sbyte SpecGain2
        {
            get
            {
                return NavigationViewModel.Instance.eq_gain.mm_spec_gain[0, 1];
            }
            set
            {
                if (NavigationViewModel.Instance.eq_gain.mm_spec_gain[0, 1] != value)
                    NavigationViewModel.Instance.eq_gain.mm_spec_gain[0, 1] = value;
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].monitor_spec_gain[1] != value)
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].monitor_spec_gain[1] = value;
                }
            }
        }

        public sbyte SpecGain3
        {
            get
            {
                return NavigationViewModel.Instance.eq_gain.mm_spec_gain[0, 2];
            }
            set
            {
                if (NavigationViewModel.Instance.eq_gain.mm_spec_gain[0, 2] != value)
                    NavigationViewModel.Instance.eq_gain.mm_spec_gain[0, 2] = value;
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].monitor_spec_gain[2] != value)
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].monitor_spec_gain[2] = value;
                }
            }
        }

        public sbyte SpecGain4
        {
            get
            {
                return NavigationViewModel.Instance.eq_gain.mm_spec_gain[0, 3];
            }
            set
            {
                if (NavigationViewModel.Instance.eq_gain.mm_spec_gain[0, 3] != value)
                    NavigationViewModel.Instance.eq_gain.mm_spec_gain[0, 3] = value;
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].monitor_spec_gain[3] != value)
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].monitor_spec_gain[3] = value;
                }
            }
        }

        public sbyte SpecGain5
        {
            get
            {
                return NavigationViewModel.Instance.eq_gain.mm_spec_gain[0, 4];
            }
            set
            {
                if (NavigationViewModel.Instance.eq_gain.mm_spec_gain[0, 4] != value)
                    NavigationViewModel.Instance.eq_gain.mm_spec_gain[0, 4] = value;
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].monitor_spec_gain[4] != value)
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].monitor_spec_gain[4] = value;
                }
            }
        }

        public sbyte SpecGain6
        {
            get
            {
                return NavigationViewModel.Instance.eq_gain.mm_spec_gain[0, 5];
            }
            set
            {
                if (NavigationViewModel.Instance.eq_gain.mm_spec_gain[0, 5] != value)
                    NavigationViewModel.Instance.eq_gain.mm_spec_gain[0, 5] = value;
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].monitor_spec_gain[5] != value)
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].monitor_spec_gain[5] = value;
                }
            }
        }
        //单区增益			
        public sbyte SpecGain7
        {
            get
            {
                // Column 6 of row 0. Only row 0 of mm_spec_gain is touched by these properties.
                return NavigationViewModel.Instance.eq_gain.mm_spec_gain[0, 6];
            }
            set
            {
                if (NavigationViewModel.Instance.eq_gain.mm_spec_gain[0, 6] != value)
                    NavigationViewModel.Instance.eq_gain.mm_spec_gain[0, 6] = value;
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].monitor_spec_gain[6] != value)
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].monitor_spec_gain[6] = value;
                }
            }
        }

        public sbyte SpecGain8
        {
            get
            {
                return NavigationViewModel.Instance.eq_gain.mm_spec_gain[0, 7];
            }
            set
            {
                if (NavigationViewModel.Instance.eq_gain.mm_spec_gain[0, 7] != value)
                    NavigationViewModel.Instance.eq_gain.mm_spec_gain[0, 7] = value;
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].monitor_spec_gain[7] != value)
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].monitor_spec_gain[7] = value;
                }
            }
        }


        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the view sends CMD_EQ_OPEN, which must parse case-insensitively to
            // mm_eq_page_cmd.OPEN for the OPEN branch to run.
            PageCmd.Execute(RenraDex.Resources.Language.CMD_EQ_OPEN);//打开页面
        }

        /// <summary>
        /// Nothing is undone on unload. IsEnabled is cleared only by the CLOSE command.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter) { }

        public override void PageCmd_Execute(object parameter)
        {
            mm_eq_page_cmd cmd;
            // Enum.Parse ignores case. A string that matches no member throws ArgumentException,
            // and a null parameter throws on ToString, both before the switch. Parsed values
            // without a case do nothing.
            cmd = (mm_eq_page_cmd)Enum.Parse(typeof(mm_eq_page_cmd), parameter.ToString(), true);
            switch (cmd)
            {
                case mm_eq_page_cmd.OPEN:
                    // OPEN sets NavigationViewModel.MM_Mode to 1 and increments newTaskID even if
                    // no setting changed.
                    NavigationViewModel.Instance.MM_Mode = 1;
                    MixMonitorViewModel.Instance.newTaskID++;
                    IsEnabled = true;
                    break;
                case mm_eq_page_cmd.SET_RECORD_DEVICE:
                    try
                    {
                        // Starts the Windows Sound control panel applet MMSYS.CPL with the
                        // argument string ",1". Any exception from Process.Start, whatever its
                        // cause, ends in the UI_99 message box instead of propagating.
                        ProcessStartInfo startInfo = new ProcessStartInfo("MMSYS.CPL", ",1");
                        Process.Start(startInfo);
                    }
                    catch
                    {
                        MessageBox.Show(RenraDex.Resources.Language.UI_99);//系统关键文件出错
                    }
                    break;
                case mm_eq_page_cmd.CLOSE:
                    // CLOSE is sent by MixMonitorViewModel's SUB_CLOSE when this page is current,
                    // and it only clears IsEnabled.
                    IsEnabled = false;
                    break;
                case mm_eq_page_cmd.EQ_EXT_RESET:
                    eq_ext_reset();
                    break;                
            }
        }

        /// <summary>
        /// Does nothing when conn_index is -1. Otherwise, the property setters reset eq_gain and,
        /// through their mirroring, the connection's monitor gains. The direct writes that follow
        /// set the same monitor_spec_gain slots to 0 again and set the connection's main_gain field
        /// to 70.
        /// </summary>
        private void eq_ext_reset()
        {
            //重置所有参数
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Goes through the MainGain setter rather than the array, so the connection's
                // monitor_eq_main_gain is also set to 70.
                MainGain = 70;
                SpecGain1 = 0;
                SpecGain2 = 0;
                SpecGain3 = 0;
                SpecGain4 = 0;
                SpecGain5 = 0;
                SpecGain6 = 0;
                SpecGain7 = 0;
                SpecGain8 = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain = 70;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].monitor_spec_gain[0] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].monitor_spec_gain[1] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].monitor_spec_gain[2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].monitor_spec_gain[3] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].monitor_spec_gain[4] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].monitor_spec_gain[5] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].monitor_spec_gain[6] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].monitor_spec_gain[7] = 0;
                // One newTaskID increment covers the whole reset, made after every value is in
                // place. It is followed by nine setParaChangedState calls, matching the nine
                // values reset.
                MixMonitorViewModel.Instance.newTaskID++;
                setParaChangedState(RenraDex.Resources.Language.UI_147);
                setParaChangedState(RenraDex.Resources.Language.UI_101);
                setParaChangedState(RenraDex.Resources.Language.UI_102);
                setParaChangedState(RenraDex.Resources.Language.UI_103);
                setParaChangedState(RenraDex.Resources.Language.UI_104);
                setParaChangedState(RenraDex.Resources.Language.UI_105);
                setParaChangedState(RenraDex.Resources.Language.UI_106);
                setParaChangedState(RenraDex.Resources.Language.UI_148);
                setParaChangedState(RenraDex.Resources.Language.UI_149);
            }
        }

        /// <summary>
        /// 频谱刷新，测试用
        /// </summary>
        private string testValue;
        /// <summary>
        /// Unlike the eq_cfg properties, this setter has no change guard, so each assignment calls
        /// setParaChangedState even when the string is unchanged.
        /// </summary>
        public string TTTT
        {
            get
            {
                return testValue;
            }
            set
            {
                testValue = value;
                setParaChangedState(RenraDex.Resources.Language.UI_107);
            }
        }

        /// <summary>
        /// Starts a new thread running spectrumproc. The Thread object is not stored, so no member
        /// of this class can reach it afterwards.
        /// </summary>
        private void spectrum_init()
        {
            Thread thread = new Thread(new ThreadStart(spectrumproc));
            thread.Start();
        }
        private void spectrumproc()
        {
            // Loops without exit, copying CommonMusic.Instance.TestValue into TTTT each pass
            // through the setter. Thread.Sleep(1) pauses at least 1 ms and often longer, depending
            // on the system timer resolution.
            while (true)
            {
                TTTT = CommonMusic.Instance.TestValue;
                Thread.Sleep(1);
            }
        }
    }
}
