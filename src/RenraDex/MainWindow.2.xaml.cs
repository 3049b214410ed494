/*
 * Builds the main window's menu and device cards, and keeps the cards in step with the machine
 * records and with the user's open and close choices. The constructor creates twelve fixed cards.
 * It then asks DeviceControl for the machine records and appends one card per record, hooking
 * DevOpen to each appended card and to DeviceControl.DevOpened. UpdateMachin loops every two
 * seconds, matching appended cards to records by name and resetting their name, icon, type and
 * channel. DevOpen answers a card's IsLinked change with confirmation dialogs, restyles the card
 * and calls DeviceControl.TurnOnOfMachin on a worker task; the _switching flag keeps it from
 * reacting to its own change.
 */
using RenraDex.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Security.Policy;


namespace RenraDex
{
    public partial class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Fills the menu and the device cards once, at construction; in design mode nothing is
        /// built, so FirstPageData and DevDatas stay null.
        /// </summary>
        public MainWindowViewModel()
        {
            if (!IsInDesignModel)
            {
                //左侧一级菜单
                FirstPageData = new List<MainContentShowData>()
                {
                    new MainContentShowData() { PageData=new IndexPageData() { },MenuName="運行主頁",MenuIcon="Img/Menu/運行主頁_w.png"},
                    new MainContentShowData() { PageData=new ManualPageData() { },MenuName="按鍵狀態",MenuIcon="Img/Menu/手動_w.png"},
                    new MainContentShowData() { PageData=new ConfigPageData() { },MenuName="修改配置",MenuIcon="Img/Menu/修改配置_w.png"},
                    new MainContentShowData() { PageData=new SettingPageData() { },MenuName="系統設置",MenuIcon="Img/Menu/系統設置_w.png"},
                    new MainContentShowData() { PageData=new HelpPageData() { },MenuName="簡易教程",MenuIcon="Img/Menu/簡易教程_w.png"},
                    new MainContentShowData() { PageData=new AboutPageData() { },MenuName="關于鈳科",MenuIcon="Img/Menu/關于鈳科_w.png"},
                    new MainContentShowData() { PageData=null,MenuName="系統注銷",MenuIcon="Img/Menu/系統注銷_w.png"}
                   
                };
                //假数据 系统运行主页面 的设备显示 
                DevDatas = new List<DevData>() {
                    new DevData("调理机1", Brushes.DarkViolet, new BitmapImage(new Uri("/RenraDex;component/Img/processor_w.png",UriKind.Relative)),0,0,IsConnect[0]),
                    new DevData("调理机2", Brushes.DarkViolet, new BitmapImage(new Uri("/RenraDex;component/Img/processor_w.png",UriKind.Relative)),0,1, IsConnect[1]),
                    new DevData("调理机3", Brushes.DarkViolet, new BitmapImage(new Uri("/RenraDex;component/Img/processor_w.png",UriKind.Relative)),0,2, IsConnect[2]),
                    new DevData("滴沥线1", Brushes.DarkViolet, new BitmapImage(new Uri("/RenraDex;component/Img/dripline_w.png",UriKind.Relative)),1,0,IsConnect[3]),
                    new DevData("滴沥线2", Brushes.DarkViolet, new BitmapImage(new Uri("/RenraDex;component/Img/dripline_w.png",UriKind.Relative)),1,1,IsConnect[4]),
                    new DevData("滴沥线3", Brushes.DarkViolet, new BitmapImage(new Uri("/RenraDex;component/Img/dripline_w.png",UriKind.Relative)),1,2,IsConnect[5]),
                    new DevData("投料机1", Brushes.DarkViolet, new BitmapImage(new Uri("/RenraDex;component/Img/feeder_w.png",UriKind.Relative)),2,0,IsConnect[6]),
                    new DevData("投料机2", Brushes.DarkViolet, new BitmapImage(new Uri("/RenraDex;component/Img/feeder_w.png",UriKind.Relative)),2,1,IsConnect[7]),
                    new DevData("投料机3", Brushes.DarkViolet, new BitmapImage(new Uri("/RenraDex;component/Img/feeder_w.png",UriKind.Relative)),2,2,IsConnect[8]),
                    new DevData("包装机1", Brushes.DarkViolet, new BitmapImage(new Uri("/RenraDex;component/Img/package_w.png",UriKind.Relative)),3,0,true),
                    new DevData("包装机2", Brushes.DarkViolet, new BitmapImage(new Uri("/RenraDex;component/Img/package_w.png",UriKind.Relative)),3,1,true),
                    new DevData("包装机3", Brushes.DarkViolet, new BitmapImage(new Uri("/RenraDex;component/Img/package_w.png",UriKind.Relative)),3,2,true),

                };
                // DevOpen also handles DeviceControl.DevOpened. The record fill that follows
                // passes DeviceUserInfos by ref, so that call can replace the list object itself.
                DeviceControl.DevOpened += DevOpen;
                //动态的设备显示
                DeviceControl.GetMachinRouteList(ref DeviceUserInfos);
                // Appended cards follow the twelve fixed ones, so the card for record i sits at
                // index 12 + i; UpdateMachin's iStart relies on this order.
                for (int i = 0; i < DeviceUserInfos.Count; i++)
                {
                    // IsConnect has only nine entries, so records beyond them start unlinked.
                    // Every added card starts with the reserved-device icon,
                    // and its type and channel come from the record.
                    DevDatas.Add(new DevData(DeviceUserInfos[i].MACHIN_NAME.Trim(), Brushes.DarkViolet,
                        new BitmapImage(new Uri("Img/Menu/预留设备.png", UriKind.Relative)), DeviceUserInfos[i].MACHIN_TYPE, DeviceUserInfos[i].ROUTE_CHANNEL,
                        i < IsConnect.Length && IsConnect[i]));
                    // Only appended cards are hooked to DevOpen here; the twelve fixed cards get
                    // no PropertyChanged subscription in this constructor.
                    DevDatas.Last().PropertyChanged+=DevOpen;
                }
            }
        }
        /// <summary>
        /// Set only around DevOpen's own IsLinked = true assignments, so the change event that
        /// assignment raises returns early at the guard instead of opening a second dialog.
        /// </summary>
        private bool _switching;

