using System;
using System.Reflection;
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

		[Fact]
		public void PageCommandLeadsBackToTheDeviceList()
		{
			var vm = new MainWindowViewModel();
			vm.CurPage = new Uri("Keyboard/MOON65/NaviPage.xaml", UriKind.Relative);
			vm.EnabledLevel = -1;
			vm.IsEnabled = false;
			vm.IsPageShow = false;

			vm.PageCmd.Execute("CLOSE");

			Assert.Null(vm.CurPage);
			Assert.True(vm.MainEnabled);
			Assert.True(vm.IsEnabled);
			Assert.True(vm.IsPageShow);
		}
	}
}
