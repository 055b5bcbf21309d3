using System.Collections.Generic;

namespace ZenriVio
{
	/// <summary>
	/// Gives the IDs of the tests the user has checked.
	/// </summary>
	public interface ISelectedTestIdsProvider
	{
		List<int> GetCheckedTestList();
	}
}
