using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GARRETRA;

public class VerifyingForm : Form
{
	private IContainer components = null;

	public ProgressBar progressBar;

	public Label lblVerifing;

	public VerifyingForm()
	{
		InitializeComponent();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		this.progressBar = new System.Windows.Forms.ProgressBar();
		this.lblVerifing = new System.Windows.Forms.Label();
		base.SuspendLayout();
		this.progressBar.Location = new System.Drawing.Point(9, 28);
		this.progressBar.Name = "progressBar";
		this.progressBar.Size = new System.Drawing.Size(224, 10);
		this.progressBar.TabIndex = 47;
		this.lblVerifing.Cursor = System.Windows.Forms.Cursors.Hand;
		this.lblVerifing.ForeColor = System.Drawing.Color.Yellow;
		this.lblVerifing.Location = new System.Drawing.Point(12, 9);
		this.lblVerifing.Name = "lblVerifing";
		this.lblVerifing.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
		this.lblVerifing.Size = new System.Drawing.Size(221, 16);
		this.lblVerifing.TabIndex = 48;
		this.lblVerifing.Text = "در حال بررسی ";
		base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.BackColor = System.Drawing.SystemColors.WindowFrame;
		base.ClientSize = new System.Drawing.Size(246, 49);
		base.ControlBox = false;
		base.Controls.Add(this.lblVerifing);
		base.Controls.Add(this.progressBar);
		base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
		base.MaximizeBox = false;
		base.MinimizeBox = false;
		base.Name = "GalvezoAlert";
		base.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
		this.Text = "GalvezoAlert";
		base.ResumeLayout(false);
	}
}