        /// <summary>
        /// Freezing makes the bitmap read-only and usable from a thread other than the one that
        /// created it, which is how UpdateMachin's icons get assigned from its loop.
        /// </summary>
        private static BitmapImage FrozenIcon(string path)
        {
            BitmapImage icon = new BitmapImage(new Uri(path, UriKind.Relative));
            icon.Freeze();
            return icon;
        }

        /// <summary>
        /// Never returns: each pass rebuilds the running list and re-syncs the appended cards with
        /// DeviceUserInfos, then sleeps two seconds, so it blocks whatever thread calls it.
        /// </summary>
        private void UpdateMachin()
        {

             while (true)
            {
                // Read on every pass, so a change in the record count moves iStart on the next
                // pass.
                int iLength= DeviceUserInfos.Count;
                string strMachin = "";
                // Only the first nine cards (indexes 0 to 8) can enter the list, so the packaging
                // cards at 9 to 11 never do. With 调理机1 and 滴沥线2 linked, the list is "调理机1/滴沥线2/".
                for (int i = 0; i < DevDatas.Count; i++)
                {
                    if (i>8)//加一个跳出 不把预留设备写入字符串
                    {
                        break;
                    }
                    if (DevDatas[i].IsLinked)
                    {
                        strMachin += DevDatas[i].DeviceName.ToString().Trim() + "/";
                    }
                }
                // With 12 fixed cards and 3 records DevDatas holds 15, so iStart is 12. The result
                // is right only while each record has exactly one appended card and those cards
                // are last; more records than cards makes iStart negative and the indexing throw.
                int iStart = DevDatas.Count - iLength;
                // For each entry in the device list, the cards from the first dynamic card onward are
                // compared by their trimmed name.
                for (int i = 0; i < iLength; i++)
                {
                    // Card names were trimmed when created, so a trimmed record name can equal
                    // them exactly.
                    string strName = DeviceUserInfos[i].MACHIN_NAME.Trim();

                    for (int j = iStart; j < DevDatas.Count; j++)
                    {
                        if (DevDatas[j].DeviceName== strName)
                        {
                            // Adding a linked card's name to the running list keeps the positional
                            // rule below from renaming that card on a later record.
                            if (DevDatas[j].IsLinked)//开启“在运行”
                            {
                                strMachin += DevDatas[j].DeviceName.Trim() + "/";
                                DevDatas[j].DeviceName = strName;
                                DevDatas[j].DeviceColor = Brushes.DarkViolet;
                                // A new frozen bitmap is made on every pass for every matched
                                // card.
                                DevDatas[j].DeviceIcon = FrozenIcon("Img/Menu/在运行.png");
                                DevDatas[j].Routechannel = DeviceUserInfos[i].ROUTE_CHANNEL;
                                DevDatas[j].DevType = DeviceUserInfos[i].MACHIN_TYPE;
                                // IsConnect has nine entries, so only indexes below 9 take a flag from it.
                                if (j < IsConnect.Length) DevDatas[j].IsLinked = IsConnect[j];
                            }
                            else//关闭“在运行”
                            {
                                // A matched card that is not linked gets the reserved-device icon
                                // and stays out of the running list.
                                DevDatas[j].DeviceName = strName;
                                DevDatas[j].DeviceColor = Brushes.DarkViolet;
                                DevDatas[j].DeviceIcon = FrozenIcon("Img/Menu/预留设备.png");
                                DevDatas[j].Routechannel = DeviceUserInfos[i].ROUTE_CHANNEL;
                                DevDatas[j].DevType = DeviceUserInfos[i].MACHIN_TYPE;
                                if (j < IsConnect.Length) DevDatas[j].IsLinked = IsConnect[j];

                            }
                        }
                        else
                        {
                            // The trailing "/" keeps one name from matching only as the start of
                            // another listed name. The card at this entry's position, if its name is
                            // not in the running list, takes over this entry's name, type and channel,
                            // and is shown as a reserved device.
                            if (j - iStart == i && !strMachin.Contains(DevDatas[j].DeviceName.Trim() + "/"))
                            {
                                DevDatas[j].DeviceName = strName;
                                DevDatas[j].DeviceColor = Brushes.DarkViolet;
                                DevDatas[j].DeviceIcon = FrozenIcon("Img/Menu/预留设备.png");
                                DevDatas[j].Routechannel = DeviceUserInfos[i].ROUTE_CHANNEL;
                                DevDatas[j].DevType = DeviceUserInfos[i].MACHIN_TYPE;
                                if (j < IsConnect.Length) DevDatas[j].IsLinked = IsConnect[j];
                                // Removing first leaves exactly one DevOpen subscription however
                                // many passes run; removing a handler that is not attached does
                                // nothing.
                                DevDatas[j].PropertyChanged -= DevOpen;
                                DevDatas[j].PropertyChanged += DevOpen;
                            }
                            
                        }
                    }
                }
                // Sets the two-second period; there is no exit condition, so the loop runs until
                // the process ends.
                Thread.Sleep(2000);
            }
        }



