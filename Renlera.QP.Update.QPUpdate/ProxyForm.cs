/*
 * A modal dialog that picks between the IE proxy, a custom proxy given as address and port, or no
 * proxy. The caller fills it through the write-only set properties and reads the choice back with
 * GetCurrentProxyType and GetCurrentProxyAddress. Each time the form is shown it records the radio
 * and text state, and Cancel writes that record back, so a cancelled edit leaves the values from
 * the last accepted showing. The address and port boxes are enabled only while the custom option
 * is checked.
 */
using System;
using System.Windows.Forms;

using Renlera.QP.Update.UpdateCommon;

namespace Renlera.QP.Update.QPUpdate
{
	/// <summary>
	/// 代理设置窗口：使用IE代理、使用自定义代理（地址和端口）或不使用代理
	/// </summary>
	public class ProxyForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton rdoIEProxy;
		private System.Windows.Forms.RadioButton rdoCustomProxy;
		private System.Windows.Forms.RadioButton rdoNoProxy;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtProxyAddress;
		private System.Windows.Forms.TextBox txtProxyPort;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		//打开窗口时的设置，取消时恢复
		private bool oldIEProxy;
		private bool oldCustomProxy;
		private string oldProxyAddress;
		private string oldProxyPort;

		public ProxyForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// 取得当前选择的代理类型
		/// </summary>
		public string GetCurrentProxyType()
		{
			if (rdoIEProxy.Checked)
				return UpdateDefinition.IEProxyType;
			if (rdoCustomProxy.Checked)
				return UpdateDefinition.CustomProxyType;
			// The no-proxy option, or no option checked at all, falls through to UnkownProxyType,
			// because there is no separate value for "no proxy".
			return UpdateDefinition.UnkownProxyType;
		}

		/// <summary>
		/// 取得当前的代理地址：自定义代理为http://地址:端口，IE代理为系统默认代理，返回空
		/// </summary>
		public string GetCurrentProxyAddress()
		{
			if (rdoCustomProxy.Checked)
				return "http://" + txtProxyAddress.Text.Trim() + ":" + txtProxyPort.Text.Trim();
			return "";
		}

		public bool setIEProxyStatus
		{
			set
			{
				rdoIEProxy.Checked = value;
				// No-proxy is recomputed, not set directly, so it is checked exactly when neither
				// the IE nor the custom option is checked.
				rdoNoProxy.Checked = !rdoIEProxy.Checked && !rdoCustomProxy.Checked;
			}
		}

		public bool setCustomProxyStatus
		{
			set
			{
				rdoCustomProxy.Checked = value;
				rdoNoProxy.Checked = !rdoIEProxy.Checked && !rdoCustomProxy.Checked;
			}
		}

		public string setProxyIP
		{
			set { txtProxyAddress.Text = value; }
		}

		public string setProxyPort
		{
			set { txtProxyPort.Text = value; }
		}

		public bool setProxyAddressEnable
		{
			set { txtProxyAddress.Enabled = value; }
		}

		public bool setProxyPortEnable
		{
			set { txtProxyPort.Enabled = value; }
		}

		private void ProxyForm_VisibleChanged(object sender, System.EventArgs e)
		{
			// VisibleChanged also fires on hide, and recording then would overwrite the state
			// saved at show time.
			if (!this.Visible) return;
			oldIEProxy = rdoIEProxy.Checked;
			oldCustomProxy = rdoCustomProxy.Checked;
			oldProxyAddress = txtProxyAddress.Text;
			oldProxyPort = txtProxyPort.Text;
		}

		//选择自定义代理时才能输入地址和端口
		private void rdoProxy_CheckedChanged(object sender, System.EventArgs e)
		{
			txtProxyAddress.Enabled = rdoCustomProxy.Checked;
			txtProxyPort.Enabled = rdoCustomProxy.Checked;
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// IE is restored before custom, and each setter recomputes no-proxy, so the final
			// radio state matches the saved pair.
			setIEProxyStatus = oldIEProxy;
			setCustomProxyStatus = oldCustomProxy;
			setProxyIP = oldProxyAddress;
			setProxyPort = oldProxyPort;
		}

		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.rdoIEProxy = new System.Windows.Forms.RadioButton();
			this.rdoCustomProxy = new System.Windows.Forms.RadioButton();
			this.rdoNoProxy = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.txtProxyAddress = new System.Windows.Forms.TextBox();
			this.txtProxyPort = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.rdoIEProxy);
			this.groupBox1.Controls.Add(this.rdoCustomProxy);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.txtProxyAddress);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.txtProxyPort);
			this.groupBox1.Controls.Add(this.rdoNoProxy);
			this.groupBox1.Location = new System.Drawing.Point(12, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(360, 150);
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "代理设置";
			// 
			// rdoIEProxy
			// 
			this.rdoIEProxy.Location = new System.Drawing.Point(16, 24);
			this.rdoIEProxy.Name = "rdoIEProxy";
			this.rdoIEProxy.Size = new System.Drawing.Size(300, 20);
			this.rdoIEProxy.Text = "使用IE代理";
			this.rdoIEProxy.CheckedChanged += new System.EventHandler(this.rdoProxy_CheckedChanged);
			// 
			// rdoCustomProxy
			// 
			this.rdoCustomProxy.Location = new System.Drawing.Point(16, 50);
			this.rdoCustomProxy.Name = "rdoCustomProxy";
			this.rdoCustomProxy.Size = new System.Drawing.Size(300, 20);
			this.rdoCustomProxy.Text = "使用自定义代理";
			this.rdoCustomProxy.CheckedChanged += new System.EventHandler(this.rdoProxy_CheckedChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(36, 80);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(40, 20);
			this.label1.Text = "地址：";
			// 
			// txtProxyAddress
			// 
			this.txtProxyAddress.Enabled = false;
			this.txtProxyAddress.Location = new System.Drawing.Point(80, 78);
			this.txtProxyAddress.Name = "txtProxyAddress";
			this.txtProxyAddress.Size = new System.Drawing.Size(140, 21);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(232, 80);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(40, 20);
			this.label2.Text = "端口：";
			// 
			// txtProxyPort
			// 
			this.txtProxyPort.Enabled = false;
			this.txtProxyPort.Location = new System.Drawing.Point(276, 78);
			this.txtProxyPort.Name = "txtProxyPort";
			this.txtProxyPort.Size = new System.Drawing.Size(60, 21);
			// 
			// rdoNoProxy
			// 
			this.rdoNoProxy.Checked = true;
			this.rdoNoProxy.Location = new System.Drawing.Point(16, 112);
			this.rdoNoProxy.Name = "rdoNoProxy";
			this.rdoNoProxy.Size = new System.Drawing.Size(300, 20);
			this.rdoNoProxy.TabStop = true;
			this.rdoNoProxy.Text = "不使用代理";
			this.rdoNoProxy.CheckedChanged += new System.EventHandler(this.rdoProxy_CheckedChanged);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(204, 172);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 24);
			this.btnOK.Text = "确定";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(292, 172);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 24);
			this.btnCancel.Text = "取消";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// ProxyForm
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(384, 208);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProxyForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "代理设置";
			this.VisibleChanged += new System.EventHandler(this.ProxyForm_VisibleChanged);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
