/*
 * Startup form that, once shown, runs a work object's StartWork on a new thread with the info
 * label.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace EUSStart
{
	/// <summary>
	/// 自更新窗口：显示更新进度，显示后在后台线程中执行自更新
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblInfo;

		public Form1()
		{
			InitializeComponent();
		}

		[STAThread]
		static void Main()
		{
			Application.Run(new Form1());
		}

		/// <summary>
		/// 结束应用程序
		/// </summary>
		public static void app_exit()
		{
			// Environment.Exit ends the process at once, including foreground threads such as the
			// one started when shown.
			Environment.Exit(0);
		}

		private void Form1_Shown(object sender, System.EventArgs e)
		{
			Thread t = new Thread(new ThreadStart(new work(lblInfo).StartWork));
			t.Start();
		}

		private void InitializeComponent()
		{
			this.lblInfo = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblInfo
			// 
			this.lblInfo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// Form1
			// 
			this.ClientSize = new System.Drawing.Size(420, 80);
			this.Controls.Add(this.lblInfo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Form1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "EUS自更新";
			this.Shown += new System.EventHandler(this.Form1_Shown);
			this.ResumeLayout(false);
		}
	}
}
