// Stand-in for the hidden text Pro84's page code-behinds read through SimpleUtil.QString(id) and the
// renamed handle Constants.ZERO (a token from the id or the handle's own name). It decodes nothing.
// See stubs/HiddenStrings.cs.
namespace RenraDex.Keyboard.Pro84
{
	public static class SimpleUtil
	{
		public static string QString(int id) => ObfuscatorRuntime.HiddenStrings.Get(id);
	}

	public static class Constants
	{
		public static string ZERO => "#ZERO";
	}
}