        #region 成员
        private BitmapSource _IconImgSource;


        /// <summary>
        /// 图标资源
        /// </summary>
        public BitmapSource IconImgSource
        {
            get { return _IconImgSource; }
            // Raises the change notice on every assignment, even when the value is unchanged; the
            // other properties here follow the same pattern.
            set
            {
                _IconImgSource = value;
                DoNotify("IconImgSource");
            }
        }

        private List<MainContentShowData> _FirstPageData;

        /// <summary>
        /// 一级菜单页面数据
        /// </summary>
        public List<MainContentShowData> FirstPageData
        {
            get { return _FirstPageData; }
            set
            {
                _FirstPageData = value;
                DoNotify("FirstPageData");
            }
        }

        /// <summary>
        /// Starts as an empty list rather than null.
        /// </summary>
        private List<PictureBox> _PictureBoxStyleInfo = new List<PictureBox>();

        /// <summary>
        /// 设备卡的图标对象
        /// </summary>
        public List<PictureBox> PictureBoxStyleInfo
        {
            get { return _PictureBoxStyleInfo; }
            set
            {
                _PictureBoxStyleInfo = value;
                DoNotify("PictureBoxStyleInfo");
            }
        }

        /// <summary>
        /// A List raises no collection-change events, so bound views see added or removed cards
        /// only when the whole list is reassigned through the setter.
        /// </summary>
        private List<DevData> _DevDatas;
        /// <summary>
        /// 一二行 设备数据
        /// </summary>
        public List<DevData> DevDatas
        {
            get { return _DevDatas; }
            set { _DevDatas = value; DoNotify("DevDatas"); }
        }
        #endregion


