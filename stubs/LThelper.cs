// Stand-in for the obfuscator's string heap under the name LThelper (RenraDex.Core), which LT67's light-ring
// page reads its binding paths and page commands through. It decodes nothing: it hands on to
// ObfuscatorRuntime.HiddenStrings.Get (the token "#id"). See stubs/HiddenStrings.cs.
namespace RenraDex.Core
{
	public static class LThelper
	{
		public static string GetL(int id) => ObfuscatorRuntime.HiddenStrings.Get(id);
	}
}
