/*
 * Has two modes chosen by Type. "ScopeModel" connects to the scope, requests 40G sampling and
 * 50000000 points, reads back what the scope applied, restores AUTO points, and publishes three
 * Scope* variables. Any other Type publishes the nominal UI and data rate for the DUT value. When
 * Type is also "longname" in any case, it stores a long test-pattern name in the configuration
 * variable TestPatternLongName. Any exception is replaced by a generic one, and Disconnect runs in
 * every case.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using ZenriVio;
using ZenriVio.Framework;
using TestStepLib;
using TestStepLib.Steps;
using AgtAppUtilClass;
using System.Windows.Forms;

namespace Agilent.Velmevio.Apps.SATA6G
{
    public class SetSpecStep : TestStepLib.Steps.TestStep
    {
        [XmlAttribute("DUT")]
        public string DUT = "Gen2i";

        [XmlAttribute("Type")]
        public string Type = "GenOnly";

        [XmlAttribute("TestPattern")]
        public string TestPattern = "HFTP";


        public SetSpecStep() { }
        //----------------------------------------------------------------------------------------
        public override bool ImplementPerformStep()
        {
            string type = Eval.SubstituteVars(Type);

            Sicl ScopeDevice = FW.IO.Scope;

            try
            {
                if (type == "ScopeModel")
                {
                    // These defaults are always overwritten by the read-backs below, or a query
                    // throws first.
                    double ScopeMaxSamplingRate = 40e9;
                    double ScopeMinSamplingTime = 20.0e-12;
                    double ScopeMaxMemoryDepth = 2050000;
                    //Connect to scope
                    ScopeDevice.Connect(20000);
                    ScopeDevice.Output(":ACQuire:SRATe 40G");
                    // The read-backs, not the requested numbers, are what get published.
                    ScopeDevice.Output(":ACQuire:POINts 50000000");
                    ScopeMaxSamplingRate = Convert.ToDouble(MyUtils.ReturnQuery(":ACQuire:SRATE?", ScopeDevice));
                    ScopeMaxMemoryDepth = Convert.ToDouble(MyUtils.ReturnQuery("ACQuire:POINts?", ScopeDevice));
                    // For example, 40e9 samples per second gives 25e-12 s.
                    ScopeMinSamplingTime = 1.0 / ScopeMaxSamplingRate;
                    ScopeDevice.Output(":ACQuire:POINts AUTO");
                    Eval.SetVar("ScopeMaxSamplingRate", ScopeMaxSamplingRate);
                    Eval.SetVar("ScopeMinSamplingTime", ScopeMinSamplingTime);
                    Eval.SetVar("ScopeMaxMemoryDepth", ScopeMaxMemoryDepth);

                }
                else
                {
                    string DUTType = Eval.SubstituteVars(DUT);
                    string testPattern = Eval.SubstituteVars(TestPattern);

                    string longnametestpattern = "";
                    // These match the Gen II values, and every branch below sets them anyway.
                    double Nominal_DUT_UI = 3.333333333333333E-10;
                    double Nominal_DUT_DataRate = 3.0E9;
                    // Exact, case-sensitive matches; any other value, including the attribute
                    // default "Gen2i", gives 6 Gb/s.
                    if (DUTType == "Gen I")
                    {
                        Nominal_DUT_UI = 6.666666666666666E-10;
                        Nominal_DUT_DataRate = 1.5e9;
                    }
                    else if (DUTType == "Gen II")
                    {
                        Nominal_DUT_UI = 3.333333333333333E-10;
                        Nominal_DUT_DataRate = 3.0e9;
                    }
                    else
                    {
                        // The UI is the reciprocal of the rate: 1 / 6.0e9.
                        Nominal_DUT_UI = 1.6666666666666666E-10;
                        Nominal_DUT_DataRate = 6.0e9;
                    }

                    Eval.SetVar("Nominal_DUT_UI", Nominal_DUT_UI);
                    Eval.SetVar("Nominal_DUT_DataRate", Nominal_DUT_DataRate);
                    // Unlike the "ScopeModel" check, this comparison ignores case.
                    if (type.ToLower() == "longname")
                    {
                        // The match is case-sensitive, and an unknown abbreviation gets the HFTP
                        // long name.
                        switch (testPattern)
                        {
                            case "LBP":
                                longnametestpattern = "Lone Bit Pattern";
                                break;
                            case "LFTP":
                                longnametestpattern = "Low Frequency Test Pattern";
                                break;
                            case "MFTP":
                                longnametestpattern = "Mid Frequency Test Pattern";
                                break;
                            case "HFTP":
                                longnametestpattern = "High Frequency Test Pattern";
                                break;
                            case "LTDP":
                                longnametestpattern = "Low Transition Density Pattern";
                                break;
                            case "HTDP":
                                longnametestpattern = "High Transition Density Pattern";
                                break;
                            case "LFSCP":
                                longnametestpattern = "Low Frequency Spectral Content Pattern";
                                break;
                            case "SSOP":
                                longnametestpattern = "Simultaneous Switching Outputs Pattern";
                                break;
                            case "COMP":
                                longnametestpattern = "Composite Pattern";
                                break;
                            case "80bitsLFTP":
                                longnametestpattern = "Low Frequency Test Pattern (80 bits pattern)";
                                break;
                            case "80bitsMFTP":
                                longnametestpattern = "Mid Frequency Test Pattern (80 bits pattern)";
                                break;
                            case "80bitsHFTP":
                                longnametestpattern = "High Frequency Test Pattern (80 bits pattern)";
                                break;
                            case "80bitsLBP":
                                longnametestpattern = "LoanBit Pattern (80 bits pattern)";
                                break;
                            case "80bitsSXJT":
                                longnametestpattern = "SXJT Test Pattern (80 bits pattern)";
                                break;
                            default:
                                longnametestpattern = "High Frequency Test Pattern";
                                break;
                        }
                        // The long name goes to the shared configuration rather than to Eval,
                        // unlike the timing values.
                        Config cfgVar = Config.GetInstance();
                        cfgVar.SetVariable("TestPatternLongName", longnametestpattern);
                    }
                }
            }
            catch (Exception)
            {
                // The original exception and its message are not carried into this one.
                throw new Exception("There was an unhandled error while performing the current test.");
            }
            finally
            {
                // This also runs on the non-ScopeModel path, which never connects.
                ScopeDevice.Disconnect();
            }

            return base.ImplementPerformStep();
        }//End of ImplementPerformStep
    }
}
