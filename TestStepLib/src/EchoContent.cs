/*
 * Maps an XML "content" element: type and mode attributes with defaults, and its text.
 */
using System;


using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace TestStepLib
{
	[XmlRoot( "content" )]
	public class EchoContent
	{
		[XmlAttribute( "type" )]
		public string Type = "text/html";

		[XmlAttribute( "mode" )]
		public string Mode = "escaped";

		[XmlText]
		public string Data;
	}
}
