/*
 * Decides pass or fail for a compliance test step and reports how far the result sits from its
 * limit. ComplianceLimits holds limit strings that the Evaluator turns into numbers. It optionally
 * rounds the limits and the measured value, compares them according to the limit type, and builds
 * long and short text descriptors of the test. ComplianceStep either evaluates its own PassTest
 * expression or hands its evaluated ActualValue to its ComplianceLimits, and it stores the margin
 * both as a number and as text. UpdateLimits must run before a limits evaluation or descriptor, so
 * that the step's precision and decimal points are the ones used.
 */
using System;
using System.Xml.Serialization;

namespace TestStepLib.Steps
{
	//ComplianceLimits is a class used with ComplianceStep
	public partial class ComplianceLimits
	{
		//There are various types of limits that may be tested (the Abs types test Abs(value))
		public enum LimitsType {[XmlEnum("MAX_INCLUSIVE")] LessThanOrEquals, [XmlEnum("RANGE_INCLUSIVE")] Range, [XmlEnum("MIN_INCLUSIVE")] GreaterThanOrEquals,
								[XmlEnum("MAX_EXCLUSIVE")] LessThan, [XmlEnum("RANGE_EXCLUSIVE")] RangeExclusive, [XmlEnum("MIN_EXCLUSIVE")] GreaterThan,
								Abs, AbsMax, AbsMaxOrEquals, NoLimit};

		//This describes the type of limit testing to be performed
		public LimitsType Type=LimitsType.LessThanOrEquals;

		//If this is true, takes the Abs(value) before testing.
		public bool UseAbsoluteValue=false;

		//Exact strings to be parsed into expressions representing the maximum
		//and minimum range
		public string Max;			private double mRealMax;
		public string Min;			private double mRealMin;
		public string Nominal;       private double mRealNominal;
	    private int mPrecisionLevel = 0;
		public bool RoundBeforeTest=true;

		public double DoubleMax{get{return(mRealMax);}}
		public double DoubleMin{get{return(mRealMin);}}
        private bool mHasMax = false;
        private bool mHasMin = false;
        private bool mHasNominal = false;
		/// <summary>
		/// Copies the step's decimal points and precision digits into these limits. Both the
		/// rounding in Evaluate and the computed limit values depend on the precision set here.
		/// </summary>
		public void UpdateLimits(ComplianceStep cs)
        {
            int dp = cs.RealDecimalPoints;
			mPrecisionLevel=ComplianceStep.GetPrecisionDigits(cs);
            mDecimalPts = dp;
		}

		/// <summary>
		/// The limit strings are parsed first, so the evaluator variables LimitMax and LimitMin
		/// receive current numbers, with 0 for any limit left empty.
		/// </summary>
		public void SetLimitVariables(Evaluator eval)
		{
			mUpdateRealValues(eval);
			eval.SetVar("LimitMax",mRealMax);
			eval.SetVar("LimitMin",mRealMin);
		}

