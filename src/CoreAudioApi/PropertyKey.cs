/*
 * Pairs a format GUID with a property id to name one property.
 */
using System;

namespace CoreAudioApi
{
	public struct PropertyKey
	{
		public Guid fmtid;
		public int pid;
	}
}
