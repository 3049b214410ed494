using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Xunit;
using DEV = RenraDex.MainWindowViewModel.DEV_PID_INDEX;

namespace RenraDex.Tests
{
	// The start: a device path to its model through the device table, and the pages' way back to the device list.
	public class StartTests
	{
		static DEV Recognise(MainWindowViewModel vm, string path)
		{
			MethodInfo m = typeof(MainWindowViewModel).GetMethod("GetDevPidIndex", BindingFlags.Instance | BindingFlags.NonPublic);
			return (DEV)m.Invoke(vm, new object[] { path });
		}

		static string PathOf(MainWindowViewModel vm, int row)
		{
			return @"\\?\hid#vid_0000" + vm.CalvaTecSeries[row, 1] + "mi_00" + vm.CalvaTecSeries[row, 2] + "{4d1e55b2-f16f-11cf-88cb-001111000030}";
		}

		[Fact]
		public void PathIsRecognisedByItsModelsRowOnly()
		{
			var vm = new MainWindowViewModel();

			Assert.Equal(DEV.MOON65, Recognise(vm, PathOf(vm, (int)DEV.MOON65)));
			Assert.Equal(DEV.MOON65_IAP, Recognise(vm, PathOf(vm, (int)DEV.MOON65_IAP)));
			Assert.Equal(DEV.SK87_BLE, Recognise(vm, PathOf(vm, (int)DEV.SK87_BLE)));
			Assert.Equal(DEV.GD_SYNC, Recognise(vm, PathOf(vm, MainWindowViewModel.GD_SYNC_dev_index)));
			Assert.Equal(DEV.NO_DEVICE, Recognise(vm, @"\\?\hid#vid_046d&pid_c52b&mi_00#7&1&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}"));
		}

		// The MAX keyboards' wireless Windows 7 modes have rows of their own, after the SK87/SK98 rows.
		[Fact]
		public void MaxKeyboardsWirelessWin7ModeIsRecognisedByItsOwnRow()
		{
			var vm = new MainWindowViewModel();

			Assert.Equal(DEV.SK87MAX_BLE_WIN7, Recognise(vm, PathOf(vm, (int)DEV.SK87MAX_BLE_WIN7)));
			Assert.Equal(DEV.SK98MAX_BLE_WIN7, Recognise(vm, PathOf(vm, (int)DEV.SK98MAX_BLE_WIN7)));
			Assert.Equal(DEV.SK87_BLE_WIN7, Recognise(vm, PathOf(vm, (int)DEV.SK87_BLE_WIN7)));
			Assert.Equal(DEV.SK98_BLE_WIN7, Recognise(vm, PathOf(vm, (int)DEV.SK98_BLE_WIN7)));
		}

		static USBLib.UsbDevice Keyboard()
		{
			var dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
			dev.naviSendBuf.data = new byte[8, 20];
			return dev;
		}

		[Fact]
		public void PageCommandLeadsBackToTheDeviceList()
		{
			var vm = new MainWindowViewModel();
			vm.CurPage = new Uri("Keyboard/MOON65/NaviPage.xaml", UriKind.Relative);
			vm.EnabledLevel = -1;
			vm.IsEnabled = false;
			vm.IsPageShow = false;
			var notices = new List<string>();
			vm.PropertyChanged += (s, e) => notices.Add(e.PropertyName);

			vm.PageCmd.Execute("CLOSE");

			Assert.Null(vm.CurPage);
			Assert.True(vm.MainEnabled);
			Assert.True(vm.IsEnabled);
			Assert.True(vm.IsPageShow);
			Assert.Contains("IsPageShow", notices);
		}

		// A's CLOSE shows the list: A's save goes to A's keyboard while A is up and its page goes, so WPF unloads it
		// before a tile can open B; B then stays and B's keyboard gets no save.
		[Fact]
		public void ClosedPageIsSavedOnItsKeyboardAndTheNextPageStays()
		{
			var vm = MainWindowViewModel.Instance;
			USBLib.UsbDevice a = Keyboard(), b = Keyboard();
			var moon65 = RenraDex.Keyboard.MOON65.NavigationViewModel.Instance = new RenraDex.Keyboard.MOON65.NavigationViewModel();
			moon65.fastConnList.Add(new FastConn("a") { hidDev = a });
			moon65.conn_index = 0;
			var sk61 = RenraDex.Keyboard.SK61.NavigationViewModel.Instance = new RenraDex.Keyboard.SK61.NavigationViewModel();
			sk61.fastConnList.Add(new FastConn("b") { hidDev = b });
			sk61.conn_index = 0;
			vm.CurPage = new Uri("Keyboard/MOON65/NaviPage.xaml", UriKind.Relative);
			vm.IsPageShow = false;

			vm.IsPageShow = true;   // MOON65's CLOSE (its PageCmd touches WPF types, so not run here)
			Assert.Null(vm.CurPage);
			Assert.Equal(new byte[] { 8, 0xF2 }, new[] { a.naviSendBuf.data[0, 0], a.naviSendBuf.data[0, 1] });

			moon65.UnloadedCmd.Execute(null);
			vm.CurPage = new Uri("Keyboard/SK61/NaviPage.xaml", UriKind.Relative);
			vm.IsEnabled = false;
			vm.IsPageShow = false;

			Assert.Equal("Keyboard/SK61/NaviPage.xaml", vm.CurPage.ToString());
			Assert.Equal(0, b.naviSendBuf.writeAddr);
		}

		// DevOpen lowers the level to -1 while the model reads its keyboard; the chain's INIT_END gives the window back.
		[Fact]
		public void InitEndRaisesTheLevelDevOpenLowered()
		{
			USBLib.UsbDevice dev = Keyboard();
			typeof(USBLib.UsbDevice).GetField("initWatchEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dev, new System.Threading.ManualResetEvent(false));
			var sk75 = RenraDex.Keyboard.SK75.NavigationViewModel.Instance = new RenraDex.Keyboard.SK75.NavigationViewModel();
			sk75.fastConnList.Add(new FastConn("sk75") { hidDev = dev });
			sk75.conn_index = 0;
			MainWindowViewModel.Instance.EnabledLevel = -1;

			var end = new byte[65];
			end[1] = 8; end[3] = (byte)RenraDex.Keyboard.SK75.INIT_CMD.INIT_END; end[4] = 1;
			sk75.HidRcvProc("sk75", ref end);

			Assert.Equal(0, MainWindowViewModel.Instance.EnabledLevel);
		}
	}
}
