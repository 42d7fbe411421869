namespace backup_database
{
    partial class frmDataDb
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lvwDbList = new System.Windows.Forms.ListView();
            this.DisplayName = new System.Windows.Forms.ColumnHeader();
            this.Desctiption = new System.Windows.Forms.ColumnHeader();
            this.DBName = new System.Windows.Forms.ColumnHeader();
            this.DBType = new System.Windows.Forms.ColumnHeader();
            this.DBLocation = new System.Windows.Forms.ColumnHeader();
            this.lblInfo = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lvwDbList
            // 
            this.lvwDbList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvwDbList.CheckBoxes = true;
            this.lvwDbList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.DisplayName,
            this.Desctiption,
            this.DBName,
            this.DBType,
            this.DBLocation});
            this.lvwDbList.FullRowSelect = true;
            this.lvwDbList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvwDbList.HideSelection = false;
            this.lvwDbList.Location = new System.Drawing.Point(12, 29);
            this.lvwDbList.Name = "lvwDbList";
            this.lvwDbList.Size = new System.Drawing.Size(486, 284);
            this.lvwDbList.TabIndex = 0;
            this.lvwDbList.UseCompatibleStateImageBehavior = false;
            this.lvwDbList.View = System.Windows.Forms.View.Details;
            // 
            // DisplayName
            // 
            this.DisplayName.Text = "Display Name";
            this.DisplayName.Width = 100;
            // 
            // Desctiption
            // 
            this.Desctiption.Text = "Description";
            this.Desctiption.Width = 150;
            // 
            // DBName
            // 
            this.DBName.Text = "DB Name";
            // 
            // DBType
            // 
            this.DBType.Text = "DB Type";
            this.DBType.Width = 75;
            // 
            // DBLocation
            // 
            this.DBLocation.Text = "Location";
            this.DBLocation.Width = 75;
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.Location = new System.Drawing.Point(12, 13);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(223, 13);
            this.lblInfo.TabIndex = 1;
            this.lblInfo.Text = "Select the Data DBs that you wish to backup:";
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(342, 319);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "&OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(423, 319);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // frmDataDb
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(510, 354);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.lvwDbList);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDataDb";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Data DBs";
            this.Load += new System.EventHandler(this.frmDataDb_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.ListView lvwDbList;
        private System.Windows.Forms.ColumnHeader DisplayName;
        private System.Windows.Forms.ColumnHeader Desctiption;
        private System.Windows.Forms.ColumnHeader DBName;
        private System.Windows.Forms.ColumnHeader DBType;
        private System.Windows.Forms.ColumnHeader DBLocation;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
    }
}
