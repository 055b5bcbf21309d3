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
    /// test step running technique after Repeat Samples
    /// </summary>
    public class FindSquelchStep : TestStep
    {
        // These declarations are used by this app
        AgtAppUtilClass.SiclDevice mDevice;

        /// <summary>
        /// the name of the device to use instead of .Device for thread safe
        /// </summary>
        [XmlAttribute("DeviceName")]
        public string DeviceName
        {
            get
            {
                return mDeviceName;
            }

            set
            {
                mDeviceName = value;
                mUpdateDevice();
            }
        }

        /// <summary>
        /// Resolves the device whenever DeviceName is set, so a renamed device is picked up before
        /// the step runs.
        /// </summary>
        private void mUpdateDevice()
        {
            mDevice = TestStepLib.SiclDevices.GetDevice(DeviceName);
        }

        private string mDeviceName = @"scope";

        /// <summary>
        /// called from GUI apps
        /// </summary>
        public FindSquelchStep()
        {
        }

        /// <summary>
        /// This is the step that gets run
        /// </summary>
        public override bool ImplementPerformStep()
        {
            float rangeMaxLimit = 0.0f;
            float min = 0.0f;
            float rangeWidth = 100.0f;
            float measuredAmplitude = 0.0f;
            bool Break = false;
            // Some implementations that use the 'device' concept allow
            // tests to switch devices during execution, need this incase
            if (mDevice is null)
            {
                mUpdateDevice();
            }

            if (mDevice is null)
            {
                throw new Exception(@"device not found: " + DeviceName);
            }

            // NOTE: create all your interface connections such as this:
            var ScopeIO = FW.IO.Scope;
            // The pulse generator is the device named "pulsegen", as in the other OOB steps.
            AgtAppUtilClass.SiclDevice pulseDevice = TestStepLib.SiclDevices.GetDevice("pulsegen");
            var PulseIO = FW.IO.GetConnection(pulseDevice.DeviceName);
            try
            {
                try
                {
                    ScopeIO.Connect();
                    PulseIO.Connect();

                    // this function finds the max pulse generator amplitude setting
                    // that will not cause the eye to fall below 350mV
                    string tempS;
                    float pulseoutputamplitude;
                    frmFineTunePulseGenAmpl test3;
                    tempS = PulseIO.Query(":SOUR:VOLT1:AMPL?");
                    tempS = tempS.Trim('\0').Trim('\n');
                    pulseoutputamplitude = Convert.ToSingle(tempS);
                    ScopeIO.Output(":MEAS:DEF TOPBASE, STANdard, FUNC4");
                    ScopeIO.Output(":MEAS:VPP FUNC4");
                    // Coarse search: lowers both generator channels in 0.01 steps while the FUNC4
                    // peak-to-peak stays at or above 0.35. The first amplitude that falls below
                    // 0.35 becomes the lower bound, and the upper bound is set 0.02 above it.
                    while (pulseoutputamplitude <= 0.3 && pulseoutputamplitude >= 0.01 && Break == false)
                    {
                        ScopeIO.Output(":DIG");
                        tempS = ScopeIO.Query(":MEAS:VPP? FUNC4");
                        tempS = tempS.Trim('\0').Trim('\n');
                        measuredAmplitude = Convert.ToSingle(tempS);
                        if (measuredAmplitude >= 0.35)
                        {
                            // The 200 ms pauses let the generator output settle before the next
                            // acquisition.
                            pulseoutputamplitude = pulseoutputamplitude - 0.01f;
                            PulseIO.Output(@":SOUR:VOLT1:AMPL " + pulseoutputamplitude);
                            System.Threading.Thread.Sleep(200);
                            PulseIO.Output(@":SOUR:VOLT2:AMPL " + pulseoutputamplitude);
                            System.Threading.Thread.Sleep(200);
                        }
                        else
                        {
                            rangeMaxLimit = pulseoutputamplitude + 0.02f;
                            min = pulseoutputamplitude;
                            Break = true;
                        }
                    }

                    // Bisection between min and rangeMaxLimit, stopping once the window is
                    // narrower than 0.001. For example, a window from 0.10 to 0.12 takes about 5
                    // halvings.
                    Break = false;
                    while (rangeWidth >= 0.001f)
                    {
                        PulseIO.Output(@":SOUR:VOLT1:AMPL " + pulseoutputamplitude);
                        System.Threading.Thread.Sleep(200);
                        PulseIO.Output(@":SOUR:VOLT2:AMPL " + pulseoutputamplitude);
                        System.Threading.Thread.Sleep(200);
                        ScopeIO.Output(@":DIG");
                        tempS = ScopeIO.Query(":MEAS:VPP? FUNC4");
                        tempS = tempS.Trim('\0').Trim('\n');
                        measuredAmplitude = Convert.ToSingle(tempS);
                        if (measuredAmplitude >= 0.35f)
                        {
                            rangeMaxLimit = pulseoutputamplitude;
                            rangeWidth = rangeMaxLimit - min;
                            // A reading at or above 0.35 moves the upper bound down; a reading
                            // below it moves the lower bound up. Either way, the next amplitude is
                            // the midpoint of the new window.
                            pulseoutputamplitude = min + (rangeMaxLimit - min) / 2f;
                        }
                        else
                        {
                            min = pulseoutputamplitude;
                            rangeWidth = rangeMaxLimit - min;
                            pulseoutputamplitude = min + (rangeMaxLimit - min) / 2f;
                        }
                    }

                    ScopeIO.Output(":RUN");
                    // The dialog receives both connections for manual fine-tuning and must close
                    // before the finally block disconnects them.
                    test3 = new frmFineTunePulseGenAmpl(ref ScopeIO, ref PulseIO);
                    test3.ShowDialog();
                }
                catch (Exception err)
                {
                    TestStepLib.AppDebug.DoException(err, "Error Performing FindSquelchStep.");
                }
            }
            finally
            {
                // all interface connections should be closed BEFORE returning from
                // this function (release GPIB and other resources)
                PulseIO.Disconnect();
                ScopeIO.Disconnect();
            }
            return base.ImplementPerformStep();
        }
    }
}
