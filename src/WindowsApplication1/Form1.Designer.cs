namespace WindowsApplication1
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.insertLineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteLineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.runToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.variablesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.runPanel = new System.Windows.Forms.Panel();
            this.simulationCheckBox = new System.Windows.Forms.CheckBox();
            this.addressLabel = new System.Windows.Forms.Label();
            this.addressTextBox = new System.Windows.Forms.TextBox();
            this.gridScript = new SourceGrid.Grid();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.linesToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.resultToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.menuStrip1.SuspendLayout();
            this.runPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridScript)).BeginInit();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            //
            // menuStrip1
            //
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editToolStripMenuItem,
            this.runToolStripMenuItem,
            this.stopToolStripMenuItem,
            this.variablesToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(784, 24);
            this.menuStrip1.TabIndex = 0;
            //
            // runPanel
            //
            this.runPanel.Controls.Add(this.simulationCheckBox);
            this.runPanel.Controls.Add(this.addressLabel);
            this.runPanel.Controls.Add(this.addressTextBox);
            this.runPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.runPanel.Location = new System.Drawing.Point(0, 24);
            this.runPanel.Name = "runPanel";
            this.runPanel.Size = new System.Drawing.Size(784, 30);
            this.runPanel.TabIndex = 3;
            //
            // simulationCheckBox
            //
            this.simulationCheckBox.AutoSize = true;
            this.simulationCheckBox.Checked = true;
            this.simulationCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.simulationCheckBox.Location = new System.Drawing.Point(8, 5);
            this.simulationCheckBox.Name = "simulationCheckBox";
            this.simulationCheckBox.TabIndex = 0;
            this.simulationCheckBox.Text = "Simulation";
            //
            // addressLabel
            //
            this.addressLabel.AutoSize = true;
            this.addressLabel.Location = new System.Drawing.Point(110, 7);
            this.addressLabel.Name = "addressLabel";
            this.addressLabel.TabIndex = 1;
            this.addressLabel.Text = "Address:";
            //
            // addressTextBox
            //
            this.addressTextBox.Location = new System.Drawing.Point(170, 4);
            this.addressTextBox.Name = "addressTextBox";
            this.addressTextBox.Size = new System.Drawing.Size(60, 23);
            this.addressTextBox.TabIndex = 2;
            //
            // fileToolStripMenuItem
            //
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.saveToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Text = "&File";
            //
            // openToolStripMenuItem
            //
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Text = "&Open...";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            //
            // saveToolStripMenuItem
            //
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Text = "&Save...";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            //
            // editToolStripMenuItem
            //
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.insertLineToolStripMenuItem,
            this.deleteLineToolStripMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Text = "&Edit";
            //
            // insertLineToolStripMenuItem
            //
            this.insertLineToolStripMenuItem.Name = "insertLineToolStripMenuItem";
            this.insertLineToolStripMenuItem.Text = "&Insert line";
            this.insertLineToolStripMenuItem.Click += new System.EventHandler(this.insertLineToolStripMenuItem_Click);
            //
            // deleteLineToolStripMenuItem
            //
            this.deleteLineToolStripMenuItem.Name = "deleteLineToolStripMenuItem";
            this.deleteLineToolStripMenuItem.Text = "&Delete line";
            this.deleteLineToolStripMenuItem.Click += new System.EventHandler(this.deleteLineToolStripMenuItem_Click);
            //
            // runToolStripMenuItem
            //
            this.runToolStripMenuItem.Name = "runToolStripMenuItem";
            this.runToolStripMenuItem.Text = "&Run";
            this.runToolStripMenuItem.Click += new System.EventHandler(this.runToolStripMenuItem_Click);
            //
            // stopToolStripMenuItem
            //
            this.stopToolStripMenuItem.Enabled = false;
            this.stopToolStripMenuItem.Name = "stopToolStripMenuItem";
            this.stopToolStripMenuItem.Text = "S&top";
            this.stopToolStripMenuItem.Click += new System.EventHandler(this.stopToolStripMenuItem_Click);
            //
            // variablesToolStripMenuItem
            //
            this.variablesToolStripMenuItem.Name = "variablesToolStripMenuItem";
            this.variablesToolStripMenuItem.Text = "&Variables";
            this.variablesToolStripMenuItem.Click += new System.EventHandler(this.variablesToolStripMenuItem_Click);
            //
            // gridScript
            //
            this.gridScript.AllowUserToAddRows = false;
            this.gridScript.AllowUserToDeleteRows = false;
            this.gridScript.ColumnHeadersVisible = false;
            this.gridScript.ColumnCount = 8;
            this.gridScript.Columns[0].ReadOnly = true;
            this.gridScript.Columns[0].Width = 50;
            this.gridScript.Columns[1].ReadOnly = true;
            this.gridScript.Columns[1].Width = 50;
            this.gridScript.Columns[2].Width = 140;
            this.gridScript.Columns[3].Width = 220;
            this.gridScript.Columns[4].Width = 80;
            this.gridScript.Columns[5].Width = 80;
            this.gridScript.Columns[6].ReadOnly = true;
            this.gridScript.Columns[6].Width = 80;
            this.gridScript.Columns[7].ReadOnly = true;
            this.gridScript.Columns[7].Width = 70;
            this.gridScript.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridScript.Location = new System.Drawing.Point(0, 54);
            this.gridScript.Name = "gridScript";
            this.gridScript.RowHeadersVisible = false;
            this.gridScript.Size = new System.Drawing.Size(784, 485);
            this.gridScript.TabIndex = 1;
            //
            // statusStrip1
            //
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.linesToolStripStatusLabel,
            this.resultToolStripStatusLabel});
            this.statusStrip1.Location = new System.Drawing.Point(0, 539);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(784, 22);
            this.statusStrip1.TabIndex = 2;
            //
            // linesToolStripStatusLabel
            //
            this.linesToolStripStatusLabel.Name = "linesToolStripStatusLabel";
            this.linesToolStripStatusLabel.Text = "Lines: 0";
            //
            // resultToolStripStatusLabel
            //
            this.resultToolStripStatusLabel.Name = "resultToolStripStatusLabel";
            //
            // Form1
            //
            this.ClientSize = new System.Drawing.Size(784, 561);
            this.Controls.Add(this.gridScript);
            this.Controls.Add(this.runPanel);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Form1";
            this.Text = "TestTio32Dll_cs";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.runPanel.ResumeLayout(false);
            this.runPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridScript)).EndInit();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem insertLineToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem deleteLineToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem runToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem stopToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem variablesToolStripMenuItem;
        private System.Windows.Forms.Panel runPanel;
        internal System.Windows.Forms.CheckBox simulationCheckBox;
        private System.Windows.Forms.Label addressLabel;
        internal System.Windows.Forms.TextBox addressTextBox;
        public SourceGrid.Grid gridScript;
        private System.Windows.Forms.StatusStrip statusStrip1;
        internal System.Windows.Forms.ToolStripStatusLabel linesToolStripStatusLabel;
        internal System.Windows.Forms.ToolStripStatusLabel resultToolStripStatusLabel;
    }
}
