/*
 * Turns the user's choice of device type, generation, interface, pulse generator use and SSC mode
 * into the list of test numbers offered to the test framework. The constructor fills mTestFilters,
 * a table keyed by those five choice strings joined together. Every change handler ends in
 * mUpdateTestFilter, which rebuilds the key from the live controls and looks up the list. It then
 * drops the deep-memory tests, or all tests, according to Globals flags, and raises the filter
 * change, passing any cancel back to the control that fired. The pulse generator choice also
 * drives registry reads of the stored address mode, the reusable Configure Devices dialog in
 * Dialog, and, when running remotely, a connection made through remoteConnection. A static helper
 * copies pulse generator calibration results from the current user's registry into config
 * variables and Globals.PulsegenCalValueStatic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using ZenriVio.Framework;
using AgtAppUtilClass;
using Microsoft.Win32;
//made into system.type because it already refers to a System.Type
using Type = System.Type;


namespace Agilent.Velmevio.Apps.SATA6G
{
    /// <summary>
    /// Device description panel of the SATA 6G test application.
    /// The device type, generation, interface, SSC and pulse generator
    /// settings chosen here determine which tests are offered.
    /// </summary>
    [TestStepLib.ATEApplication]
    public class SATA6GDeviceDescription : TestStepLib.CustomDeviceDescription
    {
        #region UI Controls

        /// <summary>
        /// Docked to the top of the panel, it holds the DUT controls: device type, generation,
        /// interface, identifier, description, comments, SSC and both warning links.
        /// </summary>
        private System.Windows.Forms.GroupBox groupBox1;

        /// <summary>
        /// Persisted, sorted combo reported under the Device ID header field. It starts with no
        /// choices, so its text begins as the (Select or Type) prompt.
        /// </summary>
        private TestStepLib.Objects.PersistentCfgCombo pcboOverallDeviceID;
        private System.Windows.Forms.Label lblDeviceID;
        /// <summary>
        /// Persisted, sorted combo reported under the User Description header field, laid out
        /// beside the device identifier.
        /// </summary>
        private TestStepLib.Objects.PersistentCfgCombo pcboOverallDeviceDescription;
        private System.Windows.Forms.Label label19;
        /// <summary>
        /// Multiline persisted text box that accepts Return. It is reported under the Comments
        /// header name rather than a field name.
        /// </summary>
        private TestStepLib.Objects.PersistentTextbox txtOverallUserComment;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label18;
        /// <summary>
        /// Its value string, Drive or Host, is the first part of every filter key built in
        /// mUpdateTestFilter. Its Choices must therefore equal DriveString and HostString exactly.
        /// </summary>
        private TestStepLib.PersistentOptionSet optDeviceType;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        #endregion

        /// <summary>
        /// Required designer variable.
        /// </summary>

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Its value string, Gen I, Gen II or Gen III, is the second part of the filter key. The
        /// Load handler disables the child at index 2 under a SATA3G license.
        /// </summary>
        private TestStepLib.PersistentOptionSet optSpeed;
        /// <summary>
        /// Its value string, i, m or x, is the third key part. Gen III keys exist only for i, which
        /// is why optSpeed_ChoiceChanged locks this set to i.
        /// </summary>
        private TestStepLib.PersistentOptionSet optInterface;
        /// <summary>
        /// Hidden option set recording how the pulse generator is addressed: none, pulsegen or
        /// pulsegenSicl. Its change handler acts only when the application runs remotely.
        /// </summary>
        private TestStepLib.PersistentOptionSet OptConnection;
        /// <summary>
        /// Starts hidden and is shown only when a remote connection other than none is chosen.
        /// Clicking it hands the pulse generator choice back to the user.
        /// </summary>
        private System.Windows.Forms.Button btnRemoteDisplay;
        /// <summary>
        /// One dialog instance, created in the constructor and shown by every Configure Devices
        /// click. Its PulseGenStatus and SucessFlag therefore carry over between clicks.
        /// </summary>
        private frmConfigureDevices Dialog;
        private System.Windows.Forms.GroupBox grpAutomation;
        private System.Windows.Forms.Button btnConfigureDevices;
        /// <summary>
        /// Its Checked value is appended to the filter key as bool text, True or False. Those
        /// strings must match SSCChecked and SSCUnChecked for any lookup to succeed.
        /// </summary>
        private TestStepLib.Objects.PersistentCheckBox ckBoxSSC;
        /// <summary>
        /// Invisible checkbox recording whether a usable pulse generator address is configured. The
        /// dialog result and the registry reads set it, but the filter key reads optPulseGen
        /// instead.
        /// </summary>
        private TestStepLib.Objects.PersistentCheckBox ckBoxPulseGen;
        /// <summary>
        /// Its Yes or No value is the fourth filter key part. It defaults to No, which keeps
        /// Configure Devices disabled until Yes is chosen.
        /// </summary>
        private TestStepLib.PersistentOptionSet optPulseGen;

        /// <summary>
        /// Hidden combo whose ConfigVar names the config variable holding the IP address.
        /// OptConnection_ChoiceChanged reads that variable for a remote pulsegen connection.
        /// </summary>
        private TestStepLib.Objects.PersistentCfgCombo cmbIPaddr;
        /// <summary>
        /// Hidden combo whose ConfigVar names the config variable holding the SICL address, used
        /// for a remote pulsegenSicl connection.
        /// </summary>
        private TestStepLib.Objects.PersistentCfgCombo cmbSicl;
        private Label label5;
        /// <summary>
        /// Visible exactly while Globals.ShowDeepMemoryTests is false. Clicking it lists the tests
        /// that mRemoveDeepMemoryTests takes out.
        /// </summary>
        private LinkLabel lnkMemoryWarning;
        private Label label1;
        /// <summary>
        /// License warning link. The Load handler sets its visibility and text from
        /// Globals.licenseType.
        /// </summary>
        private LinkLabel InkLicenseWarning;
      
        /// <summary>
        /// Test numbers dropped from every filter when Globals.ShowDeepMemoryTests is false, and
        /// looked up one by one to build the memory warning text. A number here that a given filter
        /// list lacks is simply ignored.
        /// </summary>
        private int[] mDeepMemoryTests = 
        {
            10311, 10411, 10412,    //EyeFv6G
            30651, 30652,           //MaxOpenEye6G, MinOpenEye6G
            30661, 30662,           //MaxEyeHt6G, MinEyeHt6G
            30671, 30672,           //MaxEyeWd6G, MinEyeWd6G
            30681, 30682,           //MaxXcrosS6G, MinXcrosS6G
            30131, 30141, 30142,    //Txjit_eye, Txddj_eye, Txisi_eye
            30611, 30612,           //MaxOpenEye3G, MinOpenEye3G
            30621, 30622,           //MaxEyeHt3G, MinEyeHt3G
            30631, 30632,           //MaxEyeWd3G, MinEyeWd3G
            30641, 30642            //MaxXcrosS3G, MinXcrosS3G
            ,30111, 30121, 30122    //Txjit_eye, Txddj_eye, Txisi_eye            
            
        };

        // Device Identifiers
        private string DriveString="Drive";
        /// <summary>
        /// Must equal the Host choice of optDeviceType; with DriveString it forms the first part of
        /// every mTestFilters key.
        /// </summary>
        private string HostString="Host";
 
        // Interfaces
        private string InterfaceIString="i";
        /// <summary>
        /// Interface letters are lower case and must match optInterface's Choices exactly, because
        /// Hashtable string keys compare case-sensitively.
        /// </summary>
        private string InterfaceMString="m";
        private string InterfaceXString = "x";

        // Device Speeds
        private string GenIString="Gen I";
        /// <summary>
        /// The space inside matters: the key parts are joined with no separator, so these texts
        /// must match optSpeed's Choices character for character.
        /// </summary>
        private string GenIIString="Gen II";
        /// <summary>
        /// Filter keys with Gen III exist only for interface i, in all pulse generator and SSC
        /// combinations.
        /// </summary>
        private string GenIIIString = "Gen III";

        // Strings checked for Pulse Generator Status
        private string PulseGenGood="Yes";
        /// <summary>
        /// Must match optPulseGen's Yes choice. Keys with it select longer lists that add a block
        /// of 30000-range test numbers to the No lists.
        /// </summary>
        private string PulseGenBad="No";
        /// <summary>
        /// Lower-case true or false text handed to Dialog.PulseGenStatus. It holds the state from
        /// before the dialog opened, so the click handler can detect an off-to-on change.
        /// </summary>
        private string OldPulseGenStatus="false";

        // Strings checked for SSC Mode
        private string SSCChecked="True";
        /// <summary>
        /// Must equal Boolean.ToString output, because mUpdateTestFilter appends ckBoxSSC.Checked
        /// directly, while the table keys are built from these fields.
        /// </summary>
        private string SSCUnChecked="False";
        private string DCModeChecked = "True";

        // remote variables 
        private RemoteConfigureDevices remoteConnection = new RemoteConfigureDevices();        

        // Strings checked for DC Mode
        private string DCModeUnChecked="False";

        // Global mapping between filter condition and test numbers.
        private Hashtable mTestFilters = new Hashtable();

        #region constructors/destructors
        /// <summary>
        /// Order matters here. InitializeComponent must create the controls before anything touches
        /// them, and mTestFilters must be filled here because the framework can ask for the startup
        /// filter before any settings are applied.
        /// </summary>
        public SATA6GDeviceDescription()
        {

            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // Kept for the life of the panel, so settings chosen in the dialog persist between
            // Configure Devices clicks.
            Dialog = new frmConfigureDevices();

            // Initialize filters
            mLoadTestFilters();
            // load PulsegenCalibration  

            Cust_Statics.LoadRegistryPulsegenCalibrationToConfigVarStatic();
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer components are released only on explicit disposal; the finalizer path
            // leaves managed objects alone.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // Base disposal runs on both paths, after this class's own components.
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SATA6GDeviceDescription));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.InkLicenseWarning = new System.Windows.Forms.LinkLabel();
            this.lnkMemoryWarning = new System.Windows.Forms.LinkLabel();
            this.optSpeed = new TestStepLib.PersistentOptionSet();
            this.optInterface = new TestStepLib.PersistentOptionSet();
            this.label4 = new System.Windows.Forms.Label();
            this.optDeviceType = new TestStepLib.PersistentOptionSet();
            this.pcboOverallDeviceID = new TestStepLib.Objects.PersistentCfgCombo();
            this.lblDeviceID = new System.Windows.Forms.Label();
            this.pcboOverallDeviceDescription = new TestStepLib.Objects.PersistentCfgCombo();
            this.txtOverallUserComment = new TestStepLib.Objects.PersistentTextbox();
            this.label2 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.ckBoxSSC = new TestStepLib.Objects.PersistentCheckBox();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.grpAutomation = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.optPulseGen = new TestStepLib.PersistentOptionSet();
            this.ckBoxPulseGen = new TestStepLib.Objects.PersistentCheckBox();
            this.btnConfigureDevices = new System.Windows.Forms.Button();
            this.btnRemoteDisplay = new System.Windows.Forms.Button();
            this.cmbIPaddr = new TestStepLib.Objects.PersistentCfgCombo();
            this.cmbSicl = new TestStepLib.Objects.PersistentCfgCombo();
            this.OptConnection = new TestStepLib.PersistentOptionSet();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.grpAutomation.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.InkLicenseWarning);
            this.groupBox1.Controls.Add(this.lnkMemoryWarning);
            this.groupBox1.Controls.Add(this.optSpeed);
            this.groupBox1.Controls.Add(this.optInterface);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.optDeviceType);
            this.groupBox1.Controls.Add(this.pcboOverallDeviceID);
            this.groupBox1.Controls.Add(this.lblDeviceID);
            this.groupBox1.Controls.Add(this.pcboOverallDeviceDescription);
            this.groupBox1.Controls.Add(this.txtOverallUserComment);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label18);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label19);
            this.groupBox1.Controls.Add(this.ckBoxSSC);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox1.Location = new System.Drawing.Point(4, 27);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(492, 215);
            this.groupBox1.TabIndex = 31;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Device Under Test (DUT)";
            // 
            // InkLicenseWarning
            // 
            this.InkLicenseWarning.LinkColor = System.Drawing.Color.Red;
            this.InkLicenseWarning.Location = new System.Drawing.Point(15, 192);
            this.InkLicenseWarning.Name = "InkLicenseWarning";
            this.InkLicenseWarning.Size = new System.Drawing.Size(471, 18);
            this.InkLicenseWarning.TabIndex = 35;
            this.InkLicenseWarning.TabStop = true;
            this.InkLicenseWarning.Text = "NOTE:  Some Tests are Unavailable Due to License Limitation (Click for Details)...";
            this.InkLicenseWarning.Visible = false;
            this.InkLicenseWarning.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.InkLicenseWarning_LinkClicked);
            // 
            // lnkMemoryWarning
            // 
            this.lnkMemoryWarning.LinkColor = System.Drawing.Color.Red;
            this.lnkMemoryWarning.Location = new System.Drawing.Point(15, 174);
            this.lnkMemoryWarning.Name = "lnkMemoryWarning";
            this.lnkMemoryWarning.Size = new System.Drawing.Size(471, 18);
            this.lnkMemoryWarning.TabIndex = 34;
            this.lnkMemoryWarning.TabStop = true;
            this.lnkMemoryWarning.Text = "NOTE:  Some Tests are Unavailable Due to Lack of Acquisition Memory (Click for Det" +
    "ails)...";
            this.lnkMemoryWarning.Visible = false;
            this.lnkMemoryWarning.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkMemoryWarning_LinkClicked);
            // 
            // optSpeed
            // 
            this.optSpeed.Choices = new string[] {
        "Gen I",
        "Gen II",
        "Gen III"};
            this.optSpeed.ConfigVar = "Generation";
            this.optSpeed.ControlType = TestStepLib.PersistentOptionSet.eControlType.RadioButton;
            this.optSpeed.DebugOnly = false;
            this.optSpeed.DefaultChoiceIndex = 0;
            this.optSpeed.EnumChoiceMap = null;
            this.optSpeed.Location = new System.Drawing.Point(147, 34);
            this.optSpeed.Name = "optSpeed";
            this.optSpeed.Orientation = TestStepLib.PersistentOptionSet.OrientationType.Horizontal;
            this.optSpeed.RemoteDescription = "Select Generation";
            this.optSpeed.RemoteLabel = "Gen I, Gen II, Gen III";
            this.optSpeed.ReportFieldName = "Generation";
            this.optSpeed.ResetConnectionOnChange = true;
            this.optSpeed.Size = new System.Drawing.Size(202, 21);
            this.optSpeed.TabIndex = 1;
            this.optSpeed.ChoiceChanged += new System.ComponentModel.CancelEventHandler(this.optSpeed_ChoiceChanged);

            // 
            // optInterface
            // 
            this.optInterface.Choices = new string[] {
        "i",
        "m",
        "x"};
            this.optInterface.ConfigVar = "Interface";
            this.optInterface.ControlType = TestStepLib.PersistentOptionSet.eControlType.RadioButton;
            this.optInterface.DebugOnly = false;
            this.optInterface.DefaultChoiceIndex = 0;
            this.optInterface.EnumChoiceMap = null;
            this.optInterface.Location = new System.Drawing.Point(355, 34);
            this.optInterface.Name = "optInterface";
            this.optInterface.Orientation = TestStepLib.PersistentOptionSet.OrientationType.Horizontal;
            this.optInterface.RemoteDescription = "Select Interface";
            this.optInterface.RemoteLabel = "Interface";
            this.optInterface.ReportFieldName = "Interface";
            this.optInterface.ResetConnectionOnChange = true;
            this.optInterface.Size = new System.Drawing.Size(122, 21);
            this.optInterface.TabIndex = 2;
            this.optInterface.ChoiceChanged += new System.ComponentModel.CancelEventHandler(this.optInterface_ChoiceChanged);
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(144, 20);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(100, 23);
            this.label4.TabIndex = 33;
            this.label4.Text = "Generation:";
            // 
            // optDeviceType
            // 
            this.optDeviceType.Choices = new string[] {
        "Drive",
        "Host"};
            this.optDeviceType.ConfigVar = "DeviceType";
            this.optDeviceType.ControlType = TestStepLib.PersistentOptionSet.eControlType.RadioButton;
            this.optDeviceType.DebugOnly = false;
            this.optDeviceType.DefaultChoiceIndex = 0;
            this.optDeviceType.EnumChoiceMap = null;
            this.optDeviceType.Location = new System.Drawing.Point(12, 35);
            this.optDeviceType.Name = "optDeviceType";
            this.optDeviceType.Orientation = TestStepLib.PersistentOptionSet.OrientationType.Horizontal;
            this.optDeviceType.RemoteDescription = "Select Device Type";
            this.optDeviceType.RemoteLabel = "Drive, Host";
            this.optDeviceType.ReportFieldName = "Device Type";
            this.optDeviceType.ResetConnectionOnChange = true;
            this.optDeviceType.Size = new System.Drawing.Size(118, 21);
            this.optDeviceType.TabIndex = 0;
            this.optDeviceType.ChoiceChanged += new System.ComponentModel.CancelEventHandler(this.optDeviceType_ChoiceChanged);
            // 
            // pcboOverallDeviceID
            // 
            this.pcboOverallDeviceID.Choices = new string[0];
            this.pcboOverallDeviceID.DebugOnly = false;
            this.pcboOverallDeviceID.DefaultChoiceIndex = -1;
            this.pcboOverallDeviceID.FormattingEnabled = true;
            this.pcboOverallDeviceID.ItemHeight = 13;
            this.pcboOverallDeviceID.Location = new System.Drawing.Point(13, 81);
            this.pcboOverallDeviceID.Name = "pcboOverallDeviceID";
            this.pcboOverallDeviceID.RemoteDescription = "Edit Device ID";
            this.pcboOverallDeviceID.RemoteLabel = "Device Identifier";
            this.pcboOverallDeviceID.ReportFieldName = "Device ID";
            this.pcboOverallDeviceID.ResetConnectionOnChange = true;
            this.pcboOverallDeviceID.Size = new System.Drawing.Size(188, 21);
            this.pcboOverallDeviceID.Sorted = true;
            this.pcboOverallDeviceID.TabIndex = 3;
            this.pcboOverallDeviceID.Text = "(Select or Type)";
            // 
            // lblDeviceID
            // 
            this.lblDeviceID.Location = new System.Drawing.Point(13, 65);
            this.lblDeviceID.Name = "lblDeviceID";
            this.lblDeviceID.Size = new System.Drawing.Size(100, 23);
            this.lblDeviceID.TabIndex = 20;
            this.lblDeviceID.Text = "Device Identifier:";
            // 
            // pcboOverallDeviceDescription
            // 
            this.pcboOverallDeviceDescription.Choices = new string[0];
            this.pcboOverallDeviceDescription.DebugOnly = false;
            this.pcboOverallDeviceDescription.DefaultChoiceIndex = -1;
            this.pcboOverallDeviceDescription.FormattingEnabled = true;
            this.pcboOverallDeviceDescription.ItemHeight = 13;
            this.pcboOverallDeviceDescription.Location = new System.Drawing.Point(217, 81);
            this.pcboOverallDeviceDescription.Name = "pcboOverallDeviceDescription";
            this.pcboOverallDeviceDescription.RemoteDescription = "Edit Device Description";
            this.pcboOverallDeviceDescription.RemoteLabel = "pcboOverallDeviceDescription";
            this.pcboOverallDeviceDescription.ReportFieldName = "User Description";
            this.pcboOverallDeviceDescription.ResetConnectionOnChange = true;
            this.pcboOverallDeviceDescription.Size = new System.Drawing.Size(188, 21);
            this.pcboOverallDeviceDescription.Sorted = true;
            this.pcboOverallDeviceDescription.TabIndex = 4;
            this.pcboOverallDeviceDescription.Text = "(Select or Type)";
            // 
            // txtOverallUserComment
            // 
            this.txtOverallUserComment.AcceptsReturn = true;
            this.txtOverallUserComment.DebugOnly = false;
            this.txtOverallUserComment.Location = new System.Drawing.Point(13, 129);
            this.txtOverallUserComment.Multiline = true;
            this.txtOverallUserComment.Name = "txtOverallUserComment";
            this.txtOverallUserComment.RemoteDescription = "Edit User Comments";
            this.txtOverallUserComment.RemoteLabel = "Comments:";
            this.txtOverallUserComment.ReportHeaderName = "Comments";
            this.txtOverallUserComment.Size = new System.Drawing.Size(392, 42);
            this.txtOverallUserComment.TabIndex = 7;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(13, 113);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(184, 23);
            this.label2.TabIndex = 14;
            this.label2.Text = "Comments:";
            // 
            // label18
            // 
            this.label18.Location = new System.Drawing.Point(217, 65);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(140, 23);
            this.label18.TabIndex = 23;
            this.label18.Text = "User Description:";
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(353, 20);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(100, 23);
            this.label3.TabIndex = 31;
            this.label3.Text = "Interface:";
            // 
            // label19
            // 
            this.label19.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label19.Location = new System.Drawing.Point(11, 21);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(100, 23);
            this.label19.TabIndex = 25;
            this.label19.Text = "Device Type:";
            // 
            // ckBoxSSC
            // 
            this.ckBoxSSC.ConfigVar = "ckBoxSSC";
            this.ckBoxSSC.DebugOnly = false;
            this.ckBoxSSC.Location = new System.Drawing.Point(411, 77);
            this.ckBoxSSC.Name = "ckBoxSSC";
            this.ckBoxSSC.RemoteDescription = "Check for SSC Mode";
            this.ckBoxSSC.RemoteLabel = "SSC";
            this.ckBoxSSC.ReportFieldName = "";
            this.ckBoxSSC.ResetConnectionOnChange = true;
            this.ckBoxSSC.ShowInReport = false;
            this.ckBoxSSC.Size = new System.Drawing.Size(78, 24);
            this.ckBoxSSC.TabIndex = 5;
            this.ckBoxSSC.TestPlanConfigVar = "";
            this.ckBoxSSC.Text = "SSC";
            this.ckBoxSSC.ChoiceChanged += new System.ComponentModel.CancelEventHandler(this.ckBoxSSC_ChoiceChanged);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "");
            this.imageList1.Images.SetKeyName(1, "");
            this.imageList1.Images.SetKeyName(2, "");
            // 
            // grpAutomation
            // 
            this.grpAutomation.Controls.Add(this.label5);
            this.grpAutomation.Controls.Add(this.optPulseGen);
            this.grpAutomation.Controls.Add(this.ckBoxPulseGen);
            this.grpAutomation.Controls.Add(this.btnConfigureDevices);
            this.grpAutomation.Controls.Add(this.btnRemoteDisplay);
            this.grpAutomation.Dock = System.Windows.Forms.DockStyle.Top;
            this.grpAutomation.Location = new System.Drawing.Point(4, 242);
            this.grpAutomation.Name = "grpAutomation";
            this.grpAutomation.Size = new System.Drawing.Size(492, 72);
            this.grpAutomation.TabIndex = 33;
            this.grpAutomation.TabStop = false;
            this.grpAutomation.Text = "Automation";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(175, 16);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(172, 20);
            this.label5.TabIndex = 9;
            this.label5.Text = "Using Pulse Generator 81134A";
            // 
            // optPulseGen
            // 
            this.optPulseGen.Choices = new string[] {
        "Yes",
        "No"};
            this.optPulseGen.ConfigVar = "PulseGenStatusVar";
            this.optPulseGen.ControlType = TestStepLib.PersistentOptionSet.eControlType.RadioButton;
            this.optPulseGen.DebugOnly = false;
            this.optPulseGen.DefaultChoiceIndex = 1;
            this.optPulseGen.EnumChoiceMap = null;
            this.optPulseGen.Location = new System.Drawing.Point(178, 36);
            this.optPulseGen.Name = "optPulseGen";
            this.optPulseGen.Orientation = TestStepLib.PersistentOptionSet.OrientationType.Horizontal;
            this.optPulseGen.RemoteDescription = null;
            this.optPulseGen.RemoteLabel = null;
            this.optPulseGen.ReportFieldName = "";
            this.optPulseGen.ResetConnectionOnChange = true;
            this.optPulseGen.Size = new System.Drawing.Size(108, 28);
            this.optPulseGen.TabIndex = 2;
            this.optPulseGen.TabStop = false;
            this.optPulseGen.ChoiceChanged += new System.ComponentModel.CancelEventHandler(this.optPulseGen_ChoiceChanged);

            // 
            // ckBoxPulseGen
            // 
            this.ckBoxPulseGen.ConfigVar = "PulseGenStatus";
            this.ckBoxPulseGen.DebugOnly = false;
            this.ckBoxPulseGen.Location = new System.Drawing.Point(382, 12);
            this.ckBoxPulseGen.Name = "ckBoxPulseGen";
            this.ckBoxPulseGen.RemoteDescription = null;
            this.ckBoxPulseGen.RemoteLabel = null;
            this.ckBoxPulseGen.ReportFieldName = "";
            this.ckBoxPulseGen.ResetConnectionOnChange = true;
            this.ckBoxPulseGen.ShowInReport = false;
            this.ckBoxPulseGen.Size = new System.Drawing.Size(104, 24);
            this.ckBoxPulseGen.TabIndex = 1;
            this.ckBoxPulseGen.TabStop = false;
            this.ckBoxPulseGen.TestPlanConfigVar = "";
            this.ckBoxPulseGen.Text = "HiddenVar";
            this.ckBoxPulseGen.Visible = false;

            // 
            // btnConfigureDevices
            // 
            this.btnConfigureDevices.Location = new System.Drawing.Point(12, 20);
            this.btnConfigureDevices.Name = "btnConfigureDevices";
            this.btnConfigureDevices.Size = new System.Drawing.Size(120, 23);
            this.btnConfigureDevices.TabIndex = 8;
            this.btnConfigureDevices.Text = "Configure Devices...";
            this.btnConfigureDevices.Click += new System.EventHandler(this.btnConfigureDevices_Click);
            // 
            // btnRemoteDisplay
            // 
            this.btnRemoteDisplay.Location = new System.Drawing.Point(13, 44);
            this.btnRemoteDisplay.Name = "btnRemoteDisplay";
            this.btnRemoteDisplay.Size = new System.Drawing.Size(84, 20);
            this.btnRemoteDisplay.TabIndex = 36;
            this.btnRemoteDisplay.Text = "Re-Enable";
            this.btnRemoteDisplay.UseVisualStyleBackColor = true;
            this.btnRemoteDisplay.Visible = false;
            this.btnRemoteDisplay.Click += new System.EventHandler(this.btnRemoteDisplay_Click);
            // 
            // cmbIPaddr
            // 
            this.cmbIPaddr.Choices = new string[0];
            this.cmbIPaddr.DebugOnly = false;
            this.cmbIPaddr.DefaultChoiceIndex = 0;
            this.cmbIPaddr.FormattingEnabled = true;
            this.cmbIPaddr.Location = new System.Drawing.Point(7, 344);
            this.cmbIPaddr.Name = "cmbIPaddr";
            this.cmbIPaddr.RemoteDescription = resources.GetString("cmbIPaddr.RemoteDescription");
            this.cmbIPaddr.RemoteLabel = "Pulse Generator IP Address";
            this.cmbIPaddr.ReportFieldName = null;
            this.cmbIPaddr.ResetConnectionOnChange = true;
            this.cmbIPaddr.Size = new System.Drawing.Size(121, 21);
            this.cmbIPaddr.Sorted = true;
            this.cmbIPaddr.TabIndex = 35;
            this.cmbIPaddr.Visible = false;
            // 
            // cmbSicl
            // 
            this.cmbSicl.Choices = new string[0];
            this.cmbSicl.DebugOnly = false;
            this.cmbSicl.DefaultChoiceIndex = 0;
            this.cmbSicl.FormattingEnabled = true;
            this.cmbSicl.Location = new System.Drawing.Point(142, 344);
            this.cmbSicl.Name = "cmbSicl";
            this.cmbSicl.RemoteDescription = resources.GetString("cmbSicl.RemoteDescription");
            this.cmbSicl.RemoteLabel = "Pulse Generator Sicl Address";
            this.cmbSicl.ReportFieldName = null;
            this.cmbSicl.ResetConnectionOnChange = true;
            this.cmbSicl.Size = new System.Drawing.Size(121, 21);
            this.cmbSicl.Sorted = true;
            this.cmbSicl.TabIndex = 36;
            this.cmbSicl.Visible = false;
            // 
            // OptConnection
            // 
            this.OptConnection.Choices = new string[] {
        "none",
        "pulsegen",
        "pulsegenSicl"};
            this.OptConnection.ConfigVar = "optConnection";
            this.OptConnection.ControlType = TestStepLib.PersistentOptionSet.eControlType.RadioButton;
            this.OptConnection.DebugOnly = false;
            this.OptConnection.DefaultChoiceIndex = 0;
            this.OptConnection.EnumChoiceMap = null;
            this.OptConnection.Location = new System.Drawing.Point(269, 344);
            this.OptConnection.Name = "OptConnection";
            this.OptConnection.Orientation = TestStepLib.PersistentOptionSet.OrientationType.Horizontal;
            this.OptConnection.RemoteDescription = resources.GetString("OptConnection.RemoteDescription");
            this.OptConnection.RemoteLabel = "Pulse Generator Connection";
            this.OptConnection.ReportFieldName = "";
            this.OptConnection.ResetConnectionOnChange = true;
            this.OptConnection.Size = new System.Drawing.Size(235, 25);
            this.OptConnection.TabIndex = 34;
            this.OptConnection.Visible = false;
            this.OptConnection.ChoiceChanged += new System.ComponentModel.CancelEventHandler(this.OptConnection_ChoiceChanged);
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(4, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(492, 23);
            this.label1.TabIndex = 32;
            this.label1.Text = "SATA6G Test Environment Setup";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // SATA6GDeviceDescription
            // 
            this.Controls.Add(this.grpAutomation);
            this.Controls.Add(this.OptConnection);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmbSicl);
            this.Controls.Add(this.cmbIPaddr);
            this.Name = "SATA6GDeviceDescription";
            this.Padding = new System.Windows.Forms.Padding(4);
            this.Size = new System.Drawing.Size(500, 372);
            this.Load += new System.EventHandler(this.SATADeviceDescription_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.grpAutomation.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        //---Read pulse generator calibration settings from the registry into config variables ---
        internal static void LoadRegistryPulsegenCalibrationSettings()
        {
            // Root calibration key under the current user's hive. Its PulsegenCalStatus value and
            // the existence of its DebugInterpolation child choose the branch below.
            string regKeyPulsegenCal;
            regKeyPulsegenCal = @"SOFTWARE\Agilent\Infiniium Apps\SATA\PulsegenCal";
            
            // Read specific keys from the registry into the AppSetting

            Microsoft.Win32.RegistryKey pulsegenCalkey;

            // Filled from the interpolated values, but only when both calibration statuses read
            // Success. Keys and values are parsed from value names and their string data.
            System.Collections.Generic.Dictionary<double, double> tempdict =
       new System.Collections.Generic.Dictionary<double, double>();

            // Filled from the Target key when the calibration key exists without the debug
            // interpolation key.
            System.Collections.Generic.Dictionary<double, double> PulsegenCalValue =
      new System.Collections.Generic.Dictionary<double, double>();

            string debugIntpRegKey;
            debugIntpRegKey = @"SOFTWARE\Agilent\Infiniium Apps\SATA\PulsegenCal\DebugInterpolation";
            
            // Read specific keys from the registry into the AppSetting
            Microsoft.Win32.RegistryKey debugIntpkey;
            // OpenSubKey returns null for a missing key. The branches below cover both keys
            // present, or only the calibration key; in any other case nothing is loaded.
            debugIntpkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(debugIntpRegKey);
            pulsegenCalkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(regKeyPulsegenCal);
            if (debugIntpkey != null && pulsegenCalkey != null)
            {
                string tempDebugIntpRegValue, tempPulsegenRegValue;
                // A missing value reads as null, matches neither Success nor Failed, and leaves
                // all config variables as they were.
                tempDebugIntpRegValue = (string)debugIntpkey.GetValue("DebugCalibrationAndInterpolationStatus");
                decimal debugtempVth;
                
                // Convert.ToDecimal turns a missing value (null) into 0. Otherwise the value is
                // rounded to three places, so 0.12345 becomes 0.123 before being stored as text.
                debugtempVth = (Math.Round(Convert.ToDecimal(debugIntpkey.GetValue("DebugCalSteps")), 3));
                tempPulsegenRegValue = (string)pulsegenCalkey.GetValue("PulsegenCalStatus");
                // Both statuses must be Success. A pair such as Success and an empty value falls
                // through both branches and sets nothing.
                if (tempDebugIntpRegValue == "Success" && tempPulsegenRegValue == "Success")
                {
                    TestStepLib.Config.GetInstance().SetVariable("PulsegenCalibrationStatus", "Success");
                    TestStepLib.Config.GetInstance().SetVariable("DebugCalibrationAndInterpolationStatus", "Success");

                    //---Loading Vth Debug Response to Non-Consistent Steps--- 
                    TestStepLib.Config.GetInstance().SetVariable("VthreshDebugResponsetoInconsistentSteps", debugtempVth.ToString());
                    
                    //---Loading Debug Interpolated Pulse Generator Vth Values---
                    string currDebugIntpInterpRegKey;
                    // Each value under this key is one interpolated point.
                    currDebugIntpInterpRegKey = @"SOFTWARE\Agilent\Infiniium Apps\SATA\PulsegenCal\DebugInterpolation\InterpolatedValues";
                    Microsoft.Win32.RegistryKey curdebugIntpInterpkey;
                    // CreateSubKey opens the key and creates it empty if it is absent, so a
                    // missing key yields no points rather than a null.
                    curdebugIntpInterpkey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(currDebugIntpInterpRegKey);

                    if (curdebugIntpInterpkey != null)
                    {
                        // Each value name is a number written as text, and its data is the
                        // matching number. For example, name 0.2 with data 0.215 becomes config
                        // variable 0.2 = 0.215 and dictionary entry 0.2 → 0.215. Parsing uses the
                        // current culture, and two names that parse to the same double make
                        // Dictionary.Add throw.
                        foreach (string subkeyName in curdebugIntpInterpkey.GetValueNames())
                        {
                            string tempValue;
                            tempValue = (string)curdebugIntpInterpkey.GetValue(subkeyName);
                            TestStepLib.Config.GetInstance().SetVariable(subkeyName, tempValue);
                            tempdict.Add(Convert.ToDouble(subkeyName), Convert.ToDouble(tempValue));
                        }
                        
                       curdebugIntpInterpkey.Close();
                       debugIntpkey.Close();
                       // Replaces the shared table as a whole, and only after every point has been
                       // read.
                       Globals.PulsegenCalValueStatic = tempdict;
                    }
                }
                else if (tempDebugIntpRegValue == "Failed" || tempPulsegenRegValue == "Failed")
                {
                    // Either status reading Failed marks both config variables Failed, even when
                    // the other one succeeded.
                    TestStepLib.Config.GetInstance().SetVariable("PulsegenCalibrationStatus", "Failed");
                    TestStepLib.Config.GetInstance().SetVariable("DebugCalibrationAndInterpolationStatus", "Failed");
                }
            }
            else if (debugIntpkey == null && pulsegenCalkey != null)
            {
                if (pulsegenCalkey != null)
                {
                    string tempPulsegenRegValue;
                    // Calibration key only: just its own status is checked, and the target values
                    // are loaded instead of the interpolated ones.
                    tempPulsegenRegValue = (string)pulsegenCalkey.GetValue("PulsegenCalStatus");
                    if (tempPulsegenRegValue == "Success")
                    {
                        TestStepLib.Config.GetInstance().SetVariable("PulsegenCalibrationStatus", "Success");
                        //---Loading Pulse Generator Target Vth Values---
                        string currPulsegenTargetRegKey;
                        // Target values follow the same name-to-number rule as the interpolated
                        // points and are also written as config variables.
                        currPulsegenTargetRegKey = @"SOFTWARE\Agilent\Infiniium Apps\SATA\PulsegenCal\Target";
                        Microsoft.Win32.RegistryKey curPulsegenTargetkey;
                        curPulsegenTargetkey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(currPulsegenTargetRegKey);
                        if (curPulsegenTargetkey != null)
                        {
                            foreach (string subkeyName in curPulsegenTargetkey.GetValueNames())
                            {
                                string tempValue;
                                tempValue = (string)curPulsegenTargetkey.GetValue(subkeyName);
                                TestStepLib.Config.GetInstance().SetVariable(subkeyName, tempValue);
                                PulsegenCalValue.Add(Convert.ToDouble(subkeyName), Convert.ToDouble(tempValue));
                            }
                            // Replaces the shared table with the target values, so whichever
                            // branch ran last decides what Globals.PulsegenCalValueStatic holds.
                            Globals.PulsegenCalValueStatic = PulsegenCalValue;
                        }
                        curPulsegenTargetkey.Close();
                        pulsegenCalkey.Close();
                    }
                    else if (tempPulsegenRegValue == "Failed")
                    {
                        // In this branch the debug interpolation status variable is left
                        // unwritten.
                        TestStepLib.Config.GetInstance().SetVariable("PulsegenCalibrationStatus", "Failed");
                    }
                }  
            }
        }
        
        #region ATEApplication interface methods
        // Called when the control is loaded: sets up the pulse generator
        // option, license warnings and the initial test filter.

        private void SATADeviceDescription_Load(object sender, System.EventArgs e)
        {

            frmConfigureDevices Dialog = new frmConfigureDevices();
            // Default value initialization for PulseGen Status
            optPulseGen.SelectValue("No");
            Dialog.LoadSettings();

            // Configure Devices is enabled only while the pulse generator option reads Yes. The
            // check reads the value back after the No selection and the dialog settings load.
            if (optPulseGen.GetValueString() == "No")
            {
                btnConfigureDevices.Enabled = false;
            }
            else
            {
                btnConfigureDevices.Enabled = true;
            }

            // Globals.licenseType selects one of three set-ups. SATA6G offers every generation and
            // hides the link; SATA3G disables the Gen III choice and shows the license link; any
            // other value shows the no-license text. mUpdateTestFilter separately empties the list
            // when the value is NONE.
            if (Globals.licenseType == "SATA6G")
            {
                InkLicenseWarning.Visible = false;
                this.Enabled = true;
                // Index 2 is the third child of optSpeed, the same one disabled below under a
                // SATA3G license.
                optSpeed.Controls[2].Enabled = true;
            }
            else if (Globals.licenseType == "SATA3G")
            {
                this.Enabled = true;
                optSpeed.Controls[2].Enabled = false;
                InkLicenseWarning.Enabled = true;
                InkLicenseWarning.Visible = true;
                InkLicenseWarning.Text = "NOTE:  Some Tests are Unavailable Due to License Limitation (Click for Details)...";
            }
            else
            {
                // Display red warning 
                InkLicenseWarning.Enabled = true;
                InkLicenseWarning.Visible = true;
                InkLicenseWarning.Text = "NOTE:  No Serial ATA license found! (Click for Details)...";
            }

            // Runs last, so the first filter reflects the pulse generator value and license state
            // set above.
            mUpdateTestFilter();
        }
       
        /// <summary>
        /// Pushes stored settings back into every persistent control on the panel, including those
        /// nested in the group boxes.
        /// </summary>
        public override void RefreshControlsFromSettings()
        {
            // Call Handle Control Refresh
            HandleControlRefresh(this.Controls);

        }

        /// <summary>
        /// Walks the control tree depth first. A control implementing IPersistableControl is synced
        /// and its children are not visited; any other control, such as a group box, is searched
        /// recursively.
        /// </summary>
        public void HandleControlRefresh(System.Windows.Forms.Control.ControlCollection Controls)
        {
            if (Controls == null) { return; } // here for recursion sake
            
            foreach (System.Windows.Forms.Control c in Controls)
            {
                // determine if the control is a persistent type
                bool IsPersistentControl = false;
                // GetInterfaces also reports interfaces gained through base classes, so an
                // inherited implementation is found too.
                foreach (System.Type i in c.GetType().GetInterfaces())
                {
                    if (i.Equals(typeof(TestStepLib.Objects.IPersistableControl)))
                    {
                        IsPersistentControl = true;
                        break;
                    }
                }
                if (IsPersistentControl)
                {
                    // SyncWithPersistedValue on the control
                    (((TestStepLib.Objects.IPersistableControl)(object)c)).SyncWithPersistedValue(true);
                }
                else
                {
                    // handle the case where the control may have other
                    // child controls
                    HandleControlRefresh(c.Controls);
                }
            }
        }
        #endregion

        #region "TMFramework support methods"
        // Return list of parameters to be included in report header

        public override TestStepLib.ReportHeader.ReportHeaderGroup[] GetReportHeaderGroups()
        {

            if (this.DesignMode) { return null; } // Don't send report headers to
                                                  // the designer

            ArrayList grps = new ArrayList();
            // A single group named Device Description holds every item, in the order the controls
            // sit in their Controls collections.
            TestStepLib.ReportHeader.ReportHeaderGroup grp =
                                      new TestStepLib.ReportHeader.ReportHeaderGroup();
            grp.GroupName = "Device Description";
            ArrayList HeaderItems = new ArrayList();

            // Recursively cycle through this object's Controls collection and
            // create a ReportHeaderItem for every control that implements
            // the IProvideReportHeaderItem interface.
            bool returnValue = false;
            // Items are gathered in collection order, which follows the Add calls in
            // InitializeComponent.
            foreach (System.Windows.Forms.Control c in this.Controls)
            {
                bool result = RecursiveHandleControls(HeaderItems, c);
                returnValue = returnValue ? true : result;
            }
            // The list holds whatever objects GetHeaderItem returned, one per supplying control.
            grp.ReportHeaderItems = HeaderItems;      // Add ArrayList to the group

            // Add the ReportHeaderGroup to the ReportHeaderContents ArrayList

            grps.Add(grp);

            // Return the ReportHeaderContents ArrayList as an array
            return (TestStepLib.ReportHeader.ReportHeaderGroup[])
                                grps.ToArray(typeof(TestStepLib.ReportHeader.ReportHeaderGroup));
        }

        /// <summary>
        /// Adds a header item for c if it implements IProvideReportHeaderItem; otherwise it
        /// searches c's children. It returns true when c or any descendant supplied an item. A
        /// control that supplies an item is not searched further, so suppliers nested inside it are
        /// skipped.
        /// </summary>
        public bool RecursiveHandleControls(System.Collections.ArrayList HeaderItems, System.Windows.Forms.Control c)
        {

            bool IsPersistentControl = false;  // Init var to default, which indicates that
            // we haven't (yet) found in this control (c)
            // something that can supply a new report header item.

            System.Type[] structTypes = c.GetType().GetInterfaces();

            if (structTypes is object)   // If We found a type, we'll need to
            {
                                         // check if the type supports the
                                         // IProvideReportHeaderItem interface

                foreach (Type i in structTypes)
                {
                    if (i.Equals(typeof(TestStepLib.Objects.IProvideReportHeaderItem)))
                    {
                        IsPersistentControl = true;  // header fragment found!
                        break;
                    }
                }

                if (IsPersistentControl)          // if header fragment exists
                {
                    // Add the header item supplied by the control's
                    // IProvideReportHeaderItem.GetHeaderItem() method.
                    HeaderItems.Add(((TestStepLib.Objects.IProvideReportHeaderItem)c).GetHeaderItem());
                }
            }

            // A control can contain sub-controls, so check its
            // "Controls" collection as well.

            if (!IsPersistentControl)             // If we've been unable to add value to our
            {                                     // header item (from the last code block

                if (c.Controls is object)         // Make sure there is a collection to work with
                {
                    foreach (System.Windows.Forms.Control childControl in c.Controls)
                    {
                        // call this routine recursively on our childControl object.
                        bool result = RecursiveHandleControls(HeaderItems, childControl);

                        // remember whether any header item has been found in the chain

                        IsPersistentControl = IsPersistentControl ? true : result;
                    }
                }
            }
            // True once at least one item has been added anywhere in this subtree.
            return IsPersistentControl;
        }
        #endregion
        #region "Test Filter Methods"
        // StartupFilter is called BEFORE "Sytem Initialize" is EVER called
        // So, do not rely on Config settings or any "Apply Settings" logic 
        // to change the StartupFilter!
        protected override TestStepLib.TestFilter mOnNeedStartupFilter()
        {

            // Name carried by the startup filter. Later filters are named from the device type,
            // speed and interface instead.
            string name = "SATADefaultFilter";
            TestStepLib.TestFilter filter;

            //  DriveString, GenIString, InterfaceIString, PulseGenBad, SSCUnChecked
            string IndexString;
            IndexString = DriveString + GenIString + InterfaceIString + PulseGenBad + SSCUnChecked;

            // The constructor has already filled the table, so this lookup works before settings
            // are applied. A key missing from the table would give null.
            int[] IndexTests = mTestFilters[IndexString] as int[];
            filter = new TestStepLib.TestFilter(IndexTests, name);
          
            return filter;
        }

        // Make sure to add all new combinations of test filters 
        // in the correct order

        private void mLoadTestFilters()
        {
            mTestFilters.Clear();

            //Drive , Gen II, i, Yes, False
            mTestFilters.Add(DriveString + GenIIString + InterfaceIString + PulseGenGood + SSCUnChecked,
                new int[] { 20113, 20122, 21111, 21112, 21211, 21212, 10121, 20213, 20223, 20511, 20611, 20612, 20411, 20311, 20321, 10221
                    , 30421, 30521, 30221, 30321, 30341, 30651, 30652, 30661, 30662, 30671, 30672, 30681, 30682, 30131, 30142});

            //Drive , Gen II, m, Yes, False
            mTestFilters.Add(DriveString + GenIIString + InterfaceMString + PulseGenGood + SSCUnChecked,
                new int[] { 20113, 20122, 21111, 21112, 21211, 21212, 10121, 20213, 20223, 20511, 20611, 20612, 20411, 20311, 20321, 10221
                    , 30421, 30521, 30221, 30321, 30341, 30651, 30652, 30661, 30662, 30671, 30672, 30681, 30682, 30131, 30142});

            //Drive , Gen II, x, Yes, False
            mTestFilters.Add(DriveString + GenIIString + InterfaceXString + PulseGenGood + SSCUnChecked,
                new int[] { 20114, 20124, 21611, 21612, 21711, 21712, 10121, 20213, 20223, 20611, 20612, 20312, 20322, 10221 
                    , 30421, 30521, 30221, 30321, 30341, 30651, 30652, 30661, 30662, 30671, 30672, 30681, 30682});

            //Drive , Gen I, i, Yes, False
            mTestFilters.Add(DriveString + GenIString + InterfaceIString + PulseGenGood + SSCUnChecked,
                new int[] { 20111, 20121, 20911, 20912, 21011, 21012, 10111, 20211, 20221, 20311, 20321, 10211 
                    , 30421, 30521, 30221, 30321, 30341, 30651, 30652, 30661, 30662, 30671, 30672, 30681, 30682, 30131, 30141});

            //Drive , Gen I, m, Yes, False
            mTestFilters.Add(DriveString + GenIString + InterfaceMString + PulseGenGood + SSCUnChecked,
                new int[] { 20111, 20121, 20911, 20912, 21011, 21012, 10111, 20211, 20221, 20311, 20321, 10211 
                    , 30421, 30521, 30221, 30321, 30341, 30651, 30652, 30661, 30662, 30671, 30672, 30681, 30682, 30131, 30141});

            //Drive , Gen I, x, Yes, False
            mTestFilters.Add(DriveString + GenIString + InterfaceXString + PulseGenGood + SSCUnChecked,
                new int[] { 20112, 20123, 21811, 21812, 21911, 21912, 10111, 20212, 20222, 20611, 20612, 20311, 20321, 10211 
                    , 30421, 30521, 30221, 30321, 30341, 30651, 30652, 30661, 30662, 30671, 30672, 30681, 30682});
            
            
            //Host, Gen II, i, Yes, False
            mTestFilters.Add(HostString + GenIIString + InterfaceIString + PulseGenGood + SSCUnChecked,
                new int[] { 20113, 20122, 21111, 21112, 21211, 21212, 10121, 20213, 20223, 20511, 20611, 20612, 20411, 20311, 20321, 10221
                    , 30411, 30511, 30211, 30311, 30331, 30611, 30612, 30621, 30622, 30631, 30632, 30641, 30642, 30111, 30122});

            //Host, Gen II, m, Yes, False
            mTestFilters.Add(HostString + GenIIString + InterfaceMString + PulseGenGood + SSCUnChecked,
                new int[] { 20113, 20122, 21111, 21112, 21211, 21212, 10121, 20213, 20223, 20511, 20611, 20612, 20411, 20311, 20321, 10221
                    , 30411, 30511, 30211, 30311, 30331, 30611, 30612, 30621, 30622, 30631, 30632, 30641, 30642, 30111, 30122});

            //Host, Gen II, x, Yes, False
            mTestFilters.Add(HostString + GenIIString + InterfaceXString + PulseGenGood + SSCUnChecked,
                new int[] { 20114, 20124, 21611, 21612, 21711, 21712, 10121, 20213, 20223, 20611, 20612, 20312, 20322, 10221 
                    , 30411, 30511, 30211, 30311, 30331, 30611, 30612, 30621, 30622, 30631, 30632, 30641, 30642});

            //Host, Gen I, i, Yes, False
            mTestFilters.Add(HostString + GenIString + InterfaceIString + PulseGenGood + SSCUnChecked,
                new int[] { 20111, 20121, 20911, 20912, 21011, 21012, 10111, 20211, 20221, 20311, 20321, 10211 
                    , 30411, 30511, 30211, 30311, 30331, 30611, 30612, 30621, 30622, 30631, 30632, 30641, 30642, 30111, 30121});

            //Host, Gen I, m, Yes, False
            mTestFilters.Add(HostString + GenIString + InterfaceMString + PulseGenGood + SSCUnChecked,
                new int[] { 20111, 20121, 20911, 20912, 21011, 21012, 10111, 20211, 20221, 20311, 20321, 10211 
                    , 30411, 30511, 30211, 30311, 30331, 30611, 30612, 30621, 30622, 30631, 30632, 30641, 30642, 30111, 30121});

            //Host, Gen I, x, Yes, False
            mTestFilters.Add(HostString + GenIString + InterfaceXString + PulseGenGood + SSCUnChecked,
                new int[] { 20112, 20123, 21811, 21812, 21911, 21912, 10111, 20212, 20222, 20611, 20612, 20311, 20321, 10211 
                    , 30411, 30511, 30211, 30311, 30331, 30611, 30612, 30621, 30622, 30631, 30632, 30641, 30642});

            //Drive, Gen II, i, No, False
            mTestFilters.Add(DriveString + GenIIString + InterfaceIString + PulseGenBad + SSCUnChecked,
                new int[] { 20113, 20122, 21111, 21112, 21211, 21212, 10121, 20213, 20223, 20511, 20611, 20612, 20411, 20311, 20321, 10221 });

            //Drive, Gen II, m, No, False
            mTestFilters.Add(DriveString + GenIIString + InterfaceMString + PulseGenBad + SSCUnChecked,
                new int[] { 20113, 20122, 21111, 21112, 21211, 21212, 10121, 20213, 20223, 20511, 20611, 20612, 20411, 20311, 20321, 10221 });
            
            //Drive, Gen II, x, No, False
            mTestFilters.Add(DriveString + GenIIString + InterfaceXString + PulseGenBad + SSCUnChecked,
                new int[] { 20114, 20124, 21611, 21612, 21711, 21712, 10121, 20213, 20223, 20611, 20612, 20312, 20322, 10221 });

            //Drive, Gen I, i, No, False
            mTestFilters.Add(DriveString + GenIString + InterfaceIString + PulseGenBad + SSCUnChecked,
                new int[] { 20111, 20121, 20911, 20912, 21011, 21012, 10111, 20211, 20221, 20311, 20321, 10211 });
            
            //Drive, Gen I, m, No, False
            mTestFilters.Add(DriveString + GenIString + InterfaceMString + PulseGenBad + SSCUnChecked,
                new int[] { 20111, 20121, 20911, 20912, 21011, 21012, 10111, 20211, 20221, 20311, 20321, 10211 });

            //Drive, Gen I, x, No, False
            mTestFilters.Add(DriveString + GenIString + InterfaceXString + PulseGenBad + SSCUnChecked,
                new int[] { 20112, 20123, 21811, 21812, 21911, 21912, 10111, 20212, 20222, 20611, 20612, 20311, 20321, 10211 });


            //Host, Gen II, i, No, False
            mTestFilters.Add(HostString + GenIIString + InterfaceIString + PulseGenBad + SSCUnChecked,
                new int[] { 20113, 20122, 21111, 21112, 21211, 21212, 10121, 20213, 20223, 20511, 20611, 20612, 20411, 20311, 20321, 10221 });

            //Host, Gen II, m, No, False
            mTestFilters.Add(HostString + GenIIString + InterfaceMString + PulseGenBad + SSCUnChecked,
                new int[] { 20113, 20122, 21111, 21112, 21211, 21212, 10121, 20213, 20223, 20511, 20611, 20612, 20411, 20311, 20321, 10221 });

            //Host, Gen II, x, No, False
            mTestFilters.Add(HostString + GenIIString + InterfaceXString + PulseGenBad + SSCUnChecked,
                new int[] { 20114, 20124, 21611, 21612, 21711, 21712, 10121, 20213, 20223, 20611, 20612, 20312, 20322, 10221 });

            //Host, Gen I, i, No, False
            mTestFilters.Add(HostString + GenIString + InterfaceIString + PulseGenBad + SSCUnChecked,
                new int[] { 20111, 20121, 20911, 20912, 21011, 21012, 10111, 20211, 20221, 20311, 20321, 10211 });

            //Host, Gen I, m, No, False
            mTestFilters.Add(HostString + GenIString + InterfaceMString + PulseGenBad + SSCUnChecked,
                new int[] { 20111, 20121, 20911, 20912, 21011, 21012, 10111, 20211, 20221, 20311, 20321, 10211 });

            //Host, Gen I, x, No, False
            mTestFilters.Add(HostString + GenIString + InterfaceXString + PulseGenBad + SSCUnChecked,
                new int[] { 20112, 20123, 21811, 21812, 21911, 21912, 10111, 20212, 20222, 20611, 20612, 20311, 20321, 10211 });

            // SSC Mode =True
            //Drive , Gen II, i, Yes, True
            mTestFilters.Add(DriveString + GenIIString + InterfaceIString + PulseGenGood + SSCChecked,
               new int[] { 20113, 20122, 21111, 21112, 21211, 21212, 10121, 20213, 20223, 20511, 20411, 10311, 10411, 10412, 20611, 20612, 20311, 20321,
                   30421, 30521, 30221, 30321, 30341, 30651, 30652, 30661, 30662, 30671, 30672, 30681, 30682, 30131, 30142});

            //Drive , Gen II, m, Yes, True
            mTestFilters.Add(DriveString + GenIIString + InterfaceMString + PulseGenGood + SSCChecked,
                new int[] { 20113, 20122, 21111, 21112, 21211, 21212, 10121, 20213, 20223, 20511, 20411, 10311, 10411, 10412, 20611, 20612, 20311, 20321,
                    30421, 30521, 30221, 30321, 30341, 30651, 30652, 30661, 30662, 30671, 30672, 30681, 30682, 30131, 30142});

            //Drive , Gen II, x, Yes, True
            mTestFilters.Add(DriveString + GenIIString + InterfaceXString + PulseGenGood + SSCChecked,
                new int[] { 20114, 20124, 21611, 21612, 21711, 21712, 10121, 20213, 20223, 10311, 10411, 10412, 20611, 20612, 20312, 20322, 
                    30421, 30521, 30221, 30321, 30341, 30651, 30652, 30661, 30662, 30671, 30672, 30681, 30682});

            //Drive , Gen I, i, Yes, True
            mTestFilters.Add(DriveString + GenIString + InterfaceIString + PulseGenGood + SSCChecked,
                new int[] { 20111, 20121, 20911, 20912, 21011, 21012, 10111, 20211, 20221, 10311, 10411, 10412, 20311, 20321, 
                    30421, 30521, 30221, 30321, 30341, 30651, 30652, 30661, 30662, 30671, 30672, 30681, 30682, 30131, 30141});

            //Drive , Gen I, m, Yes, True
            mTestFilters.Add(DriveString + GenIString + InterfaceMString + PulseGenGood + SSCChecked,
                new int[] { 20111, 20121, 20911, 20912, 21011, 21012, 10111, 20211, 20221, 10311, 10411, 10412, 20311, 20321, 
                    30421, 30521, 30221, 30321, 30341, 30651, 30652, 30661, 30662, 30671, 30672, 30681, 30682, 30131, 30141});

            //Drive , Gen I, x, Yes, True
            mTestFilters.Add(DriveString + GenIString + InterfaceXString + PulseGenGood + SSCChecked,
                new int[] { 20112, 20123, 21811, 21812, 21911, 21912, 10111, 20212, 20222, 10311, 10411, 10412, 20611, 20612, 20311, 20321, 
                    30421, 30521, 30221, 30321, 30341, 30651, 30652, 30661, 30662, 30671, 30672, 30681, 30682});


            //Host, Gen II, i, Yes, True
            mTestFilters.Add(HostString + GenIIString + InterfaceIString + PulseGenGood + SSCChecked,
                new int[] { 20113, 20122, 21111, 21112, 21211, 21212, 10121, 20213, 20223, 20511, 20411, 10311, 10411, 10412, 20611, 20612, 20311, 20321, 
                    30411, 30511, 30211, 30311, 30331, 30611, 30612, 30621, 30622, 30631, 30632, 30641, 30642, 30111, 30122});

            //Host, Gen II, m, Yes, True
            mTestFilters.Add(HostString + GenIIString + InterfaceMString + PulseGenGood + SSCChecked,
                new int[] { 20113, 20122, 21111, 21112, 21211, 21212, 10121, 20213, 20223, 20511, 20411, 10311, 10411, 10412, 20611, 20612, 20311, 20321, 
                    30411, 30511, 30211, 30311, 30331, 30611, 30612, 30621, 30622, 30631, 30632, 30641, 30642, 30111, 30122});

            //Host, Gen II, x, Yes, True
            mTestFilters.Add(HostString + GenIIString + InterfaceXString + PulseGenGood + SSCChecked,
                new int[] { 20114, 20124, 21611, 21612, 21711, 21712, 10121, 20213, 20223, 10311, 10411, 10412, 20611, 20612, 20312, 20322, 
                    30411, 30511, 30211, 30311, 30331, 30611, 30612, 30621, 30622, 30631, 30632, 30641, 30642});

            //Host, Gen I, i, Yes, True
            mTestFilters.Add(HostString + GenIString + InterfaceIString + PulseGenGood + SSCChecked,
                new int[] { 20111, 20121, 20911, 20912, 21011, 21012, 10111, 20211, 20221, 10311, 10411, 10412, 20311, 20321, 
                    30411, 30511, 30211, 30311, 30331, 30611, 30612, 30621, 30622, 30631, 30632, 30641, 30642, 30111, 30121});

            //Host, Gen I, m, Yes, True
            mTestFilters.Add(HostString + GenIString + InterfaceMString + PulseGenGood + SSCChecked,
                new int[] { 20111, 20121, 20911, 20912, 21011, 21012, 10111, 20211, 20221, 10311, 10411, 10412, 20311, 20321, 
                    30411, 30511, 30211, 30311, 30331, 30611, 30612, 30621, 30622, 30631, 30632, 30641, 30642, 30111, 30121});

            //Host, Gen I, x, Yes, True
            mTestFilters.Add(HostString + GenIString + InterfaceXString + PulseGenGood + SSCChecked,
                new int[] { 20112, 20123, 21811, 21812, 21911, 21912, 10111, 20212, 20222, 10311, 10411, 10412, 20611, 20612, 20311, 20321, 
                    30411, 30511, 30211, 30311, 30331, 30611, 30612, 30621, 30622, 30631, 30632, 30641, 30642});

            //Drive, Gen II, i, No, True
            mTestFilters.Add(DriveString + GenIIString + InterfaceIString + PulseGenBad + SSCChecked,
                new int[] { 20113, 20122, 21111, 21112, 21211, 21212, 10121, 20213, 20223, 20511, 20411, 10311, 10411, 10412, 20611, 20612, 20311});

            //Drive, Gen II, m, No, True
            mTestFilters.Add(DriveString + GenIIString + InterfaceMString + PulseGenBad + SSCChecked,
                new int[] { 20113, 20122, 21111, 21112, 21211, 21212, 10121, 20213, 20223, 20511, 20411, 10311, 10411, 10412, 20611, 20612, 20311});

            //Drive, Gen II, x, No, True
            mTestFilters.Add(DriveString + GenIIString + InterfaceXString + PulseGenBad + SSCChecked,
                new int[] { 20114, 20124, 21611, 21612, 21711, 21712, 10121, 20213, 20223, 10311, 10411, 10412, 20611, 20612, 20312});

            //Drive, Gen I, i, No, True
            mTestFilters.Add(DriveString + GenIString + InterfaceIString + PulseGenBad + SSCChecked,
                new int[] { 20111, 20121, 20911, 20912, 21011, 21012, 10111, 20211, 20221, 10311, 10411, 10412, 20311});

            //Drive, Gen I, m, No, True
            mTestFilters.Add(DriveString + GenIString + InterfaceMString + PulseGenBad + SSCChecked,
                new int[] { 20111, 20121, 20911, 20912, 21011, 21012, 10111, 20211, 20221, 10311, 10411, 10412, 20311});

            //Drive, Gen I, x, No, True
            mTestFilters.Add(DriveString + GenIString + InterfaceXString + PulseGenBad + SSCChecked,
                new int[] { 20112, 20123, 21811, 21812, 21911, 21912, 10111, 20212, 20222, 10311, 10411, 10412, 20611, 20612, 20311});


            //Host, Gen II, i, No, True
            mTestFilters.Add(HostString + GenIIString + InterfaceIString + PulseGenBad + SSCChecked,
                new int[] { 20113, 20122, 21111, 21112, 21211, 21212, 10121, 20213, 20223, 20511, 20411, 10311, 10411, 10412, 20611, 20612, 20311});

            //Host, Gen II, m, No, True
            mTestFilters.Add(HostString + GenIIString + InterfaceMString + PulseGenBad + SSCChecked,
                new int[] { 20113, 20122, 21111, 21112, 21211, 21212, 10121, 20213, 20223, 20511, 20411, 10311, 10411, 10412, 20611, 20612, 20311});

            //Host, Gen II, x, No, True
            mTestFilters.Add(HostString + GenIIString + InterfaceXString + PulseGenBad + SSCChecked,
                new int[] { 20114, 20124, 21611, 21612, 21711, 21712, 10121, 20213, 20223, 10311, 10411, 10412, 20611, 20612, 20312});

            //Host, Gen I, i, No, True
            mTestFilters.Add(HostString + GenIString + InterfaceIString + PulseGenBad + SSCChecked,
                new int[] { 20111, 20121, 20911, 20912, 21011, 21012, 10111, 20211, 20221, 10311, 10411, 10412, 20311});

            //Host, Gen I, m, No, True
            mTestFilters.Add(HostString + GenIString + InterfaceMString + PulseGenBad + SSCChecked,
                new int[] { 20111, 20121, 20911, 20912, 21011, 21012, 10111, 20211, 20221, 10311, 10411, 10412, 20311});

            //Host, Gen I, x, No, True
            mTestFilters.Add(HostString + GenIString + InterfaceXString + PulseGenBad + SSCChecked,
                new int[] { 20112, 20123, 21811, 21812, 21911, 21912, 10111, 20212, 20222, 10311, 10411, 10412, 20611, 20612, 20311});

            //Drive , Gen III, i, No, False
            mTestFilters.Add(DriveString + GenIIIString + InterfaceIString + PulseGenBad + SSCUnChecked,
                new int[] {10131, 10231, 20214, 20224, 20311, 20321, 21311, 21411, 21412, 21511, 21512, 20421, 20422, 20115, 20125});

            //Drive , Gen III, i, Yes, False
            mTestFilters.Add(DriveString + GenIIIString + InterfaceIString + PulseGenGood + SSCUnChecked,
                new int[] { 10131, 10231, 20214, 20224, 20311, 20321, 21311, 21411, 21412, 21511, 21512, 20421, 20422, 20115, 20125,
                    30421, 30521, 30221, 30321, 30341, 30651, 30652, 30661, 30662, 30671, 30672, 30681, 30682, 30131, 30142});

            //Drive , Gen III, i, No, True
            mTestFilters.Add(DriveString + GenIIIString + InterfaceIString + PulseGenBad + SSCChecked,
                new int[] { 10131, 10311, 10411, 10412, 20214, 20224, 20311, 20321, 21311, 21411, 21412, 21511, 21512, 20421, 20422, 20115, 20125});

            //Drive , Gen III, i, Yes, True
            mTestFilters.Add(DriveString + GenIIIString + InterfaceIString + PulseGenGood + SSCChecked,
                new int[] { 10131, 10311, 10411, 10412, 20214, 20224, 20311, 20321, 21311, 21411, 21412, 21511, 21512, 20421, 20422, 20115, 20125,
                    30421, 30521, 30221, 30321, 30341, 30651, 30652, 30661, 30662, 30671, 30672, 30681, 30682, 30131, 30142});

            //Host , Gen III, i, No, False
            mTestFilters.Add(HostString + GenIIIString + InterfaceIString + PulseGenBad + SSCUnChecked,
                new int[] { 10131, 10231, 20214, 20224, 20311, 20321, 21311, 21411, 21412, 21511, 21512, 20421, 20422, 20115, 20125});

            //Host , Gen III, i, Yes, False
            mTestFilters.Add(HostString + GenIIIString + InterfaceIString + PulseGenGood + SSCUnChecked,
                new int[] { 10131, 10231, 20214, 20224, 20311, 20321, 21311, 21411, 21412, 21511, 21512, 20421, 20422, 20115, 20125,
                    30411, 30511, 30211, 30311, 30331, 30611, 30612, 30621, 30622, 30631, 30632, 30641, 30642, 30111, 30122});

            //Host , Gen III, i, No, True
            mTestFilters.Add(HostString + GenIIIString + InterfaceIString + PulseGenBad + SSCChecked,
                new int[] { 10131, 10311, 10411, 10412, 20214, 20224, 20311, 20321, 21311, 21411, 21412, 21511, 21512, 20421, 20422, 20115, 20125});

            //Host , Gen III, i, Yes, True
            mTestFilters.Add(HostString + GenIIIString + InterfaceIString + PulseGenGood + SSCChecked,
                new int[] { 10131, 10311, 10411, 10412, 20214, 20224, 20311, 20321, 21311, 21411, 21412, 21511, 21512, 20421, 20422, 20115, 20125,
                    30411, 30511, 30211, 30311, 30331, 30611, 30612, 30621, 30622, 30631, 30632, 30641, 30642, 30111, 30122});
        }

        /// <summary>
        /// Passes the event args through, so the result of raising the filter reaches the option
        /// set that fired through e.Cancel.
        /// </summary>
        private void optDeviceType_ChoiceChanged(object sender, CancelEventArgs e)
        {
            String DeviceType;
            DeviceType = optDeviceType.GetValueString();
            mUpdateTestFilter(e);
        }

        /// <summary>
        /// Overload for callers with no event to cancel, such as the Load handler and the dialog
        /// click. The cancel result lands in a fresh args object that nobody reads.
        /// </summary>
        private void mUpdateTestFilter()
        {
            mUpdateTestFilter(new CancelEventArgs());
        }
                
        /// <summary>
        /// Returns a new array with every deep-memory number removed and the rest in their original
        /// order. For example, {20111, 30131, 30141, 20311} becomes {20111, 20311}.
        /// </summary>
        private int[] mRemoveDeepMemoryTests(int[] tests)
        {
            // A combination with no filter entry stays null for the caller's check.
            if (tests == null) return null;
            // ArrayList.Contains compares boxed ints by value, so numbers match even though each
            // one is boxed separately.
            ArrayList deepMemTests = new ArrayList(mDeepMemoryTests);
            ArrayList tmp = new ArrayList(tests);
            // Loops over the original array while removing from the copy, so removals never
            // disturb the loop. Each match removes one occurrence from the copy.
            foreach (int num in tests) {
                if (deepMemTests.Contains(num)) {
                    tmp.Remove(num);
                }
            }
            return (int[])tmp.ToArray(typeof(int));
        }

        /// <summary>
        /// Rebuilds the filter from the live controls every time instead of tracking which control
        /// changed, so any handler can call it.
        /// </summary>
        private void mUpdateTestFilter(CancelEventArgs e)
        {
            // Filter name such as Drive,Gen IIm: device type, a comma, then speed and interface
            // run together.
            string SettingName = optDeviceType.GetValueString()
               + "," + optSpeed.GetValueString() + optInterface.GetValueString();

            // Lookup key, e.g. Drive + Gen II + m + Yes + True gives DriveGen IImYesTrue.
            // ckBoxSSC.Checked is appended as bool text.
            string indexStr = optDeviceType.GetValueString() + optSpeed.GetValueString() + optInterface.GetValueString()
                + optPulseGen.GetValueString() + ckBoxSSC.Checked;

            // The as cast yields null when the combination has no entry, for example Gen III with
            // an interface other than i.
            int[] tests = mTestFilters[indexStr] as int[];

            if(!Globals.ShowDeepMemoryTests) {
                tests = mRemoveDeepMemoryTests(tests);
                lnkMemoryWarning.Visible = true;
            }
            // The warning link is visible, and the SSC checkbox disabled, exactly when deep-memory
            // tests are hidden. Disabling leaves Checked unchanged, so the SSC value still picks
            // the key.
            lnkMemoryWarning.Visible = !Globals.ShowDeepMemoryTests;
            ckBoxSSC.Enabled = Globals.ShowDeepMemoryTests;

            // Without a license, all tests are removed
            if (Globals.licenseType == "NONE")
            {
                // An empty but non-null list, so the filter is still raised and simply offers no
                // tests.
                tests = new int[0];
            }
            
            // Built before the null check, but raised only when a list was found.
            TestStepLib.TestFilter filter = new TestStepLib.TestFilter(tests, SettingName);

            if (tests != null)
            {
                // The framework's return value becomes e.Cancel, so the control that fired learns
                // of a rejected change.
                e.Cancel = RaiseTestFilterChanged(filter, true, true);
            }
            else
            {
                // Debug.Assert acts only in debug builds. In any build, no filter is raised for an
                // undefined combination.
                System.Diagnostics.Debug.Assert(false, "Filter Condition Not Defined: " + indexStr);
            }
        }
        #endregion

        #region UI Event Handlers

        private void optInterface_ChoiceChanged(object sender, CancelEventArgs e)
        {
            // Interface changes need no extra control logic; they only refilter with the new
            // letter.
            mUpdateTestFilter(e);
        }

        private void optSpeed_ChoiceChanged(object sender, CancelEventArgs e)
        {
            // Gen III keys exist only for interface i, so i is forced and the interface children
            // at index 1 and 2 are disabled. A cancelled change, or any other speed, re-enables
            // them.
            if ((optSpeed.GetValueString() == "Gen III") && e.Cancel != true) {
                optInterface.SelectValue("i");
                optInterface.Controls[1].Enabled = false;
                optInterface.Controls[2].Enabled = false;  
            }
            else {
                optInterface.Controls[1].Enabled = true;
                optInterface.Controls[2].Enabled = true;
            }     
       
            // Runs after the interface is forced, so the key is built with i.
            mUpdateTestFilter(e);

        }



        /// <summary>
        /// Before the dialog opens, the current Yes or No choice is saved as lower-case text for
        /// comparison afterwards.
        /// </summary>
        private void btnConfigureDevices_Click(object sender, System.EventArgs e)
        {

            /* Save last PulseGenStatus Status */
            if(optPulseGen.GetValueString()=="Yes")
            {
                OldPulseGenStatus="true";
            }
            else
            {
                OldPulseGenStatus="false";
            }

            // Load Persistent values to the PulseGen Status for the Dialog Box option to use
            Dialog.PulseGenStatus = OldPulseGenStatus;

            // Modal: execution resumes only after the dialog closes, with its PulseGenStatus
            // possibly changed.
            FW.View.ShowDialog(Dialog);    

            // The dialog reports its result as text, and only exactly true counts as enabled.
            if(Dialog.PulseGenStatus== "true" )
            { 
               // If PulseGenStaus is true, set the checked condition of the control
               ckBoxPulseGen.Checked = true; 
               optPulseGen.SelectValue("Yes");
              
               // Refilter if the device is changing from unchecked to checked
               // but not if the variable tables were just set from a load file
               if(OldPulseGenStatus=="false")
               { 
                  // Refilters only on an off-to-on change. When the option already read Yes, the
                  // key is unchanged.
                  mUpdateTestFilter();
               }     
            }
            
            else
            {
               // If PulseGenStatus is not true, set control to not check condition
               ckBoxPulseGen.Checked = false; 
            }

            string PulsegenRegKey;
            PulsegenRegKey = @"SOFTWARE\Agilent\Infiniium Apps\SATA";
            Microsoft.Win32.RegistryKey Pulsegenkey;
            // Opened writable; a missing key gives null and the connection defaults below.
            Pulsegenkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(PulsegenRegKey, true);
            if(Pulsegenkey == null)
            {
                // With no stored settings, the connection defaults to the IP-address form.
                OptConnection.SelectValue("pulsegen", true);
            }
            else if (Pulsegenkey != null)
            {
               string PulsegenRemoteConnection;
               // GetValue defaults to empty text, so a missing AddressMode matches neither branch
               // and OptConnection keeps its current value.
               PulsegenRemoteConnection = System.Convert.ToString(Pulsegenkey.GetValue("AddressMode", ""));
                if(PulsegenRemoteConnection == "IpAddress")
                {
                     OptConnection.SelectValue("pulsegen", true);
                }
                else if(PulsegenRemoteConnection == "SiclAddress")
                {
                     OptConnection.SelectValue("pulsegenSicl", true);
                }
               
            }
            if (Pulsegenkey != null)
            {
                // Closed only when the open succeeded.
                Pulsegenkey.Close();
            }
          
        }

        private void ckBoxPulseGen_ChoiceChanged(object sender, CancelEventArgs e)
        {
            mUpdateTestFilter(e);
        }


        /// <summary>
        /// SSC is the fifth key part, so toggling it switches between the True and False lists.
        /// </summary>
        private void ckBoxSSC_ChoiceChanged(object sender, CancelEventArgs e)
        {
            mUpdateTestFilter(e);
        }
        private void optPulseGen_ChoiceChanged(object sender, CancelEventArgs e)
        {
            // Choosing No clears the hidden checkbox, disables configuration and sets the
            // connection option to none.
            if (optPulseGen.GetValueString() == "No")
            {
                ckBoxPulseGen.Checked = false;
                btnConfigureDevices.Enabled = false;
                OptConnection.SelectValue("none", true);
            }
            else
            {
                btnConfigureDevices.Enabled = true;

                string PulsegenRegKey;
                PulsegenRegKey = @"SOFTWARE\Agilent\Infiniium Apps\SATA";
                Microsoft.Win32.RegistryKey Pulsegenkey;
                // A missing settings key means no address is stored, so the hidden checkbox is
                // cleared.
                Pulsegenkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(PulsegenRegKey, true);
                if(Pulsegenkey == null)
                {
                    ckBoxPulseGen.Checked = false;
                }
                else
                {
                    string PulsegenAddress, PulsegenSicladdress, PulsegenRemoteConnection;
                    // Missing values read as empty text through the defaults, so the length checks
                    // below never see null.
                    PulsegenAddress = System.Convert.ToString(Pulsegenkey.GetValue("IpAddress", ""));
                    PulsegenSicladdress = System.Convert.ToString(Pulsegenkey.GetValue("SiclAddress", ""));
                    PulsegenRemoteConnection = System.Convert.ToString(Pulsegenkey.GetValue("AddressMode", ""));
                    if(PulsegenRemoteConnection == "IpAddress" )
                    {
                        if (PulsegenAddress.Length> 7)
                        {
                            ckBoxPulseGen.Checked = true;
                        }
                        else
                        {
                            ckBoxPulseGen.Checked = false;
                        }        
                       
                    }
                    else if (PulsegenSicladdress.Length > 0)
                    { 
                        // For any address mode other than IpAddress, including an empty one, a
                        // stored SICL address of any non-zero length counts as configured.
                        ckBoxPulseGen.Checked = true;
                    }
                    else
                    {
                        ckBoxPulseGen.Checked = false;
                    }
                }
            }
            // Refilters for both choices, since Yes and No select different lists.
            mUpdateTestFilter(e);
        }

        /// <summary>
        /// Lists, by header name, the tests that mRemoveDeepMemoryTests hides.
        /// </summary>
        private void lnkMemoryWarning_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string msg = "The following tests are unavailable because they require at least " +
                         "2M points or more of acquisition memory and this oscilloscope does not meet " +
                         "the requirement:\n\n";
            ArrayList tmp = new ArrayList();
            
            for (int i = 0; i < mDeepMemoryTests.Length; i++) {
                // Several numbers can share one header name, so tmp collects each name only once
                // and the message shows no repeats.
                TestStepLib.Test t = this.mTestList.GetTest(mDeepMemoryTests[i]);
                if (!tmp.Contains(t.Header.Name)) {
                    tmp.Add(t.Header.Name);
                }
            }
            foreach (String s in tmp) {
                if (s != null) {
                    msg += s + "\n";
                }
            }
            msg += "\nPlease consult the data sheet for information on purchasing the required memory " +
                   "option for these tests.";
            UserMsg.Tell(msg);
        }

        /// <summary>
        /// Acts only when RemoteAppUtils.IsRemote is true; when running locally, changing the
        /// connection choice does nothing here.
        /// </summary>
        private void OptConnection_ChoiceChanged(object sender, CancelEventArgs e)
        {
             string currOptConnection = OptConnection.GetValueString();
             string tmpIPaddr = "";
             string tmpSiclAddr = "";
             // Addresses come from the config variables named by the hidden combos' ConfigVar, not
             // from the combos' own text.
             tmpIPaddr = TestStepLib.Config.GetInstance().GetVariable(cmbIPaddr.ConfigVar);
             tmpSiclAddr = TestStepLib.Config.GetInstance().GetVariable(cmbSicl.ConfigVar);

             if (RemoteAppUtils.IsRemote == true)
             {
                 if (currOptConnection != "none")
                 {
                      btnRemoteDisplay.Visible = true;
                      // Each child of optPulseGen is cast to RadioButton, so the set must hold
                      // only radio buttons. The one whose text is Yes is checked directly.
                      foreach (Control c in optPulseGen.Controls)
                      {
                           RadioButton t;
                           t = (RadioButton)c;
                           String tmp;
                           tmp = t.Text;
                          if (tmp == "Yes")
                          {
                             t.Checked = true;
                          }
                      }
                      // The pulse generator choice and configuration stay locked while a remote
                      // connection is active, until btnRemoteDisplay_Click undoes this.
                      optPulseGen.Enabled = false;
                      btnConfigureDevices.Enabled = false;

                      if(currOptConnection == "pulsegen")
                      {
                        // The connection value picks the call: pulsegen passes the IP address text
                        // and pulsegenSicl the SICL address text.
                        remoteConnection.GetConnectionIP(tmpIPaddr);
                      }

                      if(currOptConnection == "pulsegenSicl")
                      {
                        remoteConnection.GetConnectionSicl(tmpSiclAddr);
                      }  
                 }
                 else
                 {
                     if(currOptConnection == "none")
                     {
                     
                        btnConfigureDevices.Enabled = false;

                         // Only after remoteConnection reports success with the text true is the
                         // instrument reset and disconnected.
                         if(remoteConnection.SucessFlag == "true")
                         {
                           // Get the pulse generator connection and reset the instrument

                           Sicl ivconn = FW.IO.GetConnection("pulsegen");

                           // *RST is the standard IEEE 488.2 reset command, sent over the
                           // framework connection named pulsegen.
                           ivconn.Output("*RST");
                      
                           // Clears the dialog's success flag; remoteConnection's own flag is not
                           // changed here.
                           Dialog.SucessFlag = "false";
                           ivconn.Disconnect();
                         }

                          // Forces the pulse generator choice to No and keeps both it and
                          // configuration disabled.
                          optPulseGen.SelectValue("No", true);
                          optPulseGen.Enabled = false;
                          btnConfigureDevices.Enabled = false;
                     }
                 }

             }
        }
          
        /// <summary>
        /// Reverses the lock set by OptConnection_ChoiceChanged: it enables the pulse generator
        /// option and configuration, checks No, and hides itself.
        /// </summary>
        private void btnRemoteDisplay_Click(object sender, EventArgs e)
        {
            optPulseGen.Enabled = true;
            btnConfigureDevices.Enabled = true;

            // Uses the same RadioButton cast as OptConnection_ChoiceChanged; here the button whose
            // text is No is checked.
            foreach (Control c in optPulseGen.Controls)
            {
                RadioButton t;
                t = (RadioButton)c;
                String tmp;
                tmp = t.Text;
                if (tmp == "No")
                {
                    t.Checked = true;
                }
            }

            btnRemoteDisplay.Visible = false;
        }
        #endregion

        /// <summary>
        /// The message depends on Globals.licenseType. Only SATA3G and NONE get text; any other
        /// value shows an empty message.
        /// </summary>
        private void InkLicenseWarning_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string msg = "";

            if (Globals.licenseType == "SATA3G")
            {
                msg = "Missing License Option(s)\n";
                msg += "N5411B SATA6G Option\n\n";
                msg += "Unavailable Test List\n";
                msg += "SATA6G Gen3 Tests\n";
                msg += "Kindly Consult the datasheet for information on purchasing the required license option.";
            }
            else if (Globals.licenseType == "NONE")
            {
                msg = "Missing License Option(s)\n";
                msg += "N5411B SATA6G Option or N5411A SATA II Option\n\n";
                msg += "All Tests has been disabled!\n";
                msg += "Kindly Consult the datasheet for information on purchasing the required license option.";
            }

            UserMsg.Tell(msg);
        }
    }
}
