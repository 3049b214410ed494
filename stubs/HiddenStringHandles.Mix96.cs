// Stand-in for the hidden text Mix96's macro page reads under the name Multiple_Language (string resources: each
// property gives "#" + its own name). It decodes nothing. See stubs/HiddenStrings.cs.
namespace RenraDex.Keyboard.Mix96
{
	public static class Multiple_Language
	{
		public static string StorageLoadFail => "#StorageLoadFail";
		public static string ProgStepFull => "#ProgStepFull";
		public static string WarningTitle => "#WarningTitle";
	}
}

// MyResources.Res (string resources: page names and command names), DriverLan (text by name) and Encode3.Encode32
// (the heap by id): the same hidden text under the names Mix96's view models call it by.
namespace RenraDex.Keyboard.Mix96.MyResources
{
	public static class Res
	{
		public static string key_cc => "#key_cc";
		public static string key_t => "#key_t";
		public static string cbktrig_mod => "#cbktrig_mod";
		public static string cbktrig_prog => "#cbktrig_prog";
		public static string cbktrig_media => "#cbktrig_media";
	}
}

namespace RenraDex.Keyboard.Mix96
{
	public static class DriverLan
	{
		public static string GetStrByName(string name) => "#" + name;
	}
}

namespace RenraDex.Encode3
{
	public static class Encode32
	{
		public static string Decode(int id) => ObfuscatorRuntime.HiddenStrings.Get(id);
	}
}
