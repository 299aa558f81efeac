/*
 * Orders friends with id "1" first, then by level, highest first; equal levels compare as equal.
 */
using System.Collections.Generic;

public class NeighborSort : IComparer<NeighborData>
{
	public int Compare(NeighborData data1, NeighborData data2)
	{
		int result = 0;
		if (data1.Id == "1")
		{
			return data2.Id == "1" ? 0 : -1;
		}
		if (data2.Id == "1")
		{
			return 1;
		}
		if (data1.Data.level > data2.Data.level)
		{
			result = -1;
		}
		else if (data1.Data.level < data2.Data.level)
		{
			result = 1;
		}
		return result;
	}
}
