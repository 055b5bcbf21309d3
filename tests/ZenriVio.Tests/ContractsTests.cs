/*
 * Checks the remote-control contracts of the SATA6G plug-in and its framework from the outside:
 * the factory-made utilities that map test names to ids, the ARSL line parser and its parameter
 * conversion, binary serialization of results and remote exceptions, port, string and e-mail
 * rules, and the tooltips that carry remote hints. Each test builds its own objects. The one
 * exception is the context-help manager, which is reached through its static I. That test resets
 * the hint flag before it ends.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Agilent.Velmevio.AppFW.Remote;
using Agilent.Velmevio.AppFW.Remote.ContextHelp;
using Agilent.Velmevio.AppFW.Remote.Exceptions;
using Agilent.Velmevio.Apps.SATA6G.Remote;
using Xunit;

namespace ZenriVio.Tests
{
    public class ContractsTests
    {
        /// <summary>The remote framework finds the plug-in's utilities by the factory attribute.</summary>
        private static IRemoteAppUtilities CreateAppUtilities(Assembly assembly)
        {
            // Scans the public static methods of every type and invokes, with no arguments, the
            // first one found that carries the factory attribute.
            foreach (Type type in assembly.GetTypes())
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
                    if (method.IsDefined(typeof(UtilityFactoryMethodAttribute), false))
                        return (IRemoteAppUtilities)method.Invoke(null, null);
            // With no such method the result is null, so a test using it fails on a null reference
            // rather than on an assertion.
            return null;
        }

        [Fact]
        public void Sata6gUtilitiesFromTheFactoryConvertTestNamesAndIds()
        {
            // The plug-in assembly is found through one of its types.
            IRemoteAppUtilities utilities = CreateAppUtilities(typeof(TestID).Assembly);

            Assert.Equal("SATA6G Test", utilities.ApplicationName);
            Assert.Equal(41, utilities.TestNameToId("gen2_channelspeed"));
            Assert.Equal("Gen1_LTFS_SSCDisabled", utilities.TestIdToName(91));
            Assert.Equal("Gen2imTXACCommonModeVoltage", utilities.TestIdToName(82));
            // An id without a test gives null, while an unknown name throws.
            Assert.Null(utilities.TestIdToName(14));
            Assert.Throws<ArgumentException>(() => utilities.TestNameToId("NoSuchTest"));
        }

        [Fact]
        public void ArslParsesQuerySetAndComment()
        {
            ArslParser parser = new ArslParser();
            // Leading spaces are skipped, and the trailing '?' marks a query without becoming part
            // of Command.
            parser.Parse("  ProjectPath?");
            Assert.Equal("ProjectPath", parser.Command);
            Assert.True(parser.IsQuery);
            Assert.Empty(parser.Parameters);

            // Traced by the next assertion: the quoted comma stays in its parameter, spaces around
            // commas go, ",," yields an empty parameter, doubled quotes become one, and the text
            // from '#' is not a parameter.
            parser.Parse("SetConfig \"Lane, 1\" , 2.5,, \"say \"\"hi\"\"\"  # set it");
            Assert.Equal("SetConfig", parser.Command);
            Assert.False(parser.IsQuery);
            Assert.Equal(new[] { "Lane, 1", "2.5", "", "say \"hi\"" }, parser.Parameters);

            // A line holding only a comment leaves Command empty and throws nothing.
            parser.Parse(ArslParser.CommentIndicator + " only a comment");
            Assert.Equal(string.Empty, parser.Command);
        }

        /// <summary>
        /// The cases are an unclosed quote, a query with a parameter, '=' in place of a space, and
        /// a name starting with a digit.
        /// </summary>
        [Theory]
        [InlineData("SetConfig \"Lane,1")]
        [InlineData("ProjectPath? C:\\")]
        [InlineData("NumRuns=3")]
        [InlineData("3Runs 1")]
        public void ArslRejectsMalformedLines(string line)
        {
            Assert.Throws<ArslCommandException>(() => new ArslParser().Parse(line));
        }

        [Fact]
        public void ArslParametersConvertToMemberTypes()
        {
            // Uneven spaces in an int list are accepted, and the enum name matches regardless of
            // case.
            Assert.Equal(new[] { 3, 10, 41 }, (int[])RemoteAteUtilities.ConvertParameter("3, 10,41", typeof(int[])));
            Assert.Equal(CustomPromptAction.UserContinue, RemoteAteUtilities.ConvertParameter("usercontinue", typeof(CustomPromptAction)));
            Assert.Equal(2.5, RemoteAteUtilities.ConvertParameter("2.5", typeof(double)));
            // RemoteAte falls back to its own conversion on ArgumentException only.
            Assert.Throws<ArgumentException>(() => RemoteAteUtilities.ConvertParameter("a,1", typeof(RunOptions)));
            // "yes" is not accepted as a bool and fails with FormatException.
            Assert.Throws<FormatException>(() => RemoteAteUtilities.ConvertParameter("yes", typeof(bool)));
        }

        [Fact]
        public void ResultsAndErrorsCrossTheRemoteBoundary()
        {
            MeasurementResult result = new MeasurementResult(41, "Gen2 speed", "Rate", 1, "6 Gb/s", 6e9, true, 12.5, true, true,
                new ReadOnlyCollection<string>(new[] { "a.png" }), new TestLimits(true, 5.9e9, true, 6.1e9, true));
            result.AddExtraData(new ExtraDataPoint("Lane", "1"));
            ResultContainer container = new ResultContainer();
            container.mWorstResults = new[] { result };

            // The copy is compared through ToString, covering every part the string shows.
            ResultContainer copy = RoundTrip(container);
            Assert.Equal(result.ToString(), copy.mWorstResults[0].ToString());
            Assert.Equal("Lane=1", copy.mWorstResults[0].ExtraData[0].ToString());

            // The derived type and its message survive the round trip, even when it is read back
            // as the RemoteException base.
            RemoteException error = RoundTrip<RemoteException>(new InvalidLimitSetActionException("no such limit set"));
            Assert.IsType<InvalidLimitSetActionException>(error);
            Assert.Equal("no such limit set", error.Message);
        }

        /// <summary>
        /// Valid ports run from 1 to 65535, and zero, negative, too large and empty input are
        /// rejected.
        /// </summary>
        [Theory]
        [InlineData("9944", true)]
        [InlineData("65535", true)]
        [InlineData("0", false)]
        [InlineData("65536", false)]
        [InlineData("-1", false)]
        [InlineData("", false)]
        public void UserPortMustBeAPortNumber(string port, bool valid)
        {
            Assert.Equal(valid, RemoteAteUtilities.ValidatePortNumber(port));
        }

        [Fact]
        public void StringRulesOfTheRemoteReplies()
        {
            // Differently written equal numbers compare true; a non-numeric operand gives null,
            // neither true nor false.
            Assert.True(StringUtils.CompareNumerically("1", "1.0"));
            Assert.False(StringUtils.CompareNumerically("1", "2"));
            Assert.Null(StringUtils.CompareNumerically("Auto", "1"));
            // TrimEnd here removes a whole trailing string, not a set of characters.
            Assert.Equal("SATA", StringUtils.TrimEnd("SATA Application", " Application"));
            Assert.Equal("a b c", StringUtils.ReplaceLineBreaksWithSpaces("a\r\nb\nc"));
        }

        [Fact]
        public void EmailSettingsAreValidatedBeforeUse()
        {
            // A comma-separated list of recipients passes, while a non-address recipient or a
            // blank server throws ArgumentException.
            new EmailInfo("a@b.com,c@d.com", "ate@b.com", "smtp.b.com").Validate();
            Assert.Throws<ArgumentException>(() => new EmailInfo("not an address", "ate@b.com", "smtp.b.com").Validate());
            Assert.Throws<ArgumentException>(() => new EmailInfo("a@b.com", "ate@b.com", " ").Validate());
        }

        [Fact]
        public void TooltipsCarryTheRemoteHintInTheChosenLanguage()
        {
            ContextHelpMgr help = ContextHelpMgr.I;
            using (Form form = new Form())
            {
                Button button = new Button();
                form.Controls.Add(button);
                ToolTip toolTip;
                help.RegisterControlToolTip(form, out toolTip);
                help.ShowRemoteInterfaceHints = false;
                help.SetControlContextHelp(form, button, "Selects the run event.", RemoteHintFactory.MakeForConfigVar("RunEvent", new[] { "Fail", "Margin" }));
                // With hints off, the tooltip is the help text alone.
                Assert.Equal("Selects the run event.", toolTip.GetToolTip(button));

                help.ActiveRemoteLanguage = ContextHelpMgr.RemoteLanguage.CSharp;
                help.ShowRemoteInterfaceHints = true;
                // The tooltip is read again without a new SetControlContextHelp call, so the test
                // expects the manager to refresh registered tooltips when its settings change.
                string text = toolTip.GetToolTip(button);
                Assert.Contains("remoteAte.SetConfig(\"RunEvent\", <value>);", text);
                Assert.Contains("<value>: Fail | Margin", text);

                help.ActiveRemoteLanguage = ContextHelpMgr.RemoteLanguage.Arsl;
                Assert.Contains("SetConfig RunEvent, <value>", toolTip.GetToolTip(button));
                help.ShowRemoteInterfaceHints = false;
            }
            RemoteHint hint = RemoteHintFactory.MakeSimpleSingleProperty(help.RemoteAteType, "ConnectionPromptAction", "action");
            // The hint lists the set line, the query line and the enum's values, joined by CRLF.
            Assert.Equal("ConnectionPromptAction <action>\r\nConnectionPromptAction?\r\n<action>: Prompt | UserContinue | UserQuit | Abort | Suppress", hint.ToString());
        }

        private static T RoundTrip<T>(T value)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream())
            {
                formatter.Serialize(stream, value);
                // The stream is rewound so Deserialize reads from the first byte written.
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
