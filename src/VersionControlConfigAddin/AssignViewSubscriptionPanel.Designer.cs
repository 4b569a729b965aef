namespace VersionControlConfigAddin
{
    partial class AssignViewSubscriptionPanel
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.UnsubscribeViewFromTeamButton = new Infragistics.Win.Misc.UltraButton();
            this.SubscribeViewToTeamButton = new Infragistics.Win.Misc.UltraButton();
            this.ViewsFilterComboBox = new System.Windows.Forms.ComboBox();
            this.UnsubscribedViewsListBox = new System.Windows.Forms.ListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.SubscribedViewsListBox = new System.Windows.Forms.ListBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.UnsubscribeViewFromTeamButton);
            this.groupBox1.Controls.Add(this.SubscribeViewToTeamButton);
            this.groupBox1.Controls.Add(this.ViewsFilterComboBox);
            this.groupBox1.Controls.Add(this.UnsubscribedViewsListBox);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.SubscribedViewsListBox);
            this.groupBox1.Location = new System.Drawing.Point(2, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(493, 476);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Team-View Subscriptions";
            // 
            // UnsubscribeViewFromTeamButton
            // 
            this.UnsubscribeViewFromTeamButton.Location = new System.Drawing.Point(223, 248);
            this.UnsubscribeViewFromTeamButton.Name = "UnsubscribeViewFromTeamButton";
            this.UnsubscribeViewFromTeamButton.Size = new System.Drawing.Size(45, 23);
            this.UnsubscribeViewFromTeamButton.TabIndex = 7;
            this.UnsubscribeViewFromTeamButton.Text = ">";
            this.UnsubscribeViewFromTeamButton.Click += new System.EventHandler(this.UnsubscribeViewFromTeam_Click);
            // 
            // SubscribeViewToTeamButton
            // 
            this.SubscribeViewToTeamButton.Location = new System.Drawing.Point(223, 209);
            this.SubscribeViewToTeamButton.Name = "SubscribeViewToTeamButton";
            this.SubscribeViewToTeamButton.Size = new System.Drawing.Size(45, 23);
            this.SubscribeViewToTeamButton.TabIndex = 5;
            this.SubscribeViewToTeamButton.Text = "<";
            this.SubscribeViewToTeamButton.Click += new System.EventHandler(this.SubscribeViewToTeamButton_Click);
            // 
            // ViewsFilterComboBox
            // 
            this.ViewsFilterComboBox.FormattingEnabled = true;
            this.ViewsFilterComboBox.Location = new System.Drawing.Point(280, 45);
            this.ViewsFilterComboBox.Name = "ViewsFilterComboBox";
            this.ViewsFilterComboBox.Size = new System.Drawing.Size(205, 21);
            this.ViewsFilterComboBox.TabIndex = 4;
            this.ViewsFilterComboBox.Text = "Views Filter";
            // 
            // UnsubscribedViewsListBox
            // 
            this.UnsubscribedViewsListBox.FormattingEnabled = true;
            this.UnsubscribedViewsListBox.Location = new System.Drawing.Point(280, 73);
            this.UnsubscribedViewsListBox.Name = "UnsubscribedViewsListBox";
            this.UnsubscribedViewsListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.UnsubscribedViewsListBox.Size = new System.Drawing.Size(205, 394);
            this.UnsubscribedViewsListBox.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(280, 21);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(74, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Project Views:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(94, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Subscribed Views:";
            // 
            // SubscribedViewsListBox
            // 
            this.SubscribedViewsListBox.FormattingEnabled = true;
            this.SubscribedViewsListBox.Location = new System.Drawing.Point(7, 48);
            this.SubscribedViewsListBox.Name = "SubscribedViewsListBox";
            this.SubscribedViewsListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.SubscribedViewsListBox.Size = new System.Drawing.Size(205, 420);
            this.SubscribedViewsListBox.TabIndex = 0;
            // 
            // AssignViewSubscriptionPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "AssignViewSubscriptionPanel";
            this.Size = new System.Drawing.Size(500, 487);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox ViewsFilterComboBox;
        private System.Windows.Forms.ListBox UnsubscribedViewsListBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListBox SubscribedViewsListBox;
        private Infragistics.Win.Misc.UltraButton UnsubscribeViewFromTeamButton;
        private Infragistics.Win.Misc.UltraButton SubscribeViewToTeamButton;
    }
}
