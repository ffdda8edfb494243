/*
 * Time format choices 0 to 2; Simple, MMdd and HOUR_MIN_SEC are second names for them.
 */
using System;
public enum eTimeFormatType
{
	FullDateTime,
	DateOnly,
	TimeOnly,
	Simple = FullDateTime,
	MMdd = DateOnly,
	HOUR_MIN_SEC = TimeOnly,
}
