/*
 * Sets one scope channel's vertical scale so the screen spans VerticalScale times the waveform's
 * peak-to-peak, then checks that Vpp, Vmin, Vmax and Vmiddle all measure. ImplementPerformStep
 * drains the error queue, autoscales, widens the scale, and measures Vpp after 15 acquisitions. It
 * then scales to that Vpp, or falls back to ManualScalling's repeated scale-and-offset when no Vpp
 * is available. The channel name and scale factor are engine expressions resolved at run time. The
 * connection is disconnected in the finally block on every exit.
 */
using System;
using System.Windows.Forms;

using AgtAppUtilClass;
using TestStepLib;
using TestStepLib.Steps;
using ZenriVio.Framework;
using ZenriVio.Framework.ATFDefines;
using System.Xml.Serialization;

namespace Agilent.Velmevio.Apps.SATA6G
{
    /// <summary>
    /// Find the smallest vertical scale that will fit the waveform on the active channel
    /// </summary>

    public class VerticalScaleStep : TestStep
    {
        /// <summary>
        /// A channel expression resolved through Eval.SubstituteVars. Later code takes its fifth
        /// character as the channel number, so "CHAN1" gives "1".
        /// </summary>
        [XmlAttribute("ActiveChannel")]
        public string ActiveChannel;
        /// <summary>
        /// The factor by which the 8 divisions exceed the measured Vpp; for example, 1.2 with a Vpp
        /// of 0.4 V gives 0.4 / 8 × 1.2 = 0.06 V per division.
        /// </summary>
        [XmlAttribute("VerticalScale")]
        public string VerticalScale;
        string TempVPP = "";
        public VerticalScaleStep()
        {
        }

        public override bool ImplementPerformStep()
        {
            bool Passed = false;
            Sicl Scope = FW.IO.Scope;
            try
            {
                Scope.Connect();
                string readBack;
                //Clear error buffer
                readBack = "errr";
                // Queries SYST:ERR? until a reply begins with the no-error string, so earlier
                // errors are not left queued.
                while (readBack.Substring(0, ScopeDevice.NoErrString.Length) != ScopeDevice.NoErrString)
                {
                    readBack = Scope.Query("SYST:ERR?");
                }

                string nActiveChannel = Eval.SubstituteVars(ActiveChannel);
                double nVerticalScale = Convert.ToSingle(Eval.SubstituteVars(VerticalScale));

               
               
                // Saves the current sweep mode and switches to auto so acquisitions complete
                // without a trigger. The saved mode is restored after all four checks pass.
                string theOldTrigerState = Scope.Query(":TRIGger:sweep?");
                Scope.Output(":Trigger:Sweep auto");
                Scope.Output(":AUT:VERTICAL " + nActiveChannel);
                Scope.Output(":RUN");
                double scale = Convert.ToDouble(Scope.Query(nActiveChannel + ":SCAL?"));
                // Enlarges the autoscaled setting 1.5 times before Vpp is measured.
                Scope.Output(nActiveChannel + ":SCAL " + (scale * 1.5));
                Scope.Output(":MEAS:VPP " + nActiveChannel);
                
                try
                {
                    Scope.Output(":CDISPLAY");
                    // Runs 15 single acquisitions before the results are read.
                    for (int i = 0; i < 15; i++)
                    {
                       Scope.Output(":DIG");
                        
                    }
                   
                    TempVPP = Scope.Query(":MEAS:RES?");
                    string[] VPP = TempVPP.Split(',');
                    // Field 3 of the result list is compared with 1.0E+37. Above that, the scope
                    // has no valid Vpp and manual scaling takes over.
                    if (Convert.ToSingle(VPP[3]) > 1.0E+37f)
                    {
                        ManualScalling(Scope, nActiveChannel, nVerticalScale);
                    }
                    else
                    {
                        Scope.Output(nActiveChannel + ":SCAL " + (Convert.ToDouble(VPP[3]) / 8 * nVerticalScale));
                    }
                    
                    Scope.Output(":MEAS:VPP " + nActiveChannel);
                    Scope.Output(":MEAS:VMAX " + nActiveChannel);
                    Scope.Output(":MEAS:VMIN " + nActiveChannel);
                    Scope.Output(":MEASure:VMIDdle " + nActiveChannel);
                    Scope.Output(":CDISPLAY");
                    // Each label is searched for in the results with the channel digit appended,
                    // e.g. "V p-p(1)". Field 2 of the text from there must be below 99999997952;
                    // otherwise the exception goes to the inner catch, which tells the user and
                    // cancels the test.
                    string[] Comps = {"V p-p(", "V min(", "V max(" , "V middle("};
                    foreach (string Comp in Comps)
                    {
                        Scope.Output(":DIG");
                        string Trim;
                        TempVPP = Scope.Query(":MEAS:RES?");
                        Trim = TempVPP.Trim('\0');
                        string Reference = Comp + nActiveChannel.Substring(4, 1) + ")";
                        int pos = Trim.IndexOf(Comp + nActiveChannel.Substring(4, 1) + ")");
                        TempVPP = Trim.Substring(pos);
                        string[] VPPResult = TempVPP.Split(',');
                        if (Convert.ToDouble(VPPResult[2]) < 99999997952)
                        {
                            Passed = true;
                    }else
                    {
                            Passed = false;
                            throw new Exception("Scope could not adjust an appropriate scale for " + nActiveChannel + "display.");
                        }
                    }
                    Scope.Output(":MEAS:CLEAR");
                   Scope.Output(":Trigger:Sweep " + theOldTrigerState);
                }
                catch (Exception e)
                {
                   
                    UserMsg.Tell("Errors occurred when performing Vertical Scale for " + nActiveChannel + "\n" + e.Message);
                    Test.CancelTest();
                }
            }
            catch (Sicl.SiclIOException SiclException)
            {
                // I/O failures are shown in a message box, and Passed keeps whatever value it held
                // at that point.
                System.Windows.Forms.MessageBox.Show("Error Sending Commands to device.\nError: " + SiclException.Message, "Error");
            }
            finally
            {
                Scope.Disconnect();
            }
            return Passed;
        }

