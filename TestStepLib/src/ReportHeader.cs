/*
 * Keeps report header entries as named groups of name/value pairs, which the XML serializer writes
 * as HeaderGroups/HeaderGroup and HeaderItems/HeaderItem elements. AddHeader looks up the group by
 * exact name. If an item with the same name exists it updates the value; otherwise it appends a
 * new item. If no group matches, it adds a new group at the end of the list. Item names therefore
 * stay unique within a group, and insertion order is kept.
 */
using System.Collections;

namespace TestStepLib
{
	public class ReportHeader
	{
		public class ReportHeaderItem
		{
			public string Name;
			public string Value;
  
			public ReportHeaderItem(string MyName, string MyValue)
			{
				Name = MyName;
				Value = MyValue;
			}

			/// <summary>
			/// The XML serializer needs this parameterless constructor to rebuild items when
			/// reading a report.
			/// </summary>
			public ReportHeaderItem()
			{			
			}
		}

		public class ReportHeaderGroup
		{
			public string GroupName;

			[System.Xml.Serialization.XmlArray("HeaderItems")]
			[System.Xml.Serialization.XmlArrayItem("HeaderItem", typeof(ReportHeaderItem))]
            public System.Collections.ArrayList ReportHeaderItems = new System.Collections.ArrayList();
		}

		[System.Xml.Serialization.XmlArray("HeaderGroups")]
		[System.Xml.Serialization.XmlArrayItem("HeaderGroup", typeof(ReportHeaderGroup))]
		public System.Collections.ArrayList ReportHeaderGroups = new System.Collections.ArrayList();

		public ReportHeader()
		{
		}

		public void AddHeader(string GroupName, string Name, string Value)
		{
			bool found = false;
			bool itemExists = false;
			foreach (ReportHeaderGroup rhg in ReportHeaderGroups)
			{
				if (rhg.GroupName == GroupName)
				{
					found = true;
					foreach (ReportHeaderItem rhi in rhg.ReportHeaderItems)
					{
						if (rhi.Name == Name)
						{
							itemExists = true;
							rhi.Value = Value;
							break;
						}
					}
					if (!itemExists)
					{
						rhg.ReportHeaderItems.Add(new ReportHeaderItem(Name, Value));
						break;
					}
				}
				if (found)
				{
					break;
				}
			}
			
			if (!found)
			{
				ReportHeaderGroup newGroup = new ReportHeaderGroup();
				ReportHeaderGroups.Add(newGroup);
				
				newGroup.GroupName = GroupName;
				newGroup.ReportHeaderItems.Add(new ReportHeaderItem(Name, Value));
			}
		}

		/// <summary>
		/// This two-argument overload files the entry under the fixed group "Test Session Details".
		/// </summary>
		public void AddHeader(string Name, string Value)
		{
			AddHeader("Test Session Details", Name, Value);
		}
	}
}
