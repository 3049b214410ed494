// Stand-in for the obfuscator's runtime (its encrypted string heap and resource helpers), which is not in
// the tree. It decodes nothing: a hidden string is a token made from its id alone, never its text, and the
// resource helpers give names under which no embedded assembly is found, so the framework loads as usual.
using System.IO;

namespace MlaiFgCV25W8mjFowGM
{
	public static class CINYUpC3kqR2iGMoWc8
	{
		/// <summary>The hidden string with this id: the token "#id", the same for the same id.</summary>
		public static string qW4ph6tM0oa(int id)
		{
			return "#" + id;
		}

		/// <summary>The resource-name transform: the bytes as they are.</summary>
		public static byte[] xltphqLEtHX(byte[] data)
		{
			return data;
		}

		/// <summary>The resource reader: reads the stream as it is.</summary>
		public class IWjwf3AndrjUqPGYD1x
		{
			private readonly Stream stream;

			public IWjwf3AndrjUqPGYD1x(Stream stream)
			{
				this.stream = stream;
			}

			public Stream fHSkdAnkJf()
			{
				return stream;
			}

			public int hKYpQFvB1i0(byte[] buffer, int offset, int count)
			{
				return stream.Read(buffer, offset, count);
			}

			public void crQpQGAvvfH()
			{
				stream.Close();
			}
		}
	}
}
