namespace ZenriVio
{
	/// <summary>
	/// One entry of specialvars.xml: changing the variable VarName triggers Action, after Message.
	/// </summary>
	public class SpecialVarActions
	{
		public enum ActionType
		{
			None,
			ResetProject
		}

		public string VarName;
		public string Message;
		public ActionType Action;
	}
}
