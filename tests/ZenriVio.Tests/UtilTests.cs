/*
 * Exercises the static helpers. UserMsg prompts are covered in remote mode: registered
 * auto-responses, suppressed and recorded messages, and answers from a remote client. The
 * simulated SICL scope and pulse generator are checked for command parsing, error queues and
 * binary waveform reads. Scope setup save and restore, engineering-prefix formatting, option
 * parsing, XML object files and enabling or disabling nested controls are tested too. Each finally
 * block resets the static remote state so later tests see local mode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using AgtAppUtilClass;
using AgtAppUtilClass.Utilities;
using Xunit;

namespace ZenriVio.Tests
{
    /// <summary>UserMsg and RemoteAppUtils are static: these tests run apart from the others.</summary>
    [CollectionDefinition("UserMsg", DisableParallelization = true)]
    public class UserMsgCollection
    {
    }

    /// <summary>
    /// The collection attribute puts these tests in UserMsgCollection, which does not run them in
    /// parallel.
    /// </summary>
    [Collection("UserMsg")]
    public class UtilTests
    {
        /// <summary>
        /// Connect is where an unknown address fails: the com1 case below throws from here.
        /// </summary>
        static Sicl Open(string name, string address)
        {
            Sicl io = Sicl.Create(new SiclDevice(name, address));
            io.Connect();
            return io;
        }

        [Fact]
        public void RemoteAskIsAnsweredByRegisteredAutoResponse()
        {
            // In remote mode Ask returns the response registered for this exact prompt text
            // instead of showing a box.
            UserMsg.RegisterAutoResponse("Restore the previous session?", DialogResult.Yes);
            RemoteAppUtils.IsRemote = true;
            try
            {
                Assert.Equal(DialogResult.Yes, UserMsg.Ask("Restore the previous session?", "Restore data?",
                    MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button2));
            }
            finally
            {
                RemoteAppUtils.IsRemote = false;
            }
        }

        [Fact]
        public void SuppressedMessagesAreRecordedAndAskTakesItsDefaultButton()
        {
            // This runs first so SuppressedMessages holds only the two messages below; the test
            // expects exactly two.
            UserMsg.PreRemoteRun();
            UserMsg.RemoteSuppressAllMessages = true;
            try
            {
                UserMsg.Tell("Scope not found", UserMsg.EMsgType.Warning);
                // With every message suppressed, Ask takes its default button: Button2 of OKCancel
                // is Cancel.
                Assert.Equal(DialogResult.Cancel, UserMsg.Ask("Delete?", "Delete", MessageBoxButtons.OKCancel, MessageBoxDefaultButton.Button2));
            }
            finally
            {
                UserMsg.RemoteSuppressAllMessages = false;
            }
            Agilent.Velmevio.AppFW.Remote.MessageEventArgs[] held = UserMsg.SuppressedMessages;
            Assert.Equal(2, held.Length);
            // Tell is recorded with its type as text, and Ask is recorded together with the
            // response it returned.
            Assert.Equal("Warning", held[0].MessageType);
            Assert.Equal(DialogResult.Cancel, held[1].Response);
        }

        [Fact]
        public void RemoteClientAnswersAPrompt()
        {
            // The client answers No and passes the args back through ReceiveRemoteResponse. Ask
            // returns that answer rather than its default Button1.
            RemoteAppUtils.AppMessageEventHandlers = delegate(object sender, Agilent.Velmevio.AppFW.Remote.MessageEventArgs e)
            {
                e.Response = DialogResult.No;
                UserMsg.ReceiveRemoteResponse(e);
            };
            RemoteAppUtils.IsRemote = true;
            try
            {
                Assert.Equal(DialogResult.No, UserMsg.Ask("Overwrite the project?", "Save", MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button1));
            }
            finally
            {
                RemoteAppUtils.IsRemote = false;
                RemoteAppUtils.AppMessageEventHandlers = null;
            }
        }

        [Fact]
        public void ScopeSessionReadsBackSettingsAndQueuesErrors()
        {
            TestDirs.Fresh("sicl");
            Sicl scope = Open("scope", "lan[127.0.0.1]:inst0");
            // After the semicolon, POSition keeps the :TIMebase path. The "150ns" suffix reads
            // back as 1.5e-7, and the lowercase short form queries the same setting.
            scope.Output(":TIMebase:SCALe 2E-9;POSition 150ns");
            Assert.Equal("2E-09\n", scope.Query(":tim:scal?"));
            Assert.Equal(1.5e-7, scope.QueryDouble(":TIM:POS?"));
            Assert.Equal("0\n", scope.Query("*OPT?"));

            // Both bad commands queue errors. The first SYST:ERR? returns the first error, then
            // ClearErrorQueue drains the rest and returns -224, after which the queue reads 0.
            scope.Output(":CHANnel1:BOGus 1");
            scope.Output(":TRIGger:SWEep SIDEWAYS");
            Assert.Equal("-113\n", scope.Query("SYST:ERR?"));
            Assert.Equal(-224, scope.ClearErrorQueue());
            Assert.Equal("0\n", scope.Query("SYST:ERR?"));
            Assert.Throws<Sicl.SiclIOException>(() => scope.CheckOutput(":NOT:A:COMMand"));
            // Nothing is pending to read, so ReadByte times out rather than returning a byte.
            Assert.Throws<Sicl.SiclIOTimeoutException>(() => scope.ReadByte());
        }

        [Fact]
        public void WaveformStepReadsTheSimulatedSignalAsABinaryBlock()
        {
            TestDirs.Fresh("sicl-wave");
            Sicl scope = Open("scope", "lan[127.0.0.1]:inst1");
            scope.Output(":TIMebase:SCALe 2ns");
            Agilent.Velmevio.Apps.SATA6G.GetWaveform step = new Agilent.Velmevio.Apps.SATA6G.GetWaveform();

            double[] volts = step.ReadWaveform(scope, "CHAN1");
            double[] times = step.GetTimeArray();

            // The block holds exactly as many samples as :WAV:POIN? reports.
            Assert.Equal(Convert.ToInt32(scope.Query(":WAV:POIN?")), volts.Length);
            Assert.InRange(Max(volts), 0.245, 0.255);
            // At 2 ns per division the time array starts at -10 ns, with 25 ps between samples.
            Assert.Equal(25e-12, times[1] - times[0], 15);
            Assert.Equal(-10e-9, times[0], 15);
        }

        /// <summary>
        /// Starting at double.MinValue means an empty array returns double.MinValue.
        /// </summary>
        static double Max(double[] values)
        {
            double max = double.MinValue;
            foreach (double v in values) max = Math.Max(max, v);
            return max;
        }

        [Fact]
        public void SavedScopeSetupIsRestored()
        {
            string dir = TestDirs.Fresh("setup");
            Sicl scope = Open("scope", "lan[127.0.0.1]:inst2");
            // The leading colon after the semicolon restarts at the root, so :TRIGger is not read
            // under :CHAN2.
            scope.Output(":CHAN2:SCALe 0.05;:TRIGger:LEVel CHAN2,0.12");
            Utils.SaveScopeSetup(scope, Path.Combine(dir, "pre.set"));
            scope.Output("*RST");
            Assert.Equal("0\n", scope.Query(":TRIG:LEV? CHAN2"));

            // RestoreScopeSetup takes no path; it brings back the setup saved above, undoing the
            // *RST that set the trigger level to 0.
            Utils.RestoreScopeSetup(scope);
            Assert.True(Utils.SetupSaved);
            Assert.Equal(0.05, scope.QueryDouble(":CHAN2:SCAL?"));
            Assert.Equal(0.12, scope.QueryDouble(":TRIG:LEV? CHAN2"));
        }

        [Fact]
        public void PulseGeneratorAtGpibAddressKeepsItsLevels()
        {
            Sicl pulse = Open("pulsegen", "GPIB0::10::INSTR");
            // The long and short forms reach the same setting, and "400mV" reads back as 0.4.
            pulse.Output(":SOUR:VOLT1:AMPL 0.3");
            pulse.Output(":VOLT2 400mV");
            Assert.Equal(0.3, pulse.QueryDouble(":VOLTage1?"));
            Assert.Equal(0.4, pulse.QueryDouble(":SOUR:VOLT2:AMPL?"));
            Assert.Equal("+1\n", pulse.Query(":OUTPUT0:DIV?"));
            // com1 is not a simulated device, so Connect throws.
            Assert.Throws<Sicl.SiclIOException>(() => Open("nothing", "com1"));
        }

        [Fact]
        public void FormatSciUsesEngineeringPrefixes()
        {
            TestDirs.Fresh("format");
            // By default 0.00123456 becomes 1.235 with the milli prefix.
            Assert.Equal("1.235m", Utils.FormatSci(0.00123456));
            // The -12 forces the pico prefix: 1.5e-10 is 150p.
            Assert.Equal("150p", Utils.FormatSci(1.5e-10, -12));
            // The precision text "1E-5" rounds 0.0012345 to 0.00123, shown as 1.23m.
            Assert.Equal("1.23m", Utils.FormatSci(0.0012345, "1E-5"));
            // With false and 3, the value is written with an exponent rather than a prefix letter.
            Assert.Equal("12.345e+3", Utils.FormatSci(false, 12345, 3));
            // A margin (%) is a plain number.
            Assert.Equal("0.2667", Utils.FormatMargin(0.26667));
            Assert.Equal(-3, Utils.GetPrecisionDigits(Utils.GetStandardPrecisionText(-3)));
        }

        [Fact]
        public void ParseOptionsDropsBlanksAndNoOption()
        {
            HardwareProfile profile = new HardwareProfileInfiniium();
            // Entries are split on commas and trimmed, and blanks and "0" are dropped.
            Assert.Equal(new List<string> { "DSA", "SA6" }, profile.ParseOptions("DSA,SA6 , 0\n"));
            Assert.Empty(profile.ParseOptions("0\n"));
        }

        [Fact]
        public void ObjectFileRoundTripsAndMissingFileThrows()
        {
            string dir = TestDirs.Fresh("xmlfile");
            // The array is written with XmlSerializer-style serialization and read back with the
            // same type.
            Utils.SendObjectToFile(new[] { 3, 5 }, typeof(int[]), Path.Combine(dir, "ids.xml"));
            Assert.Equal(new[] { 3, 5 }, (int[])Utils.GetObjectFromFile(typeof(int[]), dir, "ids.xml"));
            // For a missing file, GetObjectFromFile throws, while GetFile returns null.
            Assert.Throws<FileNotFoundException>(() => Utils.GetObjectFromFile(typeof(int[]), dir, "none.xml"));
            Assert.Null(Utils.GetFile(dir, "none.xml"));
        }

        [Fact]
        public void DisablingAllButOneKeepsItsContainerEnabled()
        {
            Form form = new Form();
            GroupBox group = new GroupBox();
            Button keep = new Button(), other = new Button(), outside = new Button();
            group.Controls.Add(keep);
            group.Controls.Add(other);
            form.Controls.Add(group);
            form.Controls.Add(outside);

            // The group holding the kept button stays enabled. A disabled container would disable
            // keep with it, since a Forms child reports Enabled false under a disabled parent.
            GuiUtils.DisableAllControlsExcept(form.Controls, new List<Control> { keep });
            Assert.True(group.Enabled && keep.Enabled);
            Assert.False(other.Enabled || outside.Enabled);
            // EnableAllControls also reaches the button outside the group.
            GuiUtils.EnableAllControls(form.Controls);
            Assert.True(other.Enabled && outside.Enabled);
        }
    }
}