        #region 重要的方法

        /// <summary>
        /// 界面设备按钮点击方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DevOpen(object sender, PropertyChangedEventArgs e)
        {
            // The cast throws for any sender that is neither a DevData nor null; a null sender
            // returns at the next check.
            DevData dev = (DevData)sender;

            if (dev == null) return; 

            // Any property other than IsLinked, such as the name, icon or color that this method
            // and UpdateMachin set, is ignored.
            if (e.PropertyName !="IsLinked") return;
            if (_switching) return;

            if (dev.DevGrid == 1)
            {
                // The check reads IsLinked as it stands after the change that raised the event:
                // false leads to the open prompt, true to the close prompt.
                if (!dev.IsLinked)
                {
                    // ShowDialog blocks until the window closes; a cancelled dialog leaves the
                    // card as it is, apart from the final restyling.
                    MessageWindow window = new MessageWindow("确定打开调理机"+ dev.DeviceName+"?");
                    window.ShowDialog();
                    if (window.IsOk)
                    {
                        // new DevTypeEnum() is the zero value, DevCondition, used as the receiver,
                        // while DevType is passed in. The name ends in Routechannel + 1, so
                        // channel 2 gives a name ending in 3. For an appended card, UpdateMachin
                        // later restores the record name unless this name equals it or, with "/"
                        // added, is in the running list.
                        dev.DeviceName = new DevTypeEnum().GetEnumDescription(dev.DevType).ToString() + "" + (dev.Routechannel + 1);
                        dev.DeviceColor = Brushes.DarkViolet;
                        dev.DeviceIcon = new BitmapImage(new Uri("/RenraDex;component/Img/processor_w.png", UriKind.Relative));
                        // The flag must go up before IsLinked changes and down right after,
                        // because the change event fires during the assignment.
                        _switching = true;
                        dev.IsLinked = true;
                        _switching = false;
                        // Task.Run keeps the device call off the dialog thread. Opening and
                        // closing make this same call with only grid and channel, so nothing
                        // passed separates on from off.
                        Task.Run(() => DeviceControl.TurnOnOfMachin(1, dev.Routechannel));
                    }
                }
                else
                {
                    // Either answer leads to the same close prompt and the same steps; IsOk1 only
                    // selects between two identical paths.
                    MessageWindow2 window = new MessageWindow2("是否开启一键开机机械手臂故障检测！");
                    window.ShowDialog();
                    if(window.IsOk1)
                    {
                        MessageWindow window1 = new MessageWindow("确定关闭调理机" + dev.DeviceName + "?");
                        window1.ShowDialog();
                        if (window1.IsOk)
                        {
                            // On an appended card this fixed name lasts only until UpdateMachin's
                            // next pass, which gives the positional card its record name back
                            // because "预留设备" is not in the running list.
                            dev.DeviceName = "预留设备";
                            dev.DeviceColor = Brushes.CornflowerBlue;
                            dev.DeviceIcon = new BitmapImage(new Uri("/RenraDex;component/Img/Menu/预留设备.png", UriKind.Relative));
                            dev.IsLinked = false;
                            Task.Run(() => DeviceControl.TurnOnOfMachin(1, dev.Routechannel));
                        }
                    }
                    else
                    {
                        MessageWindow window1 = new MessageWindow("确定关闭调理机" + dev.DeviceName + "?");
                        window1.ShowDialog();
                        if (window1.IsOk)
                        {
                            dev.DeviceName = "预留设备";
                            dev.DeviceColor = Brushes.CornflowerBlue;
                            dev.DeviceIcon = new BitmapImage(new Uri("/RenraDex;component/Img/Menu/预留设备.png", UriKind.Relative));
                            dev.IsLinked = false;
                            Task.Run(() => DeviceControl.TurnOnOfMachin(1, dev.Routechannel));
                        }

                    }
                }

            }
            else if (dev.DevGrid == 2)
            {
                // Mirrors grid 1 with the dripline icon and grid argument 2.
                if (!dev.IsLinked)
                {
                    MessageWindow window = new MessageWindow("确定打开滴沥线" + dev.DeviceName + "?");
                    window.ShowDialog();
                    if (window.IsOk)
                    {
                        dev.DeviceName = new DevTypeEnum().GetEnumDescription(dev.DevType).ToString() + "" + (dev.Routechannel + 1);
                        dev.DeviceColor = Brushes.DarkViolet;
                        dev.DeviceIcon = new BitmapImage(new Uri("/RenraDex;component/Img/dripline_w.png", UriKind.Relative));
                        _switching = true;
                        dev.IsLinked = true;
                        _switching = false;
                        Task.Run(() => DeviceControl.TurnOnOfMachin(2, dev.Routechannel));
                    }
                }
                else
                {
                    MessageWindow2 window = new MessageWindow2("是否开启一键开机机械手臂故障检测！");
                    window.ShowDialog();
                    if (window.IsOk1)
                    {
                        MessageWindow window1 = new MessageWindow("确定关闭滴沥线" + dev.DeviceName + "?");
                        window1.ShowDialog();
                        if (window1.IsOk)
                        {
                            dev.DeviceName = "预留设备";
                            dev.DeviceColor = Brushes.CornflowerBlue;
                            dev.DeviceIcon = new BitmapImage(new Uri("/RenraDex;component/Img/Menu/预留设备.png", UriKind.Relative));
                            dev.IsLinked = false;
                            Task.Run(() => DeviceControl.TurnOnOfMachin(2, dev.Routechannel));
                        }
                    }
                    else
                    {
                        MessageWindow window1 = new MessageWindow("确定关闭滴沥线" + dev.DeviceName + "?");
                        window1.ShowDialog();
                        if (window1.IsOk)
                        {
                            dev.DeviceName = "预留设备";
                            dev.DeviceColor = Brushes.CornflowerBlue;
                            dev.DeviceIcon = new BitmapImage(new Uri("/RenraDex;component/Img/Menu/预留设备.png", UriKind.Relative));
                            dev.IsLinked = false;
                            Task.Run(() => DeviceControl.TurnOnOfMachin(2, dev.Routechannel));
                        }

                    }
                }


            }
            else if (dev.DevGrid == 3)
            {
                // Grid 3 closes after a single prompt, without the MessageWindow2 step used by
                // grids 1 and 2.
                if (!dev.IsLinked)
                {
                    MessageWindow window = new MessageWindow("确定打开投料机" + dev.DeviceName + "?");
                    window.ShowDialog();
                    if (window.IsOk)
                    {
                        dev.DeviceName = new DevTypeEnum().GetEnumDescription(dev.DevType).ToString() + "" + (dev.Routechannel + 1);
                        dev.DeviceColor = Brushes.DarkViolet;
                        dev.DeviceIcon = new BitmapImage(new Uri("/RenraDex;component/Img/feeder_w.png", UriKind.Relative));
                        _switching = true;
                        dev.IsLinked = true;
                        _switching = false;
                        Task.Run(() => DeviceControl.TurnOnOfMachin(3, dev.Routechannel));
                    }
                }
                else
                {
                    MessageWindow window = new MessageWindow("确定关闭投料机" + dev.DeviceName + "?");
                    window.ShowDialog();
                    if (window.IsOk)
                    {
                        dev.DeviceName = "预留设备";
                        dev.DeviceColor = Brushes.CornflowerBlue;
                        dev.DeviceIcon = new BitmapImage(new Uri("/RenraDex;component/Img/Menu/预留设备.png", UriKind.Relative));
                        dev.IsLinked = false;
                        Task.Run(() => DeviceControl.TurnOnOfMachin(3, dev.Routechannel));
                    }
                }

            }
            else if (dev.DevGrid == 4)
            {
                // Same steps as grid 3, with the package icon and grid argument 4.
                if (!dev.IsLinked)
                {
                    MessageWindow window = new MessageWindow("确定打开包装机" + dev.DeviceName + "?");
                    window.ShowDialog();
                    if (window.IsOk)
                    {
                        dev.DeviceName = new DevTypeEnum().GetEnumDescription(dev.DevType).ToString() + "" + (dev.Routechannel + 1);
                        dev.DeviceColor = Brushes.DarkViolet;
                        dev.DeviceIcon = new BitmapImage(new Uri("/RenraDex;component/Img/package_w.png", UriKind.Relative));
                        _switching = true;
                        dev.IsLinked = true;
                        _switching = false;
                        Task.Run(() => DeviceControl.TurnOnOfMachin(4, dev.Routechannel));
                    }
                }
                else
                {
                    MessageWindow window = new MessageWindow("确定关闭包装机" + dev.DeviceName + "?");
                    window.ShowDialog();
                    if (window.IsOk)
                    {
                        dev.DeviceName = "预留设备";
                        dev.DeviceColor = Brushes.CornflowerBlue;
                        dev.DeviceIcon = new BitmapImage(new Uri("/RenraDex;component/Img/Menu/预留设备.png", UriKind.Relative));
                        dev.IsLinked = false;
                        Task.Run(() => DeviceControl.TurnOnOfMachin(4, dev.Routechannel));
                    }
                }

            }

            // Runs after every branch, including cancelled dialogs. Grids 1 and 2 get a new icon
            // and grids 3 and 4 a new color, so a processor just opened swaps processor_w.png for
            // 在运行.png here.
            if (dev.IsLinked)
            {
                if (dev.DevGrid == 1 || dev.DevGrid == 2)
                {
                    dev.DeviceIcon = new BitmapImage(new Uri("Img/Menu/在运行.png", UriKind.Relative));
                }
                else
                {
                    dev.DeviceColor = Brushes.DarkViolet;
                }
            }
            else
            {
                if (dev.DevGrid == 1 || dev.DevGrid == 2)
                {
                    dev.DeviceIcon = new BitmapImage(new Uri("/RenraDex;component/Img/Menu/预留设备.png", UriKind.Relative));
                }
                else
                {
                    dev.DeviceColor = Brushes.CornflowerBlue;
                }

            }

        }

