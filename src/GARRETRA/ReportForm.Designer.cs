using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GARRETRA
{
    /// <summary>
    /// پنجره گزارش تایید امضاء
    /// </summary>
    public class ReportForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        public RichTextBox rtbReport;
        private Button btnPrint;
        private Button btnExit;
        private PrintDialog printDialog1;
        private System.Drawing.Printing.PrintDocument printDocument1;
        private PrintPreviewDialog printPreviewDialog1;
        private int printLine;

        public ReportForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// close
        /// </summary>
        /// <param name="e"></param>
        /// <param name="o"></param>
        private void btnClose_Click(object e, EventArgs o)
        {
            Close();
        }

        /// <summary>
        /// print
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPrint_Click(object sender, EventArgs e)
        {
            if (printDialog1.ShowDialog() == DialogResult.OK)
            {
                printLine = 0;
                printDocument1.Print();
            }
        }

        /// <summary>
        /// Print Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void printDocument1_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            int count = 0, index = 0;
            var topMargin = e.MarginBounds.Top;

            var lines = rtbReport.Text.Split(new char[2] { '\r', '\n' });

            foreach (var line in lines)
            {
                rtbReport.Select(count, line.Length);
                count = count + line.Length + 1;
                if (index++ < printLine)
                    continue;
                if (topMargin > e.MarginBounds.Top && topMargin + rtbReport.SelectionFont.Height > e.MarginBounds.Bottom)
                {
                    printLine = index - 1;
                    e.HasMorePages = true;
                    return;
                }
                int X;
                StringFormat strFormat;
                if (rtbReport.SelectionAlignment == HorizontalAlignment.Left)
                {
                    strFormat = new StringFormat();
                    X = e.MarginBounds.Left;
                }
                else if (rtbReport.SelectionAlignment == HorizontalAlignment.Center)
                {
                    strFormat = new StringFormat { Alignment = StringAlignment.Center };
                    X = e.MarginBounds.Left + e.MarginBounds.Width / 2;
                }
                else
                {
                    strFormat = new StringFormat(StringFormatFlags.DirectionRightToLeft);
                    X = e.MarginBounds.Right;
                }

                e.Graphics.DrawString(line, rtbReport.SelectionFont, new SolidBrush(rtbReport.SelectionColor), X, topMargin, strFormat);
                topMargin += rtbReport.SelectionFont.Height;
            }

            printLine = 0;
            e.HasMorePages = false;
        }
        /// <summary>
        /// dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// layout
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ReportForm));
            this.rtbReport = new RichTextBox();
            this.btnPrint = new Button();
            this.btnExit = new Button();
            this.printDialog1 = new PrintDialog();
            this.printDocument1 = new System.Drawing.Printing.PrintDocument();
            this.printPreviewDialog1 = new PrintPreviewDialog();
            this.SuspendLayout();
            // 
            // rtbReport
            // 

            this.rtbReport.Location = new Point(1, 1);
            this.rtbReport.Name = "rtbReport";
            this.rtbReport.ReadOnly = true;
            this.rtbReport.Size = new Size(787, 489);
            this.rtbReport.TabIndex = 0;
            this.rtbReport.Text = "";
            // 
            // btnPrint
            // 
            this.btnPrint.Location = new Point(702, 496);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new Size(75, 23);
            this.btnPrint.TabIndex = 1;
            this.btnPrint.Text = "چاپ";
            this.btnPrint.UseVisualStyleBackColor = true;
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // btnExit
            // 

            this.btnExit.Location = new Point(621, 496);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new Size(75, 23);
            this.btnExit.TabIndex = 2;
            this.btnExit.Text = "خروج";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // printDialog1
            // 
            this.printDialog1.Document = this.printDocument1;
            this.printDialog1.UseEXDialog = true;
            // 
            // printDocument1
            // 
            this.printDocument1.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument1_PrintPage);
            // 
            // printPreviewDialog1
            // 
            this.printPreviewDialog1.AutoScrollMargin = new Size(0, 0);
            this.printPreviewDialog1.AutoScrollMinSize = new Size(0, 0);
            this.printPreviewDialog1.ClientSize = new System.Drawing.Size(400, 300);
            this.printPreviewDialog1.Document = this.printDocument1;
            this.printPreviewDialog1.Enabled = true;
            this.printPreviewDialog1.Icon = ((System.Drawing.Icon)(resources.GetObject("printPreviewDialog1.Icon")));
            this.printPreviewDialog1.Name = "printPreviewDialog1";
            this.printPreviewDialog1.Visible = false;
            // 
            // ReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(789, 527);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnPrint);
            this.Controls.Add(this.rtbReport);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReportForm";
            this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.ShowIcon = false;
            this.Text = "گزارش تایید امضاء";
            this.ResumeLayout(false);

        }
    }
}
