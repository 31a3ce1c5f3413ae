/*
 * Declares RuneSourceType in Battle.Action, with ALTAR at 0 and EMERGENCE_RUNE at 1.
 */
using System;

namespace Battle.Action
{
	public enum RuneSourceType
	{
		ALTAR,
		EMERGENCE_RUNE
	}
}
