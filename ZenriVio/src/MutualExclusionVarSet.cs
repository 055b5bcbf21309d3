/*
 * Holds a string array that XmlSerializer writes as a VarNames element with one VarName child per
 * entry.
 */
using System.Xml.Serialization;

namespace ZenriVio
{
	public class MutualExclusionVarSet
	{
        [XmlArrayItem("VarName", typeof(string))]
        [XmlArray("VarNames")] 
        public string[] VarNames;

		public MutualExclusionVarSet()
		{
		}
	}
}
