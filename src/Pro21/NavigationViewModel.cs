using System;
using System.Windows.Input;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Interop;
using System.Management;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using Helpers;
using USBLib;

namespace RenraDex.Keyboard.Pro21
{
	public partial class NavigationViewModel : ViewModelBase
	{
		#region 单例实例（确保只有一个存在的实例）
		private static NavigationViewModel instance = null;

		public static NavigationViewModel Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new NavigationViewModel();
				}
				return instance;
			}
			set { instance = value; }
		}
		#endregion

		[DllImport("msvcrt.dll", EntryPoint = "memcpy", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe void memcpy(void* dst, void* src, int count);

		#region 数据
		public DevCfg devCfg;

		private byte[] key_mem_buf = new byte[6 * 4096];

		public layer_key_t[] layer_key = new layer_key_t[4];

		public enum MEM_NUM
		{
			KEY_M1,
			KEY_M2,
			KEY_M3,
			KEY_M4,
			ME_M1=16,
		}

		uint[,] mem_crc = new uint[3, 3] {
			{7340106, 876040464, 825832500},
			{6619211, 876040464, 825832500},
			{6946891, 876040464, 825832500}
		};
		private FullKeyProgStruct fullKeyProgStruct;
		public FullKeyProg fullKeyProg;
		public FullKeyProg fullKeyProgM1;
		public FullKeyProg fullKeyProgM2;
		public FullKeyProg fullKeyProgM3;
		public FullKeyProg fullKeyProgM4;

		private MixEnterStruct mixEnterStruct;
		public MixEnter mixEnter;
		public MixButtom mixButtom;
		public MixCircle mixCircle;
		public MixTop mixTop;

		public List<FastConn> fastConnList = new List<FastConn>();
		public int conn_index = -1;

		//字符串
		private string strFnPressed;
		private string fileDir;
		private bool isFnPressed = false;
		private bool isLoading = false;
		private bool isFirstLoad;
		private bool isHitTestVisible;
		
		private string romVer;
		private bool isLowPower = false;
		//菜单
		private bool isSaved = false;
		private bool isIAP = false;
		private bool isGameMode = false;
		private bool isBrightDown = false;

		#endregion

		#region 属性
		//是否是功能键按下去
		public bool IsFnPressed
		{
			get { return this.isFnPressed; }
			set
			{
				this.isFnPressed = value;
				this.OnPropertyChanged("IsFnPressed");
			}
		}

		//是否在加载
		public bool IsLoading
		{
			get { return this.isLoading; }
			set
			{
				this.isLoading = value;
				this.OnPropertyChanged("IsLoading");
			}
		}
		//是否是初次加载
		public bool IsFirstLoad
		{
			get { return this.isFirstLoad; }
			set
			{
				this.isFirstLoad = value;
				this.OnPropertyChanged("IsFirstLoad");
			}
		}

		public bool IsHitTestVisible
		{
			get { return this.isHitTestVisible; }
			set
			{
				this.isHitTestVisible = value;
				this.OnPropertyChanged("IsHitTestVisible");
			}
		}

		//按键延时设置
		public byte KeyDelay
		{
			get { return this.devCfg.keyDelay; }
			set
			{
				if (this.devCfg.keyDelay != value)
				{
					this.devCfg.keyDelay = value;
					this.OnPropertyChanged("KeyDelay");
					this.newTaskID++;
				}
			}
		}
		//devMode有线连接、低功耗、芯片型号
		public byte DevMode
		{
			get { return this.devCfg.devMode; }
			set
			{
				this.devCfg.devMode = value;
				this.OnPropertyChanged("DevMode");
			}
		}

		public bool IsUsbMode
		{
			get
			{
				if ((devCfg.devMode & 0x0F) == 0x0F)
					return true;
				return false;
			}
		}

		public bool IsLowPower
		{
			get
			{
				if (!this.IsUsbMode && (devCfg.devMode & 0x10) != 0)
					return true;
				return false;
			}
		}
		//板上背光模式
		public int MB_Mode
		{
			get
			{
				return NavigationViewModel.Instance.mixButtom.mode;
			}
			set
			{
				NavigationViewModel.Instance.mixButtom.mode = (byte)value;
                if (conn_index != -1)
                {
                    fastConnList[conn_index].mb_mode = (byte)value;
                }
                this.OnPropertyChanged("MB_Mode");
			}
		}
		//环绕灯光两种模式
		public int MC_Mode
		{
			get
			{
				return NavigationViewModel.Instance.mixCircle.mode;
			}
			set
			{
				if (NavigationViewModel.Instance.mixCircle.mode != value)
				{
					NavigationViewModel.Instance.mixCircle.mode = (byte)value;
					this.OnPropertyChanged("MC_Mode");
				}
			}
		}
		//环绕跟随板上
		public bool MC_Sync
		{
			get
			{
				return Convert.ToBoolean(NavigationViewModel.Instance.devCfg.circleSync);
			}
			set
			{
				if (NavigationViewModel.Instance.devCfg.circleSync != Convert.ToByte(value))
				{
					NavigationViewModel.Instance.devCfg.circleSync = Convert.ToByte(value);
					this.OnPropertyChanged("MC_Sync");
					this.newTaskID++;
					if (NavigationViewModel.Instance.devCfg.circleSync == 1)
					{
						MixCircleViewModel.Instance.PageCmd.Execute("SUB_CLOSE");
					}
				}
			}
		}
		//背光亮度
		public int Bright
		{
			get
			{
				return NavigationViewModel.Instance.devCfg.bright;
			}
			set
			{
				if (NavigationViewModel.Instance.devCfg.bright != value)
				{
					NavigationViewModel.Instance.devCfg.bright = (byte)value;
					NavigationViewModel.Instance.newTaskID++;
				}
			}
		}

		public byte LightMode
		{
			get
			{
				return NavigationViewModel.Instance.devCfg.light_mode;
			}
			set
			{
				if (NavigationViewModel.Instance.devCfg.light_mode != value)
				{
					NavigationViewModel.Instance.devCfg.light_mode = value;
					NavigationViewModel.Instance.newTaskID++;
				}
			}

		}

		public bool MixButtomActived
		{
			get
			{
				if ((devCfg.multiPlexConfig & 0x01) != 0)
					return true;
				return false;
			}
			set
			{
				if (value == true)
				{
					devCfg.multiPlexConfig |= 0x01;
					if (this.conn_index != -1)
					{
						this.fastConnList[this.conn_index].is_mb_actived = 0x01;
					}
				}
				else
				{
					devCfg.multiPlexConfig &= 0xFE;
					if (this.conn_index != -1)
					{
						this.fastConnList[this.conn_index].is_mb_actived = 0x00;
					}
				}
				newTaskID++;
			}
		}
		public bool MixTopActived
		{
			get
			{
				if ((devCfg.multiPlexConfig & 0x02) != 0)
					return true;
				return false;
			}
			set
			{
				if (value == true)
					devCfg.multiPlexConfig |= 0x02;
				else
					devCfg.multiPlexConfig &= 0xFD;
				newTaskID++;
			}
		}
		public bool MixEnterActived
		{
			get
			{
				if ((devCfg.multiPlexConfig & 0x04) != 0)
					return true;
				return false;
			}
			set
			{
				if (value == true)
					devCfg.multiPlexConfig |= 0x04;
				else
					devCfg.multiPlexConfig &= 0xFB;
				newTaskID++;
			}
		}
		public bool MixEnterEntire
		{
			get
			{
				if ((devCfg.multiPlexConfig & 0x10) != 0)
					return true;
				return false;
			}
			set
			{
				if (value == true)
					devCfg.multiPlexConfig |= 0x10;
				else
					devCfg.multiPlexConfig &= 0xEF;
				this.OnPropertyChanged("MixEnterEntire");
				newTaskID++;
			}
		}
		public bool MixCircleActived
		{
			get
			{
				if ((devCfg.multiPlexConfig & 0x08) != 0)
					return true;
				return false;
			}
			set
			{
				if (value == true)
					devCfg.multiPlexConfig |= 0x08;
				else
					devCfg.multiPlexConfig &= 0xF7;
				newTaskID++;
			}
		}

		public bool AutoSleep
		{
			get
			{
				if ((devCfg.multiPlexConfig & 0x20) != 0)
					return true;
				return false;
			}
			set
			{
				if (value == true)
					devCfg.multiPlexConfig |= 0x20;
				else
					devCfg.multiPlexConfig &= 0xDF;
				newTaskID++;
			}
		}
		//混合灯光-环绕亮度
		public byte MixCircleBright
		{
			get
			{
				return NavigationViewModel.Instance.devCfg.circleBright;
			}
			set
			{
				if (NavigationViewModel.Instance.devCfg.circleBright != value)
				{
					NavigationViewModel.Instance.devCfg.circleBright = value;
					NavigationViewModel.Instance.newTaskID++;
				}
			}
		}

		public string RomVer
		{
			get
			{
				return "V" + romVer;
			}
			set
			{
				this.romVer = value;
				this.OnPropertyChanged("RomVer");
			}
		}
		#endregion

		#region 方法
		public override bool LoadedCmd_CanExecute(object parameter)
		{
            return true;
        }

		public override void UnloadedCmd_Execute(object parameter)
		{
			//保存菜单中所做的修改
			if (this.conn_index != -1)
			{
                if (this.conn_index > this.fastConnList.Count - 1)
                {
                    MainWindowViewModel.Restart("想屁吃 UnloadedCmd_Execute(0xFF)：");
                }
                else if (fastConnList[conn_index].hidDev != null)
                {
					//保存
					this.NAVI_OFF_SAVE_CMD();
				}
			}
			//判断某个页面已经打开过了，那么有些初始化操作应该恢复到最初状态
			if (this.tPage != null)
			{
				this.PageSignal.Reset();//不对当前线程状态做读取操作
				this.oldTaskID = this.newTaskID;//恢复初值，可执行一次初始化操作
			}
			this.conn_index = -1;
			MainWindowViewModel.Instance.PageCmd.Execute("OPEN");
		}

		public void Hid_Disconnected(object sender, EventArgs e)
		{//断开，释放资源
			int del_index = -1;
			for (int i = 0; i < this.fastConnList.Count; i++)
			{
				if ((sender as UsbDevice).DevPath == this.fastConnList[i].dev_path)
				{
					del_index = i;
					break;
				}
			}
			if (del_index != -1)
			{
#if LightSync
                RenraDex.LightSync.SyncDeviceViewModel.Instance.SyncList_Remove(this.fastConnList[del_index].dev_path);
#endif
                CommonMusic.Instance.DisConnect(this.fastConnList[del_index]);
                this.fastConnList.RemoveAt(del_index);
			}
			if (del_index == this.conn_index)
			{//从导航页面退出
				this.conn_index = -1;
				base.CurPage = null;
				this.IsEnabled = false;
				MainWindowViewModel.Instance.IsPageShow = true;
			}
			else if (del_index < this.conn_index)
			{
				this.conn_index--;
			}
		}

		public override void LoadedCmd_Execute(object parameter)
		{
			this.IsLoading = true;
			for (int i = 0; i < this.fastConnList.Count; i++)
			{
				if (this.fastConnList[i].dev_path == MainWindowViewModel.Instance.newDevPath)
				{
					this.conn_index = i;
					break;
				}
			}
			if (this.conn_index < 0 || this.conn_index > this.fastConnList.Count - 1)
			{
                MainWindowViewModel.Restart("想屁吃 LoadedCmd_Execute(0xFF)：");
			}
			if (this.fastConnList[this.conn_index].hidDev == null)
			{
				bool flg = false; 
				//请求打开设备
				this.fastConnList[this.conn_index].hidDev = new UsbDevice(
					MainWindowViewModel.Instance.mainHandle,
					MainWindowViewModel.Instance.newDevPath,
					MainWindowViewModel.Instance.CalvaTecSeries[(int)MainWindowViewModel.DEV_PID_INDEX.Pro21, 3],
					new UsbDevice.DataRcvHandler(this.HidRcvProc),
					new EventHandler(Hid_Disconnected),
					out flg);
				//开始一个连接的灯效同步
				CommonMusic.Instance.Connect(this.fastConnList[this.conn_index]);
			}
			MainWindowViewModel.Instance.curUsbDev = this.fastConnList[this.conn_index].hidDev;
			this.PageCmd.Execute("OPEN");//读取设备配置
			this.PageCmd.Execute("KEY_PROG");//进入第一个页面
        }

		public override bool PageCmd_CanExecute(object parameter)
		{
            return true;
		}


		NaviPageCMD Page_Enum(Uri cur_page)
		{
			if (cur_page == null)
			{
				return NaviPageCMD.NULL;
			}
			switch (cur_page.ToString())
			{
				case "/窗体/区别/_10_2_MixBackLight.xaml":
					return NaviPageCMD.MIX_BUTTOM;
				case "/窗体/区别/_10_3_MixCircleableLight.xaml":
					return NaviPageCMD.MIX_CIRCLE;
				case "/窗体/区别/_10_4_MixTopLight.xaml":
					return NaviPageCMD.MIX_ATTACH;
				default:
					return NaviPageCMD.NULL;
			}
		}

		public override void PageCmd_Execute(object parameter)
		{
			//页面存在复用，不是每次都切换页面
			NaviPageCMD ncmd = (NaviPageCMD)Enum.Parse(typeof(NaviPageCMD), (String)parameter, true);
			if (ncmd != this.Page_Enum(this.CurPage))
			{
				switch (ncmd)
				{
					case NaviPageCMD.MIX_ATTACH:
						break;
					case NaviPageCMD.OPEN://初始化页面，得到用户的设备配置读取到界面上
						this.fullKeyProgM1 = new FullKeyProg();
						this.fullKeyProgM2 = new FullKeyProg();
						this.fullKeyProgM3 = new FullKeyProg();
						this.fullKeyProgM4 = new FullKeyProg();
						this.mixEnter = new MixEnter();
						if (this.tPage == null)
						{
							this.PageThreadInit(30);
						}
						//利用线程保证将devCfg传下去
						this.PageSignal.Set();
						this.IsEnabled = true;
						this.IsHitTestVisible = true;
                        if (conn_index != -1)
                        {
                            this.fastConnList[conn_index].hidDev.ConnMode = UsbDevice.Mode.INIT;
                        }
                        else
                        {
                            MainWindowViewModel.Restart("想屁吃BUG SwitchPageCmd_Execute(0xFF)：");
                        }
						this.init_cmd(INIT_CMD.INIT_START);
						break;
					case NaviPageCMD.KEY_PROG:
						FullKeyProgViewModel.Instance.CurPage = null;//实现该页面保存后重新打开变为初始起点
						this.CurPage = new System.Uri("/窗体/按键/_3_KeyProgPreset.xaml", System.UriKind.Relative);
						break;
					case NaviPageCMD.MIX_BUTTOM:
						this.fastConnList[conn_index].light_sync_state = 0;
						MixButtomViewModel.Instance.CurPage = null;
						this.CurPage = new System.Uri("/窗体/区别/_10_2_MixBackLight.xaml", System.UriKind.Relative);
						break;
					case NaviPageCMD.MIX_TOP:
						this.CurPage = new System.Uri("/窗体/区别/_10_4_MixTopLight.xaml", System.UriKind.Relative);
						break;
					case NaviPageCMD.MIX_ENTER:
						MixEnterViewModel.Instance.CurPage = null;
						this.CurPage = new System.Uri("/窗体/区别/_10_5_MixEnterableLight.xaml", System.UriKind.Relative);
						break;
					case NaviPageCMD.MIX_CIRCLE:
						this.fastConnList[conn_index].light_sync_state = 0;
						MixCircleViewModel.Instance.CurPage = null;
						MixCircleViewModel.Instance.IsNaviEnabled = true;
						this.CurPage = new System.Uri("/窗体/区别/_10_3_MixCircleableLight.xaml", System.UriKind.Relative);
						break;
					case NaviPageCMD.CLOSE:
						if (this.CurPage == null)
						{//直接关闭快捷灯光设置
							this.IsEnabled = false;
							MainWindowViewModel.Instance.IsPageShow = true;
						}
						else
						{
							switch (this.CurPage.ToString())
							{
								case "/窗体/区别/_10_2_MixBackLight.xaml":
									if (MixButtomViewModel.Instance.CurPage != null)
									{
										MixButtomViewModel.Instance.PageCmd.Execute("SUB_CLOSE");
									}
									else
									{
										this.IsEnabled = false;
										MainWindowViewModel.Instance.IsPageShow = true;
									}
									break;
								case "/窗体/区别/_10_3_MixCircleableLight.xaml":
									if (MixCircleViewModel.Instance.CurPage != null)
									{
										MixCircleViewModel.Instance.PageCmd.Execute("SUB_CLOSE");
									}
									else
									{
										this.IsEnabled = false;
										MainWindowViewModel.Instance.IsPageShow = true;
									}
									break;

								default:
									this.IsEnabled = false;
									MainWindowViewModel.Instance.IsPageShow = true;
									break;
							}
						}

						break;
					case NaviPageCMD.FACTORY_RESET://恢复出厂设置的命令
						this.NAVI_FACTORY_RESET_CMD();
						this.IsHitTestVisible = false;
						break;
					case NaviPageCMD.ABOUT:
						this.CurPage = new System.Uri("/窗体/导航/_8_1_About.xaml", System.UriKind.Relative);
						break;
					case NaviPageCMD.IAP_MODE://设备进入IAP升级模式
						this.NAVI_IAP_CMD();
						this.IsHitTestVisible = false;
						break;
					case NaviPageCMD.TEST://测试维修模式
                        this.IsEnabled = true;
                        break;
					default:
						break;
				}
			}
		}

		private unsafe void init_cmd(INIT_CMD init_cmd)
		{
			if (this.conn_index != -1)
			{
				this.fastConnList[conn_index].hidDev.sendBuf.data[this.fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
				this.fastConnList[conn_index].hidDev.sendBuf.data[this.fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = 0x00;
				this.fastConnList[conn_index].hidDev.sendBuf.data[this.fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)init_cmd;
				this.fastConnList[conn_index].hidDev.sendBuf.writeAddr++;
				this.fastConnList[conn_index].hidDev.sendBuf.writeAddr %= 512;
			}
		}

		/// <param name="num">第几个存储</param>
		/// <returns>是否读取到文件</returns>
		private bool MemFromBinFile(MEM_NUM num, uint crc)
		{
			if (this.fileDir == null)
			{
				MessageBox.Show("数据存储加载目录出错，请退出工具后再次尝试!");
				System.Environment.Exit(0);
			}
			string sPath = null;
			switch (num)
			{
				case MEM_NUM.KEY_M1:
					sPath = this.fileDir + "/conf/key_m1.bin";
					break;
				case MEM_NUM.KEY_M2:
					sPath = this.fileDir + "/conf/key_m2.bin";
					break;
				case MEM_NUM.KEY_M3:
					sPath = this.fileDir + "/conf/key_m3.bin";
					break;
				case MEM_NUM.KEY_M4:
					sPath = this.fileDir + "/conf/key_m4.bin";
					break;
				case MEM_NUM.ME_M1:
					sPath = this.fileDir + "/conf/me_m1.bin";
					break;
				default:
					MessageBox.Show("NavigationViewModel.cs/MemFromBinFile文件名称出错,si退出程序");
					System.Environment.Exit(0);
					break;
			}
			bool need_new = true;
			if (!Directory.Exists(this.fileDir))
			{
				need_new = false; //失败后加快新建存储文件
				Directory.CreateDirectory(this.fileDir);
			}

			uint sf_crc = 0;
			IFormatter formatter = new BinaryFormatter();
			if (!File.Exists(sPath))
			{
				need_new = false;
			}
			else
			{
				sf_crc = ChecksumTools.Crc32.BinCrcToOCrc(sPath);
			}
			if (sf_crc != crc)
			{
				need_new = false;
			}
			if (need_new == false)
			{//新建数据文件
				return true;
			}
			Stream stream = new FileStream(sPath, FileMode.Open, FileAccess.Read, FileShare.None);
			switch (num)
			{
				case MEM_NUM.KEY_M1:
					this.fullKeyProgM1 = (FullKeyProg)formatter.Deserialize(stream);
					break;
				case MEM_NUM.KEY_M2:
					this.fullKeyProgM2 = (FullKeyProg)formatter.Deserialize(stream);
					break;
				case MEM_NUM.KEY_M3:
					this.fullKeyProgM3 = (FullKeyProg)formatter.Deserialize(stream);
					break;
				case MEM_NUM.KEY_M4:
					this.fullKeyProgM4 = (FullKeyProg)formatter.Deserialize(stream);
					break;
				case MEM_NUM.ME_M1:
					this.mixEnter = (MixEnter)formatter.Deserialize(stream);
					break;
				default:
					break;
			}
			stream.Close();

			return false;
		}

		public void MemToBinFile(MEM_NUM num)
		{
			string sPath = null;
			if (this.fileDir == null)
			{
				MessageBox.Show("数据存储加载目录出错，请退出工具后再次尝试!");
				System.Environment.Exit(0);
			}


			switch (num)
			{
				case MEM_NUM.KEY_M1:
					sPath = this.fileDir + "/conf/key_m1.bin";
					break;
				case MEM_NUM.KEY_M2:
					sPath = this.fileDir + "/conf/key_m2.bin";
					break;
				case MEM_NUM.KEY_M3:
					sPath = this.fileDir + "/conf/key_m3.bin";
					break;
				case MEM_NUM.KEY_M4:
					sPath = this.fileDir + "/conf/key_m4.bin";
					break;
				case MEM_NUM.ME_M1:
					sPath = this.fileDir + "/conf/me_m1.bin";
					break;
				default:
					MessageBox.Show("NavigationViewModel.cs/MemFromBinFile文件名称出错,si退出程序");
					System.Environment.Exit(0);
					break;
			}
			if (!Directory.Exists(this.fileDir))
			{
				Directory.CreateDirectory(this.fileDir);
			}
			//写文件
			IFormatter formatter = new BinaryFormatter();
			Stream stream = null;
			stream = new FileStream(sPath, FileMode.Create, FileAccess.Write, FileShare.None);
			switch (num)
			{
				case MEM_NUM.KEY_M1:
					formatter.Serialize(stream, this.fullKeyProgM1);
					break;
				case MEM_NUM.KEY_M2:
					formatter.Serialize(stream, this.fullKeyProgM2);
					break;
				case MEM_NUM.KEY_M3:
					formatter.Serialize(stream, this.fullKeyProgM3);
					break;
				case MEM_NUM.KEY_M4:
					formatter.Serialize(stream, this.fullKeyProgM4);
					break;
				case MEM_NUM.ME_M1:
					formatter.Serialize(stream, this.mixEnter);
					break;
				default:
					break;
			}
			stream.Close();
		}

		#region 页面线程处理过程

		public override unsafe void PageThread_Proc()
		{
            //判断是否需要重新tx同步数据
			if (this.conn_index != -1)
			{
				this.fastConnList[conn_index].hidDev.naviSendBuf.data[this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
				this.fastConnList[conn_index].hidDev.naviSendBuf.data[this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0x02;
				this.fastConnList[conn_index].hidDev.naviSendBuf.data[this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 2] = this.devCfg.devMode;
				this.fastConnList[conn_index].hidDev.naviSendBuf.data[this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 9] = this.devCfg.keyDelay;
				this.fastConnList[conn_index].hidDev.naviSendBuf.data[this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 3] = this.devCfg.keyMemNum;
				this.fastConnList[conn_index].hidDev.naviSendBuf.data[this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 4] = this.devCfg.bright;
				this.fastConnList[conn_index].hidDev.naviSendBuf.data[this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 5] = this.devCfg.light_mode;
				this.fastConnList[conn_index].hidDev.naviSendBuf.data[this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 8] = this.devCfg.multiPlexConfig;
				this.fastConnList[conn_index].hidDev.naviSendBuf.data[this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 10] = (byte)this.devCfg.meArgbSpeed;
				this.fastConnList[conn_index].hidDev.naviSendBuf.data[this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 11] = (byte)(this.devCfg.meArgbSpeed >> 8);
				this.fastConnList[conn_index].hidDev.naviSendBuf.data[this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 12] = (byte)this.devCfg.meSpreadSpeed;
				this.fastConnList[conn_index].hidDev.naviSendBuf.data[this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 13] = (byte)(this.devCfg.meSpreadSpeed >> 8);
				this.fastConnList[conn_index].hidDev.naviSendBuf.data[this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 14] = this.devCfg.mtBreathSpeed;
				this.fastConnList[conn_index].hidDev.naviSendBuf.data[this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 15] = this.devCfg.mtGradientSpeed;

				this.fastConnList[conn_index].hidDev.naviSendBuf.data[this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 6] = this.devCfg.circleBright;
				this.fastConnList[conn_index].hidDev.naviSendBuf.data[this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 7] = this.devCfg.circleSync;

				this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
				this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
			}
		}

		public void NAVI_OFF_SAVE_CMD()
		{
			if (conn_index != -1)
			{
				this.fastConnList[conn_index].hidDev.naviSendBuf.data[this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
				this.fastConnList[conn_index].hidDev.naviSendBuf.data[this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xF2;
				this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
				this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
			}
		}

		private unsafe void NAVI_FACTORY_RESET_CMD()
		{
			if (conn_index != -1)
			{
				this.fastConnList[conn_index].hidDev.naviSendBuf.data[this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
				this.fastConnList[conn_index].hidDev.naviSendBuf.data[this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xCC;
				this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
				this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
			}
		}

		private unsafe void NAVI_IAP_CMD()
		{
			if (conn_index != -1)
			{
				this.fastConnList[conn_index].hidDev.naviSendBuf.data[this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 0] = 0x08;
				this.fastConnList[conn_index].hidDev.naviSendBuf.data[this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr, 1] = 0xDD;
				this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr++;
				this.fastConnList[conn_index].hidDev.naviSendBuf.writeAddr %= 8;
			}
		}


		//保存按键&宏
		private unsafe void NAVI_MASTER_MEM_CMD(MASTER_CMD cmd, uint crc)
		{
			if (this.conn_index != -1)
			{
				byte mem_num = 0;
				switch (cmd)
				{
					case MASTER_CMD.KEY_M1_CRC:
					case MASTER_CMD.ME_CRC:
						mem_num = 0;
						break;
					case MASTER_CMD.KEY_M2_CRC:
						mem_num = 0x01;
						break;
					case MASTER_CMD.KEY_M3_CRC:
						mem_num = 0x02;
						break;
					case MASTER_CMD.KEY_M4_CRC:
						mem_num = 0x03;
						break;
					default:
						break;
				}
				this.fastConnList[this.conn_index].hidDev.sendBuf.data[this.fastConnList[conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
				this.fastConnList[this.conn_index].hidDev.sendBuf.data[this.fastConnList[conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)cmd;
				this.fastConnList[this.conn_index].hidDev.sendBuf.data[this.fastConnList[conn_index].hidDev.sendBuf.writeAddr, 2] = mem_num;

				this.fastConnList[this.conn_index].hidDev.sendBuf.data[this.fastConnList[conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)crc;
				this.fastConnList[this.conn_index].hidDev.sendBuf.data[this.fastConnList[conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(crc >> 8);
				this.fastConnList[this.conn_index].hidDev.sendBuf.data[this.fastConnList[conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(crc >> 16);
				this.fastConnList[this.conn_index].hidDev.sendBuf.data[this.fastConnList[conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(crc >> 24);

				this.fastConnList[this.conn_index].hidDev.sendBuf.writeAddr++;
				this.fastConnList[this.conn_index].hidDev.sendBuf.writeAddr %= 512;
			}
		}
		#endregion

		//页面需要得到按键数据
		private void GetKeyPlan()
		{
			FullKeyProgViewModel.Instance.MemCmd_Execute(devCfg.keyMemNum.ToString());
		}
		#endregion

		private sealed class KeyMemoryChecker
		{
			public byte Mode;
			public byte Index;

			internal void Validate()
			{
				if (Mode >= 1 && Index > 3)
				{
					MessageBox.Show("按键存储编号超出范围，程序将退出！", "提示");
					System.Diagnostics.Process.GetCurrentProcess().Kill();
				}
			}
		}
	}
}
