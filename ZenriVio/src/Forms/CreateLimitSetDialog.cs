/*
 * Edits a limit set held by a LimitModel and implements LimitView so the model can call
 * UpdateFromModel after its changes, which redraws the set name, shared reference and list rows.
 * Each row's Tag carries its TestLimit, so selection, split and combine read limits back from the
 * rows. Edits to the selected limit flow from Leave, Return-key and change handlers through
 * mValidateSelectedTestLimit into mModel.UpdateTestLimit. The shared flag mSuspendModelUpdates is
 * raised while the form writes its own controls, so the change events those writes raise do not
 * push values to the model. On load only the Load and Close buttons stay enabled until a limit set
 * is loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using AgtAppUtilClass.Utilities;
using TestStepLib.Objects;
using TestStepLib.Steps;
using AgtAppUtilClass;
using View = ZenriVio.Framework.FW.View;

namespace ZenriVio.Forms
{
    /// <summary> 
    /// Dialog for setting limits on test items in a given limit set
    /// </summary> 
    public class CreateLimitSetDialog : System.Windows.Forms.Form, LimitView
    {
        // constants
        private const string NA = "n/a";
        /// <summary>
        /// Shown when Split is pressed without exactly one selected row, and reused as the closing
        /// line of the message for a selected limit that holds fewer than two test IDs.
        /// </summary>
        private const string SELECT_SINGLE_TO_SPLIT = "Please select a single multi-test limit to split.";
        /// <summary>
        /// Used both in the combine prompt for fewer than two selected rows and as the whole
        /// message when the selected rows' units differ.
        /// </summary>
        private const string MUST_HAVE_SAME_UNITS = "The selected test limits must all have the same units.";

        // member data
        private readonly LimitModel mModel;
        /// <summary>
        /// Starts as an empty TestLimit rather than null so handlers that run before any row is
        /// selected still have an object to read and write. After a single-row selection it is the
        /// same object as that row's Tag, so edits written here change that row's limit before
        /// mModel.UpdateTestLimit is called.
        /// </summary>
        private TestLimit mSelectedTestLimit = new TestLimit();
        /// <summary>
        /// Raised by UpdateFromModel and the list selection handler while they write to the
        /// controls; the Leave and change handlers check it before sending anything to the model.
        /// </summary>
        private bool mSuspendModelUpdates = true; // don't process updates until after initialization
        /// <summary>
        /// Gates the error box in mValidateSelectedTestLimit. Callers set it to true just before
        /// validating, and validation leaves it equal to its own result.
        /// </summary>
        private bool mErrorNotificationEnabled;

        /// <summary>
        /// Filled through the out parameter of View.RegisterCustomDialogToolTip in mCreateToolTips.
        /// </summary>
        private ToolTip mToolTip;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnLoad;
        private System.Windows.Forms.Button btnSaveAs;
        private System.Windows.Forms.ListView lstViewTestLimits;
		private System.Windows.Forms.Label lblTestNameCaption;
		private System.Windows.Forms.Label lblLimitsCaption;
		private System.Windows.Forms.ComboBox cmbLimitTypes;
		private System.Windows.Forms.Label lblMinCaption;
		private System.Windows.Forms.Label lblMaxCaption;
		private System.Windows.Forms.TextBox txtMin;
		private System.Windows.Forms.TextBox txtMax;
        private System.Windows.Forms.Label lblLimitSetDescription;
		private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.TextBox txtLimitSetName;
        private System.Windows.Forms.Label lblLimitSetName;
        private System.Windows.Forms.TextBox txtLimitSetSharedReference;
        private System.Windows.Forms.Label lblTestDescriptionCaption;
        private System.Windows.Forms.Label lblStep1;
        private System.Windows.Forms.Label lblStep2;
        private System.Windows.Forms.Label lblStep3;
        private System.Windows.Forms.TextBox txtTestDescription;
        private System.Windows.Forms.TextBox txtTestName;
        private System.Windows.Forms.Label lblReference;
        private System.Windows.Forms.TextBox txtReference;
        private System.Windows.Forms.Label lblLoadedCaption;
        private System.Windows.Forms.TextBox txtLoadedLimitSet;
        private System.Windows.Forms.Label lblPrecisionCaption;
        private System.Windows.Forms.NumericUpDown nudPrecisionDigits;
        private System.Windows.Forms.Label lblRoundCaption;
        private System.Windows.Forms.Button btnSplit;
        private System.Windows.Forms.Button btnCombine;
        private System.Windows.Forms.Label lblPrecisionHint;
        private System.Windows.Forms.GroupBox gbEditSelectedLimit;
        private System.Windows.Forms.Label lblNominalCaption;
        private System.Windows.Forms.TextBox txtNominal;
        private System.Windows.Forms.Label lblNominalTip;

        public CreateLimitSetDialog(LimitModel model)
        {
            // Must run first: the steps below add columns, combo entries and tooltips to controls
            // it creates.
            InitializeComponent();

            mModel = model;

            // The column order set here is the index order that mCreateListViewItem and
            // mUpdateListViewItem rely on.
            mInitializeTable();
            mPopulateLimitTypeCombo();
            mCreateToolTips();
        }

        /// <summary>
        /// Called by the model to indicate a model update has occurred.  This provides a way for the
        /// model to notify its view(s).
        /// </summary>
        public void UpdateFromModel(LimitModel.UpdateType updateType)
        {
            // Raised for the whole refresh so that filling the boxes, combo and spinner does not
            // feed values back to the model; lowered at the end.
            mSuspendModelUpdates = true;

            txtLimitSetName.Text = mModel.LimitSet.Name;

            if (String.IsNullOrEmpty(txtLimitSetName.Text))
            {
                // Display-only placeholder; txtLimitSetName_Leave writes it back as the set name
                // if the user leaves the box unchanged.
                txtLimitSetName.Text = "(None)";
            }

            txtLimitSetSharedReference.Text = mModel.LimitSet.SharedReference;

            #region switch on the updateType

            switch (updateType)
            {
                // Only the row of the selected limit is refreshed; other rows and the row set stay
                // as they are.
                case LimitModel.UpdateType.LimitsOnly:
                    mUpdateSelectedRow();
                    break;

                case LimitModel.UpdateType.All:
                    // Clearing drops the current selection, so the details refresh below falls
                    // back to a blank TestLimit until the user picks a row.
                    lstViewTestLimits.Items.Clear();
                    foreach (TestLimit limit in mModel.LimitSet.TestLimits)
                    {
                        var listViewItem = mCreateListViewItem(limit);
                        lstViewTestLimits.Items.Add(listViewItem);
                    }
                    break;

                default:
                    // Any other enum value is rejected with an exception rather than ignored.
                    throw new ArgumentOutOfRangeException("updateType");
            }

            #endregion

            GuiUtils.ResizeListViewColumns(lstViewTestLimits);

            // use the current selection (if any) to update/enable/disable various inputs
            mUpdateSelectedLimitDetails();

            mSuspendModelUpdates = false;
        }

        #region init

        /// <summary>
        /// Registers the form's tooltip, then attaches one help string to each button and edit
        /// control; the labels get none.
        /// </summary>
        private void mCreateToolTips()
        {
            View.RegisterCustomDialogToolTip(this, out mToolTip);

            View.SetCustomDialogToolTipText(this, btnClose, "Close the dialog.");
            View.SetCustomDialogToolTipText(this, btnCombine, "Display the 'Combine Test Limits' dialog.");
            View.SetCustomDialogToolTipText(this, btnLoad, "Display the 'Load Limit Set' dialog.");
            View.SetCustomDialogToolTipText(this, btnSaveAs, "Display the 'Save Limit Set' dialog.");
            View.SetCustomDialogToolTipText(this, btnSplit, "Display the 'Split Test Limits' dialog.");
            View.SetCustomDialogToolTipText(this, txtLoadedLimitSet, "The active limit set template file.");
            View.SetCustomDialogToolTipText(this, txtLimitSetName, "The active limit set template name.");
            View.SetCustomDialogToolTipText(this, txtLimitSetSharedReference, "This will be prepended to each limit's reference text.");
            View.SetCustomDialogToolTipText(this, lstViewTestLimits, "The limits defined in the active limit set template.");
            View.SetCustomDialogToolTipText(this, txtTestName, "The name of the limit being edited.");
            View.SetCustomDialogToolTipText(this, txtTestDescription, "The description of the limit being edited.");
            View.SetCustomDialogToolTipText(this, txtMin, "The lower limit for compliance (only valid when field is enabled).");
            View.SetCustomDialogToolTipText(this, txtMax, "The upper limit for compliance (only valid when field is enabled).");
            View.SetCustomDialogToolTipText(this, cmbLimitTypes, "The type of limit for compliance.");
            View.SetCustomDialogToolTipText(this, txtNominal, "Used to determine margin for non-range zero limits, e.g. VALUE <= 0.");
            View.SetCustomDialogToolTipText(this, nudPrecisionDigits, "Controls precision of the ActualValue (reported result) of a test.");
            View.SetCustomDialogToolTipText(this, txtReference, "This will be appended to the shared reference text.");
        }

        /// <summary>
        /// Resets both boxes to the limit's stored Min and Max with their captions enabled, then
        /// per limit type locks the unused side and shows "n/a" in it. For Range, RangeExclusive
        /// and Abs it first fills empty bounds through mDefaultNullValues and copies them into any
        /// box that is still empty. An unlisted limit type throws ArgumentOutOfRangeException.
        /// </summary>
        private void mUpdateMinMaxVisibility()
        {
            // A null limit leaves the controls untouched.
            if (mSelectedTestLimit == null)
                return;

            // The max caption may have been hidden by an earlier NoLimit selection, so its
            // visibility is restored before the switch.
            lblMaxCaption.Visible = true;

            lblMinCaption.Enabled = true;
            txtMin.Text = mSelectedTestLimit.PassLimits.Min;
            txtMin.Enabled = true;

            lblMaxCaption.Enabled = true;
            txtMax.Text = mSelectedTestLimit.PassLimits.Max;
            txtMax.Enabled = true;

            switch (mSelectedTestLimit.PassLimits.Type)
            {
                case ComplianceLimits.LimitsType.Range:
                case ComplianceLimits.LimitsType.RangeExclusive:
                case ComplianceLimits.LimitsType.Abs:
                    {
                        // Writes defaults into the limit object itself, not only into the boxes.
                        mDefaultNullValues(mSelectedTestLimit);

                        if (String.IsNullOrEmpty(txtMin.Text))
                            txtMin.Text = mSelectedTestLimit.PassLimits.Min;

                        if (String.IsNullOrEmpty(txtMax.Text))
                            txtMax.Text = mSelectedTestLimit.PassLimits.Max;
                        break;
                    }
                case ComplianceLimits.LimitsType.LessThan:
                case ComplianceLimits.LimitsType.AbsMax:
                    {
                        // Min is locked and shown as n/a; Max stays editable.
                        lblMinCaption.Enabled = false;
                        txtMin.Text = NA;
                        txtMin.Enabled = false;
                        break;
                    }
                case ComplianceLimits.LimitsType.GreaterThan:
                    {
                        // Max is locked and shown as n/a; Min stays editable.
                        lblMaxCaption.Enabled = false;
                        txtMax.Text = NA;
                        txtMax.Enabled = false;
                        break;
                    }
                // The inclusive variants get the same treatment as the strict ones above.
                case ComplianceLimits.LimitsType.LessThanOrEquals:
                case ComplianceLimits.LimitsType.AbsMaxOrEquals:
                    {
                        lblMinCaption.Enabled = false;
                        txtMin.Text = NA;
                        txtMin.Enabled = false;
                        break;
                    }
                case ComplianceLimits.LimitsType.GreaterThanOrEquals:
                    {
                        lblMaxCaption.Enabled = false;
                        txtMax.Text = NA;
                        txtMax.Enabled = false;
                        break;
                    }
                // Hides the max caption and locks Min; the Max text box keeps the stored Max and
                // stays enabled.
                case ComplianceLimits.LimitsType.NoLimit:
                    {
                        lblMaxCaption.Visible = false;
                        lblMinCaption.Enabled = false;
                        txtMin.Text = NA;
                        txtMin.Enabled = false;
                        break;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException();
                    }
            }
        }

        /// <summary>
        /// Fills missing bounds on the given limit so the range types have two numbers, leaving
        /// them one unit apart: both empty gives Min "0" and Max "1"; Max "5" alone gives Min "4";
        /// Min "2.5" alone gives Max "3.5". The present bound is read with Double.Parse under the
        /// current culture, so non-numeric text throws FormatException. It writes straight into
        /// PassLimits without calling the model.
        /// </summary>
        private void mDefaultNullValues(TestLimit selectedTestLimit)
        {
            // set min max to be equal (nominal values) in case they are empty
            if (!string.IsNullOrEmpty(selectedTestLimit.PassLimits.Min)
                && !string.IsNullOrEmpty(selectedTestLimit.PassLimits.Max))
                return;

            if (string.IsNullOrEmpty(selectedTestLimit.PassLimits.Min)
                && string.IsNullOrEmpty(selectedTestLimit.PassLimits.Max))
            {
                selectedTestLimit.PassLimits.Min = @"0";
                selectedTestLimit.PassLimits.Max = @"1";
            }
            else if (string.IsNullOrEmpty(selectedTestLimit.PassLimits.Min))
            {
                var minLim = Double.Parse(selectedTestLimit.PassLimits.Max) - 1;
                selectedTestLimit.PassLimits.Min = minLim.ToString();
            }
            else
            {
                var maxLim = Double.Parse(selectedTestLimit.PassLimits.Min) + 1;
                selectedTestLimit.PassLimits.Max = maxLim.ToString();
            }
        }

        /// <summary>
        /// Builds one row: the name plus any multi-test suffix, then sub-items in the column order
        /// set by mInitializeTable. The TestLimit goes into Tag, which is how selection, split,
        /// combine and mUpdateSelectedRow map a row back to its limit. Precision text such as
        /// "1E-3" is shown as "10E-3".
        /// </summary>
        private ListViewItem mCreateListViewItem(TestLimit testLimit)
        {
            string multiTestSuffix = mMakeMultiTestSuffix(testLimit);
            var lvItemName = testLimit.Name + multiTestSuffix;

            // NOTE: the order of the SubItems MUST align w/ the columns of the mInitializeTable() sub
            var listViewItem = new ListViewItem(lvItemName)
            {
                SubItems =
                {
                    ComplianceLimits.MakeLimitSummary(testLimit.PassLimits.Type, testLimit.PassLimits.Min, testLimit.PassLimits.Max),
                    testLimit.Units,
                    testLimit.PassLimits.Nominal,
                    testLimit.PrecisionLevel.Replace("1E", "10E"),  // NOTE: use "10E" in GUI to avoid confusion to users
                    testLimit.Reference
                },
                Tag = testLimit
            };
            return listViewItem;
        }

        /// <summary>
        /// Replaces the Limits, Nominal, Precision and Reference sub-items (indices 1, 3, 4 and 5)
        /// and the Tag; the name at index 0 and the units at index 2 keep their old text. The
        /// indices must stay in step with mInitializeTable.
        /// </summary>
        private static void mUpdateListViewItem(ListViewItem listViewItem, TestLimit testLimit)
        {
            listViewItem.SubItems[1] = new ListViewItem.ListViewSubItem(listViewItem, ComplianceLimits.MakeLimitSummary(testLimit.PassLimits.Type, testLimit.PassLimits.Min, testLimit.PassLimits.Max));
            listViewItem.SubItems[3] = new ListViewItem.ListViewSubItem(listViewItem, testLimit.PassLimits.Nominal);
            listViewItem.SubItems[4] = new ListViewItem.ListViewSubItem(listViewItem, testLimit.PrecisionLevel.Replace("1E", "10E"));
            listViewItem.SubItems[5] = new ListViewItem.ListViewSubItem(listViewItem, testLimit.Reference);
            listViewItem.Tag = testLimit;
        }

        /// <summary>
        /// Counts the comma-separated entries in ID, so a multi-test limit with ID "3,7,9" yields "
        /// (3 tests)"; a limit that is not multi-test yields an empty string. The entries are
        /// counted as text, not parsed.
        /// </summary>
        private string mMakeMultiTestSuffix(TestLimit testLimit)
        {
            string multiTestSuffix = string.Empty;
            if (testLimit.IsMultiTestLimit)
            {
                string[] ids = testLimit.ID.Split(',');
                multiTestSuffix = " (" + ids.Length + " tests)";
            }
            return multiTestSuffix;
        }

        /// <summary>
        /// The full refresh runs first so the form shows the model's current contents, then every
        /// control except the step-1 label and the Load and Close buttons is disabled;
        /// btnLoadLimitSet_Click re-enables them after a successful load.
        /// </summary>
        private void CreateLimitSetDialog_Load(object sender, EventArgs e)
        {
            UpdateFromModel(LimitModel.UpdateType.All);

            // Controls
            var exceptThese = new List<Control>();
            exceptThese.Add(lblStep1);
            exceptThese.Add(btnLoad);
            exceptThese.Add(btnClose);
            GuiUtils.DisableAllControlsExcept(Controls, exceptThese);
        }

        /// <summary>
        /// Initializes the table by setting up it's columns
        /// </summary>
        private void mInitializeTable()
        {
            // set up the columns of list view widget
            lstViewTestLimits.Columns.Add("Name", -2, HorizontalAlignment.Left);
            // A width of -2 asks the ListView to size each column to its header text.
            lstViewTestLimits.Columns.Add("Limits", -2, HorizontalAlignment.Left);
            lstViewTestLimits.Columns.Add("Units", -2, HorizontalAlignment.Left);
            lstViewTestLimits.Columns.Add("Nominal", -2, HorizontalAlignment.Left);
            lstViewTestLimits.Columns.Add("Precision", -2, HorizontalAlignment.Left);
            lstViewTestLimits.Columns.Add("Reference", -2, HorizontalAlignment.Left);
        }

        /// <summary>
        /// Populates the selections for value types
        /// </summary>
        private void mPopulateLimitTypeCombo()
        {
            // BeginUpdate and EndUpdate hold off repainting while every LimitsType value is added
            // as its display string. The combo is Sorted in the designer, so entries appear in
            // text order, not enum order; this form selects and parses entries only through
            // LimitsTypeToString and LimitsTypeFromString, never by index.
            cmbLimitTypes.BeginUpdate();
            foreach (var item in Enum.GetValues(typeof(ComplianceLimits.LimitsType)))
            {
                cmbLimitTypes.Items.Add(ComplianceLimits.LimitsTypeToString((ComplianceLimits.LimitsType)item));

            }
            cmbLimitTypes.EndUpdate();
        }

        #endregion   // init

        #region UI event handlers

        /// <summary>
        /// Allows the user to load a previously stored limit set
        /// </summary>
        private void btnLoadLimitSet_Click(object sender, EventArgs e)
        {
            // A declined discard leaves the current set in place and nothing is loaded.
            if (mModel.IsOkToDiscard() == false)
            {
                return;
            }

            // When the load reports failure the controls stay as they were, including the disabled
            // state set on form load.
            bool successful = mModel.LoadLimitSet();
            if (successful)
            {
                // Re-enables everything disabled by CreateLimitSetDialog_Load, then shows the
                // loaded file and refreshes the details panel; this handler does not rebuild the
                // list rows itself.
                GuiUtils.EnableAllControls(Controls);
                mDisplayLoadedLimitSetInfo();
                mUpdateSelectedLimitDetails();
            }
        }

        private void mDisplayLoadedLimitSetInfo()
        {
            // Shown as the set name, two spaces, then the full path in parentheses.
            txtLoadedLimitSet.Text = mModel.LimitSetName + "  (" + mModel.LimitSetFullPath + ")";
        }

        /// <summary>
        /// Allows the user to change the limit set name
        /// </summary>
        private void txtLimitSetName_Leave(object sender, EventArgs e)
        {
            // Ignored during a programmatic refresh; otherwise the untrimmed box text becomes the
            // set name until mSaveLimitSetSummary trims it at save time.
            if (mSuspendModelUpdates) return;

            mModel.LimitSet.Name = txtLimitSetName.Text;
        }

        /// <summary>
        /// Allows the user to change the limit set's shared reference text
        /// </summary>
        private void txtLimitSetSharedReference_Leave(object sender, EventArgs e)
        {
            // Same rule as the name box: the untrimmed text is stored now and trimmed at save
            // time.
            if (mSuspendModelUpdates) return;

            mModel.LimitSet.SharedReference = txtLimitSetSharedReference.Text;
        }

        /// <summary>
        /// Called after the list selection is changed
        /// </summary>
        private void lstViewTestLimits_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Re-entrancy guard: a refresh already under way, from UpdateFromModel or from this
            // handler, is not nested.
            if (mSuspendModelUpdates) return;
            // Raised while the details are redrawn, so the combo and spinner handlers skip their
            // model updates; they still write their values into mSelectedTestLimit.
            mSuspendModelUpdates = true;

            mUpdateSelectedLimitDetails();

            mSuspendModelUpdates = false;
        }

        /// <summary>
        /// Displays the selected test item and makes editing controls available if a single item is selected.
        /// </summary>
        private void mUpdateSelectedLimitDetails()
        {
            // Exactly one selected row supplies the limit from its Tag; no selection or several
            // rows give a blank TestLimit, so with a multi-row selection the edit panel shows a
            // blank limit.
            if (lstViewTestLimits.SelectedItems.Count == 1)
            {
                var item = lstViewTestLimits.SelectedItems[0];
                mSelectedTestLimit = (TestLimit)item.Tag;
            }
            else
            {
                mSelectedTestLimit = new TestLimit();
            }

            // A valid limit enables the panel before display; an invalid one is displayed first,
            // which clears the old values from the boxes, and then the panel is disabled, which
            // also makes mValidateSelectedTestLimit pass without checking.
            if (mSelectedTestLimit.IsValid == true)
            {
                gbEditSelectedLimit.Enabled = true;
                mDisplaySelectedTestInfo();
            }
            else
            {
                mDisplaySelectedTestInfo();
                gbEditSelectedLimit.Enabled = false;
            }

            // The second display shows values the first pass wrote into the limit, such as a
            // default nominal from mUpdateNominalFields, whose box had been filled before that
            // default existed.
            if (mSelectedTestLimit.IsValid == true)
            {
                mDisplaySelectedTestInfo();
            }
        }

        /// <summary>
        /// Updates the row associated w/ the mSelectedTestLimit (if we can find it...)
        /// </summary>
        private void mUpdateSelectedRow()
        {
            // find mSelectedTestLimit in the model
            TestLimit foundTestLimit = null;
            // Matches by Name in two passes, first over the model's TestLimits and then over the
            // rows' Tags; in each pass the first match wins, so duplicate names resolve to the
            // earliest entry. The matched row gets fresh sub-items and its Tag becomes the model's
            // object, while mSelectedTestLimit is not reassigned. No match in either pass changes
            // nothing.
            foreach (var model in mModel.LimitSet.TestLimits)
            {
                if (model.Name == mSelectedTestLimit.Name)
                {
                    foundTestLimit = model;
                    break;
                }
            }

            // update listViewItem if we found the item 
            if (foundTestLimit != null)
            {
                foreach (ListViewItem item in lstViewTestLimits.Items)
                {
                    var limit = (TestLimit)item.Tag;
                    if (limit.Name == foundTestLimit.Name)
                    {
                        mUpdateListViewItem(item, foundTestLimit);
                        // mUpdateNominalFields works on mSelectedTestLimit, not on the found
                        // limit, and may itself call mModel.UpdateTestLimit when it fills or
                        // clears the nominal.
                        mUpdateNominalFields();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Nominals are required (for determining margin) for limits of value zero.
        /// </summary>
        private void mUpdateNominalFields()
        {
            // Only limits whose PassLimits report NominalValueRequired get an editable nominal box
            // and a visible tip; for the rest any stored nominal is cleared.
            var enabled = mSelectedTestLimit.PassLimits.NominalValueRequired();
            lblNominalCaption.Enabled = txtNominal.Enabled = lblNominalTip.Visible = enabled;
            // The box shows the stored nominal before any default below is written, so a default
            // appears in the box only on the next display.
            txtNominal.Text = mSelectedTestLimit.PassLimits.Nominal;
            if (enabled)
            {
                if (String.IsNullOrEmpty(mSelectedTestLimit.PassLimits.Nominal))
                {
                    if (mSelectedTestLimit.PassLimits.IsMinType())  // value >= min
                    {
                        // for min limit tests, assume range of 0..1 for margin calculations, e.g. 1 - ActualValue = Margin
                        mSelectedTestLimit.PassLimits.Nominal = "1";
                    }
                    else
                    {
                        // for max limit tests, assume range of -1..0 for margin calculations, e.g. -1 - ActualValue = Margin
                        mSelectedTestLimit.PassLimits.Nominal = "-1";
                    }
                    // The default is pushed to the model at once, not only shown.
                    mModel.UpdateTestLimit(mSelectedTestLimit);
                }
            }
            else
            {
                // A stored nominal on a limit that does not require one is cleared in both the
                // limit and the model.
                if (!String.IsNullOrEmpty(mSelectedTestLimit.PassLimits.Nominal))
                {
                    mSelectedTestLimit.PassLimits.Nominal = String.Empty;
                    mModel.UpdateTestLimit(mSelectedTestLimit);
                }
            }

            double nominalValue;
            // The tip is rebuilt from the stored nominal: Nominal "-1" gives "(Margin will be
            // (ActualValue / -1) * 100 %)". double.Parse needs numeric text here and throws
            // FormatException otherwise. With no nominal the tip keeps its previous text.
            if (!String.IsNullOrEmpty(mSelectedTestLimit.PassLimits.Nominal))
            {
                nominalValue = double.Parse(mSelectedTestLimit.PassLimits.Nominal);
                lblNominalTip.Text = @"(Margin will be (ActualValue / " + nominalValue + @") * 100 %)";
            }
        }
        
        /// <summary>
        /// Reselects previously selected listview item w/ same tag
        /// </summary>
        private void mReselectPreviousRow()
        {
            // Compares Tag and mSelectedTestLimit by reference, so only a row holding that exact
            // object is selected; a row whose Tag was replaced by mUpdateSelectedRow with another
            // object does not match.
            foreach (ListViewItem item in lstViewTestLimits.Items)
            {
                if (item.Tag == mSelectedTestLimit)
                {
                    item.Selected = true;
                }
            }
        }

        /// <summary>
        /// Unselects all listview items
        /// </summary>
        private void mUnselectAllRows()
        {
            // Clears the selection row by row; each change can raise SelectedIndexChanged.
            foreach (ListViewItem item in lstViewTestLimits.Items)
            {
                item.Selected = false;
            }
        }

        /// <summary>
        /// Copies the selected limit into every edit control, then lets the helpers at the end
        /// adjust Min/Max locking, the nominal and the precision hint. Setting the combo's
        /// SelectedItem and the spinner's Value raises their change handlers when the value
        /// differs, and both handlers write into mSelectedTestLimit before checking
        /// mSuspendModelUpdates.
        /// </summary>
        private void mDisplaySelectedTestInfo()
        {
            // Multi-test limits show their test count after the name, matching the list row.
            txtTestName.Text = mSelectedTestLimit.Name + mMakeMultiTestSuffix(mSelectedTestLimit);
            txtTestDescription.Text = mSelectedTestLimit.Description;
            cmbLimitTypes.SelectedItem = ComplianceLimits.LimitsTypeToString(mSelectedTestLimit.PassLimits.Type);
            txtMin.Text = mSelectedTestLimit.PassLimits.Min;
            txtMax.Text = mSelectedTestLimit.PassLimits.Max;
            txtReference.Text = mSelectedTestLimit.Reference;
            // An empty precision maps to 0 digits. The spinner accepts -18 to 18, so
            // GetPrecisionDigits must return a value in that range or the assignment throws
            // ArgumentOutOfRangeException.
            if (String.IsNullOrEmpty(mSelectedTestLimit.PrecisionLevel))
            {
                nudPrecisionDigits.Value = 0;
            }
            else
            {
                nudPrecisionDigits.Value = Utils.GetPrecisionDigits(mSelectedTestLimit.PrecisionLevel);
            }
            // These run last because mUpdateMinMaxVisibility overwrites the Min and Max boxes set
            // above, replacing unused sides with n/a.
            mUpdateMinMaxVisibility();
            mUpdateNominalFields();
            mUpdatePrecisionLevelPreview();
        }

        /// <summary>
        /// Shows the selected limit's precision in engineering form followed by its units, wrapped
        /// in parentheses.
        /// </summary>
        private void mUpdatePrecisionLevelPreview()
        {
            if (mSelectedTestLimit != null)
            {
                lblPrecisionHint.Text = @"(" + Utils.PrecisionToEngineeringRepresentation(mSelectedTestLimit.PrecisionLevel) + @" " + mSelectedTestLimit.Units + @")";
            }
        }
       
        /// <summary>
        /// Allows the user to change the lower/upper limit type.
        /// </summary>
        private void cmbLimitTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            // updatedTestLimit is another name for mSelectedTestLimit, so the new type is written
            // into the selected limit before the suspension check; during a programmatic refresh
            // this keeps the limit in step with the combo without telling the model.
            TestLimit updatedTestLimit = mSelectedTestLimit;
            updatedTestLimit.PassLimits.Type = ComplianceLimits.LimitsTypeFromString(cmbLimitTypes.Text);

            if (mSuspendModelUpdates) return;

            // Re-locks Min or Max for the new type, which for Range, RangeExclusive and Abs can
            // also write default bounds into the limit.
            mUpdateMinMaxVisibility();
        
            mErrorNotificationEnabled = true;  // suspending model updates turns off error notification; turn it back on here
            bool validationSuccessful = mValidateSelectedTestLimit();
            if (validationSuccessful == false)
            {
                // On failure the boxes are redrawn from the limit, which already carries the new
                // type, and the model is not told.
                mDisplaySelectedTestInfo();
                return;
            }
            
            mModel.UpdateTestLimit(updatedTestLimit);
        }

      
        /// <summary>
        /// Leave and the Return key (txtMin_KeyUp) share mProcessMinEntry, so both paths validate
        /// and commit the same way.
        /// </summary>
        private void txtMin_Leave(object sender, EventArgs e)
        {
            mProcessMinEntry();
        }

        /// <summary>
        /// Validates the box texts before copying: mValidateSelectedTestLimit checks the Min, Max
        /// and Nominal boxes against the selected limit. Only when that passes is Min copied into
        /// the limit and sent to the model; on failure mDisplaySelectedTestInfo puts the limit's
        /// previous Min back into the box.
        /// </summary>
        private void mProcessMinEntry()
        {
            if (mSuspendModelUpdates) return;

            mErrorNotificationEnabled = true;  // suspending model updates turns off error notification; turn it back on here
            bool validationSuccessful = mValidateSelectedTestLimit();
            if (validationSuccessful == false)
            {
                mDisplaySelectedTestInfo();
                return;
            }

            mSelectedTestLimit.PassLimits.Min = txtMin.Text;
            mModel.UpdateTestLimit(mSelectedTestLimit);
        }

        private void txtMax_Leave(object sender, EventArgs e)
        {
            mProcessMaxEntry();
        }

        /// <summary>
        /// Same flow as mProcessMinEntry, committing Max instead.
        /// </summary>
        private void mProcessMaxEntry()
        {
            if (mSuspendModelUpdates) return;

            mErrorNotificationEnabled = true;  // suspending model updates turns off error notification; turn it back on here
            bool validationSuccessful = mValidateSelectedTestLimit();
            if (validationSuccessful == false)
            {
                mDisplaySelectedTestInfo();
                return;
            }

            mSelectedTestLimit.PassLimits.Max = txtMax.Text;
            mModel.UpdateTestLimit(mSelectedTestLimit);
        }

        private void txtNominal_Leave(object sender, EventArgs e)
        {
            mProcessNominalEntry();
        }

        /// <summary>
        /// Like mProcessMinEntry, but first normalises the nominal box: empty text becomes 1, and
        /// near-zero values are replaced as described below.
        /// </summary>
        private void mProcessNominalEntry()
        {
            if (mSuspendModelUpdates) return;

            mErrorNotificationEnabled = true;  // suspending model updates turns off error notification; turn it back on here
            if (string.IsNullOrEmpty(txtNominal.Text))
            {
                txtNominal.Text = @"1";
            }
            // This ensures that the real-time margin computation behaves: nominal values whose magnitude is below 1e-24 are reset to 1.
            try
            {
                double enteredNominalValue = double.Parse(txtNominal.Text);
                // Any value whose magnitude is below 1e-24, including 0, is replaced by 1.
                // Text that does not parse is left as it is for mValidateSelectedTestLimit to
                // reject.
                if (Math.Abs(enteredNominalValue) < 1e-24) txtNominal.Text = "1";
            }
            catch (FormatException) { }
            // Validation sees the normalised text; for example "0" or "1e-30" reaches it as "1",
            // while "1e-20" is kept.
            bool validationSuccessful = mValidateSelectedTestLimit();
            if (validationSuccessful == false)
            {
                mDisplaySelectedTestInfo();
                return;
            }

            // The limit takes the normalised text, not necessarily what the user typed.
            mSelectedTestLimit.PassLimits.Nominal = txtNominal.Text;
            mModel.UpdateTestLimit(mSelectedTestLimit);
        }

        /// <summary>
        /// Wrapper around Model's AreLimitsValid() function to simplify calling this function.
        /// </summary>
        /// <returns>true if the selected test limit is ok, else false.</returns>
        private bool mValidateSelectedTestLimit()
        {
            // A disabled edit panel, set by mUpdateSelectedLimitDetails when the limit is not
            // valid, makes the check pass without consulting the model.
            if (!gbEditSelectedLimit.Enabled)
            {
                return true;
            }

            bool validationSuccessful = true;
            string invalidReason = string.Empty;
            // Empty bound boxes are replaced by "0" in the form itself before checking, so the
            // user sees 0 afterwards.
            if (string.IsNullOrEmpty(txtMin.Text)) txtMin.Text = @"0";
            if (string.IsNullOrEmpty(txtMax.Text)) txtMax.Text = @"0";
            // AreLimitsValid works from the box texts and the selected limit, and fills
            // invalidReason when it fails.
            if (!mModel.AreLimitsValid(txtMin.Text, txtMax.Text, txtNominal.Text, mSelectedTestLimit, ref invalidReason))
            {
                // The error box is shown at most once until a caller sets
                // mErrorNotificationEnabled again.
                if (mErrorNotificationEnabled)
                {
                    UserMsg.Tell("Invalid limits entered. Reason:\n\n" + invalidReason + "\n\nRestoring previous value.", UserMsg.EMsgType.Error);
                    mErrorNotificationEnabled = false;
                }
                validationSuccessful = false;
            }

            // Leaves the flag equal to the result, so after a failure no further message appears
            // unless a caller re-arms it.
            mErrorNotificationEnabled = validationSuccessful;
            return validationSuccessful;
        }

        private void txtReference_Leave(object sender, EventArgs e)
        {
            if (mSuspendModelUpdates) return;

            // The reference is trimmed and committed without validation.
            mSelectedTestLimit.Reference = txtReference.Text.Trim();
            mModel.UpdateTestLimit(mSelectedTestLimit);
        }


        /// <summary>
        /// Allows the user to save their limit set
        /// </summary>
        private void btnSaveAs_Click(object sender, EventArgs e)
        {
            // Save first validates the limit in the edit panel; on failure, with its message
            // already shown, focus returns to the list and the save stops.
            mErrorNotificationEnabled = true;  // suspending model updates turns off error notification; turn it back on here
            bool validationSuccessful = mValidateSelectedTestLimit();
            if (validationSuccessful == false)
            {
                lstViewTestLimits.Focus();
                return;
            }
        
            // Copies the trimmed name and shared reference into the model before IsOkayToSave
            // runs, so the check sees what is in the boxes.
            mSaveLimitSetSummary();
            
            string reason = string.Empty;
            // IsOkayToSave reports its objection through reason, which is shown as is.
            bool okToSave = mModel.IsOkayToSave(ref reason);
            if (okToSave == false)
            {
                UserMsg.Tell(reason, UserMsg.EMsgType.Error);
                lstViewTestLimits.Focus();
                return;
            }

            // The save dialog uses the shared settings instance and a required .lim extension;
            // only an OK result saves, after which the loaded-file display shows the new path.
            var dialog = new SaveFileAs(TestStepLib.Settings.GetInstance());
            dialog.RequiredExtension = ".lim";
            dialog.StartPosition = FormStartPosition.CenterParent;
            DialogResult result = dialog.ShowDialog(this);
            if (result == DialogResult.OK)
            {
                mModel.SaveAs(dialog.FullPath);
                mDisplayLoadedLimitSetInfo();
            }
            else
            {
                lstViewTestLimits.Focus();
            }
        }

        private void mSaveLimitSetSummary()
        {
            mModel.LimitSet.Name = txtLimitSetName.Text.Trim();
            mModel.LimitSet.SharedReference = txtLimitSetSharedReference.Text.Trim();
        }

 
        /// <summary>
        /// With ControlBox off the title bar has no close button; this handler closes the form only
        /// after IsOkToDiscard agrees, and otherwise returns focus to the list.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            if (mModel.IsOkToDiscard() == false)
            {
                lstViewTestLimits.Focus();
            }
            else
            {
                Close();
            }
        }


        #endregion   // UI event handlers

        private void lstViewTestLimits_DoubleClick(object sender, EventArgs e)
        {
            // move focus to next control in the tab order so the selected test item info is updated
            this.cmbLimitTypes.Select();
        }

        /// <summary>
        /// The precision text is rewritten in the standard form on every change, including changes
        /// made by mDisplaySelectedTestInfo; only changes made while updates are not suspended
        /// reach the model. The hint label is redrawn by mDisplaySelectedTestInfo, not here.
        /// </summary>
        private void nudPrecisionLevel_ValueChanged(object sender, EventArgs e)
        {
            mSelectedTestLimit.PrecisionLevel = Utils.GetStandardPrecisionText((int)nudPrecisionDigits.Value);
            if (mSuspendModelUpdates) return;

            mModel.UpdateTestLimit(mSelectedTestLimit);
        }

        /// <summary>
        /// Split requires a passing validation and exactly one selected row, whose limit is
        /// mSelectedTestLimit after the selection refresh. Each comma-separated ID is parsed with
        /// Int32.Parse and looked up in the model, so ID "3,7" gives two entries and the dialog
        /// opens, while "12" gives one and is rejected. A non-integer entry throws FormatException.
        /// </summary>
        private void btnSplit_Click(object sender, EventArgs e)
        {
            mErrorNotificationEnabled = true;  // suspending model updates turns off error notification; turn it back on here
            bool validationSuccessful = mValidateSelectedTestLimit();
            if (validationSuccessful == false)
            {
                lstViewTestLimits.Focus();
                return;
            }
            if (lstViewTestLimits.SelectedIndices.Count != 1)
            {
                UserMsg.Tell(SELECT_SINGLE_TO_SPLIT, UserMsg.EMsgType.Error);
                lstViewTestLimits.Focus();
                return;
            }

            var splitDialog = new SplitTestLimitDialog();

            string[] ids = mSelectedTestLimit.ID.Split(',');
            var testInfo = new List<TestNameIdDescr>();
            foreach (string id in ids)
            {
                int intId = Int32.Parse(id);
                TestNameIdDescr tni = mModel.GetTestNameIdDescr(intId);
                testInfo.Add(tni);
            }

            if (testInfo.Count < 2)
            {
                UserMsg.Tell("The selected limit is not a multi-test limit.\n\n" + SELECT_SINGLE_TO_SPLIT, UserMsg.EMsgType.Error);
                lstViewTestLimits.Focus();
                return;
            }
            
            // The dialog starts from the limit's name and description along with one entry per
            // test ID.
            splitDialog.InitialSummaryName = mSelectedTestLimit.Name;
            splitDialog.InitialSummaryDescription = mSelectedTestLimit.Description;
            splitDialog.TestInfo = testInfo;
            splitDialog.StartPosition = FormStartPosition.CenterParent;
            DialogResult result = splitDialog.ShowDialog(this);
            if (result == DialogResult.OK)
            {
                // On OK the model splits the limit and the row named by the first result name is
                // selected, so ResultNames must hold at least one entry.
                mModel.SplitTestLimit(mSelectedTestLimit, splitDialog.ResultNames, splitDialog.ResultDescriptions, splitDialog.ResultTestIDs);
                mSelectRowByTestLimitName(splitDialog.ResultNames[0]);
            }
            else
            {
                lstViewTestLimits.Focus();
            }
        }

        /// <summary>
        /// Focuses the list, then selects every row whose limit has this name; rows selected
        /// earlier stay selected. Each change raises SelectedIndexChanged, which refreshes the edit
        /// panel.
        /// </summary>
        private void mSelectRowByTestLimitName(string name)
        {
            lstViewTestLimits.Focus();
            foreach (ListViewItem lvItem in lstViewTestLimits.Items)
            {
                var testLimit = (TestLimit)lvItem.Tag;
                if (testLimit.Name == name)
                    lvItem.Selected = true;
            }
        }

        /// <summary>
        /// Combine needs a passing validation and two or more selected rows with matching units.
        /// Null units count as empty text. The first row's units seed the list and every later row
        /// must match them, so units "V", "V", "mV" fail on the third row. Limits go to the dialog
        /// in the order of SelectedItems.
        /// </summary>
        private void btnCombine_Click(object sender, EventArgs e)
        {
            mErrorNotificationEnabled = true;  // suspending model updates turns off error notification; turn it back on here
            bool validationSuccessful = mValidateSelectedTestLimit();
            if (validationSuccessful == false)
            {
                lstViewTestLimits.Focus();
                return;
            }
            
            // need 2+ test limits to combine...
            if (lstViewTestLimits.SelectedIndices.Count < 2)
            {
                UserMsg.Tell("Please select 2 or more test limits to combine.\n\nNote: " + MUST_HAVE_SAME_UNITS, UserMsg.EMsgType.Error);
                lstViewTestLimits.Focus();
                return;
            }

            // all test limits must have same units to combine...
            var units = new List<string>();
            foreach (ListViewItem lvItem in lstViewTestLimits.SelectedItems)
            {
                var testLimit = (TestLimit)lvItem.Tag;
                var testLimitUnits = testLimit.Units ?? string.Empty;
                if (units.Count == 0)
                {
                    units.Add(testLimitUnits);
                }
                else
                {
                    if (!units.Contains(testLimitUnits))
                    {
                        UserMsg.Tell(MUST_HAVE_SAME_UNITS, UserMsg.EMsgType.Error);
                        lstViewTestLimits.Focus();
                        return;
                    }
                }
            }

            // need to convert ListViewItem collection to List<TestLimit> for combine dialog...
            var testLimits = new List<TestLimit>();
            foreach (ListViewItem lvItem in lstViewTestLimits.SelectedItems)
            {
                var testLimit = (TestLimit)lvItem.Tag;
                testLimits.Add(testLimit);
            }

            var combineDialog = new CombineTestLimitsDialog();
            combineDialog.TestLimits = testLimits;
            combineDialog.StartPosition = FormStartPosition.CenterParent;
            DialogResult result = combineDialog.ShowDialog(this);
            if (result == DialogResult.OK)
            {
                // The model receives the original limits together with the base limit, name and
                // description chosen in the dialog; the new row is then selected by that name.
                mModel.CombineTestLimits(testLimits, combineDialog.BaseTestLimit, combineDialog.NewTestLimitName, combineDialog.NewTestLimitDescription);
                mSelectRowByTestLimitName(combineDialog.NewTestLimitName);
            }
            else
            {
                lstViewTestLimits.Focus();
            }
        }

        #region windows dims stuff

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only a disposing call releases the components container; base.Dispose runs either
            // way.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

#region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnLoad = new System.Windows.Forms.Button();
            this.btnSaveAs = new System.Windows.Forms.Button();
            this.lstViewTestLimits = new System.Windows.Forms.ListView();
            this.lblTestNameCaption = new System.Windows.Forms.Label();
            this.lblLimitsCaption = new System.Windows.Forms.Label();
            this.cmbLimitTypes = new System.Windows.Forms.ComboBox();
            this.lblMinCaption = new System.Windows.Forms.Label();
            this.lblMaxCaption = new System.Windows.Forms.Label();
            this.txtMin = new System.Windows.Forms.TextBox();
            this.txtMax = new System.Windows.Forms.TextBox();
            this.lblLimitSetDescription = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.txtLimitSetName = new System.Windows.Forms.TextBox();
            this.lblLimitSetName = new System.Windows.Forms.Label();
            this.txtLimitSetSharedReference = new System.Windows.Forms.TextBox();
            this.lblTestDescriptionCaption = new System.Windows.Forms.Label();
            this.lblStep1 = new System.Windows.Forms.Label();
            this.lblStep2 = new System.Windows.Forms.Label();
            this.lblStep3 = new System.Windows.Forms.Label();
            this.txtTestDescription = new System.Windows.Forms.TextBox();
            this.txtTestName = new System.Windows.Forms.TextBox();
            this.lblReference = new System.Windows.Forms.Label();
            this.txtReference = new System.Windows.Forms.TextBox();
            this.lblLoadedCaption = new System.Windows.Forms.Label();
            this.txtLoadedLimitSet = new System.Windows.Forms.TextBox();
            this.lblPrecisionCaption = new System.Windows.Forms.Label();
            this.nudPrecisionDigits = new System.Windows.Forms.NumericUpDown();
            this.lblRoundCaption = new System.Windows.Forms.Label();
            this.btnSplit = new System.Windows.Forms.Button();
            this.btnCombine = new System.Windows.Forms.Button();
            this.lblPrecisionHint = new System.Windows.Forms.Label();
            this.gbEditSelectedLimit = new System.Windows.Forms.GroupBox();
            this.lblNominalTip = new System.Windows.Forms.Label();
            this.txtNominal = new System.Windows.Forms.TextBox();
            this.lblNominalCaption = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.nudPrecisionDigits)).BeginInit();
            this.gbEditSelectedLimit.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnLoad
            // 
            this.btnLoad.Location = new System.Drawing.Point(27, 12);
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Size = new System.Drawing.Size(107, 29);
            this.btnLoad.TabIndex = 0;
            this.btnLoad.Text = "&Load Limit Set...";
            this.btnLoad.UseVisualStyleBackColor = true;
            this.btnLoad.Click += new System.EventHandler(this.btnLoadLimitSet_Click);
            // 
            // btnSaveAs
            // 
            this.btnSaveAs.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSaveAs.Location = new System.Drawing.Point(450, 410);
            this.btnSaveAs.Name = "btnSaveAs";
            this.btnSaveAs.Size = new System.Drawing.Size(82, 23);
            this.btnSaveAs.TabIndex = 7;
            this.btnSaveAs.Text = "&Save As...";
            this.btnSaveAs.UseVisualStyleBackColor = true;
            this.btnSaveAs.Click += new System.EventHandler(this.btnSaveAs_Click);
            // 
            // lstViewTestLimits
            // 
            this.lstViewTestLimits.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstViewTestLimits.FullRowSelect = true;
            this.lstViewTestLimits.GridLines = true;
            this.lstViewTestLimits.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lstViewTestLimits.Location = new System.Drawing.Point(9, 111);
            this.lstViewTestLimits.Name = "lstViewTestLimits";
            this.lstViewTestLimits.Size = new System.Drawing.Size(611, 103);
            this.lstViewTestLimits.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lstViewTestLimits.TabIndex = 4;
            this.lstViewTestLimits.UseCompatibleStateImageBehavior = false;
            this.lstViewTestLimits.View = System.Windows.Forms.View.Details;
            this.lstViewTestLimits.SelectedIndexChanged += new System.EventHandler(this.lstViewTestLimits_SelectedIndexChanged);
            this.lstViewTestLimits.DoubleClick += new System.EventHandler(this.lstViewTestLimits_DoubleClick);
            this.lstViewTestLimits.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lstViewTestLimits_MouseDown);
            // 
            // lblTestNameCaption
            // 
            this.lblTestNameCaption.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblTestNameCaption.AutoSize = true;
            this.lblTestNameCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTestNameCaption.Location = new System.Drawing.Point(6, 25);
            this.lblTestNameCaption.Name = "lblTestNameCaption";
            this.lblTestNameCaption.Size = new System.Drawing.Size(38, 13);
            this.lblTestNameCaption.TabIndex = 10;
            this.lblTestNameCaption.Text = "Name:";
            // 
            // lblLimitsCaption
            // 
            this.lblLimitsCaption.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblLimitsCaption.AutoSize = true;
            this.lblLimitsCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblLimitsCaption.Location = new System.Drawing.Point(6, 77);
            this.lblLimitsCaption.Name = "lblLimitsCaption";
            this.lblLimitsCaption.Size = new System.Drawing.Size(36, 13);
            this.lblLimitsCaption.TabIndex = 14;
            this.lblLimitsCaption.Text = "Limits:";
            // 
            // cmbLimitTypes
            // 
            this.cmbLimitTypes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmbLimitTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLimitTypes.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.cmbLimitTypes.Location = new System.Drawing.Point(279, 74);
            this.cmbLimitTypes.Name = "cmbLimitTypes";
            this.cmbLimitTypes.Size = new System.Drawing.Size(102, 21);
            this.cmbLimitTypes.Sorted = true;
            this.cmbLimitTypes.TabIndex = 3;
            this.cmbLimitTypes.SelectedIndexChanged += new System.EventHandler(this.cmbLimitTypes_SelectedIndexChanged);
            // 
            // lblMinCaption
            // 
            this.lblMinCaption.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblMinCaption.AutoSize = true;
            this.lblMinCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblMinCaption.Location = new System.Drawing.Point(71, 78);
            this.lblMinCaption.Name = "lblMinCaption";
            this.lblMinCaption.Size = new System.Drawing.Size(30, 13);
            this.lblMinCaption.TabIndex = 17;
            this.lblMinCaption.Text = "(Min)";
            // 
            // lblMaxCaption
            // 
            this.lblMaxCaption.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblMaxCaption.AutoSize = true;
            this.lblMaxCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblMaxCaption.Location = new System.Drawing.Point(559, 78);
            this.lblMaxCaption.Name = "lblMaxCaption";
            this.lblMaxCaption.Size = new System.Drawing.Size(33, 13);
            this.lblMaxCaption.TabIndex = 19;
            this.lblMaxCaption.Text = "(Max)";
            // 
            // txtMin
            // 
            this.txtMin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtMin.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.txtMin.Location = new System.Drawing.Point(107, 74);
            this.txtMin.Name = "txtMin";
            this.txtMin.Size = new System.Drawing.Size(166, 20);
            this.txtMin.TabIndex = 2;
            this.txtMin.Leave += new System.EventHandler(this.txtMin_Leave);
            this.txtMin.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtMin_KeyUp);
            // 
            // txtMax
            // 
            this.txtMax.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtMax.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.txtMax.Location = new System.Drawing.Point(387, 75);
            this.txtMax.Name = "txtMax";
            this.txtMax.Size = new System.Drawing.Size(166, 20);
            this.txtMax.TabIndex = 4;
            this.txtMax.Leave += new System.EventHandler(this.txtMax_Leave);
            this.txtMax.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtMax_KeyUp);
            // 
            // lblLimitSetDescription
            // 
            this.lblLimitSetDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblLimitSetDescription.AutoSize = true;
            this.lblLimitSetDescription.Location = new System.Drawing.Point(97, 76);
            this.lblLimitSetDescription.Name = "lblLimitSetDescription";
            this.lblLimitSetDescription.Size = new System.Drawing.Size(92, 13);
            this.lblLimitSetDescription.TabIndex = 25;
            this.lblLimitSetDescription.Text = "Shared reference:";
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Location = new System.Drawing.Point(538, 410);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(82, 23);
            this.btnClose.TabIndex = 8;
            this.btnClose.Text = "&Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // txtLimitSetName
            // 
            this.txtLimitSetName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLimitSetName.Location = new System.Drawing.Point(195, 47);
            this.txtLimitSetName.Name = "txtLimitSetName";
            this.txtLimitSetName.Size = new System.Drawing.Size(425, 20);
            this.txtLimitSetName.TabIndex = 2;
            this.txtLimitSetName.Leave += new System.EventHandler(this.txtLimitSetName_Leave);
            // 
            // lblLimitSetName
            // 
            this.lblLimitSetName.AutoSize = true;
            this.lblLimitSetName.Location = new System.Drawing.Point(151, 50);
            this.lblLimitSetName.Name = "lblLimitSetName";
            this.lblLimitSetName.Size = new System.Drawing.Size(38, 13);
            this.lblLimitSetName.TabIndex = 29;
            this.lblLimitSetName.Text = "Name:";
            // 
            // txtLimitSetSharedReference
            // 
            this.txtLimitSetSharedReference.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLimitSetSharedReference.Location = new System.Drawing.Point(195, 73);
            this.txtLimitSetSharedReference.Name = "txtLimitSetSharedReference";
            this.txtLimitSetSharedReference.Size = new System.Drawing.Size(425, 20);
            this.txtLimitSetSharedReference.TabIndex = 3;
            this.txtLimitSetSharedReference.Leave += new System.EventHandler(this.txtLimitSetSharedReference_Leave);
            // 
            // lblTestDescriptionCaption
            // 
            this.lblTestDescriptionCaption.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblTestDescriptionCaption.AutoSize = true;
            this.lblTestDescriptionCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblTestDescriptionCaption.Location = new System.Drawing.Point(6, 51);
            this.lblTestDescriptionCaption.Name = "lblTestDescriptionCaption";
            this.lblTestDescriptionCaption.Size = new System.Drawing.Size(63, 13);
            this.lblTestDescriptionCaption.TabIndex = 32;
            this.lblTestDescriptionCaption.Text = "Description:";
            // 
            // lblStep1
            // 
            this.lblStep1.AutoSize = true;
            this.lblStep1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStep1.Location = new System.Drawing.Point(9, 20);
            this.lblStep1.Name = "lblStep1";
            this.lblStep1.Size = new System.Drawing.Size(18, 13);
            this.lblStep1.TabIndex = 34;
            this.lblStep1.Text = "1.";
            // 
            // lblStep2
            // 
            this.lblStep2.AutoSize = true;
            this.lblStep2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStep2.Location = new System.Drawing.Point(9, 50);
            this.lblStep2.Name = "lblStep2";
            this.lblStep2.Size = new System.Drawing.Size(100, 13);
            this.lblStep2.TabIndex = 35;
            this.lblStep2.Text = "2. Edit summary:";
            // 
            // lblStep3
            // 
            this.lblStep3.AutoSize = true;
            this.lblStep3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStep3.Location = new System.Drawing.Point(9, 94);
            this.lblStep3.Name = "lblStep3";
            this.lblStep3.Size = new System.Drawing.Size(109, 13);
            this.lblStep3.TabIndex = 36;
            this.lblStep3.Text = "3. Select test limit";
            // 
            // txtTestDescription
            // 
            this.txtTestDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTestDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.txtTestDescription.Location = new System.Drawing.Point(74, 48);
            this.txtTestDescription.Name = "txtTestDescription";
            this.txtTestDescription.ReadOnly = true;
            this.txtTestDescription.Size = new System.Drawing.Size(521, 20);
            this.txtTestDescription.TabIndex = 1;
            // 
            // txtTestName
            // 
            this.txtTestName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTestName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.txtTestName.Location = new System.Drawing.Point(74, 22);
            this.txtTestName.Name = "txtTestName";
            this.txtTestName.ReadOnly = true;
            this.txtTestName.Size = new System.Drawing.Size(521, 20);
            this.txtTestName.TabIndex = 0;
            // 
            // lblReference
            // 
            this.lblReference.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblReference.AutoSize = true;
            this.lblReference.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblReference.Location = new System.Drawing.Point(6, 155);
            this.lblReference.Name = "lblReference";
            this.lblReference.Size = new System.Drawing.Size(60, 13);
            this.lblReference.TabIndex = 41;
            this.lblReference.Text = "Reference:";
            // 
            // txtReference
            // 
            this.txtReference.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtReference.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.txtReference.Location = new System.Drawing.Point(74, 152);
            this.txtReference.Name = "txtReference";
            this.txtReference.Size = new System.Drawing.Size(521, 20);
            this.txtReference.TabIndex = 7;
            this.txtReference.Leave += new System.EventHandler(this.txtReference_Leave);
            // 
            // lblLoadedCaption
            // 
            this.lblLoadedCaption.AutoSize = true;
            this.lblLoadedCaption.Location = new System.Drawing.Point(143, 20);
            this.lblLoadedCaption.Name = "lblLoadedCaption";
            this.lblLoadedCaption.Size = new System.Drawing.Size(46, 13);
            this.lblLoadedCaption.TabIndex = 42;
            this.lblLoadedCaption.Text = "Loaded:";
            // 
            // txtLoadedLimitSet
            // 
            this.txtLoadedLimitSet.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLoadedLimitSet.Location = new System.Drawing.Point(195, 17);
            this.txtLoadedLimitSet.Name = "txtLoadedLimitSet";
            this.txtLoadedLimitSet.ReadOnly = true;
            this.txtLoadedLimitSet.Size = new System.Drawing.Size(425, 20);
            this.txtLoadedLimitSet.TabIndex = 1;
            // 
            // lblPrecisionCaption
            // 
            this.lblPrecisionCaption.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblPrecisionCaption.AutoSize = true;
            this.lblPrecisionCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPrecisionCaption.Location = new System.Drawing.Point(6, 129);
            this.lblPrecisionCaption.Name = "lblPrecisionCaption";
            this.lblPrecisionCaption.Size = new System.Drawing.Size(53, 13);
            this.lblPrecisionCaption.TabIndex = 46;
            this.lblPrecisionCaption.Text = "Precision:";
            // 
            // nudPrecisionDigits
            // 
            this.nudPrecisionDigits.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.nudPrecisionDigits.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.nudPrecisionDigits.Location = new System.Drawing.Point(243, 125);
            this.nudPrecisionDigits.Maximum = new decimal(new int[] {
            18,
            0,
            0,
            0});
            this.nudPrecisionDigits.Minimum = new decimal(new int[] {
            18,
            0,
            0,
            -2147483648});
            this.nudPrecisionDigits.Name = "nudPrecisionDigits";
            this.nudPrecisionDigits.Size = new System.Drawing.Size(40, 20);
            this.nudPrecisionDigits.TabIndex = 6;
            this.nudPrecisionDigits.ValueChanged += new System.EventHandler(this.nudPrecisionLevel_ValueChanged);
            // 
            // lblRoundCaption
            // 
            this.lblRoundCaption.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblRoundCaption.AutoSize = true;
            this.lblRoundCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblRoundCaption.Location = new System.Drawing.Point(71, 128);
            this.lblRoundCaption.Name = "lblRoundCaption";
            this.lblRoundCaption.Size = new System.Drawing.Size(174, 13);
            this.lblRoundCaption.TabIndex = 50;
            this.lblRoundCaption.Text = "Round Actual Value to nearest 10E";
            // 
            // btnSplit
            // 
            this.btnSplit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSplit.Location = new System.Drawing.Point(100, 410);
            this.btnSplit.Name = "btnSplit";
            this.btnSplit.Size = new System.Drawing.Size(82, 23);
            this.btnSplit.TabIndex = 6;
            this.btnSplit.Text = "S&plit...";
            this.btnSplit.UseVisualStyleBackColor = true;
            this.btnSplit.Click += new System.EventHandler(this.btnSplit_Click);
            // 
            // btnCombine
            // 
            this.btnCombine.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCombine.Location = new System.Drawing.Point(12, 410);
            this.btnCombine.Name = "btnCombine";
            this.btnCombine.Size = new System.Drawing.Size(82, 23);
            this.btnCombine.TabIndex = 5;
            this.btnCombine.Text = "Com&bine...";
            this.btnCombine.UseVisualStyleBackColor = true;
            this.btnCombine.Click += new System.EventHandler(this.btnCombine_Click);
            // 
            // lblPrecisionHint
            // 
            this.lblPrecisionHint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblPrecisionHint.AutoSize = true;
            this.lblPrecisionHint.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblPrecisionHint.Location = new System.Drawing.Point(287, 128);
            this.lblPrecisionHint.Name = "lblPrecisionHint";
            this.lblPrecisionHint.Size = new System.Drawing.Size(13, 13);
            this.lblPrecisionHint.TabIndex = 55;
            this.lblPrecisionHint.Text = "()";
            // 
            // gbEditSelectedLimit
            // 
            this.gbEditSelectedLimit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbEditSelectedLimit.Controls.Add(this.lblNominalTip);
            this.gbEditSelectedLimit.Controls.Add(this.txtNominal);
            this.gbEditSelectedLimit.Controls.Add(this.lblNominalCaption);
            this.gbEditSelectedLimit.Controls.Add(this.lblTestNameCaption);
            this.gbEditSelectedLimit.Controls.Add(this.lblPrecisionHint);
            this.gbEditSelectedLimit.Controls.Add(this.txtTestName);
            this.gbEditSelectedLimit.Controls.Add(this.txtReference);
            this.gbEditSelectedLimit.Controls.Add(this.nudPrecisionDigits);
            this.gbEditSelectedLimit.Controls.Add(this.lblReference);
            this.gbEditSelectedLimit.Controls.Add(this.lblRoundCaption);
            this.gbEditSelectedLimit.Controls.Add(this.lblPrecisionCaption);
            this.gbEditSelectedLimit.Controls.Add(this.lblTestDescriptionCaption);
            this.gbEditSelectedLimit.Controls.Add(this.txtTestDescription);
            this.gbEditSelectedLimit.Controls.Add(this.txtMax);
            this.gbEditSelectedLimit.Controls.Add(this.lblMaxCaption);
            this.gbEditSelectedLimit.Controls.Add(this.cmbLimitTypes);
            this.gbEditSelectedLimit.Controls.Add(this.txtMin);
            this.gbEditSelectedLimit.Controls.Add(this.lblMinCaption);
            this.gbEditSelectedLimit.Controls.Add(this.lblLimitsCaption);
            this.gbEditSelectedLimit.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gbEditSelectedLimit.Location = new System.Drawing.Point(12, 220);
            this.gbEditSelectedLimit.Name = "gbEditSelectedLimit";
            this.gbEditSelectedLimit.Size = new System.Drawing.Size(608, 180);
            this.gbEditSelectedLimit.TabIndex = 5;
            this.gbEditSelectedLimit.TabStop = false;
            this.gbEditSelectedLimit.Text = "4. Edit selected test limit";
            // 
            // lblNominalTip
            // 
            this.lblNominalTip.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblNominalTip.AutoSize = true;
            this.lblNominalTip.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblNominalTip.Location = new System.Drawing.Point(279, 104);
            this.lblNominalTip.Name = "lblNominalTip";
            this.lblNominalTip.Size = new System.Drawing.Size(250, 13);
            this.lblNominalTip.TabIndex = 58;
            this.lblNominalTip.Tag = "";
            this.lblNominalTip.Text = "(Margin will be: (ActualValue / NominalValue) * 100)";
            // 
            // txtNominal
            // 
            this.txtNominal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtNominal.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.txtNominal.Location = new System.Drawing.Point(128, 100);
            this.txtNominal.Name = "txtNominal";
            this.txtNominal.Size = new System.Drawing.Size(145, 20);
            this.txtNominal.TabIndex = 5;
            this.txtNominal.Leave += new System.EventHandler(this.txtNominal_Leave);
            this.txtNominal.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtNominal_KeyUp);
            // 
            // lblNominalCaption
            // 
            this.lblNominalCaption.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblNominalCaption.AutoSize = true;
            this.lblNominalCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblNominalCaption.Location = new System.Drawing.Point(71, 104);
            this.lblNominalCaption.Name = "lblNominalCaption";
            this.lblNominalCaption.Size = new System.Drawing.Size(51, 13);
            this.lblNominalCaption.TabIndex = 56;
            this.lblNominalCaption.Text = "(Nominal)";
            // 
            // CreateLimitSetDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(632, 446);
            this.ControlBox = false;
            this.Controls.Add(this.gbEditSelectedLimit);
            this.Controls.Add(this.btnCombine);
            this.Controls.Add(this.txtLoadedLimitSet);
            this.Controls.Add(this.lblLoadedCaption);
            this.Controls.Add(this.btnSplit);
            this.Controls.Add(this.lblStep3);
            this.Controls.Add(this.lblStep2);
            this.Controls.Add(this.lblStep1);
            this.Controls.Add(this.txtLimitSetSharedReference);
            this.Controls.Add(this.lblLimitSetName);
            this.Controls.Add(this.txtLimitSetName);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lblLimitSetDescription);
            this.Controls.Add(this.lstViewTestLimits);
            this.Controls.Add(this.btnSaveAs);
            this.Controls.Add(this.btnLoad);
            this.MinimumSize = new System.Drawing.Size(640, 454);
            this.Name = "CreateLimitSetDialog";
            this.Text = "Create/Edit User-Defined Limit Set";
            this.Load += new System.EventHandler(this.CreateLimitSetDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.nudPrecisionDigits)).EndInit();
            this.gbEditSelectedLimit.ResumeLayout(false);
            this.gbEditSelectedLimit.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
#endregion

        #endregion windows dims stuff

        /// <summary>
        /// Any mouse press on the list re-arms the validation message, so the next failed check
        /// reports again.
        /// </summary>
        private void lstViewTestLimits_MouseDown(object sender, MouseEventArgs e)
        {
            mErrorNotificationEnabled = true;  // suspending model updates turns off error notification; turn it back on here
        }

        /// <summary>
        /// Only the Return key commits; every other key is ignored, leaving the commit to Leave.
        /// Return followed by leaving the box runs the processing twice, the second time on
        /// whatever the box then holds.
        /// </summary>
        private void txtMin_KeyUp(object sender, KeyEventArgs e)
        {
            var keyCode = e.KeyCode;
            if (keyCode != Keys.Return) return;

            mProcessMinEntry();
        }

        /// <summary>
        /// Return in the Max box commits through mProcessMaxEntry, as above.
        /// </summary>
        private void txtMax_KeyUp(object sender, KeyEventArgs e)
        {
            var keyCode = e.KeyCode;
            if (keyCode != Keys.Return) return;

            mProcessMaxEntry();
        }

        /// <summary>
        /// Return in the nominal box commits through mProcessNominalEntry, including its empty and
        /// near-zero replacement.
        /// </summary>
        private void txtNominal_KeyUp(object sender, KeyEventArgs e)
        {
            var keyCode = e.KeyCode;
            if (keyCode != Keys.Return) return;

            mProcessNominalEntry();
        }
    }
}
