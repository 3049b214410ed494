// Stand-in for the obfuscator's string heap under the name CarveOn, whose methods give LT67's message-box
// texts (LY_MY, LY_Z, LY_L, sx, cs, sh). It decodes nothing: each gives the token "#" + its own name, as the
// other string-keyed handles do (stubs/HiddenStringHandles.cs).
public static class CarveOn
{
	public static string LY_MY() => "#LY_MY";
	public static string LY_Z() => "#LY_Z";
	public static string LY_L() => "#LY_L";
	public static string sx() => "#sx";
	public static string cs() => "#cs";
	public static string sh() => "#sh";
}
