/*
 * Reads the statistics of one oscilloscope measurement and publishes them as variables.
 * BaseVariable and Channel are expanded with Eval.SubstituteVars, turned into the label the scope
 * prints for that measurement and source, and then :MEAS:RES? is read until that label appears.
 * The text from the label onward is split on commas. Fields 1 to 6 are checked for the
 * missing-result marker, parsed to doubles and stored. Three paths differ in how they match and
 * retry: one re-acquires, one ignores letter case, and one matches exactly. Any error is shown to
 * the user and cancels the test, and the step then returns the base step's result.
 */
using System;
using System.Xml.Serialization;
using ZenriVio.Framework;
using AgtAppUtilClass;
using TestStepLib;
using TestStepLib.Steps;
using static System.Convert;

namespace Agilent.Velmevio.Apps.SATA6G
{
    /// <summary>
    /// Implementation of TestStepLib step allowing statistical analysis to be performed on a scope measurement
    /// </summary>
    public class GetStatStep : TestStep
    {
        /// <summary>
        /// Measurement name, which may contain variable references. After expansion it becomes the
        /// start of the label searched for in the reply. It also chooses the path: "Frequency",
        /// "Unit int" or "Data rate" take the special branches.
        /// </summary>
        [XmlAttribute()]
        public string BaseVariable = string.Empty;
        /// <summary>
        /// Source name, which may contain variable references. After expansion it is mapped to the
        /// short tag the scope prints in parentheses. "mt" is the only value that a branch tests
        /// for directly.
        /// </summary>
        [XmlAttribute()]
        public string Channel = string.Empty;

        /// <summary>
        /// Leaves both fields as empty strings. An empty BaseVariable with source CHAN1 gives a
        /// label of just "(1)".
        /// </summary>
        public GetStatStep()
        {
        }