        #endregion

        /// <summary>
        /// Copying this struct copies the StringBuilder and DevData references, so copies share
        /// those objects.
        /// </summary>
        public struct IF_DEV_ADD_INST
        {
            public int DevType;
            public int DevGrid;
            public byte Addr;
            public StringBuilder str;
            public DevData dev;
        }

        /// <summary>
        /// Filled by GetMachinRouteList in the constructor; UpdateMachin rereads its Count on each
        /// pass and matches card names against its trimmed MACHIN_NAME values.
        /// </summary>
        public List<DEVICE_USER_INFO> DeviceUserInfos = new List<DEVICE_USER_INFO>();  //设备信息结构体 链表 树怒机设备 属性    类型 名称  通道 功能  
        /// <summary>
        /// Indexes 0 to 8 line up with the first nine fixed cards; other readers check against
        /// Length before indexing.
        /// </summary>
        private bool[] IsConnect = Enumerable.Repeat(true, 9).ToArray();  //表示9个设备 false 表示未连接 true 表示已连接  
        /// <summary>
        /// A new Command is created on every read of this property.
        /// </summary>
        public Command ButtonCommand => new Command(new Action<object>((x) =>
       {
           // A null parameter makes ToString throw; any value other than "CloseMainWindow" does
           // nothing.
           switch (x.ToString())
           {
               case "CloseMainWindow":
                   // Clearing RunFlag and pausing 100 ms before Environment.Exit gives code
                   // polling the flag that long to see it, since Exit then ends the process and
                   // all its threads.
                   GlobalParameters.RunFlag = false;
                   Thread.Sleep(100);
                   Environment.Exit(Environment.ExitCode);
                   break;
               default:
                   break;
           }
       }));

        #region 枚举
        /// <summary>
    /// 设备类型
    /// </summary>
    public enum DevTypeEnum
        {
            /// <summary>
            /// 调理机
            /// </summary>
            [System.ComponentModel.Description("调理机")]
            DevCondition,
            /// <summary>
            /// 滴沥线
            /// </summary>
            [System.ComponentModel.Description("滴沥线")]
            DevEaves,
            /// <summary>
            /// 投料机
            /// </summary>
            [System.ComponentModel.Description("投料机")]
            DevFeeHopper,
            /// <summary>
            /// 包装机
            /// </summary>
            [System.ComponentModel.Description("包装机")]
            DevPackage
        }

        #endregion
    }
}
