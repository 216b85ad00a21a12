/*
 * Cheat label whose text comes from a delegate rather than a fixed string.
 */
using System;
using System.Runtime.CompilerServices;

namespace BelsaZa
{
	public struct CheatLabelEntry
	{
		public Func<string> mGetLabelValue;
	}
}
