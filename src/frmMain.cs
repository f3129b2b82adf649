/*
 * Presents a fixed-size Windows Forms window where the user picks edits to apply to webtest files,
 * then applies them. The constructor receives lists of validators, extractors and plug-ins plus a
 * Config; OnLoad fills the combo boxes from those lists and disables the register checkbox for any
 * empty list. Clicking Next validates the numeric text boxes, asks for files, confirms overwriting
 * when rewrite is on, then calls ProcessFiles. ProcessFiles hands the selected combo items to the
 * Parser singleton and runs one Utils per file in a fixed order, stopping at the first file that
 * throws. CheckedChanged handlers keep each text box or combo enabled in step with its checkbox,
 * and link request numbering to test numbering.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.IO;
using WebTestUtils.DA;

namespace WebTestUtils
{
    /// <summary>
    /// Keeps the user's choices only in control state; ProcessFiles reads the checkboxes and text
    /// boxes at the moment Next is clicked rather than caching them.
    /// </summary>
    public class frmMain : Form
    {
        /// <summary>
        /// InitializeComponent never assigns this, so it stays null and Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.CheckBox chkThinkTime;
        private System.Windows.Forms.GroupBox gbRequests;
        private System.Windows.Forms.CheckBox chkTimeOut;
        private System.Windows.Forms.Label lblThinkTime;
        private System.Windows.Forms.TextBox txtThinkTime;
        private System.Windows.Forms.TextBox txtTimeOut;
        private System.Windows.Forms.Label lblTimeOut;
        private System.Windows.Forms.Label lblTestNumber;
        private System.Windows.Forms.TextBox txtTestNumber;
        private System.Windows.Forms.CheckBox chkTestNumber;
        private System.Windows.Forms.CheckBox chkRequestNumbering;
        private System.Windows.Forms.GroupBox gbWebTest;
        private System.Windows.Forms.CheckBox chkRegRequestPlugin;
        private System.Windows.Forms.CheckBox chkRegWebPlugin;
        private System.Windows.Forms.ComboBox cbRequestPlugIns;
        private System.Windows.Forms.ComboBox cbWebTestPlugIns;
        private System.Windows.Forms.ComboBox cbExtractionRules;
        private System.Windows.Forms.ComboBox cbValidationRules;
        private System.Windows.Forms.CheckBox chkRegExtractionRule;
        private System.Windows.Forms.CheckBox chkRegValidationRule;
        private System.Windows.Forms.Button cmdNext;
        private System.Windows.Forms.CheckBox chkRewrite;
        private System.Windows.Forms.Button cmdExit;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.Button btnAbout;
        private System.Windows.Forms.Button cmdDefault;

        /// <summary>
        /// OnLoad reads the Length of all four arrays, so each must be non-null; an empty array
        /// leaves the matching combo empty and its register checkbox disabled.
        /// </summary>
        protected Validator[] Validators;
        protected Extractor[] Extractors;
        protected WebTestPlugIn[] WebTestPlugins;
        protected RequestPlugIn[] RequestPlugins;
        /// <summary>
        /// Supplies the default think time and timeout shown on load and the starting folder for
        /// the file dialog.
        /// </summary>
        protected Config Configuration;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Text boxes and combos start disabled and are enabled only through their checkboxes;
        /// every checkbox except chkRewrite has a CheckedChanged handler, and
        /// AcceptButton/CancelButton map Enter to Next and Escape to Exit.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.chkThinkTime = new System.Windows.Forms.CheckBox();
            this.gbRequests = new System.Windows.Forms.GroupBox();
            this.cbExtractionRules = new System.Windows.Forms.ComboBox();
            this.cbValidationRules = new System.Windows.Forms.ComboBox();
            this.chkRegExtractionRule = new System.Windows.Forms.CheckBox();
            this.chkRegValidationRule = new System.Windows.Forms.CheckBox();
            this.lblTestNumber = new System.Windows.Forms.Label();
            this.txtTestNumber = new System.Windows.Forms.TextBox();
            this.chkTestNumber = new System.Windows.Forms.CheckBox();
            this.chkRequestNumbering = new System.Windows.Forms.CheckBox();
            this.txtTimeOut = new System.Windows.Forms.TextBox();
            this.lblTimeOut = new System.Windows.Forms.Label();
            this.lblThinkTime = new System.Windows.Forms.Label();
            this.txtThinkTime = new System.Windows.Forms.TextBox();
            this.chkTimeOut = new System.Windows.Forms.CheckBox();
            this.gbWebTest = new System.Windows.Forms.GroupBox();
            this.cbRequestPlugIns = new System.Windows.Forms.ComboBox();
            this.cbWebTestPlugIns = new System.Windows.Forms.ComboBox();
            this.chkRegRequestPlugin = new System.Windows.Forms.CheckBox();
            this.chkRegWebPlugin = new System.Windows.Forms.CheckBox();
            this.cmdNext = new System.Windows.Forms.Button();
            this.chkRewrite = new System.Windows.Forms.CheckBox();
            this.cmdExit = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.btnAbout = new System.Windows.Forms.Button();
            this.cmdDefault = new System.Windows.Forms.Button();
            this.gbRequests.SuspendLayout();
            this.gbWebTest.SuspendLayout();
            this.SuspendLayout();
            // 
            // chkThinkTime
            // 
            this.chkThinkTime.AutoSize = true;
            this.chkThinkTime.Location = new System.Drawing.Point(6, 19);
            this.chkThinkTime.Name = "chkThinkTime";
            this.chkThinkTime.Size = new System.Drawing.Size(124, 17);
            this.chkThinkTime.TabIndex = 0;
            this.chkThinkTime.Text = "Change Think Times";
            this.chkThinkTime.UseVisualStyleBackColor = true;
            this.chkThinkTime.CheckedChanged += new System.EventHandler(this.chkThinkTime_CheckedChanged);
            // 
            // gbRequests
            // 
            this.gbRequests.Controls.Add(this.cbExtractionRules);
            this.gbRequests.Controls.Add(this.cbValidationRules);
            this.gbRequests.Controls.Add(this.chkRegExtractionRule);
            this.gbRequests.Controls.Add(this.chkRegValidationRule);
            this.gbRequests.Controls.Add(this.lblTestNumber);
            this.gbRequests.Controls.Add(this.txtTestNumber);
            this.gbRequests.Controls.Add(this.chkTestNumber);
            this.gbRequests.Controls.Add(this.chkRequestNumbering);
            this.gbRequests.Controls.Add(this.txtTimeOut);
            this.gbRequests.Controls.Add(this.lblTimeOut);
            this.gbRequests.Controls.Add(this.lblThinkTime);
            this.gbRequests.Controls.Add(this.txtThinkTime);
            this.gbRequests.Controls.Add(this.chkTimeOut);
            this.gbRequests.Controls.Add(this.chkThinkTime);
            this.gbRequests.Location = new System.Drawing.Point(0, 1);
            this.gbRequests.Name = "gbRequests";
            this.gbRequests.Size = new System.Drawing.Size(293, 214);
            this.gbRequests.TabIndex = 0;
            this.gbRequests.TabStop = false;
            this.gbRequests.Text = "Operations on Web Requests";
            // 
            // cbExtractionRules
            // 
            this.cbExtractionRules.Enabled = false;
            this.cbExtractionRules.FormattingEnabled = true;
            this.cbExtractionRules.Location = new System.Drawing.Point(6, 185);
            this.cbExtractionRules.Name = "cbExtractionRules";
            this.cbExtractionRules.Size = new System.Drawing.Size(281, 21);
            this.cbExtractionRules.TabIndex = 10;
            this.cbExtractionRules.Text = "Edit configuration file to add extraction rules";
            // 
            // cbValidationRules
            // 
            this.cbValidationRules.Enabled = false;
            this.cbValidationRules.FormattingEnabled = true;
            this.cbValidationRules.Location = new System.Drawing.Point(6, 135);
            this.cbValidationRules.Name = "cbValidationRules";
            this.cbValidationRules.Size = new System.Drawing.Size(281, 21);
            this.cbValidationRules.TabIndex = 8;
            this.cbValidationRules.Text = "Edit configuration file to add validation rules";
            // 
            // chkRegExtractionRule
            // 
            this.chkRegExtractionRule.AutoSize = true;
            this.chkRegExtractionRule.Location = new System.Drawing.Point(6, 162);
            this.chkRegExtractionRule.Name = "chkRegExtractionRule";
            this.chkRegExtractionRule.Size = new System.Drawing.Size(140, 17);
            this.chkRegExtractionRule.TabIndex = 9;
            this.chkRegExtractionRule.Text = "Register Extraction Rule";
            this.chkRegExtractionRule.UseVisualStyleBackColor = true;
            this.chkRegExtractionRule.CheckedChanged += new System.EventHandler(this.chkRegExtractionRule_CheckedChanged);
            // 
            // chkRegValidationRule
            // 
            this.chkRegValidationRule.AutoSize = true;
            this.chkRegValidationRule.Location = new System.Drawing.Point(6, 112);
            this.chkRegValidationRule.Name = "chkRegValidationRule";
            this.chkRegValidationRule.Size = new System.Drawing.Size(139, 17);
            this.chkRegValidationRule.TabIndex = 7;
            this.chkRegValidationRule.Text = "Register Validation Rule";
            this.chkRegValidationRule.UseVisualStyleBackColor = true;
            this.chkRegValidationRule.CheckedChanged += new System.EventHandler(this.chkRegValidationRule_CheckedChanged);
            // 
            // lblTestNumber
            // 
            this.lblTestNumber.AutoSize = true;
            this.lblTestNumber.Location = new System.Drawing.Point(197, 90);
            this.lblTestNumber.Name = "lblTestNumber";
            this.lblTestNumber.Size = new System.Drawing.Size(37, 13);
            this.lblTestNumber.TabIndex = 11;
            this.lblTestNumber.Text = "Value:";
            // 
            // txtTestNumber
            // 
            this.txtTestNumber.Enabled = false;
            this.txtTestNumber.Location = new System.Drawing.Point(240, 87);
            this.txtTestNumber.Name = "txtTestNumber";
            this.txtTestNumber.Size = new System.Drawing.Size(47, 20);
            this.txtTestNumber.TabIndex = 6;
            // 
            // chkTestNumber
            // 
            this.chkTestNumber.AutoSize = true;
            this.chkTestNumber.Location = new System.Drawing.Point(6, 89);
            this.chkTestNumber.Name = "chkTestNumber";
            this.chkTestNumber.Size = new System.Drawing.Size(127, 17);
            this.chkTestNumber.TabIndex = 5;
            this.chkTestNumber.Text = "Change Test Number";
            this.chkTestNumber.UseVisualStyleBackColor = true;
            this.chkTestNumber.CheckedChanged += new System.EventHandler(this.chkTestNumber_CheckedChanged);
            // 
            // chkRequestNumbering
            // 
            this.chkRequestNumbering.AutoSize = true;
            this.chkRequestNumbering.Location = new System.Drawing.Point(6, 66);
            this.chkRequestNumbering.Name = "chkRequestNumbering";
            this.chkRequestNumbering.Size = new System.Drawing.Size(160, 17);
            this.chkRequestNumbering.TabIndex = 4;
            this.chkRequestNumbering.Text = "Change Request Numbering";
            this.chkRequestNumbering.UseVisualStyleBackColor = true;
            this.chkRequestNumbering.CheckedChanged += new System.EventHandler(this.chkRequestNumbering_CheckedChanged);
            // 
            // txtTimeOut
            // 
            this.txtTimeOut.Enabled = false;
            this.txtTimeOut.Location = new System.Drawing.Point(240, 41);
            this.txtTimeOut.Name = "txtTimeOut";
            this.txtTimeOut.Size = new System.Drawing.Size(47, 20);
            this.txtTimeOut.TabIndex = 3;
            // 
            // lblTimeOut
            // 
            this.lblTimeOut.AutoSize = true;
            this.lblTimeOut.Location = new System.Drawing.Point(197, 44);
            this.lblTimeOut.Name = "lblTimeOut";
            this.lblTimeOut.Size = new System.Drawing.Size(37, 13);
            this.lblTimeOut.TabIndex = 4;
            this.lblTimeOut.Text = "Value:";
            // 
            // lblThinkTime
            // 
            this.lblThinkTime.AutoSize = true;
            this.lblThinkTime.Location = new System.Drawing.Point(197, 20);
            this.lblThinkTime.Name = "lblThinkTime";
            this.lblThinkTime.Size = new System.Drawing.Size(37, 13);
            this.lblThinkTime.TabIndex = 3;
            this.lblThinkTime.Text = "Value:";
            // 
            // txtThinkTime
            // 
            this.txtThinkTime.Enabled = false;
            this.txtThinkTime.Location = new System.Drawing.Point(240, 17);
            this.txtThinkTime.Name = "txtThinkTime";
            this.txtThinkTime.Size = new System.Drawing.Size(47, 20);
            this.txtThinkTime.TabIndex = 1;
            // 
            // chkTimeOut
            // 
            this.chkTimeOut.AutoSize = true;
            this.chkTimeOut.Location = new System.Drawing.Point(6, 43);
            this.chkTimeOut.Name = "chkTimeOut";
            this.chkTimeOut.Size = new System.Drawing.Size(114, 17);
            this.chkTimeOut.TabIndex = 2;
            this.chkTimeOut.Text = "Change Time Outs";
            this.chkTimeOut.UseVisualStyleBackColor = true;
            this.chkTimeOut.CheckedChanged += new System.EventHandler(this.chkTimeOut_CheckedChanged);
            // 
            // gbWebTest
            // 
            this.gbWebTest.Controls.Add(this.cbRequestPlugIns);
            this.gbWebTest.Controls.Add(this.cbWebTestPlugIns);
            this.gbWebTest.Controls.Add(this.chkRegRequestPlugin);
            this.gbWebTest.Controls.Add(this.chkRegWebPlugin);
            this.gbWebTest.Location = new System.Drawing.Point(0, 221);
            this.gbWebTest.Name = "gbWebTest";
            this.gbWebTest.Size = new System.Drawing.Size(293, 118);
            this.gbWebTest.TabIndex = 1;
            this.gbWebTest.TabStop = false;
            this.gbWebTest.Text = "Operations on Web Tests";
            // 
            // cbRequestPlugIns
            // 
            this.cbRequestPlugIns.Enabled = false;
            this.cbRequestPlugIns.FormattingEnabled = true;
            this.cbRequestPlugIns.Location = new System.Drawing.Point(6, 91);
            this.cbRequestPlugIns.Name = "cbRequestPlugIns";
            this.cbRequestPlugIns.Size = new System.Drawing.Size(281, 21);
            this.cbRequestPlugIns.TabIndex = 3;
            this.cbRequestPlugIns.Text = "Edit configuration file to add request plug-ins";
            // 
            // cbWebTestPlugIns
            // 
            this.cbWebTestPlugIns.Enabled = false;
            this.cbWebTestPlugIns.FormattingEnabled = true;
            this.cbWebTestPlugIns.Location = new System.Drawing.Point(6, 41);
            this.cbWebTestPlugIns.Name = "cbWebTestPlugIns";
            this.cbWebTestPlugIns.Size = new System.Drawing.Size(281, 21);
            this.cbWebTestPlugIns.TabIndex = 1;
            this.cbWebTestPlugIns.Text = "Edit configuration file to add webtest plug-ins";
            // 
            // chkRegRequestPlugin
            // 
            this.chkRegRequestPlugin.AutoSize = true;
            this.chkRegRequestPlugin.Location = new System.Drawing.Point(6, 68);
            this.chkRegRequestPlugin.Name = "chkRegRequestPlugin";
            this.chkRegRequestPlugin.Size = new System.Drawing.Size(143, 17);
            this.chkRegRequestPlugin.TabIndex = 2;
            this.chkRegRequestPlugin.Text = "Register Request Plug-in";
            this.chkRegRequestPlugin.UseVisualStyleBackColor = true;
            this.chkRegRequestPlugin.CheckedChanged += new System.EventHandler(this.chkRegRequestPlugin_CheckedChanged);
            // 
            // chkRegWebPlugin
            // 
            this.chkRegWebPlugin.AutoSize = true;
            this.chkRegWebPlugin.Location = new System.Drawing.Point(6, 19);
            this.chkRegWebPlugin.Name = "chkRegWebPlugin";
            this.chkRegWebPlugin.Size = new System.Drawing.Size(147, 17);
            this.chkRegWebPlugin.TabIndex = 0;
            this.chkRegWebPlugin.Text = "Register WebTest Plug-in";
            this.chkRegWebPlugin.UseVisualStyleBackColor = true;
            this.chkRegWebPlugin.CheckedChanged += new System.EventHandler(this.chkRegWebPlugin_CheckedChanged);
            // 
            // cmdNext
            // 
            this.cmdNext.Location = new System.Drawing.Point(50, 368);
            this.cmdNext.Name = "cmdNext";
            this.cmdNext.Size = new System.Drawing.Size(75, 23);
            this.cmdNext.TabIndex = 4;
            this.cmdNext.Text = "Next...";
            this.cmdNext.UseVisualStyleBackColor = true;
            this.cmdNext.Click += new System.EventHandler(this.cmdNext_Click);
            // 
            // chkRewrite
            // 
            this.chkRewrite.AutoSize = true;
            this.chkRewrite.Location = new System.Drawing.Point(6, 345);
            this.chkRewrite.Name = "chkRewrite";
            this.chkRewrite.Size = new System.Drawing.Size(119, 17);
            this.chkRewrite.TabIndex = 3;
            this.chkRewrite.Text = "Rewrite original files";
            this.chkRewrite.UseVisualStyleBackColor = true;
            // 
            // cmdExit
            // 
            this.cmdExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdExit.Location = new System.Drawing.Point(50, 397);
            this.cmdExit.Name = "cmdExit";
            this.cmdExit.Size = new System.Drawing.Size(75, 23);
            this.cmdExit.TabIndex = 6;
            this.cmdExit.Text = "Exit";
            this.cmdExit.UseVisualStyleBackColor = true;
            this.cmdExit.Click += new System.EventHandler(this.cmdExit_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.DefaultExt = "webtest";
            this.openFileDialog1.Filter = "Webtest files (*.webtest)|*.webtest|All files (*.*)|*.*";
            this.openFileDialog1.Multiselect = true;
            this.openFileDialog1.Title = "Please select webtest files";
            // 
            // btnAbout
            // 
            this.btnAbout.Location = new System.Drawing.Point(164, 397);
            this.btnAbout.Name = "btnAbout";
            this.btnAbout.Size = new System.Drawing.Size(75, 23);
            this.btnAbout.TabIndex = 5;
            this.btnAbout.Text = "About";
            this.btnAbout.UseVisualStyleBackColor = true;
            this.btnAbout.Click += new System.EventHandler(this.btnAbout_Click);
            // 
            // cmdDefault
            // 
            this.cmdDefault.Location = new System.Drawing.Point(164, 367);
            this.cmdDefault.Name = "cmdDefault";
            this.cmdDefault.Size = new System.Drawing.Size(75, 24);
            this.cmdDefault.TabIndex = 7;
            this.cmdDefault.Text = "Repair test";
            this.cmdDefault.UseVisualStyleBackColor = true;
            this.cmdDefault.Click += new System.EventHandler(this.cmdDefault_Click);
            // 
            // frmMain
            // 
            this.AcceptButton = this.cmdNext;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdExit;
            this.ClientSize = new System.Drawing.Size(292, 422);
            this.Controls.Add(this.cmdDefault);
            this.Controls.Add(this.btnAbout);
            this.Controls.Add(this.cmdExit);
            this.Controls.Add(this.chkRewrite);
            this.Controls.Add(this.cmdNext);
            this.Controls.Add(this.gbWebTest);
            this.Controls.Add(this.gbRequests);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "WebTest Utils";
            this.gbRequests.ResumeLayout(false);
            this.gbRequests.PerformLayout();
            this.gbWebTest.ResumeLayout(false);
            this.gbWebTest.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public frmMain(Validator[] Validators, Extractor[] Extractors, WebTestPlugIn[] WebTestPlugins, RequestPlugIn[] RequestPlugins, Config Configuration)
        {
            // Must run before the assignments so the controls exist by the time OnLoad uses them.
            InitializeComponent();            
            // Arrays are stored by reference; the combos later hold these same objects.
            this.Validators = Validators;
            this.Extractors = Extractors;
            this.WebTestPlugins = WebTestPlugins;
            this.RequestPlugins = RequestPlugins;
            this.Configuration = Configuration;
        }

        protected override void OnLoad(EventArgs e)
        {
            // set default value            
            txtThinkTime.Text = Configuration.ThinkTime.ToString();
            txtTimeOut.Text = Configuration.TimeOut.ToString();

            // disable controls if no plug-ins are defined in config file
            if (RequestPlugins.Length > 0)
            {
                // fill combo
                cbRequestPlugIns.Items.AddRange(RequestPlugins);
                // The items are the config objects themselves, so ProcessFiles can cast
                // SelectedItem back to the element type.
                cbRequestPlugIns.ValueMember = "Name";
                // Selecting the first entry makes SelectedItem non-null, so ProcessFiles passes it
                // to the Parser even when the register checkbox is left unchecked.
                cbRequestPlugIns.SelectedIndex = 0;
            }
            else
            {
                // cmdDefault only checks register boxes that are enabled, so disabling this one
                // also keeps Repair test from selecting it.
                chkRegRequestPlugin.Enabled = false;
            }

            // disable controls if no plug-ins are defined in config file
            if (WebTestPlugins.Length > 0)
            {
                // fill combo
                cbWebTestPlugIns.Items.AddRange(WebTestPlugins);
                cbWebTestPlugIns.ValueMember = "Name";
                cbWebTestPlugIns.SelectedIndex = 0;
            }
            else
            {
                chkRegWebPlugin.Enabled = false;
            }

            // disable controls if no extraction rule are defined in config file
            if (Extractors.Length > 0)
            {
                // fill combo
                cbExtractionRules.Items.AddRange(Extractors);
                cbExtractionRules.ValueMember = "Name";
                cbExtractionRules.SelectedIndex = 0;
            }
            else
            {
                chkRegExtractionRule.Enabled = false;
            }
            
            // disable controls if no validation rule are defined in config file
            if (Validators.Length > 0)
            {
                // fill combo
                cbValidationRules.Items.AddRange(Validators);
                cbValidationRules.ValueMember = "Name";
                cbValidationRules.SelectedIndex = 0;
            }
            else
            {
                chkRegValidationRule.Enabled = false;
            }
            

            // Called last so any Load event handlers see the filled combos and default values.
            base.OnLoad(e);
        }

        #region "Private methods"

        /// <summary>
        /// Checks only the values whose checkbox is ticked, in the order think time, timeout, test
        /// number, and stops at the first bad one. Example: think time "abc" with its box ticked
        /// shows an error, focuses the box, turns its label red and returns false, so timeout is
        /// not checked at all.
        /// </summary>
        private bool TestValues()
        {
            // Clears the red mark left by a previous failed attempt before testing again.
            lblTestNumber.ForeColor = lblThinkTime.ForeColor = lblTimeOut.ForeColor = Color.Black;
            if (chkThinkTime.Checked)
            {
                if (!TryConvertToInt(txtThinkTime.Text))
                {
                    MessageBox.Show("Please correct think time value!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    txtThinkTime.Focus();
                    lblThinkTime.ForeColor = Color.Red;
                    return false;                    
                }
            }

            if (chkTimeOut.Checked)
            {
                if (!TryConvertToInt(txtTimeOut.Text))
                {
                    MessageBox.Show("Please correct timeout value!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    txtTimeOut.Focus();
                    lblTimeOut.ForeColor = Color.Red;
                    return false; 
                }
            }

            if (chkTestNumber.Checked)
            {
                if (!TryConvertToInt(txtTestNumber.Text))
                {
                    MessageBox.Show("Please correct test number!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    txtTestNumber.Focus();
                    lblTestNumber.ForeColor = Color.Red;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true when Convert.ToInt32 accepts the text: "12" and "-5" pass, while ""
        /// (FormatException) and "3000000000" (OverflowException) fail. Negative values are not
        /// rejected here.
        /// </summary>
        private bool TryConvertToInt(string Value)
        {
            try
            {
                Convert.ToInt32(Value);
            }
            catch
            {
                return false;
            }

            return true;
        }
        #endregion



        /// <summary>
        /// Flow: validate values, pick files, confirm overwrite if rewrite is on, then process with
        /// a wait cursor and report the outcome.
        /// </summary>
        private void cmdNext_Click(object sender, EventArgs e)
        {
            // test values are inside text boxes
            if (!TestValues())
            {
                // Nothing is asked or processed while a ticked value is invalid; the user fixes
                // the highlighted box and clicks Next again.
                return;
            }

            // set default path
            if (Configuration.TestPath != "")
            {
                // With an empty TestPath the dialog keeps its own default folder.
                openFileDialog1.InitialDirectory = Configuration.TestPath;
            }

            // show dialog
            if (openFileDialog1.ShowDialog() == DialogResult.Cancel)
            {
                // Cancelling the file dialog leaves the form unchanged.
                return;
            }

            // process files
            if (openFileDialog1.FileNames.Length != 0)
            {

                // Holds the overwrite answer; without rewrite no prompt is shown and the result is
                // forced to OK.
                DialogResult result;

                // should we rewrite original files
                if (chkRewrite.Checked)
                {

                    // Always prompt, because we ovveride selected files
                    if (openFileDialog1.FileNames.Length > 1)
                    {
                        // Only the wording differs between one and several files.
                        result = MessageBox.Show("Do you want to process selected files?\nFiles will be overwritten!", "Overwriting confirmation", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                    }
                    else
                    {
                        result = MessageBox.Show("Do you want to process selected file?\nFile will be overwritten!", "Overwriting confirmation", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                    }
                }
                else
                {
                    result = DialogResult.OK;
                }

                if (result == DialogResult.OK)
                {
                    try
                    {
                        // The cursor is restored on success, on failure and on an exception,
                        // before each message box appears.
                        this.Cursor = Cursors.WaitCursor;
                        // Call process item
                        if (ProcessFiles(openFileDialog1.FileNames))
                        {
                            this.Cursor = this.DefaultCursor;
                            MessageBox.Show("Job has sucessfully completed", "Done", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            this.Cursor = this.DefaultCursor;
                            MessageBox.Show("Job has failed", "Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                    catch (Exception exc)
                    {
                        this.Cursor = this.DefaultCursor;
                        // Catches exceptions thrown outside ProcessFiles' per-file handler, such
                        // as those from the Parser setup calls.
                        MessageBox.Show(exc.Message, "Error while processing job", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }


        private void cmdExit_Click(object sender, EventArgs e)
        {
            // Closes every open form and ends the message loop.
            Application.Exit();
        }

        /// <summary>
        /// Returns false at the first file that throws and true after all files succeed; console
        /// lines log each step.
        /// </summary>
        private bool ProcessFiles(string[] Files)
        {
            // The Parser is a shared instance; it receives the selected objects before any file is
            // handled.
            Parser Parser = Parser.Instance;

            // set extractor
            if (cbExtractionRules.SelectedItem != null)
            {
                // Depends only on whether a combo item is selected, not on the register checkbox.
                Parser.SetExtractionObject((Extractor)cbExtractionRules.SelectedItem);
            }
            
            // set requestplugin
            if (cbRequestPlugIns.SelectedItem != null)
            {
                Parser.SetRequestPlugin((RequestPlugIn)cbRequestPlugIns.SelectedItem);
            }
            
            // set validator
            if (cbValidationRules.SelectedItem != null)
            {
                Parser.SetValidationObject((Validator)cbValidationRules.SelectedItem);
            }
            
            // set webtest plugin
            if (cbWebTestPlugIns.SelectedItem != null)
            {
                Parser.SetWebtestPlugin((WebTestPlugIn)cbWebTestPlugIns.SelectedItem);
            }


            foreach (var File in Files)
            {
                // process file
                try
                {
                    // One Utils per file, given the path and whether the original file is
                    // overwritten.
                    Utils Util = new Utils(File, chkRewrite.Checked);


                    // think times
                    if (chkThinkTime.Checked)
                    {
                        Console.Write("Changing think times in file " + File + " to value " + txtThinkTime.Text + "... ");
                        // The text already passed TestValues in cmdNext_Click, so this conversion
                        // uses a value known to parse.
                        Util.ChangeThinkTimes(Convert.ToInt32(txtThinkTime.Text));
                        Console.WriteLine("Done");
                    }

                    // timeout
                    if (chkTimeOut.Checked)
                    {
                        Console.Write("Changing timeouts in file " + File + " to value " + txtTimeOut.Text + "... ");
                        Util.ChangeTimeout(Convert.ToInt32(txtTimeOut.Text));
                        Console.WriteLine("Done");
                    }
                    
                    // urls number
                    if (chkRequestNumbering.Checked)
                    {
                        Console.Write("Changing request IDs in file " + File + "... ");
                        // Test numbering can only be ticked together with request numbering,
                        // because the two CheckedChanged handlers keep them linked.
                        if (chkTestNumber.Checked)
                        {
                            Util.ChangeURLCounter(true, Convert.ToInt32(txtTestNumber.Text));
                        }
                        else
                        {
                            // Without a test number, false and 0 are passed.
                            Util.ChangeURLCounter(false, 0);
                        }

                        Console.WriteLine("Done");
                    }

                    // regrequestplugin
                    if (chkRegRequestPlugin.Checked)
                    {
                        Console.Write("Registering Request plug-in in file " + File + "... ");
                        Util.RegisterRequestPlugin();

                        Console.WriteLine("Done");
                    }
                    
                    // regwebplugin
                    if (chkRegWebPlugin.Checked)
                    {
                        Console.Write("Registering Test plug-in in file " + File + "... ");
                        Util.RegisterTestPlugin();

                        Console.WriteLine("Done");
                    }

                    // regvalidator
                    if (chkRegValidationRule.Checked)
                    {
                        Console.Write("Inserting title validators in file " + File + "... ");
                        Util.AddTitleValidator();

                        Console.WriteLine("Done");
                    }
                    // regExtractor
                    if (chkRegExtractionRule.Checked)
                    {
                        Console.Write("Inserting error extractors in file " + File + "... ");
                        Util.AddErrorExtractor();
                        Console.WriteLine("Done");
                    }

                    // cleanup files
                    Util.CleanUpFile();
                    Util.Close();

                }
                catch(Exception exc)
                {
                    // Stops the whole batch: with three files where the second throws, the first
                    // stays processed and the third is not touched, and cmdNext_Click then shows
                    // the failure message.
                    MessageBox.Show(exc.Message, "Error while processing file", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Console.WriteLine("Error while processing file " + File + ": " + exc.Message);
                    return false;
                }

                // Blank line separates the log of one file from the next.
                Console.WriteLine();
            }

            return true;
        }

        private void chkThinkTime_CheckedChanged(object sender, EventArgs e)
        {
            // Ties the text box to the checkbox; the focus call only takes effect when the box
            // ends up enabled.
            txtThinkTime.Enabled = chkThinkTime.Checked;
            txtThinkTime.Focus();
        }

        private void chkTimeOut_CheckedChanged(object sender, EventArgs e)
        {
            txtTimeOut.Enabled = chkTimeOut.Checked;
            txtTimeOut.Focus();
        }

        private void chkTestNumber_CheckedChanged(object sender, EventArgs e)
        {
            txtTestNumber.Enabled = chkTestNumber.Checked;
            
            // Ticking a test number forces request numbering on; that handler does nothing when
            // checked, so the two handlers do not loop.
            if (chkTestNumber.Checked)
            {
                chkRequestNumbering.Checked = true;
            }
            txtTestNumber.Focus();
        }

        private void chkRegValidationRule_CheckedChanged(object sender, EventArgs e)
        {
            // The combo is only a visual choice; ProcessFiles uses its selection regardless of
            // this checkbox.
            cbValidationRules.Enabled = chkRegValidationRule.Checked;            
            cbValidationRules.Focus();
        }

        private void chkRegExtractionRule_CheckedChanged(object sender, EventArgs e)
        {
            cbExtractionRules.Enabled = chkRegExtractionRule.Checked;
            cbExtractionRules.Focus();
        }

        private void chkRegWebPlugin_CheckedChanged(object sender, EventArgs e)
        {
            cbWebTestPlugIns.Enabled = chkRegWebPlugin.Checked;
            cbWebTestPlugIns.Focus();
        }

        private void chkRegRequestPlugin_CheckedChanged(object sender, EventArgs e)
        {
            cbRequestPlugIns.Enabled = chkRegRequestPlugin.Checked;
            cbRequestPlugIns.Focus();
        }

        /// <summary>
        /// Repair test ticks every enabled register box and every request option, including
        /// rewrite, and fills empty think time and timeout with 1 and 0.
        /// </summary>
        private void cmdDefault_Click(object sender, EventArgs e)
        {
            // click all checkbox
            
            if (chkRegExtractionRule.Enabled)
            {
                // Each register box is ticked only when its combo was filled on load.
                chkRegExtractionRule.Checked = true;
            }
            
            
            if (chkRegRequestPlugin.Enabled)
            {
                chkRegRequestPlugin.Checked = true;
            }
            if (chkRegValidationRule.Enabled)
            {
                chkRegValidationRule.Checked = true;
            }
            if (chkRegWebPlugin.Enabled)
            {
                chkRegWebPlugin.Checked = true;
            }
            chkRequestNumbering.Checked = true;
            chkRewrite.Checked = true;
            // Ticking fires chkThinkTime_CheckedChanged, which enables the text box before the
            // default is written.
            chkThinkTime.Checked = true;
            if (txtThinkTime.Text== "")
            {
                txtThinkTime.Text = "1";
            }
            chkTimeOut.Checked = true;
            if (txtTimeOut.Text == "")
            {
                txtTimeOut.Text = "0";
            }
            // The test number text gets no default, so focus moves there; if it stays empty,
            // TestValues rejects it on Next because Convert.ToInt32("") throws.
            chkTestNumber.Checked = true;
            txtTestNumber.Focus();
        }

        private void btnAbout_Click(object sender, EventArgs e)
        {
            MainAboutBox Screen = new MainAboutBox();
            // Shown modally, so the main form waits until the About box closes.
            Screen.ShowDialog();
        }

        private void chkRequestNumbering_CheckedChanged(object sender, EventArgs e)
        {
            // Unticking request numbering also unticks test number, which disables its text box
            // through chkTestNumber_CheckedChanged.
            if (!chkRequestNumbering.Checked)
            {
                chkTestNumber.Checked = false;
            }
        }
    }
}
