/*
 * Exposes one property per view model so a single locator object can serve them all, for example
 * as a binding source. Each getter reads the type's Instance member on every access instead of
 * storing it, so the locator holds no state and returns whatever Instance yields at that moment.
 */
using RenraDex.Keyboard.MixSe64;

namespace RenraDex.MixSe64.Helpers
{
	public class ViewModelLocator
	{
		//普通导航界面
		public NavigationViewModel NavigationViewModel
		{
			get
			{
				// The property shares its type's name, and C# resolves this access against the
				// type, so it reads Instance rather than calling the property again.
				return NavigationViewModel.Instance;
			}
		}

		public ComboKeyProgViewModel ComboKeyProgViewModel
		{
			get
			{
				return ComboKeyProgViewModel.Instance;
			}
		}

		//组合键传递映射
		public CBKTrigViewModel CBKTrigViewModel
		{
			get
			{
				return CBKTrigViewModel.Instance;
			}
		}

		//组合键传递映射
		public CBKModViewModel CBKModViewModel
		{
			get
			{
				return CBKModViewModel.Instance;
			}
		}

		//组合键传递映射
		public CBKProgViewModel CBKProgViewModel
		{
			get
			{
				return CBKProgViewModel.Instance;
			}
		}
		//CBK媒体映射界面
		public CBKMediaViewModel CBKMediaViewModel
		{
			get
			{
				return CBKMediaViewModel.Instance;
			}
		}


		public FullKeyProgViewModel FullKeyProgViewModel
		{
			get
			{
				return FullKeyProgViewModel.Instance;
			}
		}

		public KeyLayerViewModel KeyLayerViewModel
		{
			get
			{
				return KeyLayerViewModel.Instance;
			}
		}


		//模式界面
		public ModModeViewModel ModModeViewModel
		{
			get
			{
				return ModModeViewModel.Instance;
			}
		}

		//编程模式界面
		public ProgModeViewModel ProgModeViewModel
		{
			get
			{
				return ProgModeViewModel.Instance;
			}
		}
		//媒体模式界面
		public MediaModeViewModel MediaModeViewModel
		{
			get
			{
				return MediaModeViewModel.Instance;
			}
		}
		//关于
		public AboutViewModel AboutViewModel
		{
			get
			{
				return AboutViewModel.Instance;
			}
		}
		//设置界面
		public SettingViewModel SettingViewModel
		{
			get
			{
				return SettingViewModel.Instance;
			}
		}

	}
}
