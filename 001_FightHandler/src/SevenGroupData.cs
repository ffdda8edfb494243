/*
 * Holds a message dictionary and an integer job type, defaulting to zero.
 */
using System.Collections.Generic;

public class SevenGroupData
{
	public Dictionary<string, object> mainMsg;

	public int JobType = 0;
}
