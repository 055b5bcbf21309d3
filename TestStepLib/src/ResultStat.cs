/*
 * Accumulates running statistics for a series of values: count, sum, sum of squares, minimum and
 * maximum. From these, the average, sample standard deviation and range are derived without
 * storing the values themselves. Every constructor runs ClearStat to set the starting state, and
 * AddStat then folds in each finite value. AddPositiveInfinity and AddNegativeInfinity set flags
 * that take precedence in the derived and formatted properties, which then return the sentinel or
 * the "infinity" strings instead of computed numbers. Formatted properties append Units directly
 * after the number produced by the shared formatting utility.
 */
using System;

namespace TestStepLib
{
	public class ResultStat
	{
		/// <summary>
		/// These large finite sentinels stand in for infinity. They seed the minimum and maximum,
		/// and they are returned whenever an infinite value was added.
		/// </summary>
		private static double POS_INF = 3.4028234663852886E+38;
		private static double NEG_INF =  -POS_INF;
		private static string STR_POS_INF = "infinity";
		private static string STR_NEG_INF = "-infinity";

		private string mTag;
		private string mName;
		public double mSum, mSumSq, mMin, mMax;
		private string mUnits="";
		public double Sum { get { return mSum; } }
		public long mCount;
        public int OrderNum;
        public void ClearStat()
		{
			mCount=0;
			mSum=mSumSq=0.0;
			// The minimum starts at the largest sentinel and the maximum at the smallest, so the
			// first AddStat value replaces both.
			mMin=POS_INF;
			mMax=NEG_INF;
			mIncludesPositiveInfinity = false;
			mIncludesNegativeInfinity = false;
        }

        public void AddStat(double Value)
        {
            mSum += Value;
            mSumSq += Value * Value;
            mCount++;

            if (Value > mMax)
                mMax = Value;
                 
            if (Value < mMin)
                mMin = Value;
        }
        private bool mIncludesPositiveInfinity = false;
        private bool mIncludesNegativeInfinity = false;

        /// <summary>
        /// Sum and sum of squares are overwritten with the sentinel rather than added to. The flag,
        /// which the average, deviation and formatted properties check first, decides what they
        /// report regardless of later AddStat calls.
        /// </summary>
        public void AddPositiveInfinity()
        {
            mIncludesPositiveInfinity = true;
            mCount++;
            mMax = POS_INF;
            mSum = POS_INF;
            mSumSq = POS_INF;
        }
        public void AddNegativeInfinity()
        {
            mIncludesNegativeInfinity = true;
            mCount++;
            mMin = NEG_INF;
            mSum = NEG_INF;
            mSumSq = NEG_INF;
        }

        public string NameWithUnits
		{
			get
			{
				// Units appear in parentheses only when non-empty; for example, name "Gain" with
				// units "dB" gives "Gain (dB)".
				if(Units!=null && !Units.Equals(String.Empty))
					return Name + " (" + Units + ")";
				else
					return Name;
			}
		}

		public double Max
		{
			get
			{
				return(mMax);
			}
		}

		public double Min
		{
			get
			{
				return(mMin);
			}
		}

		public ResultStat()
		{
			ClearStat();
		}

		public ResultStat(string tag,string name,string units)
			: this()
		{
			mTag=tag;
			mName=name;
			mUnits=units;
		}

		public void SetUnits(string units)
		{
			mUnits = units;
		}

		public long Count
		{
			get
			{
				return(mCount);
			}
		}

		/// <summary>
		/// Positive infinity is checked first, so a series holding both infinities reports positive
		/// infinity. With no values, 0.0 divided by a count of zero gives NaN.
		/// </summary>
		public double Average
		{
			get
			{
                if (mIncludesPositiveInfinity)
                {
                    return POS_INF;
                }
                
                if (mIncludesNegativeInfinity)
                {
                    return NEG_INF;
                }

                return(mSum/mCount);
			}
		}

        public double StdDev
        {
            get
            {
                if (mIncludesPositiveInfinity)
                {
                    return POS_INF;
                }

                if (mIncludesNegativeInfinity)
                {
                    return NEG_INF;
                }

                // Sample standard deviation from the running sums, sqrt((n*sumSq - sum^2) /
                // (n*(n-1))). For values 2 and 4: n=2, sum=6, sumSq=20, so sqrt((40-36)/2) =
                // sqrt(2), about 1.414.
                return (Math.Sqrt((mCount * mSumSq - Math.Pow(mSum, 2)) / (mCount * (mCount - 1))));
            }
        }

		public string Tag
		{
			get { return mTag; }
            set
            {
                // Each setter calls AssertSerializingReport before assigning, while the
                // constructor writes the fields directly.
                AgtAppUtilClass.Utils.AssertSerializingReport();
                mTag = value;
            }
		}

		public string Name
		{
			get
			{
				return(mName);
			}
            set
            {
                AgtAppUtilClass.Utils.AssertSerializingReport();
                mName = value;
            }
		}

		public string Units
		{
			get
			{
				return(mUnits);
			}
            set
            {
                AgtAppUtilClass.Utils.AssertSerializingReport();
                mUnits = value;
            }
		}

		public string AverageFormatted
		{
			get 
			{
                if (mIncludesPositiveInfinity)
                {
                    return STR_POS_INF;
                }

                if (mIncludesNegativeInfinity)
                {
                    return STR_NEG_INF;
                }

                return (string.Format("{0}{1}", 
					 AgtAppUtilClass.Utils.FormatString(this.Average, true),
					 this.Units));
			}
		}

		public double Range
		{
			get { return(mMax-mMin);}
		}

		public string StdDevFormatted
		{
			get 
			{
                if (mIncludesPositiveInfinity)
                {
                    return STR_POS_INF;
                }

                if (mIncludesNegativeInfinity)
                {
                    return STR_NEG_INF;
                }

                return(string.Format("{0}{1}",
					  AgtAppUtilClass.Utils.FormatString(this.StdDev, true),
					  this.Units));
			}
		}

		public string RangeFormatted
		{
			get 
			{
                if (mIncludesPositiveInfinity)
                {
                    return STR_POS_INF;
                }

                if (mIncludesNegativeInfinity)
                {
                    return STR_NEG_INF;
                }

                return (string.Format("{0}{1}",
					   AgtAppUtilClass.Utils.FormatString(this.Range, true),
					   this.Units));
			}
		}

		/// <summary>
		/// The minimum only reacts to negative infinity and the maximum only to positive infinity,
		/// since the other infinity does not move that bound.
		/// </summary>
		public string MinFormatted
		{
			get 
			{
                if (mIncludesNegativeInfinity)
                {
                    return STR_NEG_INF;
                }

                return(string.Format("{0}{1}",
					  AgtAppUtilClass.Utils.FormatString(this.Min, true),
					  this.Units));
			}
		}

		public string MaxFormatted
		{
			get 
			{
                if (mIncludesPositiveInfinity)
                {
                    return STR_POS_INF;
                }

                return(string.Format("{0}{1}",
					  AgtAppUtilClass.Utils.FormatString(this.Max, true),
					  this.Units));
			}
		}

		public string SumFormatted
		{
			get
			{
                if (mIncludesPositiveInfinity)
                {
                    return STR_POS_INF;
                }

                if (mIncludesNegativeInfinity)
                {
                    return STR_NEG_INF;
                }

                return (string.Format("{0}{1}",
					  AgtAppUtilClass.Utils.FormatString(this.Sum, true),
					  this.Units));
			}
		}
	}
}
