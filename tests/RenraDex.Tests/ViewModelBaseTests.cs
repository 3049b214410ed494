using System.Threading;
using Xunit;

namespace RenraDex.Tests
{
	public class ViewModelBaseTests
	{
		class CountingViewModel : RenraDex.Helpers.ViewModelBase
		{
			public int runs;
			public override void PageThread_Proc() { Interlocked.Increment(ref runs); }
		}

		static CountingViewModel StartedPage()
		{
			var vm = new CountingViewModel();
			vm.PageThreadInit(1);
			vm.tPage.IsBackground = true;
			return vm;
		}

		[Fact]
		public void SignalledPageRunsEachQueuedTaskOnce()
		{
			var vm = StartedPage();
			vm.newTaskID++;
			vm.mre.Set();

			for (int i = 0; i < 200 && vm.runs == 0; i++) Thread.Sleep(10);
			Thread.Sleep(50);

			Assert.Equal(1, vm.runs);
		}

		[Fact]
		public void LeavingThePageDropsTheTaskNotYetStarted()
		{
			var vm = StartedPage();
			vm.newTaskID++;
			vm.UnloadedCmd.Execute(null);
			vm.mre.Set();

			Thread.Sleep(100);

			Assert.Equal(0, vm.runs);
		}
	}
}
