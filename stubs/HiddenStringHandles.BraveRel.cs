// Stand-in for the hidden text BraveRel's backlight pages read under the name StringEncrytor.Encrypting(char): the
// obfuscator's string heap again, keyed by the char's code. It decodes nothing: it hands on to
// ObfuscatorRuntime.HiddenStrings.Get (the token "#id"). See stubs/HiddenStrings.cs.
namespace RenraDex.Keyboard.BraveRel
{
	public static class StringEncrytor
	{
		public static string Encrypting(char id) => ObfuscatorRuntime.HiddenStrings.Get(id);
	}
}
