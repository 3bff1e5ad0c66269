/*
 * Shows a fixed-size About window made of static labels and one link label. Clicking the link asks
 * the system to open the update web page through Process.Start. Any exception from that launch is
 * written to debug output and not shown to the user.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;

namespace ThrottleStorage
{
	public class About : System.Windows.Forms.Form
	{
		/// <summary>
		/// Designer components are released only when called from Dispose(), not from the
		/// finalizer; the Form base then frees its own resources.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.Link = new System.Windows.Forms.LinkLabel();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// Link
			// 
			this.Link.Location = new System.Drawing.Point(0, 50);
			this.Link.Name = "Link";
			this.Link.Size = new System.Drawing.Size(237, 20);
			this.Link.TabIndex = 11;
			this.Link.Text = "Search for updates";
			this.Link.Click += new System.EventHandler(this.Link_Click);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(0, 131);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(240, 41);
			this.label4.Text = "This app is licensed for personal use or to be included on allowed comercial produ" +
				"cts.";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(0, 70);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(240, 61);
			this.label3.Text = "If you like this app and you believe in freeware, please, consider placing a DONA" +
				"TION at www.updates.example.\nEven 1$ can do the difference";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(140, 28);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 20);
			this.label2.Text = "by Sam Carter";
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 16F, System.Drawing.FontStyle.Bold);
			this.label1.ForeColor = System.Drawing.SystemColors.ActiveBorder;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(237, 70);
			this.label1.Text = "ThrottleStorage 0.1";
			// 
			// About
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.Controls.Add(this.Link);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.MinimizeBox = false;
			this.Name = "About";
			this.Text = "About ThrottleStorage";
			this.ResumeLayout(false);

		}
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.LinkLabel Link;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.ComponentModel.IContainer components = null;
		#endregion

		public About()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		private void Link_Click(object sender, EventArgs e)
		{
			try
			{
				System.Diagnostics.Process.Start("http://www.updates.example", "");
			}
			catch (Exception ex)
			{
				Debug.WriteLine(""+ex, "Exception");
			}
		}
	}
}
