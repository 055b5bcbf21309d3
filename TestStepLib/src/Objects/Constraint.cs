/*
 * Holds a named double, written by XmlSerializer as Name and Value attributes.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

namespace TestStepLib.Objects
{
    public class Constraint
    {
        [XmlAttribute("Name")] public String Name = String.Empty;
        [XmlAttribute("Value")] public Double Value;

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to deserialize.
        /// </summary>
        public Constraint() { }
    }
}
