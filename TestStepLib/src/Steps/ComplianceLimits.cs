using System;

namespace TestStepLib.Steps
{
	/// <summary>
	/// The limit types as the limit set editor names, summarizes and classifies them.
	/// </summary>
	public partial class ComplianceLimits
	{
		private static readonly string[] sTypeNames = {
			"Less Than Or Equals (Value <= Max)", "Range (Min <= Value <= Max)", "Greater Than Or Equals (Value >= Min)",
			"Less Than (Value < Max)", "Range Exclusive (Min < Value < Max)", "Greater Than (Value > Min)",
			"Absolute Range (Min <= |Value| <= Max)", "Absolute Max (|Value| < Max)", "Absolute Max Or Equals (|Value| <= Max)",
			"No Limit" };

		public static string LimitsTypeToString(LimitsType type)
		{
			return sTypeNames[(int)type];
		}

		public static LimitsType LimitsTypeFromString(string text)
		{
			int i = Array.IndexOf(sTypeNames, text);
			if (i < 0)
				throw new ArgumentException("Unknown limit type: " + text);
			return (LimitsType)i;
		}

		/// <summary>Short text of a limit, e.g. "[1 to 5]" or "&lt;= 5".</summary>
		public static string MakeLimitSummary(LimitsType type, string min, string max)
		{
			switch (type)
			{
				case LimitsType.LessThanOrEquals: return "<= " + max;
				case LimitsType.LessThan: return "< " + max;
				case LimitsType.GreaterThanOrEquals: return ">= " + min;
				case LimitsType.GreaterThan: return "> " + min;
				case LimitsType.Range: return "[" + min + " to " + max + "]";
				case LimitsType.RangeExclusive: return "(" + min + " to " + max + ")";
				case LimitsType.Abs: return "|[" + min + " to " + max + "]|";
				case LimitsType.AbsMax: return "|< " + max + "|";
				case LimitsType.AbsMaxOrEquals: return "|<= " + max + "|";
				default: return "No Limit";
			}
		}

		public object CopyFrom()
		{
			return MemberwiseClone();
		}

		/// <summary>Computes DoubleMin and DoubleMax from the limit texts.</summary>
		public void UpdateRealValues(Evaluator e)
		{
			mUpdateRealValues(e);
		}

		public bool IsAbsType()
		{
			return Type == LimitsType.Abs || Type == LimitsType.AbsMax || Type == LimitsType.AbsMaxOrEquals;
		}

		/// <summary>The limit has a minimum.</summary>
		public bool IsMinType()
		{
			LimitsType t = mBaseType;
			return t == LimitsType.GreaterThan || t == LimitsType.GreaterThanOrEquals || t == LimitsType.Range || t == LimitsType.RangeExclusive;
		}

		/// <summary>The limit has a maximum.</summary>
		public bool IsMaxType()
		{
			LimitsType t = mBaseType;
			return t == LimitsType.LessThan || t == LimitsType.LessThanOrEquals || t == LimitsType.Range || t == LimitsType.RangeExclusive;
		}

		public bool IsInclusive()
		{
			LimitsType t = mBaseType;
			return t == LimitsType.LessThanOrEquals || t == LimitsType.GreaterThanOrEquals || t == LimitsType.Range;
		}

		/// <summary>
		/// A one-sided limit of zero needs a nominal value: the margin is taken relative to it.
		/// </summary>
		public bool NominalValueRequired()
		{
			if (IsMinType() == IsMaxType())
				return false;
			double limit;
			string text = IsMinType() ? Min : Max;
			return double.TryParse(text, out limit) && limit == 0;
		}

		/// <summary>The type tested once the Abs types have taken the absolute value.</summary>
		private LimitsType mBaseType
		{
			get
			{
				switch (Type)
				{
					case LimitsType.Abs: return LimitsType.Range;
					case LimitsType.AbsMax: return LimitsType.LessThan;
					case LimitsType.AbsMaxOrEquals: return LimitsType.LessThanOrEquals;
					default: return Type;
				}
			}
		}
	}
}
