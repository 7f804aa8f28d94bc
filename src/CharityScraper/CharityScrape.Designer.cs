namespace CharityScraper
{
	partial class CharityScrape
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
			this.browserComboBox = new System.Windows.Forms.ComboBox();
			this.addressTextBox = new System.Windows.Forms.TextBox();
			this.scrapeButton = new System.Windows.Forms.Button();
			this.charitiesListBox = new System.Windows.Forms.ListBox();
			this.logListBox = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// browserComboBox
			// 
			this.browserComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.browserComboBox.FormattingEnabled = true;
			this.browserComboBox.Items.AddRange(new object[] {
            "Internet Explorer",
            "Chrome",
            "Firefox",
            "Safari",
            "PhantomJS"});
			this.browserComboBox.Location = new System.Drawing.Point(12, 12);
			this.browserComboBox.Name = "browserComboBox";
			this.browserComboBox.Size = new System.Drawing.Size(121, 21);
			this.browserComboBox.TabIndex = 0;
			// 
			// addressTextBox
			// 
			this.addressTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.addressTextBox.Location = new System.Drawing.Point(139, 12);
			this.addressTextBox.Name = "addressTextBox";
			this.addressTextBox.Size = new System.Drawing.Size(352, 20);
			this.addressTextBox.TabIndex = 1;
			// 
			// scrapeButton
			// 
			this.scrapeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.scrapeButton.Location = new System.Drawing.Point(497, 10);
			this.scrapeButton.Name = "scrapeButton";
			this.scrapeButton.Size = new System.Drawing.Size(75, 23);
			this.scrapeButton.TabIndex = 2;
			this.scrapeButton.Text = "Scrape";
			this.scrapeButton.UseVisualStyleBackColor = true;
			this.scrapeButton.Click += new System.EventHandler(this.scrapeButton_Click);
			// 
			// charitiesListBox
			// 
			this.charitiesListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.charitiesListBox.FormattingEnabled = true;
			this.charitiesListBox.Location = new System.Drawing.Point(12, 39);
			this.charitiesListBox.Name = "charitiesListBox";
			this.charitiesListBox.Size = new System.Drawing.Size(560, 212);
			this.charitiesListBox.TabIndex = 3;
			// 
			// logListBox
			// 
			this.logListBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.logListBox.FormattingEnabled = true;
			this.logListBox.Location = new System.Drawing.Point(12, 257);
			this.logListBox.Name = "logListBox";
			this.logListBox.Size = new System.Drawing.Size(560, 95);
			this.logListBox.TabIndex = 4;
			// 
			// CharityScrape
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(584, 361);
			this.Controls.Add(this.logListBox);
			this.Controls.Add(this.charitiesListBox);
			this.Controls.Add(this.scrapeButton);
			this.Controls.Add(this.addressTextBox);
			this.Controls.Add(this.browserComboBox);
			this.Name = "CharityScrape";
			this.Text = "CharityScraper";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CharityScrape_FormClosed);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.ComboBox browserComboBox;
		private System.Windows.Forms.TextBox addressTextBox;
		private System.Windows.Forms.Button scrapeButton;
		private System.Windows.Forms.ListBox charitiesListBox;
		private System.Windows.Forms.ListBox logListBox;
	}
}
