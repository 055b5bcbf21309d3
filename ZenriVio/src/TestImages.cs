/*
 * Maps test states and group results to indices in the toolbar image list. A group that is still
 * running shows the testing image before its result is looked at, and any state not matched falls
 * back to the not-tested image.
 */
using TestStepLib;

namespace ZenriVio
{
	/// <summary>
	/// Image-list indices (imglistToolbar) of the test and group states.
	/// </summary>
	public static class TestImages
	{
		public enum TestStates
		{
			NOT_TESTED = 0,
			FAIL = 1,
			PASS = 3,
			TESTING = 4
		}

		public static int GetTestStateImage(Test.TestState state)
		{
			switch (state)
			{
				case Test.TestState.FAIL:
					return (int)TestStates.FAIL;
				case Test.TestState.PASS:
					return (int)TestStates.PASS;
				case Test.TestState.TESTING:
					return (int)TestStates.TESTING;
				default:
					return (int)TestStates.NOT_TESTED;
			}
		}

		public static int GetGroupStateImage(TestGroup g)
		{
			// A running group shows the testing image even when some of its tests already passed
			// or failed.
			if (g.ExecutionState == TestGroup.ExecutionStates.TESTING)
			{
				return (int)TestStates.TESTING;
			}
			switch (g.GroupResultState)
			{
				// One failed test is enough for the whole group to show the fail image.
				case TestGroup.ResultState.ALL_FAILED:
				case TestGroup.ResultState.SOME_PASSED_AND_SOME_FAILED:
					return (int)TestStates.FAIL;
				case TestGroup.ResultState.ALL_PASSED:
					return (int)TestStates.PASS;
				default:
					return (int)TestStates.NOT_TESTED;
			}
		}
	}
}
