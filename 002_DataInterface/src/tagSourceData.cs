/*
 * Holds one source entry and orders entries ascending by Level, then MainIndex, then SubIndex.
 * CompareTo delegates to Compare, which is what List.Sort uses in EquipSourceUIHandler.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class tagSourceData : IComparer<tagSourceData>, IComparable<tagSourceData>
{
	public int OutputType;
	public int MainIndex;
	public int SubIndex;
	public int Level;  //层级

	public tagSourceData(int outputType, int mainIndex, int subIndex, int level)
	{
		OutputType = outputType;
		MainIndex = mainIndex;
		SubIndex = subIndex;
		Level = level;
	}

	//层级由低到高，同层级下主类别由低到高，子类别由低到高
	public int Compare(tagSourceData leftData, tagSourceData rightData)
	{
		// Example: (level 10, main 2, sub 1) against (level 10, main 1, sub 5) ties on level and
		// returns 1 on main index, so the second entry sorts first.
		if (leftData.Level > rightData.Level)
		{
			return 1;
		}
		else if (leftData.Level < rightData.Level)
		{
			return -1;
		}

		if (leftData.MainIndex > rightData.MainIndex)
		{
			return 1;
		}
		else if (leftData.MainIndex < rightData.MainIndex)
		{
			return -1;
		}

		if (leftData.SubIndex > rightData.SubIndex)
		{
			return 1;
		}
		else if (leftData.SubIndex < rightData.SubIndex)
		{
			return -1;
		}

		return 0;
	}

	public int CompareTo(tagSourceData sourceData)
	{
		return this.Compare(this, sourceData);
	}
}
