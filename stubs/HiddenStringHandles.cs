// Stand-in for the obfuscator's string heap under the other names the tree calls it by (the same decryptor
// renamed per file, and the string-keyed lookups of hidden text). It decodes nothing: an int-keyed handle hands
// on to ObfuscatorRuntime.HiddenStrings.Get (the token "#id"); a string-keyed one gives the
// token "#" + its own key. See stubs/HiddenStrings.cs.
using Heap = ObfuscatorRuntime.HiddenStrings;

namespace Messages
{
	public static class StringTable
	{
		public static string Get(int id) => Heap.Get(id);
		public static string GetString(int id) => Heap.Get(id);
	}
}

namespace CalvaTec_Language
{
	public static class Language
	{
		public static string ChineseStringMatch(int id) => Heap.Get(id);
	}
}

public static class StringTable
{
	public static string Get(int id) => Heap.Get(id);
	public static string GetString(int id) => Heap.Get(id);

	public static class Decoder
	{
		public static string Get(int id) => Heap.Get(id);
	}
}

public static class Resource3
{
	public static string Get(int id) => Heap.Get(id);
}

public static class StringPool
{
	public static string Get(int id) => Heap.Get(id);
}

public static class EncodedStrings
{
	public static string Get(int id) => Heap.Get(id);
}

public static class ObfuscatedStrings
{
	public static string Get(int id) => Heap.Get(id);
}

public static class StaticClient
{
	public static string GetString(int id) => Heap.Get(id);
}

public static class StringResources
{
	public static class Decoder
	{
		public static string GetString(int id) => Heap.Get(id);
	}
}

public sealed class StringDecryptor
{
	public static readonly StringDecryptor Instance = new StringDecryptor();

	public string GetString(int id) => Heap.Get(id);
}

/// <summary>The hidden-text table keyed by the id written as text: the token "#" + key.</summary>
public sealed class Lan
{
	public static readonly Lan Instance = new Lan();

	public string this[string key] => "#" + key;
}

public static class vr
{
	public static string tr(string key) => "#" + key;
}

public static class AppResource
{
	public static string GetString(string key) => "#" + key;
}

public static class StringCalcUtil
{
	public static string DecryptString(string key) => "#" + key;
}

public static class Global
{
	public static string GetString(string key) => "#" + key;
}

/// <summary>Two label tables indexed by number; each token names its table, so a mode label and a key label
/// with the same index stay apart.</summary>
public static class SysLanguage
{
	public static string GetModeStr(int id) => "#mode" + id;
	public static string GetKeyStr(int id) => "#key" + id;
}
