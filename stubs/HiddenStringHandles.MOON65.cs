// Stand-in for the obfuscator's string heap under two more names that MOON65's view models call it by
// (RenraDex.Common.LocalizationProvider.instance.lib(id), and kbLight2Config.Ok__ with its id in
// kbLight1Config.p_hid__). It decodes nothing: each hands on to
// ObfuscatorRuntime.HiddenStrings.Get (the token "#id"). See stubs/HiddenStrings.cs.
using Heap = ObfuscatorRuntime.HiddenStrings;

namespace RenraDex.Common
{
	public class LocalizationProvider
	{
		public static readonly LocalizationProvider instance = new LocalizationProvider();
		public string lib(int id) => Heap.Get(id);
	}
}

namespace RenraDex.Keyboard.MOON65
{
	public static class kbLight2Config
	{
		public static string Ok__(int id) => Heap.Get(id);
	}

	public static class kbLight1Config
	{
		// The id the sibling MB pages (MB_Fps, MB_Helix, MB_Ladder, ...) pass for the same LoadedCmd call.
		public const int p_hid__ = 16800;
	}
}