        /// <summary>
        /// Finds the row for this measurement and source in the scope's :MEAS:RES? reply and
        /// publishes fields 1 to 6 as cur, min, max, mean, std and count in "GetStatResult_*". Any
        /// failure is shown to the user and cancels the test.
        /// </summary>
        public override bool ImplementPerformStep()
        {
            // Variables are expanded first, so the label and the branch tests see the final text
            // rather than the variable references.
            string scopeCommand = Eval.SubstituteVars(BaseVariable);
            string evaluatedChannel = Eval.SubstituteVars(Channel);
            // Every switch branch overwrites this, including default, so the empty value is never
            // searched for.
            string measurementString = @"";
            // A result row is labelled as the name followed by a short source tag, e.g. "V
            // max(f1)". Sources not listed are passed through inside the parentheses as they are.
            switch (evaluatedChannel ?? "")
            {
                // Single channels keep only their digit, so BaseVariable "Rise time" with CHAN3
                // gives "Rise time(3)".
                case "CHAN1":
                    {
                        measurementString = scopeCommand + "(1)";
                        break;
                    }

                case "CHAN2":
                    {
                        measurementString = scopeCommand + "(2)";
                        break;
                    }

                case "CHAN3":
                    {
                        measurementString = scopeCommand + "(3)";
                        break;
                    }

                case "CHAN4":
                    {
                        measurementString = scopeCommand + "(4)";
                        break;
                    }

                // Function sources become a lower-case f plus the number, e.g. FUNC2 gives "(f2)".
                case "FUNC1":
                    {
                        measurementString = scopeCommand + "(f1)";
                        break;
                    }

                case "FUNC2":
                    {
                        measurementString = scopeCommand + "(f2)";
                        break;
                    }

                case "FUNC3":
                    {
                        measurementString = scopeCommand + "(f3)";
                        break;
                    }

                case "FUNC4":
                    {
                        measurementString = scopeCommand + "(f4)";
                        break;
                    }

                // Channel differences keep both digits in the given order, so CHAN2-CHAN1 gives
                // "(2-1)", not "(1-2)".
                case "CHAN1-CHAN2":
                    {
                        measurementString = scopeCommand + "(1-2)";
                        break;
                    }

                case "CHAN1-CHAN3":
                    {
                        measurementString = scopeCommand + "(1-3)";
                        break;
                    }

                case "CHAN1-CHAN4":
                    {
                        measurementString = scopeCommand + "(1-4)";
                        break;
                    }

                case "CHAN2-CHAN1":
                    {
                        measurementString = scopeCommand + "(2-1)";
                        break;
                    }

                case "CHAN2-CHAN3":
                    {
                        measurementString = scopeCommand + "(2-3)";
                        break;
                    }

                case "CHAN2-CHAN4":
                    {
                        measurementString = scopeCommand + "(2-4)";
                        break;
                    }

                case "CHAN3-CHAN1":
                    {
                        measurementString = scopeCommand + "(3-1)";
                        break;
                    }

                case "CHAN3-CHAN2":
                    {
                        measurementString = scopeCommand + "(3-2)";
                        break;
                    }

                case "CHAN3-CHAN4":
                    {
                        measurementString = scopeCommand + "(3-4)";
                        break;
                    }

                case "CHAN4-CHAN1":
                    {
                        measurementString = scopeCommand + "(4-1)";
                        break;
                    }

                case "CHAN4-CHAN2":
                    {
                        measurementString = scopeCommand + "(4-2)";
                        break;
                    }

                case "CHAN4-CHAN3":
                    {
                        measurementString = scopeCommand + "(4-3)";
                        break;
                    }

                default:
                    {
                        // Any other source is copied inside the parentheses, so BaseVariable
                        // "Frequency" with Channel "mt" gives "Frequency(mt)".
                        measurementString = scopeCommand + "(" + evaluatedChannel + ")";
                        break;
                    }
            }
            var ScopeIO = FW.IO.Scope;
            try
            {
                // Only the "mt" Frequency case re-acquires on bad data; the other two paths fail
                // at once on the first bad field.
                ScopeIO.Connect(40000L);
                // Both comparisons are case-sensitive, so "frequency" or "MT" fall through to one
                // of the other branches.
                if (evaluatedChannel == "mt" && scopeCommand == "Frequency")
                {
                    bool queryResult = true;
                    // This placeholder is replaced by the Split result. Only fields 1 to 6 are
                    // read, so the split reply must have at least seven parts.
                    string[] arrMeasData = new string[6];
                    // Counts passes of the outer loop and limits how many re-acquisitions are
                    // made.
                    int count = 0;
                    // THIS IS THE LOOP THAT KEEPS TRYING TO GET A MEASUREMENT
                    while (queryResult == true)
                    {
                        // These counters are reset on every outer pass, so each re-acquisition
                        // gets a fresh set of up to five reads.
                        int rretrymax = 5;
                        int rretryindex = -1;
                        string stringResult = string.Empty;
                        // Up to 5 reads are made until the label appears. A reply that still lacks
                        // it after the fifth read is treated as no valid response.
                        while (rretryindex < 0 && rretrymax > 0)
                        {
                            stringResult = ScopeIO.Query(@":MEAS:RES?");
                            // Removes NUL and newline characters from the ends of the reply before
                            // the search.
                            stringResult = stringResult.Trim('\0').Trim('\n');
                            // Gives -1 while the label is absent, which keeps the inner loop
                            // reading.
                            rretryindex = stringResult.IndexOf(measurementString);
                            rretrymax -= 1;
                        }

                        if (rretryindex < 0)
                        {
                            throw new Exception("No valid responses from DUT for measurement. Verify setup and try again.");
                        }
                        else
                        {
                            // Cutting at the label makes field 0 the label itself and fields 1 to
                            // 6 the values that follow it.
                            stringResult = stringResult.Substring(rretryindex);
                            arrMeasData = stringResult.Split(',');
                            // Cleared before the scan, so only a marker field sends the outer loop
                            // round again.
                            queryResult = false;
                            for (int x = 1; x <= 6; x++)
                            {
                                // The value 9.99999E+37 is the scope's marker for a missing
                                // result. A clear followed by :DIG forces a fresh acquisition
                                // before the next read.
                                if ((arrMeasData[x] ?? "") == "9.99999E+37")
                                {
                                    queryResult = true;
                                    ScopeIO.Output(@":CDISplay");
                                    ScopeIO.Output(@":DIG");
                                    break;
                                }
                            }

                            // retries 5 times and then gives up
                            if (count++ > 5)
                            {
                                // The test uses count's value before it is incremented. Passes 1
                                // to 6 go on, and the seventh pass throws whether or not its
                                // fields were valid.
                                queryResult = false;
                                throw new Exception("No valid responses from DUT for measurement. Verify setup and try again.");
                            }
                        }
                    }

                    Eval.SetVar("GetStatResult_cur", Convert.ToDouble(arrMeasData[1]));
                    Eval.SetVar("GetStatResult_min", Convert.ToDouble(arrMeasData[2]));
                    Eval.SetVar("GetStatResult_max", Convert.ToDouble(arrMeasData[3]));
                    Eval.SetVar("GetStatResult_mean", Convert.ToDouble(arrMeasData[4]));
                    Eval.SetVar("GetStatResult_std", Convert.ToDouble(arrMeasData[5]));
                    Eval.SetVar("GetStatResult_count", Convert.ToDouble(arrMeasData[6]));
                }
                else if (string.Compare(scopeCommand, "Unit int", true) == 0 | scopeCommand == "Data rate")
                {
                    // This path runs for "Unit int" in any letter case, or for "Data rate" spelled
                    // exactly. It reads until the label is found, with no re-acquisition.
                    int rretrymax1 = 5;
                    int rretryindex1 = -1;
                    string stringResult1 = string.Empty;
                    while (rretryindex1 < 0 && rretrymax1 > 0)
                    {
                        stringResult1 = MyUtils.ReturnQuery(@":MEAS:RES?", ScopeIO);
                        // The reply and the label are both upper-cased, so the match ignores case.
                        // The marker comparison still works because its E is already upper case.
                        stringResult1 = stringResult1.ToUpper();
                        rretryindex1 = stringResult1.IndexOf(measurementString.ToUpper());
                        rretrymax1 -= 1;
                    }

                    if (rretryindex1 < 0)
                    {
                        throw new Exception("No valid responses from DUT for measurement. Verify setup and try again.");
                    }

                    // As in the first path, field 0 is the label and fields 1 to 6 hold the
                    // statistics.
                    stringResult1 = stringResult1.Substring(rretryindex1);
                    string[] arrMeasData1 = stringResult1.Split(',');
                    // Only min, max and mean are checked for the missing-result marker here, so a
                    // missing cur, std or count still gets parsed.
                    if (arrMeasData1[2] == "9.99999E+37" || arrMeasData1[3] == "9.99999E+37" || arrMeasData1[4] == "9.99999E+37")
                    {
                        throw new Exception("No valid responses from DUT for measurement. Verify setup and try again.");
                    }

                    // Fields 1, 5 and 6 are parsed without a marker check, so a missing cur, std
                    // or count is stored as that large value.
                    Eval.SetVar("GetStatResult_cur", Convert.ToDouble(arrMeasData1[1]));
                    Eval.SetVar("GetStatResult_min", Convert.ToDouble(arrMeasData1[2]));
                    Eval.SetVar("GetStatResult_max", Convert.ToDouble(arrMeasData1[3]));
                    Eval.SetVar("GetStatResult_mean", Convert.ToDouble(arrMeasData1[4]));
                    Eval.SetVar("GetStatResult_std", Convert.ToDouble(arrMeasData1[5]));
                    Eval.SetVar("GetStatResult_count", Convert.ToDouble(arrMeasData1[6]));
                }
                else
                {
                    // This path is for all other measurements: the match is exact and
                    // case-sensitive, and any missing field fails at once.
                    int retrymax = 5;
                    int retryindex = -1;
                    string stringResult2 = string.Empty;
                    while (retryindex < 0 && retrymax > 0)
                    {
                        stringResult2 = MyUtils.ReturnQuery(@":MEAS:RES?", ScopeIO);
                        // The raw reply is searched without trimming or case folding, so the label
                        // must appear exactly as it was built above.
                        retryindex = stringResult2.IndexOf(measurementString);
                        retrymax -= 1;
                    }

                    if (retryindex < 0)
                    {
                        throw new Exception("No valid responses from DUT for measurement. Verify setup and try again.");
                    }

                    stringResult2 = stringResult2.Substring(retryindex);
                    string[] arrMeasData2 = stringResult2.Split(',');
                    // Fields 1 to 6 must exist, so a reply with fewer than seven comma-separated
                    // parts throws IndexOutOfRange, which the catch below reports.
                    for (int x = 1; x <= 6; x++)
                    {
                        if (arrMeasData2[x] == "9.99999E+37")
                        {
                            throw new Exception("No valid responses from DUT for measurement. Verify setup and try again.");
                        }
                    }

                    // These variables are only written once all six fields have passed the marker
                    // check.
                    Eval.SetVar("GetStatResult_cur", Convert.ToDouble(arrMeasData2[1]));
                    Eval.SetVar("GetStatResult_min", Convert.ToDouble(arrMeasData2[2]));
                    Eval.SetVar("GetStatResult_max", Convert.ToDouble(arrMeasData2[3]));
                    Eval.SetVar("GetStatResult_mean", Convert.ToDouble(arrMeasData2[4]));
                    Eval.SetVar("GetStatResult_std", Convert.ToDouble(arrMeasData2[5]));
                    Eval.SetVar("GetStatResult_count", Convert.ToDouble(arrMeasData2[6]));
                }
            }
            catch (Exception ex)
            {
                // When a parse fails partway, the variables set before the failure keep their new
                // values, and the rest keep whatever they held before.
                AgtAppUtilClass.UserMsg.Tell(ex.Message, AgtAppUtilClass.UserMsg.EMsgType.Error);
                CancelTest();
            }
            // Reached after success and after a reported error alike, since the catch does not
            // return early.
            return base.ImplementPerformStep();
        }
    }
}
