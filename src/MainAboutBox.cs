/*
 * A fixed-size About dialog centred on its parent that shows product name and version; its one OK
 * button both accepts and cancels.
 */
using System.Windows.Forms;

namespace WebTestUtils
{
    // About dialog: program name and version
    public class MainAboutBox : Form
    {
        private System.Windows.Forms.Label lblProduct;
        private System.Windows.Forms.Button cmdOK;

        private void InitializeComponent()
        {
            this.lblProduct = new System.Windows.Forms.Label();
            this.cmdOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblProduct
            // 
            this.lblProduct.Location = new System.Drawing.Point(12, 15);
            this.lblProduct.Name = "lblProduct";
            this.lblProduct.Size = new System.Drawing.Size(226, 40);
            this.lblProduct.TabIndex = 0;
            this.lblProduct.Text = Application.ProductName + "\nVersion " + Application.ProductVersion;
            // 
            // cmdOK
            // 
            this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cmdOK.Location = new System.Drawing.Point(88, 65);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(75, 23);
            this.cmdOK.TabIndex = 1;
            this.cmdOK.Text = "OK";
            this.cmdOK.UseVisualStyleBackColor = true;
            // 
            // MainAboutBox
            // 
            this.AcceptButton = this.cmdOK;
            this.CancelButton = this.cmdOK;
            this.ClientSize = new System.Drawing.Size(250, 100);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.lblProduct);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainAboutBox";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About " + Application.ProductName;
            this.ResumeLayout(false);
        }

        public MainAboutBox()
        {
            InitializeComponent();
        }
    }
}