        [System.Xml.Serialization.XmlIgnore]
        public int DecimalPts
        {
            get { return mDecimalPts; }
            set { mDecimalPts = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public int PrecisionLevel
        {
            get { return mPrecisionLevel; }
            set { mPrecisionLevel = value; }
        }
        private int mDecimalPts = 3;

		//Turn the string text into realnumbers
        private void mUpdateRealValues(Evaluator e)
        {
            // Each flag is true only for a non-null, non-empty string. All three numbers are reset
            // to 0 first, so an empty limit reads as 0 rather than a stale value.
            mHasMax  =	(Max  !=null) && (Max  !="");		mRealMax=mRealMin=mRealNominal=0.0;
            mHasMin  =	(Min  !=null) && (Min  !="");		if (mHasMax) mRealMax=e.StringToDouble(Max);
            mHasNominal=(Nominal!=null) && (Nominal!="");	if (mHasMin) mRealMin=e.StringToDouble(Min);
                                                            if (mHasNominal) mRealNominal=e.StringToDouble(Nominal);
        }

        private void mComputeRealValues(Evaluator e)
        {
            mUpdateRealValues(e);

            // Limits are rounded only for a precision of zero or below, to Math.Abs(precision)
            // decimal places. Math.Round accepts at most 15 digits, so larger magnitudes are left
            // unrounded.
            if (RoundBeforeTest && (mPrecisionLevel <= 0) && (Math.Abs(mPrecisionLevel) <= 15))
            {
                mRealMax = Math.Round(mRealMax, Math.Abs(mPrecisionLevel));
                mRealMin = Math.Round(mRealMin, Math.Abs(mPrecisionLevel));
                mRealNominal = Math.Round(mRealNominal, Math.Abs(mPrecisionLevel));
            }
        }

		/// <summary>
		/// Returns pass or fail and writes the margin, in percent, through Margin. Limits are
		/// re-parsed on every call, so changed limit strings take effect immediately.
		/// </summary>
		public bool Evaluate(Evaluator e,double Value,ref double Margin)
		{
			mComputeRealValues(e);

			//Store the actual value for recall by the caller
			bool passed;
			double testMargin;
			double theValue=Value;

			//Round off first decimal point too far to the right
			if(RoundBeforeTest)
				if (Math.Abs(mPrecisionLevel) <= 15)
				{
					// The value is rounded whatever the sign of the precision; for example,
					// precision -2 turns 3.14159 into 3.14.
					theValue=Math.Round(Value,Math.Abs(mPrecisionLevel));
				}
				else
				{
					theValue = Value;
				}

			//Take the abs?
			if(UseAbsoluteValue || IsAbsType())
				theValue = Math.Abs(theValue);

			//Test this for pass/fail.
			switch(mBaseType)
			{
				// Margin is the headroom as a percentage of the limit. Max 10 and value 8 give
				// (10-8)/10*100 = 20, and a value over the limit gives a negative margin. A zero
				// limit cannot be divided by, so when a nominal exists the value is expressed as a
				// percentage of it instead; value 1 with nominal 5 gives 20.
				case LimitsType.LessThanOrEquals:
					passed = (theValue <= mRealMax);

                    if ((mRealMax == 0) && (mHasNominal))
                        Margin = theValue / mRealNominal * 100;
                    else
				        Margin = ((mRealMax - theValue)/Math.Abs(mRealMax))*100;
					break;

				// Mirror of the maximum case: min -5 and value -4 give (-4+5)/5*100 = 20.
				case LimitsType.GreaterThanOrEquals:
					passed = (theValue >= mRealMin);

                    if ((mRealMin == 0) && (mHasNominal))
                        Margin = theValue / mRealNominal * 100;
                    else
					    Margin = ((theValue - mRealMin)/Math.Abs(mRealMin))*100;
					break;

				// The evaluator's DeltaMargin result is scaled by the width of the range to give a
				// percentage.
				case LimitsType.Range:
					passed = ((theValue >= mRealMin) && (theValue <= mRealMax));
					testMargin = e.DeltaMargin(theValue, mRealMin, mRealMax);
					Margin = testMargin / (mRealMax - mRealMin) * 100;
					break;

				case LimitsType.LessThan:
					passed = (theValue < mRealMax);

                    if ((mRealMax == 0) && (mHasNominal))
                        Margin = theValue / mRealNominal * 100;
                    else
					    Margin = ((mRealMax - theValue)/Math.Abs(mRealMax))*100;
					break;

				case LimitsType.GreaterThan:
					passed = (theValue > mRealMin);

                    if ((mRealMin == 0) && (mHasNominal))
                        Margin = theValue / mRealNominal * 100;
                    else
					    Margin = ((theValue - mRealMin)/Math.Abs(mRealMin))*100;
					break;

				case LimitsType.RangeExclusive:
					passed = ((theValue > mRealMin) && (theValue < mRealMax));
					testMargin = e.DeltaMargin(theValue, mRealMin, mRealMax);
					Margin = testMargin / (mRealMax - mRealMin) * 100;
					break;

				// A NaN margin makes Passed store a null Margin string.
				case LimitsType.NoLimit:
					passed = true;
					Margin = double.NaN;
					break;

				default:
					throw new Exception("This type of Limits not supported: " + Type);
			}
			
			return (passed);
		}

		/// <summary>
		/// Builds the long descriptor. For a Range it has the shape "&lt;min&gt;&lt;units&gt; &lt;=
		/// VALUE &lt;= &lt;max&gt;&lt;units&gt;", with each number formatted by FormatSci using the
		/// step's engineering setting and precision. Absolute-value tests show |VALUE| instead of
		/// VALUE.
		/// </summary>
		public string GetTestDescriptor(Evaluator e, ComplianceStep cs)
		{
			mComputeRealValues(e);
            string myDescriptor;
			string description="VALUE";

			if(UseAbsoluteValue || IsAbsType())
				description="|VALUE|";
			
            int precision = ComplianceStep.GetPrecisionDigits(cs);

			switch(mBaseType)
			{
				case LimitsType.LessThanOrEquals:
					myDescriptor = description + " <= " + AgtAppUtilClass.Utils.FormatSci( cs.UseEngineering, mRealMax, precision ) + cs.GetUnits();
					break;

				case LimitsType.GreaterThanOrEquals:
					myDescriptor = description + " >= " + AgtAppUtilClass.Utils.FormatSci( cs.UseEngineering, mRealMin, precision ) + cs.GetUnits();
					break;

				case LimitsType.Range:
					myDescriptor = AgtAppUtilClass.Utils.FormatSci( cs.UseEngineering, mRealMin, precision ) + cs.GetUnits() + " <= " +
						description + " <= " + AgtAppUtilClass.Utils.FormatSci( cs.UseEngineering, mRealMax, precision ) + cs.GetUnits();
					break;

				case LimitsType.LessThan:
					myDescriptor = description + " < " + AgtAppUtilClass.Utils.FormatSci( cs.UseEngineering, mRealMax, precision ) + cs.GetUnits();
					break;

				case LimitsType.GreaterThan:
					myDescriptor = description + " > " + AgtAppUtilClass.Utils.FormatSci( cs.UseEngineering, mRealMin, precision ) + cs.GetUnits();
					break;

				case LimitsType.RangeExclusive:
					myDescriptor = AgtAppUtilClass.Utils.FormatSci( cs.UseEngineering, mRealMin, precision ) + cs.GetUnits() + " < " +
						description + " < " + AgtAppUtilClass.Utils.FormatSci( cs.UseEngineering, mRealMax, precision ) + cs.GetUnits();
					break;

				case LimitsType.NoLimit:
					myDescriptor = description + " (no limit)";
					break;

				default:
					throw new Exception("This type of Limits not supported: " + Type);
			}

			return(myDescriptor);
		}

        /// <summary>
        /// Compact form without the VALUE text: "&lt;= max", "&gt;= min", "[min to max]" for
        /// inclusive ranges and "(min to max)" for exclusive ones, or "No Limit".
        /// </summary>
        public string GetShortTestDescriptor(Evaluator e, ComplianceStep cs)
        {
   			mComputeRealValues(e);
            string desc;

			int precision = ComplianceStep.GetPrecisionDigits(cs);

			switch(mBaseType)
			{
				case LimitsType.LessThanOrEquals:
					desc = "<= " + AgtAppUtilClass.Utils.FormatSci( cs.UseEngineering, mRealMax, precision ) + cs.GetUnits();
					break;

				case LimitsType.GreaterThanOrEquals:
					desc = ">= " + AgtAppUtilClass.Utils.FormatSci( cs.UseEngineering, mRealMin, precision ) + cs.GetUnits();
					break;

				case LimitsType.Range:
					desc = "[" + AgtAppUtilClass.Utils.FormatSci( cs.UseEngineering, mRealMin, precision ) + cs.GetUnits() + " to " +
						AgtAppUtilClass.Utils.FormatSci( mRealMax, precision ) + cs.GetUnits() + "]";
					break;

				case LimitsType.LessThan:
					desc = "< " + AgtAppUtilClass.Utils.FormatSci( cs.UseEngineering, mRealMax, precision ) + cs.GetUnits();
					break;

				case LimitsType.GreaterThan:
					desc = "> " + AgtAppUtilClass.Utils.FormatSci( cs.UseEngineering, mRealMin, precision ) + cs.GetUnits();
					break;

				case LimitsType.RangeExclusive:
					desc = "(" + AgtAppUtilClass.Utils.FormatSci( cs.UseEngineering, mRealMin, precision ) + cs.GetUnits() + " to " +
						AgtAppUtilClass.Utils.FormatSci( cs.UseEngineering, mRealMax, precision ) + cs.GetUnits() + ")";
					break;

				case LimitsType.NoLimit:
					desc = "No Limit";
					break;

				default:
					throw new Exception("This type of Limits not supported: " + Type);
			}

            return(desc);
        }
	}

	//The ComplianceStep class returns true if the result of the evaluation
	//of the Expression is within the bounds specified by the Limits Object
	public class ComplianceStep : TestStep
	{
		public ComplianceStep()
		{
		}

		//The exact text of the expression to be evaluated to determine Pass/Fail.
		public string PassTest="";
		public string ActualDescriptor;
		public string TestDescriptor="";
		public string DescriptorTag;
		public string ActualValue;
		public double DoubleActualValue;
		public double Nominal=Double.NaN;
		private string mActualText;		//Actual text results (if the step does not return numeric data)
		/// <summary>
		/// The getter substitutes evaluator variables, drops carriage returns and turns line feeds
		/// into spaces so the text stays on one line. The setter stores the raw text.
		/// </summary>
		public string ActualText		//Actual text results (if the step does not return numeric data)
		{
			get
			{
				string result = TestStepLib.Evaluator.Instance.SubstituteVars(mActualText);
				if (!string.IsNullOrEmpty(result))
				{
					// Remove '\r' and '\n' chars from result before returning
					return result.Replace("\r", string.Empty).Replace("\n", " ");
				}
				return result;
			}
			set
			{
				mActualText = value;
			}
		}

		public ComplianceLimits PassLimits;
		public string Units;
		public string DecimalPoints;
		public string PrecisionLevel;
		public string LinkText="";
		public string LinkFile="";
		public string Margin;
		public bool ManualMargin;
		public string ManualMarginValue;
		public double DoubleMargin;
		public bool SummaryReference=true;
		public bool UseEngineering=true;
		public bool NeedImage=false;
		public bool CircleRedPoints=false;
		public bool code=false;
		public bool InsertAtFront=false;
		private bool mAccumulateStatistics=true;
		[System.Xml.Serialization.XmlIgnore]
		public string Imagefile="";	
		
		private string mImageCaption;
		/// <summary>
		/// Falls back to ActualDescriptor when no caption was set. A set caption has its variables
		/// substituted on each read.
		/// </summary>
		public string ImageCaption		
		{
			get
			{
				if(mImageCaption!=null)
				{
					return(this.Evaluator.SubstituteVars(mImageCaption));					  
				}
				else
				{
					return(this.ActualDescriptor);
				}
			}
			set{mImageCaption=value;}
		}

		public bool HasImage		//Indicates whether this compliancestep has imagefile.
		{
			get{return (((Imagefile!=null) && (Imagefile!="")));}
		}
		public void SetLimitVariables()
		{
			if(PassLimits!=null)
			{
				PassLimits.SetLimitVariables(this.Eval);
			}
		}

		private string mReportImageDescription;
		/// <summary>
		/// Falls back to ImageCaption, which may itself fall back to ActualDescriptor.
		/// </summary>
		public string ReportImageDescription
		{
			get
			{
				if(mReportImageDescription!=null)
				{
					return(this.Evaluator.SubstituteVars(mReportImageDescription));
				}
				else
				{
					return(this.ImageCaption);
				}
			}
			set{mReportImageDescription=value;}
		}

	    /// <summary>
	    /// Both overloads turn the step's PrecisionLevel string into a digit count through the
	    /// shared utility.
	    /// </summary>
	    public static int GetPrecisionDigits( ComplianceStep cs )
		{
            return AgtAppUtilClass.Utils.GetPrecisionDigits(cs.PrecisionLevel);
		}

        public static int GetPrecisionDigits(ReportMeasStep rs)
        {
            return AgtAppUtilClass.Utils.GetPrecisionDigits(rs.PrecisionLevel);
        }

		public bool AccumulateStatistics
		{
			get{return(this.mAccumulateStatistics);}
			set{this.mAccumulateStatistics=value;}
		}

		//If our actual value has numeric results, our ActualText field will be empty
		public bool IsNumeric
		{
			// A step counts as numeric only when it has no text result but does have a non-empty
			// ActualValue.
			get
			{
				return ( (( ActualText == null)||(ActualText==""))
					  && ((ActualValue!=null) && (ActualValue!="")));
			}
		}

		public int TestID
		{
			get { return(mTest.Header.ID); }
		}

		public string GetUnits()
		{
			if(Units==null)
				return("");
			else
				return(Units);
		}

		/// <summary>
		/// An explicit TestDescriptor wins and has its variables substituted. Otherwise the limits
		/// are refreshed from the step and describe themselves, and a step with neither yields an
		/// empty string.
		/// </summary>
		public string GetTestDescriptor(Evaluator e, ComplianceStep cs)
		{
			if(TestDescriptor!=null && (TestDescriptor!=""))
			{
				return(this.Eval.SubstituteVars(TestDescriptor));
			}
			else
			{
				if(this.PassLimits==null)
				{
					return("");
				}
				else
				{
                    this.PassLimits.UpdateLimits( cs );
					return(this.PassLimits.GetTestDescriptor(e, cs));
				}
			}
		}

		/// <summary>
		/// Unlike the long form, an explicit TestDescriptor is returned as written, without
		/// variable substitution.
		/// </summary>
		public string GetShortTestDescriptor(Evaluator e, ComplianceStep cs)
		{
			if(TestDescriptor!=null && (TestDescriptor!=""))
			{
				return(TestDescriptor);
			}
			else
			{
				if(this.PassLimits==null)
				{
					return("");
				}
				else
				{
                    this.PassLimits.UpdateLimits( cs );
					return(this.PassLimits.GetShortTestDescriptor(e, cs));
				}
			}
		}

		/// <summary>
		/// Builds a numeric format string from DecimalPoints. "3" gives "#,##0" + ".0" + "00" =
		/// "#,##0.000", and "0" gives "#,##0". A null setting keeps "#,##0.####", which allows up
		/// to four optional decimals.
		/// </summary>
		private string GetFormatString()
		{
			string fs = "#,##0.####";

			if (this.DecimalPoints != null)
			{
				int decimalPoints = 0;

				TranslateParam(this.DecimalPoints, ref decimalPoints);

				fs = "#,##0";

				if (decimalPoints > 0)
				{
					fs += ".0";
				}

				for (int i = 1; i < decimalPoints; i++)
				{
					fs += "0";
				}
			}

			return fs;
		}

		/// <summary>
		/// Raises the scope image event with this step, its test, its hash code and the red-point
		/// circling option.
		/// </summary>
		private void SaveScopeImage( ComplianceStep cstep,Test test)
		{
			FireNewScopeImage(this,
				new ReportImageArgs(
								this.mTest,
								this,
								this.GetHashCode(),
								this.CircleRedPoints
								));
		}


		//Dump a report of what happened
		public override void Report()
		{
		}

		//This acts as a lookback to see how well we would have
		//Passed or failed if given different PassLimits
		public bool Passed
		{
			// Computes pass or fail each time it is read. As a side effect it updates DoubleMargin
			// and Margin, and on the limits path it also updates DoubleActualValue.
			get
			{
				bool passed;
				//If the PassTest is not empty, parse it to see if test passed
				if((PassTest!=null) && (PassTest!=""))
				{
                    // Errors while computing the margin are swallowed so the PassTest expression
                    // is still evaluated. A manual margin expression takes priority over the
                    // distance from Nominal, which is stored as a negative absolute difference.
                    try
                    {
                        if (ManualMargin && (ManualMarginValue != null))
                        {
                            DoubleMargin = Eval.Evaluate(ManualMarginValue);
                        }
                        else if (Nominal != System.Double.NaN)
                        {
                            double da = Eval.Evaluate(this.ActualValue);
                            DoubleMargin = -Math.Abs(da - this.Nominal);
                        }
                    }
                    catch(Exception)
                    {
                    }
					// The PassTest expression passes only when it evaluates to exactly 1.
					passed=(Eval.Evaluate(PassTest)==1);
				}
				// else use the PassLimits object to test the actual value
				else
				{
					if(this.PassLimits==null)
					{
						throw(new Exception("No PassTest and no pass limits for this compliance step!\n"));
					}

                    // The first Evaluate call parses the limits so that DoubleMax and DoubleMin
                    // are current; its result is discarded, and a random value between them is
                    // then tested. r.Next()/int.MaxValue lies in [0, 1), so with limits 0 and 10 a
                    // ratio of 0.25 gives 2.5.
                    if (AppDebug.QuickTest)  // just pick a value; don't actually try to run this function
                    {
                        DoubleMargin = 0;
                        Random r = new Random();
                        int val = r.Next();
                        int max = int.MaxValue;

                        // simulate a pass/fail reading from a random value within the limits
                        this.PassLimits.UpdateLimits(this);
                        this.PassLimits.Evaluate(Eval, this.DoubleActualValue, ref DoubleMargin);
                        DoubleActualValue = (double)(val / (max * 1.0)) * (PassLimits.DoubleMax - PassLimits.DoubleMin) + PassLimits.DoubleMin;
                        passed = this.PassLimits.Evaluate(Eval, this.DoubleActualValue, ref this.DoubleMargin);
                    }
                    else
                    {
                        DoubleMargin = 0;
                        // get real mesaured value 
                        this.PassLimits.UpdateLimits(this);
                        // ActualValue is an expression evaluated at this point, so an evaluation
                        // error propagates to the caller.
                        DoubleActualValue = Eval.Evaluate(this.ActualValue); 
                        passed = this.PassLimits.Evaluate(Eval, this.DoubleActualValue, ref this.DoubleMargin);
                    }
				}

                // The margin text has one decimal place, so 20.04 becomes "20.0". A NaN margin, as
                // from NoLimit, leaves Margin null.
                if (Double.IsNaN(DoubleMargin))
                    Margin = null;
                else
				    Margin = "" + DoubleMargin.ToString("##0.0");

                return (passed);
			}
		}

		//Evaluate the stored condition recording the results
		public override bool ImplementPerformStep()
		{
			bool performed_ok=false,passed=false;
			bool bHasImage=false;

			try
			{
                // Limits are refreshed with the step's precision before Passed is read.
                if (PassLimits != null)
                    PassLimits.UpdateLimits(this);

				passed=Passed;

				//The following code is for cases where an image is associated
				//with a step, but, PassCode and FailCode are both null and 
				//therefore no image is saved during PerformStep's execution of the step
				if((!bHasImage) && (this.NeedImage) )
				{
					this.SaveScopeImage(this,mTest);
				}
				performed_ok=true;
			}		
			catch(Exception e)
			{
				// Any failure, including a PassTest that cannot be evaluated, is reported and
				// leaves performed_ok false. In that case no result event fires and the step
				// returns false.
				AppDebug.DoException(e,"Error in Compliance Step.\nPassTest = "+PassTest);
				//We could easily get here because the PassTest string does not evaluate into an expression
			}

            // A result event is raised only when the step ran without error and automatic
            // reporting is enabled in Settings.
            if (performed_ok && Settings.GetInstance().GetAutoReport())
				FireNewResult(this, passed);

			return (performed_ok);			
		}
	
		internal bool IsComplianceResult
		{
			get
			{
				// True when a test descriptor, whether explicit or built from the limits, is
				// non-empty.
				string descriptor = GetTestDescriptor(this.Evaluator, this);
				return (descriptor != null) && (descriptor != string.Empty);
			}
		}

		//Integer value of string in DecimalPoints
		public int RealDecimalPoints
		{
            get
            {
                // Starts from 0 and lets TranslateParam fill in the value from the DecimalPoints
                // string.
                int dp = 0;
                TranslateParam(this.DecimalPoints, ref dp);
                return dp;
            }
		}
	}
}