        /// <summary>
        /// Sets 0.5 V per division and zero offset, then repeats four times: acquire, read Vpp,
        /// Vmax, Vmin and Vmiddle, and rescale to Vpp × nVerticalScale / 8. Any exception is
        /// replaced by one generic message, so the scope's own error text is not passed on.
        /// </summary>
        private void ManualScalling(Sicl Scope, string nActiveChannel, double nVerticalScale)
        {
            float nVPP = 0f;
            float nVmax = 0f;
            float nVmin = 0f;
            string TempVPP = "";
            try
            {

                Scope.Output(":MEASURE:DEFINE TOPBASE,STANDARD," + nActiveChannel);
                Scope.Output(":MEASURE:DEFINE THresholds,PERCent,80,50,20," + nActiveChannel);
                Scope.Output(nActiveChannel +  ":SCAL 0.5");
                Scope.Output(nActiveChannel +  ":OFFSET 0");
                Scope.Output(":MEAS:VMAX " + nActiveChannel);
                Scope.Output(":MEAS:VMIN " + nActiveChannel);
                Scope.Output(":MEAS:VPP " + nActiveChannel);
                Scope.Output(":MEASure:VMIDdle " + nActiveChannel);
                for (int Look = 0; Look <= 3; Look++)
                {
                    Scope.Output(":CDISPLAY");
                    Scope.Output(":DIG");

                    TempVPP = Scope.Query(":MEAS:VPP? "+ nActiveChannel);
                    TempVPP = TempVPP.Trim(new char[] { '\0' });
                    nVPP = Convert.ToSingle(TempVPP.Trim());

                    TempVPP = Scope.Query(":MEAS:VMAX? "+ nActiveChannel);
                    TempVPP = TempVPP.Trim(new char[] { '\0' });
                    nVmax = Convert.ToSingle(TempVPP.Trim());

                    TempVPP = Scope.Query(":MEAS:VMIN? "+ nActiveChannel);
                    TempVPP = TempVPP.Trim(new char[] { '\0' });
                    nVmin = Convert.ToSingle(TempVPP.Trim());

                    TempVPP = Scope.Query(":MEAS:VMIDDLE? " + nActiveChannel);
                    TempVPP = TempVPP.Trim(new char[] { '\0' });
                    double vmiddle =Convert.ToSingle(TempVPP.Trim());
                    
                        // When Vmin is no lower than −0.1 V, the offset works out to (Vmax +
                        // |Vmin|) / 2. For example, Vpp 0.8, Vmax 0.8, Vmin 0 and factor 1.2 give
                        // 0.48 − (0.96 − 0.8) / 2 = 0.40 V. A signal reaching further below −0.1 V
                        // keeps an offset of 0.
                        if (nVmin >= -0.1)
                        {
                            Scope.Output(nActiveChannel + ":SCAL " + (nVPP * nVerticalScale / 8));
                            Scope.Output(nActiveChannel + ":OFFSET " + ((nVPP * nVerticalScale) / 2 - ((nVPP * nVerticalScale) - (nVmax + Math.Abs(nVmin))) / 2));
                        }
                        else
                        {
                            Scope.Output(nActiveChannel + ":SCAL " + (nVPP * nVerticalScale / 8));
                            Scope.Output(nActiveChannel+ ":OFFSET 0");

                        }
                    
                }
            }
            catch
            {
                throw new Exception("There was an error while performing VerticalScaleStep.");
            }
            
        }

    }

}
