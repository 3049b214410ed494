using RenraDex.ControlWindow;
using RenraDex.Helpers;
using RenraDex.Hotel2;
using RenraDex.Killer;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RenraDex
{
    public partial class MainWindowViewModel : ViewModelBase
    {
        public void Setup()
        {
            _mainWindow = new MainWindow();
            var client = new PipeClient("PipeM");
            client.OnReceiveMessage += messageStr =>
            {
                if (IsProtected)
                {
                    if (Encoding.UTF8.GetBytes(messageStr).Length < 8)
                    {
                        return;
                    }
                    var typeIndex = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(messageStr), 0, 8);
                    var message = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(messageStr), 8, Encoding.UTF8.GetBytes(messageStr).Length - 8);
                    switch (typeIndex)
                    {
                        case PipeType.COMPLETE:
                            var window = new NotifyWindow(message);
                            window.Show();
                            break;
                        case PipeType.PLAY:
                            if (TabIndex != (int)Pages.ConversationRecord)
                            {
                                break;
                            }
                            string filePath = CheckDir() + message + ".mp3";
                            Player.OpenFile(filePath);
                            break;
                        case PipeType.SET_WINDOW_SHOW:
                            _mainWindow.SetShの株();
                            break;
                        case PipeType.PAGE_TWO:
                            const int page = 1;
                            Task.Run(() =>
                            {
                                if (ThreadSuntime != null && ThreadSuntime.IsAlive)
                                {
                                    ThreadSuntime.Abort();
                                }
                                SuntimeThreadIndex = 2;
                                ThreadSuntime = new Thread(() =>
                                {
                                    Hotel2Suntime(int.Parse(message), page, OperatorType.ZhuYuan);
                                });
                                ThreadSuntime.Start();
                                _mainWindow.Dispatcher.Invoke(_mainWindow.SetShの株);
                            });
                            break;
                        case PipeType.PAGE_TWO_DOC:
                            const int page1 = 2;
                            if (ThreadSuntime != null && ThreadSuntime.IsAlive)
                            {
                                ThreadSuntime.Abort();
                            }
                            SuntimeThreadIndex = 2;
                            ThreadSuntime = new Thread(() =>
                            {
                                Hotel2Suntime(int.Parse(message), page1, OperatorType.ZhuYuan);
                            });
                            ThreadSuntime.Start();
                            break;
                        case PipeType.MEASURE:
                            new Thread(() =>
                            {
                                Process.Start(message);
                            }).Start();
                            break;
                        case PipeType.BUSINESS_OPEN:
                            if (IsBusinessRun)
                            {
                                return;
                            }
                            MainWindowViewModel.Instance.IsBusinessRun = true;

                            List<string> ringList = new List<string>() { //环池列表
                                "厨师门岗", "收银员(二楼火锅)", "收银员(包厢)", "预订部门岗", "收银员(一楼大厅)",
                                "收银员(咖啡区)", "收银员(火锅)", "前台（值班室）", "收银（百货区）", "收银员(服务台)", "小厨房", "西吧台",
                                "私人会所(过道)", "私人会所包厢", "大厅（西）", "大厅（东）", "错层大厅", "二楼火锅（北）",
                                "二楼火锅（南）", "吸烟室(楼梯口)", "百货（大席位）", "百货（小席位）", "百货（试衣间）", "商务大厅（东）",
                                "威士忌包厢(服务通道)", "威士忌包厢(出口)", "走廊东段", "走廊西段", "四楼东段", "會議室", "三楼走廊(北)",
                                "三楼南包厢", "三楼北包厢", "三楼走廊(南)", "四楼西段(会议室前)", "三楼东段", "餐厅外通道", "楼梯口", "餐厅",
                                "屏风背后", "沙发后", "解毒室、播报室", "店门口", "45号卫生间", "44号卫生间", "二楼30号卫生间", "42号卫生间",
                                "一楼3号卫生间", "厨房灶前", "洗菜间", "邮票包厢", "厨房灶后", "服务通道（二楼卫生间）", "服务通道（大厅卫生间）",
                                "棋牌包厢", "休息室（西）", "休息室（东）", "西厢房（楼梯内侧）", "苗家小城", "欢迎光临", "店门口（东）"
                            };

                            for (int i = 0; i < ringList.Count; i++)
                            {
                                _ringWindowViewModel.RingWindowList.Add(new RingData(ringList[i], Brushes.DarkViolet, new BitmapImage(new Uri(@"images/icon_fangjian.png", UriKind.Relative)), i / 3, i % 3));
                            }
                            if (IsSecondAccess)
                            {
                                return;
                            }
                            //小平板区域
                            List<DevData> devDataList = new List<DevData>
                            {
                                new DevData("小平板演示", System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri(@"images/icon_combine.png", UriKind.Relative)), 0, 0, _devAliveStates[0], true),
                                new DevData("5楼公共卫生间（餐饮男）", System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri(@"images/icon_combine.png", UriKind.Relative)), 0, 1, _devAliveStates[1], true),
                                new DevData("5楼公共卫生间（餐饮女）", System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri(@"images/icon_combine.png", UriKind.Relative)), 0, 2, _devAliveStates[2], true),
                                new DevData("5楼东大厅（过道）", System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri(@"images/icon_combine.png", UriKind.Relative)), 1, 0, _devAliveStates[3], true),
                                new DevData("5楼东大厅（百货区）", System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri(@"images/icon_combine.png", UriKind.Relative)), 1, 1, _devAliveStates[4], true),
                                new DevData("百货区卫生间（餐饮男）", System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri(@"images/icon_combine.png", UriKind.Relative)), 1, 2, _devAliveStates[5], true),
                                new DevData("百货区卫生间（餐饮女）", System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri(@"images/icon_combine.png", UriKind.Relative)), 2, 0, _devAliveStates[6], true),
                                new DevData("西大厅（西北角）", System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri(@"images/icon_combine.png", UriKind.Relative)), 2, 1, _devAliveStates[7], true),
                                new DevData("三楼东卫生间（公共男）", System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri(@"images/icon_combine.png", UriKind.Relative)), 2, 2, _devAliveStates[8], true),
                                new DevData("三楼东走廊（东北角）", System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri(@"images/icon_combine.png", UriKind.Relative)), 3, 0, _devAliveStates[9], true),
                                new DevData("三楼东走廊（西）", System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri(@"images/icon_combine.png", UriKind.Relative)), 3, 1, _devAliveStates[10], true),
                                new DevData("四楼西走廊", System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri(@"images/icon_combine.png", UriKind.Relative)), 3, 2, _devAliveStates[11], true),
                                new DevData("四楼东卫生间（公共男）", System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri(@"images/icon_combine.png", UriKind.Relative)), 4, 0, _devAliveStates[12], true),
                                new DevData("四楼会议室走廊", System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri(@"images/icon_combine.png", UriKind.Relative)), 4, 1, _devAliveStates[13], true),
                                new DevData("小平板整", System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri(@"images/icon_combine.png", UriKind.Relative)), 4, 2, _devAliveStates[14], true),
                                new DevData("六楼卫生间（公共女）", System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri(@"images/icon_combine.png", UriKind.Relative)), 5, 0, _devAliveStates[15], true),
                                new DevData("六楼走廊", System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri(@"images/icon_combine.png", UriKind.Relative)), 5, 1, _devAliveStates[16], true),
                                new DevData("东区机房", System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri(@"images/icon_combine.png", UriKind.Relative)), 5,2, _devAliveStates[17], true),
                                new DevData("19楼走廊（东半段）", System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri(@"images/icon_combine.png", UriKind.Relative)), 6, 0, _devAliveStates[18], true),
                                new DevData("19楼走廊（西半段）", System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri(@"images/icon_combine.png", UriKind.Relative)), 6,1, _devAliveStates[19], true),
                                new DevData("14楼卫生间（公共男）", System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri(@"images/icon_combine.png", UriKind.Relative)), 6,2, _devAliveStates[20], true),
                                new DevData("14楼电梯口走廊", System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri(@"images/icon_combine.png", UriKind.Relative)), 7, 0, _devAliveStates[21], true),
                                new DevData("14楼北走廊", System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri(@"images/icon_combine.png", UriKind.Relative)), 7, 1, _devAliveStates[22], true),
                                new DevData("14楼西走廊", System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri(@"images/icon_combine.png", UriKind.Relative)), 7, 2, _devAliveStates[23], true),
                                new DevData("20楼卫生间（公共男），20楼1-6区连接处", System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri(@"images/icon_combine.png", UriKind.Relative)), 8, 0, _devAliveStates[24], true),
                                new DevData("8楼卫生间（公共男）", System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri(@"images/icon_combine.png", UriKind.Relative)), 8,1, _devAliveStates[25], true),
                                new DevData("15楼卫生间（公共女），15楼南半段，15楼北半段", System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri(@"images/icon_combine.png", UriKind.Relative)), 8,2, _devAliveStates[26], true)
                            };
                            foreach (var devItem in devDataList)
                            {
                                devItem.PropertyChanged += DevOpen;
                                _ringWindowViewModel.RingWindowList.Add(devItem);
                            }
                            if (ThreadOpen != null && ThreadOpen.IsAlive)
                            {
                                ThreadOpen.Abort();
                            }
                            ThreadOpen = new Thread(() => { Open(false); });
                            ThreadOpen.Start();
                            break;
                    }
                }


            };
            client.Connect();
            base.Setup();
        }
    }
}
