// Stand-in for the obfuscator's runtime (its encrypted string heap and resource helpers), which is not in
// the tree. It decodes nothing: a hidden string is a token made from its id alone, never its text, and the
// resource helpers give names under which no embedded assembly is found, so the framework loads as usual.
using System.IO;

namespace ObfuscatorRuntime
{
	public static class HiddenStrings
	{
		/// <summary>The hidden string with this id: the token "#id", the same for the same id.</summary>
		public static string Get(int id)
		{
			return "#" + id;
		}

		/// <summary>The resource-name transform: the bytes as they are.</summary>
		public static byte[] TransformResourceName(byte[] data)
		{
			return data;
		}

		/// <summary>The resource reader: reads the stream as it is.</summary>
		public class ResourceReader
		{
			private readonly Stream stream;

			public ResourceReader(Stream stream)
			{
				this.stream = stream;
			}

			public Stream BaseStream()
			{
				return stream;
			}

			public int Read(byte[] buffer, int offset, int count)
			{
				return stream.Read(buffer, offset, count);
			}

			public void Close()
			{
				stream.Close();
			}
		}
	}
}
