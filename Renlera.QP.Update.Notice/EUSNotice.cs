/*
 * Shows a read-only dialog that lists notice files in the order given, each as its file name
 * followed by its text and a blank line. The files are all read in the constructor, so a missing
 * or unreadable file makes construction throw before the form is shown.
 */
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Renlera.QP.Update.Notice
{
	/// <summary>
	/// 显示通知的窗口：按给定的顺序（由旧到新）显示每个通知文件的文件名和内容
	/// </summary>
	public class EUSNotice : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtNotice;
		private System.Windows.Forms.Button btnClose;

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="noticeFiles">通知文件的完整路径，已按时间由旧到新排序</param>
		public EUSNotice(ArrayList noticeFiles)
		{
			InitializeComponent();

			StringBuilder text = new StringBuilder();
			foreach (string file in noticeFiles)
			{
				text.Append(Path.GetFileName(file) + "\r\n");
				//通知文件没有BOM时按gb2312读取
				using (StreamReader reader = new StreamReader(file, Encoding.GetEncoding("gb2312"), true))
					text.Append(reader.ReadToEnd() + "\r\n\r\n");
			}
			txtNotice.Text = text.ToString();
		}

		/// <summary>
		/// Also runs when Esc is pressed, because btnClose is the form's CancelButton.
		/// </summary>
		private void btnClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void InitializeComponent()
		{
			this.txtNotice = new System.Windows.Forms.TextBox();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// txtNotice
			// 
			this.txtNotice.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtNotice.Multiline = true;
			this.txtNotice.Name = "txtNotice";
			this.txtNotice.ReadOnly = true;
			this.txtNotice.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			// 
			// btnClose
			// 
			this.btnClose.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(520, 28);
			this.btnClose.Text = "关闭";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// EUSNotice
			// 
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(520, 400);
			this.Controls.Add(this.txtNotice);
			this.Controls.Add(this.btnClose);
			this.Name = "EUSNotice";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "通知";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
