/*
 * Holds an XML-serializable test constraint, with a comma-separated ID list parsed into integers
 * for membership checks, optional compound constraints and optional pass limits.
 * EvaluateCompoundConstraints publishes the compound constraints into the evaluator's shared
 * symbol table, keyed per test. ConstraintSet wraps an array of these constraints.
 */
using System;

using TestStepLib.Steps;

using System.Xml.Schema;
using System.Xml.Serialization;

namespace TestStepLib.Objects
{
	public class TestConstraint
	{
		private string RawIDs;
		private int[] IntIDs;

		public bool HasCompoundConstraint
		{
			get
			{
				return ( CompoundConstraintSet != null );
			}
		}

		public void EvaluateCompoundConstraints( Test t )
		{
			if ( HasCompoundConstraint )
			{
				string id;
				
				// The prefix falls back to the numeric ID when the tag is null or empty; tag "T1"
				// and constraint "gain" give symbol "T1_gain".
				if ( t.Header.Tag == null || t.Header.Tag == String.Empty )
				{
					id = t.Header.ID.ToString( );
				}
				else
				{
					id = t.Header.Tag;
				}

				foreach ( Constraint c in this.CompoundConstraintSet )
				{
					string sym_name = id + "_" + c.Name;

					Evaluator.SymbolTable.SetSymbolValue( sym_name, ( float ) c.Value );
				}
			}
		}

		public bool OverwriteLimits
		{
			get
			{
				return ( this.PassLimits != null );
			}
		}

		[XmlArray( "CompoundConstraintSet" )]
		[XmlArrayItem( "Constraint", typeof( Constraint ) )]
		public Constraint[] CompoundConstraintSet;

		public string Symbol;
		public string Name;
		public string Reference;

		public string ID
		{
			get
			{
				return RawIDs;
			}

			set
			{
				RawIDs = value;
				// Re-parses on every set, so "3,7" yields IntIDs {3, 7}, which CoversId then
				// scans.
				string[] tmp = RawIDs.Split( ',' );
				IntIDs = new int[tmp.Length];

				for ( int i = 0; i < tmp.Length; i++ )
				{
					IntIDs[i] = Int32.Parse( tmp[i] );
				}
			}
		}

		public bool CoversId( int IdToCheck )
		{
			foreach ( int i in IntIDs )
			{
				if ( IdToCheck == i )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Any non-null value makes OverwriteLimits true.
		/// </summary>
		public ComplianceLimits PassLimits;
	}

	public class ConstraintSet
	{
		[XmlArray( "Constraints" )]
		[XmlArrayItem( "TestConstraint" )]
		public Objects.TestConstraint[] Constraints;
	}

}
