using System;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace TestStepLib.Steps
{
    /// <summary>
    /// The base of every step of a test. Steps are read from tests.xml with XmlSerializer
    /// (&lt;Step xsi:type="CommandStep" ...&gt;); the references to the evaluator and the test they
    /// run in are set at run time by SetObjRefs and are not serialized.
    /// </summary>
    public abstract class TestStep : IStepReportable
    {
        /// <summary>
        /// The test this step belongs to.
        /// </summary>
        protected Test mTest;

        /// <summary>
        /// Instructions shown with the status messages of this step.
        /// </summary>
        protected string mStatusInfo;

        private Evaluator mEval;
        private string mNamespace;
        private bool mComplete;
        private double mPercentComplete;
        private int mTries;
        private bool mFailed;

        /// <summary>
        /// The command, expression or assignment that the step carries out.
        /// </summary>
        public string StepDescriptor;

        /// <summary>
        /// How often a failed step may be tried again (see StepList.CanRetryCurrentStep); at least
        /// once in a test whose header has AllowRetry.
        /// </summary>
        [XmlAttribute("retries")]
        public int Retries;

        public string StatusInfo
        {
            get { return mStatusInfo; }
            set { mStatusInfo = value; }
        }

        [XmlIgnore]
        public Evaluator Eval
        {
            get { return mEval; }
            set { mEval = value; }
        }

        /// <summary>
        /// The same object as Eval.
        /// </summary>
        [XmlIgnore]
        public Evaluator Evaluator
        {
            get { return mEval; }
            set { mEval = value; }
        }

        [XmlIgnore]
        public Test Test
        {
            get { return mTest; }
            set { mTest = value; }
        }

        [XmlIgnore]
        public string Namespace
        {
            get { return mNamespace; }
            set { mNamespace = value; }
        }

        [XmlIgnore]
        public bool Complete
        {
            get { return mComplete; }
            set { mComplete = value; }
        }

        [XmlIgnore]
        public double PercentComplete
        {
            get { return mPercentComplete; }
            set { mPercentComplete = value; }
        }

        #region Events
        public event StatusHandler StatusChanged;
        public event ReportResultHandler NewResult;
        public event ReportImageHandler NewScopeImage;
        public event VerifyConnectionHandler NeedVerifyConnection;
        public event GetExistingResultHandler NeedExistingResult;
        public event Test.UserConfirmationEventHandler NeedUserConfirmation;
        #endregion

        /// <summary>
        /// Sets the evaluator and the test, and passes the events of this step on to the test.
        /// Calling it again does not connect the events twice.
        /// </summary>
        public virtual void SetObjRefs(Evaluator eval, Test test)
        {
            mEval = eval;
            mTest = test;
            if (test == null) return;
            StatusChanged -= test.ForwardStatusChange;
            StatusChanged += test.ForwardStatusChange;
            NewResult -= test.New_Result;
            NewResult += test.New_Result;
            NewScopeImage -= test.ForwardReportNewImage;
            NewScopeImage += test.ForwardReportNewImage;
            NeedVerifyConnection -= test.ForwardVerifyConnection;
            NeedVerifyConnection += test.ForwardVerifyConnection;
            NeedExistingResult -= test.ForwardGetExistingResult;
            NeedExistingResult += test.ForwardGetExistingResult;
            NeedUserConfirmation -= test.FireNeedUserConfirmation;
            NeedUserConfirmation += test.FireNeedUserConfirmation;
        }

        /// <summary>
        /// The work of the step; true when it was carried out.
        /// </summary>
        public virtual bool ImplementPerformStep()
        {
            return true;
        }

        /// <summary>
        /// Runs the step: stops with Test.UserCancelledTestException when the test is cancelled,
        /// before the step or by the step itself, and records a failure for CanRetry.
        /// </summary>
        public bool PerformStep()
        {
            CheckForCancel();
            mTries++;
            mFailed = true;
            AppDebug.Trace("PerformStep: " + ToString());
            bool performed = ImplementPerformStep();
            mFailed = !performed;
            CheckForCancel();
            return performed;
        }

        public StepInfo GetInfo()
        {
            return new StepInfo(GetType().Name, StepDescriptor);
        }

        public virtual void Report()
        {
        }

        public virtual void ResetStep()
        {
            mComplete = false;
            mPercentComplete = 0;
            mTries = 0;
            mFailed = false;
        }

        /// <summary>
        /// The last step that this step runs; a container looks into its sub-steps.
        /// </summary>
        public virtual TestStep GetLastSubstep()
        {
            return this;
        }

        public virtual void ComputeSubsteps()
        {
        }

        /// <summary>
        /// Called when the sub-steps of this step have run; LastStep stays false when they are to
        /// run again.
        /// </summary>
        public virtual void MarkLastStep(ref bool LastStep)
        {
            LastStep = true;
            Complete = true;
        }

        /// <summary>
        /// True when the last run of this step failed and it has tries left.
        /// </summary>
        internal bool CanRetry
        {
            get
            {
                int retries = (mTest != null && mTest.Header != null && mTest.Header.AllowRetry) ? Math.Max(Retries, 1) : Retries;
                return mFailed && mTries <= retries && !(mTest != null && mTest.IsCancelled());
            }
        }

        public override string ToString()
        {
            return "<" + GetType().Name + (StepDescriptor == null ? "" : " (" + StepDescriptor + ")") + ">";
        }

        #region Fire helpers
        public void FireStatusChanged(string title, string status, string instructions)
        {
            if (StatusChanged != null)
                StatusChanged(this, new StatusEventArgs(this, title, status, instructions, true));
        }

        public void FireNeedUserConfirmation()
        {
            if (NeedUserConfirmation != null)
                NeedUserConfirmation(this, new Test.UserConfirmationEventArgs(false));
        }

        public void FireNewResult(ComplianceStep cs, bool result)
        {
            FireNewResult(this, new ReportResultArgs(mTest, cs, result));
        }

        public void FireNewResult(object sender, ReportResultArgs e)
        {
            if (NewResult != null)
                NewResult(sender, e);
        }

        public void FireNewScopeImage(object sender, ReportImageArgs e)
        {
            if (NewScopeImage != null)
                NewScopeImage(sender, e);
        }
        #endregion

        #region Parameters
        /// <summary>
        /// A parameter is defined when the XML gives it a non-empty value.
        /// </summary>
        public bool ParameterDefined(string param)
        {
            return param != null && param.Trim() != "";
        }

        /// <summary>
        /// The TranslateParam overloads substitute the %..% variables of a defined parameter and
        /// convert it; an undefined parameter leaves the value as it is.
        /// </summary>
        public void TranslateParam(string param, ref string value)
        {
            if (ParameterDefined(param))
                value = Eval.SubstituteVars(param);
        }

        public void TranslateParam(string param, ref double value)
        {
            if (ParameterDefined(param))
                value = Eval.StringToDouble(Eval.SubstituteVars(param));
        }

        public void TranslateParam(string param, ref int value)
        {
            if (ParameterDefined(param))
                value = Eval.StringToInt(Eval.SubstituteVars(param));
        }
        #endregion

        #region Cancel
        /// <summary>
        /// Lets the user interface handle a pending Cancel, then throws
        /// Test.UserCancelledTestException when the test has been cancelled.
        /// </summary>
        public void CheckForCancel()
        {
            Application.DoEvents();
            if (mTest != null && mTest.IsCancelled())
                throw new Test.UserCancelledTestException(mTest, mTest.Header == null ? "" : mTest.Header.Name);
        }

        /// <summary>
        /// Cancels the test this step runs in; the next CheckForCancel stops it.
        /// </summary>
        public void CancelTest()
        {
            if (mTest != null)
                mTest.CancelTest();
        }
        #endregion

        #region Event arguments and delegates
        public class CancelTestEventArgs : EventArgs
        {
            public bool ContinueNextTest;
            public CancelTestEventArgs(bool continueNextTest)
            {
                ContinueNextTest = continueNextTest;
            }
        }

        public class StatusEventArgs : EventArgs
        {
            public TestStep step;
            public string title;
            public string status;
            public string instructions;
            public bool crunching;
            public StatusEventArgs(TestStep s, string title, string status, string instructions, bool crunching)
            {
                this.step = s;
                this.title = title;
                this.status = status;
                this.instructions = instructions;
                this.crunching = crunching;
            }
        }

        public class ReportResultArgs : EventArgs
        {
            public TestStepLib.Test test;
            public ComplianceStep compliancestep;
            public bool result;
            public bool AppendTrialResults;
            public ReportResultArgs(TestStepLib.Test t, ComplianceStep cs, bool result)
            {
                this.test = t;
                this.compliancestep = cs;
                this.result = result;
            }
        }

        public class ReportImageArgs : EventArgs
        {
            public TestStepLib.Test test;
            public ComplianceStep compliancestep;
            public int hash;
            public bool CircleRedPoints;
            public ReportImageArgs(TestStepLib.Test t, ComplianceStep cs, int hash, bool circleRedPoints)
            {
                this.test = t;
                this.compliancestep = cs;
                this.hash = hash;
                this.CircleRedPoints = circleRedPoints;
            }
        }

        public class VerifyConnectionEventArgs : EventArgs
        {
        }

        public class GetExistingResultEventArgs : EventArgs
        {
            public ReportedTest Result;
        }

        public class GetWizardFormArgs : EventArgs
        {
            public Form WizardForm;
        }

        public delegate void StatusHandler(object sender, StatusEventArgs e);
        public delegate void CancelTestHandler(object sender, CancelTestEventArgs e);
        public delegate void ReportResultHandler(object sender, ReportResultArgs e);
        public delegate void ReportImageHandler(object sender, ReportImageArgs e);
        public delegate void VerifyConnectionHandler(object sender, VerifyConnectionEventArgs e);
        public delegate void GetWizardFormHandler(object sender, GetWizardFormArgs e);
        public delegate void GetExistingResultHandler(object sender, GetExistingResultEventArgs e);
        #endregion
    }
}
