// Stand-in for a pulse/pattern generator behind the SICL I/O library (see Sicl.cs): keeps the
// output levels, frequency, trigger-output divisor and arming state sent to it and reads them
// back; command files are run line by line against it.
using System;

namespace AgtAppUtilClass.Simulation
{
    /// <summary>A simulated two-channel pulse generator.</summary>
    public class SimulatedPulseGenerator : SimulatedInstrument
    {
        private bool mArmed;

        public SimulatedPulseGenerator(string serial)
            : base("SIMULATED", "PGSIM8113A", serial, "01.00.0000")
        {
            Define(":FREQuency", SettingKind.Number, 1.5e9);
            DefineRange(":FREQ", 1e3, 3.35e9);
            for (int n = 1; n <= 2; n++)
            {
                Define(":VOLTage" + n, SettingKind.Number, 0.5);
                DefineRange(":VOLT" + n, 0.05, 2.0);
                Define(":VOLTage" + n + ":OFFSet", SettingKind.Number, 0.0);
                Define(":OUTPut" + n, SettingKind.Bool, false);
            }
            Define(":OUTPut0:DIVider", SettingKind.SignedInteger, 1L);
            DefineRange(":OUTP0:DIV", 1, 1 << 20);
            Define(":ARM:SOURce", SettingKind.Keyword, "IMM", "IMMediate", "MANual", "EXTernal");
            Define(":DIGital:PATTern", SettingKind.Bool, false);
        }

        /// <summary>The generator was started by :ARM:STARt and not stopped.</summary>
        public bool Armed { get { return mArmed; } }

        /// <summary>
        /// Canonical header without the optional nodes: [:SOURce]:VOLTage1[:LEVel][:IMMediate][:AMPLitude]
        /// is :VOLT1.
        /// </summary>
        public override string Canonical(string header)
        {
            string c = base.Canonical(header);
            if (c.StartsWith("SOUR:")) c = c.Substring(5);
            foreach (string optional in new string[] { ":AMPL", ":IMM", ":LEV" })
            {
                if (c.StartsWith("VOLT") && c.EndsWith(optional)) c = c.Substring(0, c.Length - optional.Length);
            }
            return c;
        }

        protected override void Reset()
        {
            base.Reset();
            mArmed = false;
        }

        protected override byte[] Execute(string header, bool query, string args)
        {
            switch (header)
            {
                case "ARM:STAR": mArmed = true; return null;
                case "ARM:STOP": mArmed = false; return null;
            }
            return base.Execute(header, query, args);
        }
    }
}
