/*
 * Runs the main window of a tray program that allows only one running copy and can start itself at
 * logon. When a second copy starts, its constructor finds the first copy's window by title and
 * sends it a WM_COPYDATA message, which the first copy's WndProc answers by restoring its window;
 * the second copy then kills itself. The constructor also builds the notify-icon menu, whose first
 * item mirrors whether a scheduled logon task points at this executable; StartupItem_OnClick
 * creates or deletes that task and re-reads it. Closing the window only hides it, and the tray
 * menu's exit item ends the process. DevData holds one device tile's values, and
 * InverseBoolToVisibilityConverter maps a flag to a frame's visibility.
 */
using RenraDex.UserControl;
using Helpers;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Navigation;

namespace RenraDex
{
    public partial class MainWindow : Window
    {
        public const int WM_COPYDATA = 0x004A;

        /// <summary>
        /// Layout of the Win32 COPYDATASTRUCT sent with WM_COPYDATA. lpData is marshalled as an
        /// ANSI, null-terminated string, and cbData gives its size in bytes.
        /// </summary>
        public struct CopyDataStruct
        {
            public IntPtr dwData;

            public int cbData;

            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hwnd, int nIndex);
        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hMenu, int nIndex, int dwNewLong);
        [DllImport("user32.dll")]
        private static extern int SetWindowPos(IntPtr p0, IntPtr p1, int p2, int p3, int p4, int p5, int p6);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string className, string windowName);
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hwnd, int msg, IntPtr wParam, ref CopyDataStruct lParam);

        public MainWindow()
        {
            InitializeComponent();
            // A second start shows the running program's window (WndProc below) and ends itself.
            IntPtr running = FindWindow(null, Title);
            if (running != IntPtr.Zero)
            {
                // The same string-table entry is compared in WndProc, so both copies must agree on
                // it for the restore to happen.
                CopyDataStruct data = new CopyDataStruct { lpData = Messages.StringTable.Get(3448) };
                // One more than the character count, so the terminating null is included.
                data.cbData = data.lpData.Length + 1;
                SendMessage(running, WM_COPYDATA, IntPtr.Zero, ref data);
                // Kill does not return, so the rest of the constructor never runs in the second
                // copy.
                Process.GetCurrentProcess().Kill();
            }
            InitNotifyIcon();

            // The first result of the management query is tested against a string-table entry, and
            // the answer is stored in the shared IsWin7 flag. The flag picks how a start in the
            // mode below hides the window, both here and in DevSelectWindow_Loaded.
            if (GetFirstMachineNo().Contains(Messages.StringTable.Get(3308)))
            {
                MainWindowViewModel.IsWin7 = true;
            }
            else
            {
                MainWindowViewModel.IsWin7 = false;
            }

            // For this start mode the window must not appear. When IsWin7 is false it is hidden at
            // once and the view model's load command is run from here. Otherwise it is only
            // minimized, and DevSelectWindow_Loaded hides it later.
            if (App.startMode == Messages.StringTable.Get(3330))
            {
                if (MainWindowViewModel.IsWin7 == false)
                {
                    this.Visibility = Visibility.Hidden;
                    MainWindowViewModel.Instance.LoadedCmd_Execute(this);
                }
                else
                {
                    this.WindowState = WindowState.Minimized;
                }
            }
        }

        /// <summary>
        /// Runs a WMI query whose text comes from the string table and reads one named property
        /// from the first object returned, then stops. When the query returns nothing, the result
        /// stays the empty string.
        /// </summary>
        private string GetFirstMachineNo()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(Messages.StringTable.Get(3348));
            ManagementObjectCollection managementObjects = searcher.Get();
            string volumeSerialNumber = "";

            foreach (var managementObject in managementObjects)
            {
                volumeSerialNumber = (string)((ManagementObject)managementObject)[Messages.StringTable.Get(3422)];
                break;
            }

            return volumeSerialNumber;
        }

        /// <summary>
        /// The window handle exists only from this point on. So the message hook and the two
        /// components that need the handle are set up here, not in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;

            if (source != null)
            {
                IntPtr wHandle = source.Handle;
                source.AddHook(WndProc);
                CommonMusic.Instance.Initialize(wHandle);
                MixEQ.Instance.Initialize(wHandle);
            }
        }

        /// <summary>
        /// Hook on this window's message loop. The Kill in the first branch ends the process after
        /// the message box is closed. For WM_COPYDATA, lParam points to a CopyDataStruct sent by a
        /// second copy.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == 18)
            {
                MessageBox.Show(Messages.StringTable.Get(3440));
                Process.GetCurrentProcess().Kill();
            }

            else if (msg == WM_COPYDATA)
            {
                // The struct is read from the sender's buffer, and its lpData field is marshalled
                // back into a managed string for the comparison below.
                object structure = Marshal.PtrToStructure(lParam, typeof(CopyDataStruct));
                var myStruct = (CopyDataStruct)structure;

                if (myStruct.lpData == Messages.StringTable.Get(3448))
                {
                    this.Visibility = Visibility.Visible;
                    // Minimizing and then restoring the window brings it back to the normal state
                    // even if it was already normal.
                    this.WindowState = WindowState.Minimized;
                    this.WindowState = WindowState.Normal;
                }
            }

            return hwnd;
        }

        /// <summary>
        /// Loads the icon from an application resource, builds a two-item context menu, and shows
        /// the tray icon. It then sets the first item's check mark from the current scheduled task.
        /// setupItems is built but not placed in the menu array.
        /// </summary>
        private void InitNotifyIcon()
        {
            var localPath = Messages.StringTable.Get(3472);
            System.Windows.Resources.StreamResourceInfo info = System.Windows.Application.GetResourceStream(new Uri(localPath, UriKind.Relative));
            MainWindowViewModel.Instance.notifyIcon.Icon = new System.Drawing.Icon(info.Stream);

            var startupItems = new System.Windows.Forms.MenuItem(Messages.StringTable.Get(3504));
            startupItems.Click += new EventHandler(StartupItem_OnClick);

            var setupItems = new System.Windows.Forms.MenuItem(Messages.StringTable.Get(3516));

            var exitItems = new System.Windows.Forms.MenuItem(Messages.StringTable.Get(3522));
            exitItems.Click += new EventHandler(ExitItem_OnClick);

            System.Windows.Forms.MenuItem[] menuItems = new System.Windows.Forms.MenuItem[] { startupItems, exitItems };
            MainWindowViewModel.Instance.notifyIcon.ContextMenu = new System.Windows.Forms.ContextMenu(menuItems);
            MainWindowViewModel.Instance.notifyIcon.BalloonTipTitle = Messages.StringTable.Get(3534);
            MainWindowViewModel.Instance.notifyIcon.Visible = true;
            MainWindowViewModel.Instance.notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(NotifyIcon_MouseClick);

            var WindowsID = WindowsIdentity.GetCurrent().Name;
            using (TaskService ts = new TaskService())
            {
                // The item is checked only when a task with that name exists and its actions' text
                // contains this executable's full path. A task with the same name that points
                // elsewhere leaves it unchecked.
                if (ts.GetTask(Messages.StringTable.Get(3552)) != null)
                {
                    if (ts.GetTask(Messages.StringTable.Get(3552)).Definition.Actions.ToString().Contains(Process.GetCurrentProcess().MainModule.FileName))
                    {
                        MainWindowViewModel.Instance.notifyIcon.ContextMenu.MenuItems[0].Checked = true;
                    }
                    else
                    {
                        MainWindowViewModel.Instance.notifyIcon.ContextMenu.MenuItems[0].Checked = false;
                    }
                }
                else
                {
                    MainWindowViewModel.Instance.notifyIcon.ContextMenu.MenuItems[0].Checked = false;
                }
            }
        }

        /// <summary>
        /// The check mark holds the state before the click, so an unchecked item means turn
        /// autostart on and a checked one means turn it off.
        /// </summary>
        private void StartupItem_OnClick(object sender, EventArgs e)
        {
            var WindowsID = WindowsIdentity.GetCurrent().Name;
            using (TaskService ts = new TaskService())
            {
                if (!MainWindowViewModel.Instance.notifyIcon.ContextMenu.MenuItems[0].Checked)
                {
                    if (ts.GetTask(Messages.StringTable.Get(3552)) != null)
                    {
                        // A task with this name that runs a different executable is removed first,
                        // so a new one can be registered under the same name. GetTasks matches by
                        // regular expression, so it deletes every root-folder task whose name the
                        // pattern matches, not just an exact match.
                        if (!ts.GetTask(Messages.StringTable.Get(3552)).Definition.Actions.ToString().Contains(Process.GetCurrentProcess().MainModule.FileName))
                        {
                            foreach (Task t in ts.RootFolder.GetTasks(new Regex(Messages.StringTable.Get(3552))))
                            {
                                ts.RootFolder.DeleteTask(t.Name);
                            }
                        }
                    }

                    // Registering happens only when no task of that name remains. The new task
                    // runs this executable at logon of the current user with the highest run
                    // level. It passes a string-table argument and uses the current directory as
                    // its working directory.
                    if (ts.GetTask(Messages.StringTable.Get(3552)) == null)
                    {
                        TaskDefinition td = ts.NewTask();
                        td.RegistrationInfo.Description = Messages.StringTable.Get(3552);

                        LogonTrigger trigger = new LogonTrigger()
                        {
                            UserId = WindowsID
                        };
                        td.Triggers.Add(trigger);
                        td.Principal.RunLevel = TaskRunLevel.Highest;
                        td.Actions.Add(new ExecAction(Process.GetCurrentProcess().MainModule.FileName, Messages.StringTable.Get(3598), System.Environment.CurrentDirectory));
                        ts.RootFolder.RegisterTaskDefinition(Messages.StringTable.Get(3552), td);
                    }
                }
                else
                {
                    // Tasks are deleted here only when they run this executable; a same-named task
                    // for another path is left in place.
                    if (ts.GetTask(Messages.StringTable.Get(3552)) != null)
                    {
                        if (ts.GetTask(Messages.StringTable.Get(3552)).Definition.Actions.ToString().Contains(Process.GetCurrentProcess().MainModule.FileName))
                        {
                            foreach (Task t in ts.RootFolder.GetTasks(new Regex(Messages.StringTable.Get(3552))))
                            {
                                ts.RootFolder.DeleteTask(t.Name);
                            }
                        }
                    }
                }

                // The check mark is set again from the task scheduler rather than just flipped, so
                // it shows what was actually registered.
                if (ts.GetTask(Messages.StringTable.Get(3552)) != null)
                {
                    if (ts.GetTask(Messages.StringTable.Get(3552)).Definition.Actions.ToString().Contains(Process.GetCurrentProcess().MainModule.FileName))
                    {
                        MainWindowViewModel.Instance.notifyIcon.ContextMenu.MenuItems[0].Checked = true;
                    }
                    else
                    {
                        MainWindowViewModel.Instance.notifyIcon.ContextMenu.MenuItems[0].Checked = false;
                    }
                }
                else
                {
                    MainWindowViewModel.Instance.notifyIcon.ContextMenu.MenuItems[0].Checked = false;
                }
            }
        }

        /// <summary>
        /// Only a left click shows, restores and activates the window. Other buttons fall through
        /// to the context menu.
        /// </summary>
        private void NotifyIcon_MouseClick(object sender, EventArgs e)
        {
            if (e is System.Windows.Forms.MouseEventArgs && (e as System.Windows.Forms.MouseEventArgs).Button == System.Windows.Forms.MouseButtons.Left)
            {
                this.Visibility = Visibility.Visible;
                if (this.WindowState == WindowState.Minimized)
                {
                    this.WindowState = WindowState.Normal;
                }
                this.Activate();
            }
        }

        /// <summary>
        /// If a device is current, DRV_OFF_HOOK_END_CMD is sent to it first. The 300 ms pause comes
        /// before the process is killed, which skips normal shutdown.
        /// </summary>
        private void ExitItem_OnClick(object sender, EventArgs e)
        {
            if (MainWindowViewModel.Instance.curUsbDev != null)
            {
                MainWindowViewModel.Instance.curUsbDev.DRV_OFF_HOOK_END_CMD();
            }

            System.Threading.Thread.Sleep(300);
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Cancelling the close keeps the process and tray icon alive. The window only becomes
        /// hidden, and the tray click or a second copy can bring it back.
        /// </summary>
        private void MetroWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
            e.Cancel = true;
        }

        private void DevSelectWindow_StateChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Clears the maximize-box style bit when value is true and sets it when false. For
        /// example, a style of 0x00CF0000 with the bit cleared becomes 0x00CE0000. SetWindowPos
        /// with the frame-changed flag applies the new style without moving or resizing the window.
        /// </summary>
        private void EnableAero(bool value)
        {
            int WS_MAXIMIZEBOX = 0x00010000;
            int GWL_STYLE = -16;
            IntPtr hWnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            int style = GetWindowLong(hWnd, GWL_STYLE);

            if (value)
                style &= ~WS_MAXIMIZEBOX;
            else
                style |= WS_MAXIMIZEBOX;

            SetWindowLong(hWnd, GWL_STYLE, style);
            int SWP_NOSIZE = 0x0001;
            int SWP_NOMOVE = 0x0002;
            int SWP_FRAMECHANGED = 0x0020;
            SetWindowPos(hWnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_FRAMECHANGED);
        }

        private void DevSelectWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // This is the later step of the IsWin7 path set up in the constructor: the window was
            // minimized there and is hidden here.
            if (App.startMode == Messages.StringTable.Get(3330))
            {
                if (MainWindowViewModel.IsWin7 == true)
                {
                    this.Visibility = Visibility.Hidden;
                }
            }

            EnableAero(true);
            MainWindowViewModel.Instance.LoadedCmd_Execute(this);
        }

        /// <summary>
        /// Only new navigations are allowed; back, forward and refresh requests on the frame are
        /// cancelled.
        /// </summary>
        private void GdNavi_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.NavigationMode != NavigationMode.New)
            {
                e.Cancel = true;
            }
        }

        private void DevSelectWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
    }

    /// <summary>
    /// Plain holder for one device entry: text, brush, image, grid row and column, device path and
    /// an enabled flag. None of the setters raise PropertyChanged.
    /// </summary>
    public class DevData
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        private RelayCommand _OpenCmd;
        public RelayCommand DevOpenCmd
        {
            get { return _OpenCmd; }
            set { _OpenCmd = value; }
        }

        public bool DevOpenCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Raises PropertyChanged using the command parameter's text as the property name, so
        /// listeners receive the parameter rather than a real property name. A null parameter
        /// throws in ToString.
        /// </summary>
        public void DevOpenCmd_Execute(object parameter)
        {
            OnPropertyChanged(parameter.ToString());
        }

        /// <summary>
        /// Leaves SubDevContent null. DevIndex and DevType are not set by either constructor, so
        /// they keep their defaults until assigned.
        /// </summary>
        public DevData(string devContent, System.Windows.Media.Brush brush, System.Windows.Media.ImageSource imgSource, int row, int col, string devPath, bool enable)
        {
            DevContent = devContent;
            Brush = brush;
            ImgSource = imgSource;
            Row = row;
            Col = col;
            DevPath = devPath;
            Enable = enable;
            DevOpenCmd = new RelayCommand(DevOpenCmd_Execute, DevOpenCmd_CanExecute);
        }

        public DevData(string devContent, string subDevContent, System.Windows.Media.Brush brush, System.Windows.Media.ImageSource imgSource, int row, int col, string devPath, bool enable)
        {
            DevContent = devContent;
            SubDevContent = subDevContent;
            Brush = brush;
            ImgSource = imgSource;
            Row = row;
            Col = col;
            DevPath = devPath;
            Enable = enable;
            DevOpenCmd = new RelayCommand(DevOpenCmd_Execute, DevOpenCmd_CanExecute);
        }

        private int _devIndex;
        public int DevIndex
        {
            get { return _devIndex; }
            set { _devIndex = value; }
        }

        private MainWindowViewModel.DEV_PID_INDEX _devType;
        public MainWindowViewModel.DEV_PID_INDEX DevType
        {
            get { return _devType; }
            set { _devType = value; }
        }

        private string _content;
        public string DevContent
        {
            get { return _content; }
            set { _content = value; }
        }

        private string _subContent;
        public string SubDevContent
        {
            get { return _subContent; }
            set { _subContent = value; }
        }

        private System.Windows.Media.Brush _brush;
        public Brush Brush
        {
            get { return _brush; }
            set { _brush = value; }
        }

        private System.Windows.Media.ImageSource _imgSource;
        public ImageSource ImgSource
        {
            get { return _imgSource; }
            set { _imgSource = value; }
        }

        private int _row;
        public int Row
        {
            get { return _row; }
            set { _row = value; }
        }

        private int _col;
        public int Col
        {
            get { return _col; }
            set { _col = value; }
        }

        private string _devPath;
        public string DevPath
        {
            get { return _devPath; }
            set { _devPath = value; }
        }

        private bool _enable;
        public bool Enable
        {
            get { return _enable; }
            set { _enable = value; }
        }
    }

    /// <summary>The page frame's visibility: hidden while the device list shows (IsPageShow true).</summary>
    public class InverseBoolToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Only a boxed true gives Collapsed. False, null and non-bool values all give Visible.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is bool shown && shown ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Hidden and Collapsed map back to true and Visible to false. A value that is not a
        /// Visibility also gives false.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is Visibility visibility && visibility != Visibility.Visible;
        }
    }
}
