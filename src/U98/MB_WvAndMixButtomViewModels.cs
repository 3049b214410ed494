/*
 * Two singleton view models for the mixed bottom-light screens. MB_WvViewModel keeps its speed,
 * colour and custom-RGB flag in NavigationViewModel.Instance.mixButtom.wv and bumps newTaskID when
 * they change. Once OPEN has run, its PageThread_Proc packs those values into the next row of the
 * connected device's send buffer. MixButtomViewModel navigates between sub-pages: each sub-page
 * command sets CurPage to a relative XAML Uri and turns IsNaviEnabled off. SUB_CLOSE maps CurPage
 * back to that page's view model, sends it "CLOSE" and turns navigation back on, and
 * SUB_CLOSE_OVER then clears CurPage.
 */
using RenraDex.Helpers;

namespace RenraDex.Keyboard.U98
{
    /* 混合光–炫彩沙沙
     * */
    #region 037、MB_Wv 炫彩沙沙 6-Wv MB_Wv
    public class MB_WvViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance; it stays null until Instance is first read.
        /// </summary>
        private static MB_WvViewModel _instance;
        #region 实例化
        /// <summary>
        /// Lazily created shared instance: the first read builds it and later reads return that
        /// same object, unless the setter has put another object in its place.
        /// </summary>
        public static MB_WvViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_WvViewModel();
                }
                return _instance;
            }
            set => _instance = value;
        }
        #endregion 实例化
        /// <summary>
        /// The value lives in the shared wv settings, not in this class. The comparison runs on the
        /// int before the ushort cast, so out-of-range input still counts as a change and wraps:
        /// 65537 is stored as 1 and -1 as 65535. Reads therefore return 0 to 65535.
        /// </summary>
        public int WvSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.wv.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.wv.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wv.speed1 = (ushort)value;
                    // newTaskID is bumped only when the stored value actually differs; assigning
                    // the current speed again leaves it untouched.
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// 用户自定义颜色
        /// </summary>
        public System.Windows.Media.SolidColorBrush WvColor
        {
            // Builds a new brush from the stored r, g and b bytes on every read, so edits made to
            // mixButtom.wv elsewhere show on the next read. Only RGB is kept, and FromRgb makes
            // the brush opaque.
            get
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.wv.r, NavigationViewModel.Instance.mixButtom.wv.g, NavigationViewModel.Instance.mixButtom.wv.b));
            }
            set
            {
                // While the page is closed (IsEnabled false), colour assignments are dropped:
                // nothing is stored and newTaskID is not bumped.
                if (IsEnabled == false)
                {
                    return;
                }
                // All three channels are rewritten if any one differs. Changing only green, from
                // (255,0,0) to (255,128,0), still rewrites r and b with their old values and bumps
                // newTaskID once.
                if ((NavigationViewModel.Instance.mixButtom.wv.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.wv.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.wv.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixButtom.wv.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.wv.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.wv.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// 使用 RGB
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wv.isCustomRGB;
            }
            // Unlike speed and colour, this setter has no change check and no IsEnabled guard.
            // Every assignment, even of the current value, is stored and bumps newTaskID.
            set
            {
                NavigationViewModel.Instance.mixButtom.wv.isCustomRGB = value;
                newTaskID++;
            }
        }
        /// <summary>
        /// Loading the view runs the same steps as an explicit OPEN command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" and "OPEN" both work. A string naming no member
            // makes Enum.Parse throw, so does a null parameter, and a non-string parameter fails
            // the cast.
            MB_WvPageCmd cmd = (MB_WvPageCmd)System.Enum.Parse(typeof(MB_WvPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_WvPageCmd.OPEN:
                    {
                        // PageThreadInit is skipped while tPage is non-null. CLOSE does not touch
                        // tPage, so a reopened page only calls mre.Set().
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        // Records Wv as the active bottom-light mode in the shared navigation
                        // model, then bumps newTaskID just as a setting edit would, even when no
                        // setting changed.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WV;
                        newTaskID++;
                        // IsEnabled is set last; until this line WvColor's setter still drops
                        // assignments.
                        IsEnabled = true;
                        break;
                    }
                case MB_WvPageCmd.CLOSE:
                    {
                        // Reverses OPEN's mre.Set() and disables the colour setter, but leaves
                        // MB_Mode and the stored settings as they are.
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
            }
        }
        /// <summary>
        /// Writes nothing while conn_index is -1, and writeAddr then stays put. Otherwise it fills
        /// the row at writeAddr of the current device's two-dimensional send buffer and then
        /// advances writeAddr.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Columns 0, 1 and 2 take fixed header bytes. Columns 3, 6 and 7 are not written
                // here and keep whatever that row already held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x10;

                // Speed goes out little-endian in columns 4 and 5: a speed of 300 (0x012C) gives
                // 0x2C, then 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WvSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((ushort)WvSpeed >> 8);
                // Column 8 takes the custom-RGB flag and columns 9 to 11 take red, green and blue.
                // Each WvColor read builds a fresh brush from the stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WvColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WvColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WvColor.Color.B;

                // The row index wraps at 512: after row 511 comes 512 % 512 = 0, so the buffer is
                // used as a ring of 512 rows.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
    #endregion

    #region 001、MixButtom 混合光–底部光
    /// <summary>
    /// MixButtomViewModel
    /// </summary>
    public class MixButtomViewModel : ViewModelBase
    {
        #region 实例化
        private static MixButtomViewModel _instance;

        /// <summary>
        /// Same lazy singleton scheme as MB_WvViewModel.Instance: built on first read, replaceable
        /// through the setter.
        /// </summary>
        public static MixButtomViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MixButtomViewModel();
                }
                return _instance;
            }
            set => _instance = value;
        }
        #endregion 实例化
        #region SCROLL 和 NAVI是一对，RGB 和 SETTING是一对
        /// <summary>
        /// Starts true. Each sub-page command sets it false, and SUB_CLOSE sets it back to true
        /// once it has sent that sub-page its CLOSE.
        /// </summary>
        bool _bIsNaviEnabled = true;

        public bool IsNaviEnabled
        {
            get { return _bIsNaviEnabled; }
            // Raises a change notification on every assignment, even when the value is unchanged.
            set
            {
                _bIsNaviEnabled = value;
                RaisePropertyChangedEvent(nameof(IsNaviEnabled));
            }
        }
        /// <summary>
        /// Same notifying pattern as IsNaviEnabled; no command in this class assigns it.
        /// </summary>
        bool _bScrollTipVisible = true;
        public bool ScrollTipVisible
        {
            get { return _bScrollTipVisible; }
            set
            {
                _bScrollTipVisible = value;
                RaisePropertyChangedEvent(nameof(ScrollTipVisible));
            }
        }
        public MixButtomViewModel()
        {
        }
        #endregion
        /// <summary>
        /// Loading the view runs the same steps as an explicit OPEN command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Unloading only drops the sub-page Uri. IsNaviEnabled keeps its value, and no CLOSE
        /// reaches the sub-page's view model.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (CurPage != null)
            {
                CurPage = null;
            }
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Same parsing rules as MB_WvViewModel.PageCmd_Execute: case is ignored, and an
            // unknown name, null or a non-string parameter throws.
            MixButtomPageCmd cmd = (MixButtomPageCmd)System.Enum.Parse(typeof(MixButtomPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MixButtomPageCmd.OPEN:
                    {
                        // OPEN only enables this view model; unlike the sub-page view models, it
                        // starts no page thread.
                        IsEnabled = true;
                        break;
                    }
                case MixButtomPageCmd.MB_EQ:
                    {
                        // Each sub-page case sets CurPage and disables navigation. The Uri string
                        // must match its label under SUB_CLOSE exactly, or closing that sub-page
                        // skips its CLOSE but still re-enables navigation.
                        CurPage = new System.Uri("KeyboardCtrl_U98/MB_Eq.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_BREATH:
                    {
                        CurPage = new System.Uri("KeyboardCtrl_U98/MB_Breath.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_NORMALLY:
                    {
                        CurPage = new System.Uri("KeyboardCtrl_U98/MB_Normally.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_ROLL:
                    {
                        CurPage = new System.Uri("KeyboardCtrl_U98/MB_Roll.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_RIPPLE:
                    {
                        CurPage = new System.Uri("KeyboardCtrl_U98/MB_Ripple.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_GRADIENT:
                    {
                        CurPage = new System.Uri("KeyboardCtrl_U98/MB_Gradient.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_STREAM:
                    {
                        CurPage = new System.Uri("KeyboardCtrl_U98/MB_Stream.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_WIND:
                    {
                        CurPage = new System.Uri("KeyboardCtrl_U98/MB_Wind.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_WAVE:
                    {
                        CurPage = new System.Uri("KeyboardCtrl_U98/MB_Wave.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_RAIN:
                    {
                        CurPage = new System.Uri("KeyboardCtrl_U98/MB_Rain.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_LADDER:
                    {
                        CurPage = new System.Uri("KeyboardCtrl_U98/MB_Ladder.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_STAR:
                    {
                        CurPage = new System.Uri("KeyboardCtrl_U98/MB_Star.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_ASSOCIATE:
                    {
                        CurPage = new System.Uri("KeyboardCtrl_U98/MB_Associate.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_CROSS:
                    {
                        // From here on, these pages are loaded from MixButtomCtrl rather than
                        // KeyboardCtrl_U98, and their SUB_CLOSE labels use the same folder.
                        CurPage = new System.Uri("MixButtomCtrl/MB_Cross.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_MOBA:
                    {
                        CurPage = new System.Uri("MixButtomCtrl/MB_Moba.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_FPS:
                    {
                        CurPage = new System.Uri("MixButtomCtrl/MB_Fps.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_ROTATION:
                    {
                        CurPage = new System.Uri("MixButtomCtrl/MB_Rotation.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_BUMP:
                    {
                        CurPage = new System.Uri("MixButtomCtrl/MB_Bump.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_BLINK:
                    {
                        CurPage = new System.Uri("MixButtomCtrl/MB_Blink.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_DONUT:
                    {
                        CurPage = new System.Uri("MixButtomCtrl/MB_Donut.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_LOVE:
                    {
                        CurPage = new System.Uri("MixButtomCtrl/MB_Love.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_HELIX:
                    {
                        CurPage = new System.Uri("MixButtomCtrl/MB_Helix.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.MB_WV:
                    {
                        // The Wv page sits under KeyboardCtrl_U98, matching the label that sends
                        // MB_WvViewModel its CLOSE.
                        CurPage = new System.Uri("KeyboardCtrl_U98/MB_Wv.xaml", System.UriKind.Relative);
                        IsNaviEnabled = false;
                        break;
                    }
                case MixButtomPageCmd.SUB_CLOSE:
                    {
                        // Acts only while a sub-page is open. A second SUB_CLOSE finds
                        // IsNaviEnabled already true and does nothing.
                        if ((CurPage != null) && IsNaviEnabled == false)
                        {
                            // For a relative Uri, ToString returns the string it was built from,
                            // so these labels compare against the paths used above. Each of the 23
                            // paths opened above has a label here.
                            switch (CurPage.ToString())
                            {
                                case "KeyboardCtrl_U98/MB_Eq.xaml":
                                    {
                                        MB_EqViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "KeyboardCtrl_U98/MB_Breath.xaml":
                                    {
                                        MB_BreathViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "KeyboardCtrl_U98/MB_Gradient.xaml":
                                    {
                                        MB_GradientViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "KeyboardCtrl_U98/MB_Normally.xaml":
                                    {
                                        MB_NormallyViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "KeyboardCtrl_U98/MB_Stream.xaml":
                                    {
                                        MB_StreamViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "KeyboardCtrl_U98/MB_Wind.xaml":
                                    {
                                        MB_WindViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "KeyboardCtrl_U98/MB_Wave.xaml":
                                    {
                                        MB_WaveViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "KeyboardCtrl_U98/MB_Rain.xaml":
                                    {
                                        MB_RainViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "KeyboardCtrl_U98/MB_Ladder.xaml":
                                    {
                                        MB_LadderViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "KeyboardCtrl_U98/MB_Star.xaml":
                                    {
                                        MB_StarViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "KeyboardCtrl_U98/MB_Roll.xaml":
                                    {
                                        MB_RollViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "KeyboardCtrl_U98/MB_Ripple.xaml":
                                    {
                                        MB_RippleViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "KeyboardCtrl_U98/MB_Associate.xaml":
                                    {
                                        MB_AssociateViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "KeyboardCtrl_U98/MB_Wv.xaml":
                                    {
                                        MB_WvViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "MixButtomCtrl/MB_Rotation.xaml":
                                    {
                                        MB_RotationViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "MixButtomCtrl/MB_Cross.xaml":
                                    {
                                        MB_CrossViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "MixButtomCtrl/MB_Moba.xaml":
                                    {
                                        MB_MobaViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "MixButtomCtrl/MB_Fps.xaml":
                                    {
                                        MB_FpsViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "MixButtomCtrl/MB_Helix.xaml":
                                    {
                                        MB_HelixViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "MixButtomCtrl/MB_Love.xaml":
                                    {
                                        MB_LoveViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "MixButtomCtrl/MB_Bump.xaml":
                                    {
                                        MB_BumpViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "MixButtomCtrl/MB_Blink.xaml":
                                    {
                                        MB_BlinkViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                                case "MixButtomCtrl/MB_Donut.xaml":
                                    {
                                        MB_DonutViewModel.Instance.PageCmd.Execute("CLOSE");
                                        break;
                                    }
                            }
                            // Navigation is re-enabled even when no label matched. CurPage still
                            // points at the closed page until SUB_CLOSE_OVER.
                            IsNaviEnabled = true;
                        }
                        break;
                    }
                case MixButtomPageCmd.SUB_CLOSE_OVER:
                    {
                        // Clearing CurPage is left to this separate command, so leaving a sub-page
                        // takes SUB_CLOSE followed by SUB_CLOSE_OVER.
                        CurPage = null;
                        break;
                    }
            }
        }
    }
    #endregion
}
