// Stand-in for the hidden text MixSe64's files read under three more names: the string resources Lang and Local
// (each property gives "#" + its own name) and EncDec, an XOR decoder over encrypted byte arrays that are not in
// the tree (each ByteArrayN holds only its number N, and _XorB80 gives the token "#b" + N). It decodes nothing.
// See stubs/HiddenStrings.cs.
namespace RenraDex.Keyboard.MixSe64
{
	public static class Lang
	{
		public static string openFileFilterBin => "#openFileFilterBin";
		public static string notInCBK => "#notInCBK";
	}

	public static class Local
	{
		public static string CBK_PROG_FULL => "#CBK_PROG_FULL";
		public static string TIP => "#TIP";
	}

	public static class EncDec
	{
		public static readonly byte[] ByteArray5 = { 5 };
		public static readonly byte[] ByteArray8 = { 8 };
		public static readonly byte[] ByteArray9 = { 9 };
		public static readonly byte[] ByteArray10 = { 10 };

		public static string _XorB80(byte[] data) => "#b" + data[0];
	}
}
