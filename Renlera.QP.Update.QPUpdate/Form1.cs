/*
 * Runs a multi-tab update wizard and decides when its window may close. The constructor reads the
 * command-line arguments to build the update configuration and set the download-all check box. It
 * fills both system combo boxes and opens either tab index 6, when no system is configured, or tab
 * index 1 with the last-updated system preselected. Closing goes through OnFormClosing, which
 * cancels the close and calls the current tab's quit or completion handler. The close goes ahead
 * only when that handler sets exitFlag, when tab 5's completion path runs, or when the tab has no
 * check (index 6 and above). The two flags startState and exitFlag carry this state between the
 * constructor, the handlers and OnFormClosing.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Data;

using Renlera.QP.Update.EUSOperation;
using Renlera.QP.Update.UpdateCommon;


namespace Renlera.QP.Update.QPUpdate
{
	public partial class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.TabPage tabPage4;
		private System.Windows.Forms.TabPage tabPage5;
		private System.Windows.Forms.TabPage tabPage6;
		private System.Windows.Forms.Label lblIntroduce;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label lblIntroduce1;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Button button4;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Button btnSetting;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.CheckBox ckbClearFlag;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txtBackupPath;
		private System.Windows.Forms.Button button5;
		private System.Windows.Forms.TextBox txtWebURL;
		private System.Windows.Forms.FolderBrowserDialog folderbrowse;
		private System.Windows.Forms.TextBox txtTmpPath;
		private System.Windows.Forms.TextBox txtUpdatePath;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button btnSetQuit;
		private System.Windows.Forms.Button btnSetNext;
		private System.Windows.Forms.RichTextBox lblMajorSysReadMe;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.PictureBox pictureBox4;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Button btnChooseBack;
		private System.Windows.Forms.Button btnChooseQuit;
		private System.Windows.Forms.Button btnChooseNext;
		private System.Windows.Forms.ComboBox cmbChooseMajorSys;
		private System.Windows.Forms.ComboBox cmbSetMajorSys;
		private System.Windows.Forms.PictureBox picForMajorSys;
		private System.Windows.Forms.ToolTip toolTipIntroduce;
		private System.Windows.Forms.Button btnViewNotice;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.Button btnStopCheck;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.PictureBox pictureBox5;
		private System.Windows.Forms.Button btnStartCheck;
		private System.Windows.Forms.CheckBox ckbAllDownLoad;
		private System.Windows.Forms.PictureBox pictureBox6;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.Label label23;
		private System.Windows.Forms.Label label22;
		private System.Windows.Forms.ListBox lstboxInfoCheckVersion;
		private System.Windows.Forms.ListView ltvFilesCheckVersion;
		private System.Windows.Forms.Button btnCheckQuit;
		private System.Windows.Forms.Button btnCheckNext;
		private System.Windows.Forms.Button btnCheckFront;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.PictureBox pictureBox7;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.PictureBox pictureBox8;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private System.Windows.Forms.ColumnHeader columnHeader7;
		private System.Windows.Forms.ColumnHeader columnHeader8;
		private System.Windows.Forms.Label label28;
		private System.Windows.Forms.Label label29;
		private System.Windows.Forms.Label label30;
		private System.Windows.Forms.Label label31;
		private System.Windows.Forms.Label label25;
		private System.Windows.Forms.Button btnDownLoadStart;
		private System.Windows.Forms.Button btnDownLoadQuit;
		private System.Windows.Forms.Button btnDownLoadNext;
		private System.Windows.Forms.Button btnDownloadFront;
		private System.Windows.Forms.Button btnDownLoadStop;
		private System.Windows.Forms.ListBox lstBoxInfoDownLoad;
		private System.Windows.Forms.ListView lsvFilesDownLoadFileList;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ProgressBar proBarDownloadForAll;
		private System.Windows.Forms.Label lblProgressInfoDownLoad;
		private System.Windows.Forms.ProgressBar proBarDownLoad;
		private System.Windows.Forms.ColumnHeader columnHeader9;
		private System.Windows.Forms.ColumnHeader columnHeader10;
		private System.Windows.Forms.ColumnHeader columnHeader17;
		private System.Windows.Forms.Label label24;
		private System.Windows.Forms.PictureBox pictureBox9;
		private System.Windows.Forms.ColumnHeader columnHeader11;
		private System.Windows.Forms.ColumnHeader columnHeader12;
		private System.Windows.Forms.PictureBox pictureBox10;
		private System.Windows.Forms.Label label26;
		private System.Windows.Forms.Label label27;
		private System.Windows.Forms.Label label32;
		private System.Windows.Forms.Label label33;
		private System.Windows.Forms.Label label34;
		private System.Windows.Forms.ListBox lstBoxInfoBackup;
		private System.Windows.Forms.ListView lsvFilesBackupList;
		private System.Windows.Forms.Button btnBackupStart;
		private System.Windows.Forms.Button btnBackupStop;
		private System.Windows.Forms.Button btnBackupQuit;
		private System.Windows.Forms.Button btnBackupNext;
		private System.Windows.Forms.Button btnBackupFront;
		private System.Windows.Forms.ProgressBar proBarBackup;
		private System.Windows.Forms.Label lblProgressBarInfoBackup;
		private System.Windows.Forms.Label label40;
		private System.Windows.Forms.ProgressBar proBarBackupForAll;
		private System.Windows.Forms.ColumnHeader columnHeader13;
		private System.Windows.Forms.Label label35;
		private System.Windows.Forms.ColumnHeader columnHeader14;
		private System.Windows.Forms.PictureBox pictureBox11;
		private System.Windows.Forms.PictureBox pictureBox12;
		private System.Windows.Forms.Label label36;
		private System.Windows.Forms.ColumnHeader columnHeader15;
		private System.Windows.Forms.ListView lsvUpdateFileList;
		private System.Windows.Forms.ColumnHeader columnHeader16;
		private System.Windows.Forms.Label label37;
		private System.Windows.Forms.Label label38;
		private System.Windows.Forms.Label label39;
		private System.Windows.Forms.ListBox lstBoxInfoUpdate;
		private System.Windows.Forms.Button btnUpdateStop;
		private System.Windows.Forms.Button btnUpdateQuit;
		private System.Windows.Forms.Button btnUpdateComplete;
		private System.Windows.Forms.Button btnUpdateStart;
		private System.Windows.Forms.Label lblProgressInfoUpdate;
		private System.Windows.Forms.ProgressBar proBarUpdate;
		private System.Windows.Forms.Label label41;
		private System.Windows.Forms.ProgressBar proBarUpdateForAll;
		private System.Windows.Forms.ColumnHeader columnHeader18;
		private System.Windows.Forms.ColumnHeader columnHeader19;
		private System.Windows.Forms.ColumnHeader columnHeader20;
		private System.Windows.Forms.Button btnSetProxy;
		private System.Windows.Forms.TabPage tabPage7;
		private System.Windows.Forms.Label label42;
		private System.Windows.Forms.Label label43;
		private System.Windows.Forms.Button button8;
		private System.Windows.Forms.Button button9;
		private System.Windows.Forms.PictureBox pictureBox13;
		private System.Windows.Forms.Button button10;
		private System.Windows.Forms.Button btnChooseProductInfo;
		private System.Windows.Forms.Button btnSaveProductInfo;
		private System.Windows.Forms.TextBox txtSystemInfoPath;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.Label label44;
		private System.Windows.Forms.TextBox txtProductInstallPath;
		private System.Windows.Forms.Label label45;
		private System.Windows.Forms.Button button6;
        private PictureBox pictureBox14;
        private Label label46;
        private RichTextBox lblProductImportIntroduce;

		/// <summary>
		/// Becomes true in the constructor only when the configuration has no system, at the same
		/// point the wizard is sent to tab index 6.
		/// </summary>
		private bool hasSetting = false;
		private bool settingChanged = false;
		/// <summary>
		/// Filled through the out parameter of LoadMajorSysName. Because RefreshComboxFromConfig
		/// calls it twice, this field holds the array from the second call, made for
		/// cmbSetMajorSys.
		/// </summary>
		private MajorSysInfo[] majorSysInfo = null;
		private string errMessage = string.Empty;
		private int indexOfChoosedProductToSet = 0;
		private bool abandonChangeFlag = true;
		private DataTable leftDownLoadFileList = null;
		private DataTable leftBackupFileList = null;
		private DataTable leftUpdateFileList = null;
		private DataTable downLoadFileList = null;
		private DataTable backupFileList = null;
		private DataTable updateFileList = null;
		private string eusConfigPath = string.Empty;
		private CheckVersionContinue checker = null;
		private DownLoadFilesManager downloader = null;
		private BackupFilesManager backuper = null;
		private UpdateFilesManager updater = null;
		/// <summary>
		/// Created together with the form, so a single ProxyForm instance lasts for the form's
		/// whole lifetime.
		/// </summary>
		private ProxyForm pf = new ProxyForm();
		private bool startState = false;
		/// <summary>
		/// OnFormClosing reads this after each quit handler returns, and treats true as that
		/// handler's consent to exit. Once it is true, later closes skip the page checks entirely.
		/// </summary>
		private bool exitFlag = false;

		/// <summary> 
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components;

		public Form1(string[] args)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();		

			AddIntruduceToControl();

            // Argument shapes: none gives the default configuration item (null) and leaves the
            // check box unchanged. One argument, such as {"true"}, keeps the default item and
            // checks ckbAllDownLoad. Two or more, such as {"x", "false"}, passes args[0] as the
            // configuration item and unchecks the box; any further arguments are ignored.
            if (args.Length == 0)
                UpdateConfigManager.CreateUpdateCofigItem(null);
            else if (args.Length == 1)
            {
                UpdateConfigManager.CreateUpdateCofigItem(null);
                // Convert.ToBoolean accepts only "True" or "False" in any letter case, with
                // surrounding spaces allowed. Any other text throws FormatException here, before
                // startState is set.
                ckbAllDownLoad.Checked = Convert.ToBoolean(args[0]);
            }
            else
            {
                UpdateConfigManager.CreateUpdateCofigItem(args[0]);
                ckbAllDownLoad.Checked = Convert.ToBoolean(args[1]);
            }

            // The combo boxes are filled only when a system is configured, so on the no-system
            // path both stay as the designer left them.
            if (UpdateDefinition.config.EuscInfo.System != null)
                RefreshComboxFromConfig();

			if (UpdateDefinition.config.EuscInfo.System==null)
			{
				// With nothing configured, the wizard skips the normal steps and opens the tab at
				// index 6. OnFormClosing has no branch for that index, so this tab can close
				// without any prompt.
				tabControl1.SelectedIndex = 6;
				this.hasSetting = true;
			}
			else
			{
				// A configured system starts the wizard at tab index 1, the page handled by
				// btnChooseQuit_Click when closing.
				tabControl1.SelectedIndex = 1;//从配置文件中读取其他配置信息
				string lastUpdateSysName = UpdateDefinition.config.EuscInfo.LastUpdateSystem.SystemName;
				// A null or empty last-updated name resets the stored index to 0 and selects the
				// first combo entry. Otherwise the stored CurrentSystemIndex is applied directly.
				// In both cases the index must lie within the combo's items, or setting
				// SelectedIndex throws ArgumentOutOfRangeException.
				if (lastUpdateSysName == null || lastUpdateSysName.Length == 0)
				{
					UpdateDefinition.config.CurrentSystemIndex = 0;
					cmbChooseMajorSys.SelectedIndex = 0;
				}
				else
					cmbChooseMajorSys.SelectedIndex = UpdateDefinition.config.CurrentSystemIndex;
			}

            // Set last so that OnFormClosing applies the close checks only to a fully built form.
            startState = true;
		}

		/// <summary>
		/// Loads the configured system names into both combo boxes through one shared helper, with
		/// cmbChooseMajorSys first and cmbSetMajorSys second.
		/// </summary>
		private void RefreshComboxFromConfig()
		{
            UpdateCommomMethod.LoadMajorSysName(out this.majorSysInfo, this.cmbChooseMajorSys);
            UpdateCommomMethod.LoadMajorSysName(out this.majorSysInfo, this.cmbSetMajorSys);
		}

        /// <summary>
        /// Closing the form runs through here, so each wizard page first gets the chance to confirm
        /// or refuse the exit through its own quit handler. Returning early leaves the close
        /// cancelled, so the window stays open; this is how a close in the middle of a step is
        /// blocked.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The base call raises the FormClosing event first. Any e.Cancel value its subscribers
            // set is then overwritten by the assignments below.
            base.OnFormClosing(e);
            // startState is set only at the end of the constructor, so a failure during
            // construction still closes normally. Once exitFlag is set, later calls skip the
            // checks and close at once.
            if (!exitFlag && startState)
            {
                e.Cancel = true;
                if (tabControl1.SelectedIndex == 0)
                {
                    // The page quit handlers are called directly here, with null for both the
                    // sender and the event args. Each branch then relies only on the exitFlag the
                    // handler leaves behind.
                    btnSetQuit_Click(null, null);
                    if (!exitFlag)
                        return;
                }
                else if (tabControl1.SelectedIndex == 1)
                {
                    btnChooseQuit_Click(null, null);
                    if (!exitFlag)
                        return;
                }
                else if (tabControl1.SelectedIndex == 2)
                {
                    btnCheckQuit_Click(null, null);
                    if (!exitFlag)
                        return;
                }
                else if (tabControl1.SelectedIndex == 3)
                {
                    // On the download page, a disabled Quit button alone decides that closing is
                    // refused. The user is told to press Stop first, and the handler is not
                    // called.
                    if (!btnDownLoadQuit.Enabled)
                    {
                        DialogResult dr=MessageBox.Show("请先点击[停止下载]按钮结束相关操作再关闭！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                    btnDownLoadQuit_Click(null, null);
                    if (!exitFlag)
                        return;
                }
                else if (tabControl1.SelectedIndex == 4)
                {
                    // Same rule as the download page: while btnBackupQuit is disabled the close is
                    // refused with a message, and the quit handler is not called.
                    if (!btnBackupQuit.Enabled)
                    {
                        DialogResult dr=MessageBox.Show("请先点击[停止备份]按钮结束相关操作再关闭！","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
                        return;
                    }
                    btnBackupQuit_Click(null, null);
                    if (!exitFlag)
                        return;
                }
                else if (tabControl1.SelectedIndex == 5)
                {
                    // Once the update has finished, closing goes through the completion handler.
                    // Its result is not checked, so the form always closes on this path.
                    if (btnUpdateComplete.Enabled)
                    {
                        // Closing after the update has completed runs the completion handler.
                        // Unlike the other branches, exitFlag is not checked afterwards before the
                        // close is allowed.
                        btnUpdateComplete_Click(null, null);
                    }
                    else
                    {
                        // While neither Complete nor Quit is enabled, the close is refused with a
                        // prompt to stop the update first.
                        if (!btnUpdateQuit.Enabled)
                        {
                            DialogResult dr=MessageBox.Show("请先点击[停止更新]按钮结束相关操作再关闭！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }
                        btnUpdateQuit_Click(null, null);
                        if (!exitFlag)
                            return;
                    }
                }
                // Reached once the current page's handler agreed to exit, after the completion
                // path on tab 5, or directly for any tab index outside 0 to 5.
                e.Cancel = false;
            }
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Container-owned components are released only on an explicit Dispose (disposing is
            // true); the finalizer path leaves them to their own cleanup.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
	}
}
