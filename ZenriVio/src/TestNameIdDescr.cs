namespace ZenriVio
{
	/// <summary>
	/// A test's name, ID and description, as the limit-set editor lists them.
	/// </summary>
	public class TestNameIdDescr
	{
		public string Name;
		public int Id;
		public string Description;

		public TestNameIdDescr(string name, int id, string description)
		{
			Name = name;
			Id = id;
			Description = description;
		}
	}
}
