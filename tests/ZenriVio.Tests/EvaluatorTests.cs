/*
 * Exercises the shared Evaluator: operator precedence, comparisons and logic, a ConditionalStep
 * choosing a branch, a ComputeStep assigning a variable, the %…% substitutions, the errors for bad
 * expressions, and saving and loading variables to a file. Every test works on the one
 * process-wide Evaluator.Instance, so the variables each test sets stay defined for later tests.
 * The "ev" prefix on all names keeps them apart from variables set elsewhere. Sharing the
 * "TestStepLib singletons" collection keeps xUnit from running these tests in parallel with other
 * classes that use the same singletons.
 */
using System;
using System.Collections;
using System.IO;
using TestStepLib;
using TestStepLib.Steps;
using Xunit;

namespace ZenriVio.Tests
{
    [Collection("TestStepLib singletons")]
    public class EvaluatorTests
    {
        readonly Evaluator mEval = Evaluator.Instance;

        /// <summary>
        /// xUnit builds a new instance of the class for every test, so this runs before each one.
        /// </summary>
        public EvaluatorTests()
        {
            TestDirs.Fresh("evaluator-culture");
        }

        [Fact]
        public void ArithmeticFollowsPrecedenceAndComparisonsAndLogicGiveOneOrZero()
        {
            mEval.SetVar("evX", 3);
            // Power binds tighter than product, and product tighter than sum: 3^2 = 9, 2*9 = 18,
            // 1+18 = 19.
            Assert.Equal(19, mEval.Evaluate("1 + 2 * 3 ^ 2"));
            // Unary minus is applied after the power, -(2^2) = -4, not (-2)^2 = 4.
            Assert.Equal(-4, mEval.Evaluate("-2^2"));
            Assert.Equal(9, mEval.Evaluate("(1 + 2) * evX"));
            // With evX = 3: abs(-3) = 3, floor(1.5) = 1, and 3 - 1 = 2.
            Assert.Equal(2, mEval.Evaluate("abs(-evX) - floor(1.5)"));
            Assert.Equal(1, mEval.Evaluate("evX >= 3 && !(evX == 2) || evX < 0"));
            Assert.Equal(0, mEval.Evaluate("evX != 3 || evX > 10"));
        }

        /// <summary>
        /// Case 1 takes the then-branch, max(1, 0.5) + 10 = 11; case 2 takes the else-branch, 2 *
        /// 20 = 40.
        /// </summary>
        [Theory]
        [InlineData(1, 11)]
        [InlineData(2, 40)]   // 2 is not exactly 1: the else branch
        public void AConditionIsTrueOnlyAtExactlyOne(double c, double expected)
        {
            mEval.SetVar("evC", c);
            ComputeStep then = new ComputeStep { StepDescriptor = "evBranch = max(evC, 0.5) + 10" };
            ComputeStep other = new ComputeStep { StepDescriptor = "evBranch = evC * 20" };
            ConditionalStep cond = new ConditionalStep { Condition = "evC", Steps = new ArrayList { then }, ElseSteps = new ArrayList { other } };
            // Neither compute step has Eval set here; the conditional is given the shared
            // evaluator and must evaluate both its condition and its branches with it.
            cond.SetObjRefs(mEval, null);
            StepList steps = new StepList(new ArrayList { cond });
            steps.Reset();

            Assert.True(steps.GetCurrentSubstep().PerformStep());
            Assert.Equal(expected, mEval.GetVar("evBranch"));
        }

        [Fact]
        public void AComputeStepReducesNestedAndNeighbouringFunctionCalls()
        {
            // Inner calls reduce first: max(2,3) = 3 and min(4,3) = 3; min(1,2) = 1 and abs(-1) =
            // 1; the sum is 4.
            ComputeStep step = new ComputeStep { StepDescriptor = "evNested = min(4, max(2, 3)) + abs(-min(1, 2))", Eval = mEval };
            Assert.True(step.PerformStep());
            Assert.Equal(4, mEval.GetVar("evNested"));
        }

        [Fact]
        public void EachKindOfSubstitutionIsExpanded()
        {
            mEval.SetVar("evZ", 1234.5);
            Config.GetInstance().SetVariable("evMode", "Gen III");
            Settings.GetInstance().SetSetting("evStation", "bench2");

            // %ST:% writes the value with six decimals and a three-digit exponent, so 1234.5
            // becomes 1.234500e+003.
            Assert.Equal("v=1.234500e+003", mEval.SubstituteVars("v=%ST:evZ%"));
            // %EV:% evaluates the whole expression before formatting it the same way: 1234.5 * 2 =
            // 2469.
            Assert.Equal("2.469000e+003", mEval.SubstituteVars("%EV:evZ*2%"));
            // CFG reads from Config and stg from Settings; the lower-case prefix is expanded as
            // well.
            Assert.Equal("Gen III on bench2", mEval.SubstituteVars("%CFG:evMode% on %stg:evStation%"));
            Assert.Equal("1.23450k", mEval.SubstituteVars("%FMT:evZ,0.01%"));
            // the "e" form written by %ST% is read back by the parser
            Assert.Equal(1, mEval.Evaluate("%ST:evZ% == evZ && streq(%CFG:evMode%, Gen III)"));
            Assert.Equal(0, mEval.Evaluate("streq(%CFG:evMode%,Gen II)"));
        }

        [Fact]
        public void AnExpressionThatCannotBeParsedOrEvaluatedThrows()
        {
            // An unbalanced parenthesis fails in the parser, while an unknown variable fails only
            // at evaluation; the two message openings tell them apart.
            Exception e = Assert.Throws<Exception>(() => mEval.Evaluate("2 * (3"));
            Assert.StartsWith("Parser could not parse node", e.Message);
            e = Assert.Throws<Exception>(() => mEval.Evaluate("evUndefined + 1"));
            Assert.StartsWith("Error Evaluating Expression", e.Message);
            Assert.False(mEval.IsVarDefined("evUndefined"));
        }

        [Fact]
        public void VariablesAreSavedAndLoaded()
        {
            string file = Path.Combine(TestDirs.Fresh("evaluator-vars"), "vars.xml");
            mEval.SetVar("evSaved", 0.25);
            // The value is overwritten after saving, so the 0.25 read back can only come from the
            // file.
            mEval.SaveVariables(file);
            mEval.SetVar("evSaved", 7);
            mEval.LoadVariables(file);
            Assert.Equal(0.25, mEval.GetVar("evSaved"));
        }
    }
}
