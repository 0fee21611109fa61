namespace Renlera.QP.Update.QPUpdate
{
	public partial class Form1
	{
		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.tabPage4 = new System.Windows.Forms.TabPage();
			this.tabPage5 = new System.Windows.Forms.TabPage();
			this.tabPage6 = new System.Windows.Forms.TabPage();
			this.tabPage7 = new System.Windows.Forms.TabPage();
			this.lblIntroduce = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.cmbSetMajorSys = new System.Windows.Forms.ComboBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label4 = new System.Windows.Forms.Label();
			this.txtWebURL = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.txtUpdatePath = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.txtTmpPath = new System.Windows.Forms.TextBox();
			this.button2 = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.txtBackupPath = new System.Windows.Forms.TextBox();
			this.button3 = new System.Windows.Forms.Button();
			this.ckbClearFlag = new System.Windows.Forms.CheckBox();
			this.button5 = new System.Windows.Forms.Button();
			this.btnSetProxy = new System.Windows.Forms.Button();
			this.btnSetting = new System.Windows.Forms.Button();
			this.btnSetNext = new System.Windows.Forms.Button();
			this.btnSetQuit = new System.Windows.Forms.Button();
			this.label9 = new System.Windows.Forms.Label();
			this.cmbChooseMajorSys = new System.Windows.Forms.ComboBox();
			this.picForMajorSys = new System.Windows.Forms.PictureBox();
			this.lblMajorSysReadMe = new System.Windows.Forms.RichTextBox();
			this.label44 = new System.Windows.Forms.Label();
			this.txtProductInstallPath = new System.Windows.Forms.TextBox();
			this.btnViewNotice = new System.Windows.Forms.Button();
			this.button6 = new System.Windows.Forms.Button();
			this.btnChooseBack = new System.Windows.Forms.Button();
			this.btnChooseNext = new System.Windows.Forms.Button();
			this.btnChooseQuit = new System.Windows.Forms.Button();
			this.label23 = new System.Windows.Forms.Label();
			this.ltvFilesCheckVersion = new System.Windows.Forms.ListView();
			this.label22 = new System.Windows.Forms.Label();
			this.lstboxInfoCheckVersion = new System.Windows.Forms.ListBox();
			this.ckbAllDownLoad = new System.Windows.Forms.CheckBox();
			this.btnStartCheck = new System.Windows.Forms.Button();
			this.btnStopCheck = new System.Windows.Forms.Button();
			this.btnCheckFront = new System.Windows.Forms.Button();
			this.btnCheckNext = new System.Windows.Forms.Button();
			this.btnCheckQuit = new System.Windows.Forms.Button();
			this.label29 = new System.Windows.Forms.Label();
			this.lsvFilesDownLoadFileList = new System.Windows.Forms.ListView();
			this.label28 = new System.Windows.Forms.Label();
			this.lstBoxInfoDownLoad = new System.Windows.Forms.ListBox();
			this.lblProgressInfoDownLoad = new System.Windows.Forms.Label();
			this.proBarDownLoad = new System.Windows.Forms.ProgressBar();
			this.label5 = new System.Windows.Forms.Label();
			this.proBarDownloadForAll = new System.Windows.Forms.ProgressBar();
			this.btnDownLoadStart = new System.Windows.Forms.Button();
			this.btnDownLoadStop = new System.Windows.Forms.Button();
			this.btnDownloadFront = new System.Windows.Forms.Button();
			this.btnDownLoadNext = new System.Windows.Forms.Button();
			this.btnDownLoadQuit = new System.Windows.Forms.Button();
			this.label33 = new System.Windows.Forms.Label();
			this.lsvFilesBackupList = new System.Windows.Forms.ListView();
			this.label32 = new System.Windows.Forms.Label();
			this.lstBoxInfoBackup = new System.Windows.Forms.ListBox();
			this.lblProgressBarInfoBackup = new System.Windows.Forms.Label();
			this.proBarBackup = new System.Windows.Forms.ProgressBar();
			this.label40 = new System.Windows.Forms.Label();
			this.proBarBackupForAll = new System.Windows.Forms.ProgressBar();
			this.btnBackupStart = new System.Windows.Forms.Button();
			this.btnBackupStop = new System.Windows.Forms.Button();
			this.btnBackupFront = new System.Windows.Forms.Button();
			this.btnBackupNext = new System.Windows.Forms.Button();
			this.btnBackupQuit = new System.Windows.Forms.Button();
			this.label38 = new System.Windows.Forms.Label();
			this.lsvUpdateFileList = new System.Windows.Forms.ListView();
			this.label37 = new System.Windows.Forms.Label();
			this.lstBoxInfoUpdate = new System.Windows.Forms.ListBox();
			this.lblProgressInfoUpdate = new System.Windows.Forms.Label();
			this.proBarUpdate = new System.Windows.Forms.ProgressBar();
			this.label41 = new System.Windows.Forms.Label();
			this.proBarUpdateForAll = new System.Windows.Forms.ProgressBar();
			this.btnUpdateStart = new System.Windows.Forms.Button();
			this.btnUpdateStop = new System.Windows.Forms.Button();
			this.btnUpdateComplete = new System.Windows.Forms.Button();
			this.btnUpdateQuit = new System.Windows.Forms.Button();
			this.label43 = new System.Windows.Forms.Label();
			this.label42 = new System.Windows.Forms.Label();
			this.txtSystemInfoPath = new System.Windows.Forms.TextBox();
			this.btnChooseProductInfo = new System.Windows.Forms.Button();
			this.btnSaveProductInfo = new System.Windows.Forms.Button();
			this.lblProductImportIntroduce = new System.Windows.Forms.RichTextBox();
			this.button10 = new System.Windows.Forms.Button();
			this.button8 = new System.Windows.Forms.Button();
			this.button9 = new System.Windows.Forms.Button();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader10 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader11 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader12 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader13 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader14 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader15 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader16 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader17 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader18 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader19 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader20 = new System.Windows.Forms.ColumnHeader();
			this.toolTipIntroduce = new System.Windows.Forms.ToolTip(this.components);
			this.folderbrowse = new System.Windows.Forms.FolderBrowserDialog();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.tabPage4.SuspendLayout();
			this.tabPage5.SuspendLayout();
			this.tabPage6.SuspendLayout();
			this.tabPage7.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Controls.Add(this.tabPage4);
			this.tabControl1.Controls.Add(this.tabPage5);
			this.tabControl1.Controls.Add(this.tabPage6);
			this.tabControl1.Controls.Add(this.tabPage7);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(632, 454);
			this.tabControl1.TabIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.lblIntroduce);
			this.tabPage1.Controls.Add(this.label7);
			this.tabPage1.Controls.Add(this.cmbSetMajorSys);
			this.tabPage1.Controls.Add(this.groupBox1);
			this.tabPage1.Controls.Add(this.btnSetting);
			this.tabPage1.Controls.Add(this.btnSetNext);
			this.tabPage1.Controls.Add(this.btnSetQuit);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(624, 428);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "系统设置";
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.label9);
			this.tabPage2.Controls.Add(this.cmbChooseMajorSys);
			this.tabPage2.Controls.Add(this.picForMajorSys);
			this.tabPage2.Controls.Add(this.lblMajorSysReadMe);
			this.tabPage2.Controls.Add(this.label44);
			this.tabPage2.Controls.Add(this.txtProductInstallPath);
			this.tabPage2.Controls.Add(this.btnViewNotice);
			this.tabPage2.Controls.Add(this.button6);
			this.tabPage2.Controls.Add(this.btnChooseBack);
			this.tabPage2.Controls.Add(this.btnChooseNext);
			this.tabPage2.Controls.Add(this.btnChooseQuit);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(624, 428);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "选择产品";
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.label23);
			this.tabPage3.Controls.Add(this.ltvFilesCheckVersion);
			this.tabPage3.Controls.Add(this.label22);
			this.tabPage3.Controls.Add(this.lstboxInfoCheckVersion);
			this.tabPage3.Controls.Add(this.ckbAllDownLoad);
			this.tabPage3.Controls.Add(this.btnStartCheck);
			this.tabPage3.Controls.Add(this.btnStopCheck);
			this.tabPage3.Controls.Add(this.btnCheckFront);
			this.tabPage3.Controls.Add(this.btnCheckNext);
			this.tabPage3.Controls.Add(this.btnCheckQuit);
			this.tabPage3.Location = new System.Drawing.Point(4, 22);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Size = new System.Drawing.Size(624, 428);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "检查版本";
			// 
			// tabPage4
			// 
			this.tabPage4.Controls.Add(this.label29);
			this.tabPage4.Controls.Add(this.lsvFilesDownLoadFileList);
			this.tabPage4.Controls.Add(this.label28);
			this.tabPage4.Controls.Add(this.lstBoxInfoDownLoad);
			this.tabPage4.Controls.Add(this.lblProgressInfoDownLoad);
			this.tabPage4.Controls.Add(this.proBarDownLoad);
			this.tabPage4.Controls.Add(this.label5);
			this.tabPage4.Controls.Add(this.proBarDownloadForAll);
			this.tabPage4.Controls.Add(this.btnDownLoadStart);
			this.tabPage4.Controls.Add(this.btnDownLoadStop);
			this.tabPage4.Controls.Add(this.btnDownloadFront);
			this.tabPage4.Controls.Add(this.btnDownLoadNext);
			this.tabPage4.Controls.Add(this.btnDownLoadQuit);
			this.tabPage4.Location = new System.Drawing.Point(4, 22);
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.Size = new System.Drawing.Size(624, 428);
			this.tabPage4.TabIndex = 3;
			this.tabPage4.Text = "下载文件";
			// 
			// tabPage5
			// 
			this.tabPage5.Controls.Add(this.label33);
			this.tabPage5.Controls.Add(this.lsvFilesBackupList);
			this.tabPage5.Controls.Add(this.label32);
			this.tabPage5.Controls.Add(this.lstBoxInfoBackup);
			this.tabPage5.Controls.Add(this.lblProgressBarInfoBackup);
			this.tabPage5.Controls.Add(this.proBarBackup);
			this.tabPage5.Controls.Add(this.label40);
			this.tabPage5.Controls.Add(this.proBarBackupForAll);
			this.tabPage5.Controls.Add(this.btnBackupStart);
			this.tabPage5.Controls.Add(this.btnBackupStop);
			this.tabPage5.Controls.Add(this.btnBackupFront);
			this.tabPage5.Controls.Add(this.btnBackupNext);
			this.tabPage5.Controls.Add(this.btnBackupQuit);
			this.tabPage5.Location = new System.Drawing.Point(4, 22);
			this.tabPage5.Name = "tabPage5";
			this.tabPage5.Size = new System.Drawing.Size(624, 428);
			this.tabPage5.TabIndex = 4;
			this.tabPage5.Text = "备份文件";
			// 
			// tabPage6
			// 
			this.tabPage6.Controls.Add(this.label38);
			this.tabPage6.Controls.Add(this.lsvUpdateFileList);
			this.tabPage6.Controls.Add(this.label37);
			this.tabPage6.Controls.Add(this.lstBoxInfoUpdate);
			this.tabPage6.Controls.Add(this.lblProgressInfoUpdate);
			this.tabPage6.Controls.Add(this.proBarUpdate);
			this.tabPage6.Controls.Add(this.label41);
			this.tabPage6.Controls.Add(this.proBarUpdateForAll);
			this.tabPage6.Controls.Add(this.btnUpdateStart);
			this.tabPage6.Controls.Add(this.btnUpdateStop);
			this.tabPage6.Controls.Add(this.btnUpdateComplete);
			this.tabPage6.Controls.Add(this.btnUpdateQuit);
			this.tabPage6.Location = new System.Drawing.Point(4, 22);
			this.tabPage6.Name = "tabPage6";
			this.tabPage6.Size = new System.Drawing.Size(624, 428);
			this.tabPage6.TabIndex = 5;
			this.tabPage6.Text = "更新文件";
			// 
			// tabPage7
			// 
			this.tabPage7.Controls.Add(this.label43);
			this.tabPage7.Controls.Add(this.label42);
			this.tabPage7.Controls.Add(this.txtSystemInfoPath);
			this.tabPage7.Controls.Add(this.btnChooseProductInfo);
			this.tabPage7.Controls.Add(this.btnSaveProductInfo);
			this.tabPage7.Controls.Add(this.lblProductImportIntroduce);
			this.tabPage7.Controls.Add(this.button10);
			this.tabPage7.Controls.Add(this.button8);
			this.tabPage7.Controls.Add(this.button9);
			this.tabPage7.Location = new System.Drawing.Point(4, 22);
			this.tabPage7.Name = "tabPage7";
			this.tabPage7.Size = new System.Drawing.Size(624, 428);
			this.tabPage7.TabIndex = 6;
			this.tabPage7.Text = "导入产品";
			// 
			// lblIntroduce
			// 
			this.lblIntroduce.Location = new System.Drawing.Point(16, 12);
			this.lblIntroduce.Name = "lblIntroduce";
			this.lblIntroduce.Size = new System.Drawing.Size(590, 20);
			this.lblIntroduce.TabIndex = 0;
			this.lblIntroduce.Text = "请选择产品，输入下载服务器地址和各个目录后，点击[保存设置]按钮保存配置信息。";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(16, 44);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(100, 20);
			this.label7.TabIndex = 1;
			this.label7.Text = "选择产品：";
			// 
			// cmbSetMajorSys
			// 
			this.cmbSetMajorSys.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSetMajorSys.Location = new System.Drawing.Point(120, 41);
			this.cmbSetMajorSys.Name = "cmbSetMajorSys";
			this.cmbSetMajorSys.Size = new System.Drawing.Size(300, 20);
			this.cmbSetMajorSys.TabIndex = 2;
			this.cmbSetMajorSys.SelectedIndexChanged += new System.EventHandler(this.indexChanged);
			this.cmbSetMajorSys.DropDown += new System.EventHandler(this.DealWithChangeProductToAnother);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.txtWebURL);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.txtUpdatePath);
			this.groupBox1.Controls.Add(this.button1);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.txtTmpPath);
			this.groupBox1.Controls.Add(this.button2);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.txtBackupPath);
			this.groupBox1.Controls.Add(this.button3);
			this.groupBox1.Controls.Add(this.ckbClearFlag);
			this.groupBox1.Controls.Add(this.button5);
			this.groupBox1.Controls.Add(this.btnSetProxy);
			this.groupBox1.TabStop = false;
			this.groupBox1.Location = new System.Drawing.Point(16, 76);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(590, 300);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.Text = "配置信息";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 30);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(110, 20);
			this.label4.TabIndex = 0;
			this.label4.Text = "下载服务器地址：";
			// 
			// txtWebURL
			// 
			this.txtWebURL.Location = new System.Drawing.Point(130, 27);
			this.txtWebURL.Name = "txtWebURL";
			this.txtWebURL.Size = new System.Drawing.Size(360, 21);
			this.txtWebURL.TabIndex = 1;
			this.txtWebURL.TextChanged += new System.EventHandler(this.txtWebURL_TextChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 66);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(110, 20);
			this.label1.TabIndex = 2;
			this.label1.Text = "产品安装目录：";
			// 
			// txtUpdatePath
			// 
			this.txtUpdatePath.Location = new System.Drawing.Point(130, 63);
			this.txtUpdatePath.Name = "txtUpdatePath";
			this.txtUpdatePath.Size = new System.Drawing.Size(360, 21);
			this.txtUpdatePath.TabIndex = 3;
			this.txtUpdatePath.TextChanged += new System.EventHandler(this.txtUpdatePath_TextChanged);
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(500, 62);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(40, 23);
			this.button1.TabIndex = 4;
			this.button1.Text = "...";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 102);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(110, 20);
			this.label2.TabIndex = 5;
			this.label2.Text = "临时目录：";
			// 
			// txtTmpPath
			// 
			this.txtTmpPath.Location = new System.Drawing.Point(130, 99);
			this.txtTmpPath.Name = "txtTmpPath";
			this.txtTmpPath.Size = new System.Drawing.Size(360, 21);
			this.txtTmpPath.TabIndex = 6;
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(500, 98);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(40, 23);
			this.button2.TabIndex = 7;
			this.button2.Text = "...";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 138);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(110, 20);
			this.label3.TabIndex = 8;
			this.label3.Text = "备份目录：";
			// 
			// txtBackupPath
			// 
			this.txtBackupPath.Location = new System.Drawing.Point(130, 135);
			this.txtBackupPath.Name = "txtBackupPath";
			this.txtBackupPath.Size = new System.Drawing.Size(360, 21);
			this.txtBackupPath.TabIndex = 9;
			this.txtBackupPath.TextChanged += new System.EventHandler(this.txtBackupPath_TextChanged);
			// 
			// button3
			// 
			this.button3.Location = new System.Drawing.Point(500, 134);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(40, 23);
			this.button3.TabIndex = 10;
			this.button3.Text = "...";
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// ckbClearFlag
			// 
			this.ckbClearFlag.Location = new System.Drawing.Point(130, 172);
			this.ckbClearFlag.Name = "ckbClearFlag";
			this.ckbClearFlag.Size = new System.Drawing.Size(260, 22);
			this.ckbClearFlag.TabIndex = 11;
			this.ckbClearFlag.Text = "更新完成后清空缓冲区";
			this.ckbClearFlag.CheckedChanged += new System.EventHandler(this.ckbClearFlag_CheckedChanged);
			// 
			// button5
			// 
			this.button5.Location = new System.Drawing.Point(130, 210);
			this.button5.Name = "button5";
			this.button5.Size = new System.Drawing.Size(110, 26);
			this.button5.TabIndex = 12;
			this.button5.Text = "清空缓冲区";
			this.button5.Click += new System.EventHandler(this.button5_Click);
			// 
			// btnSetProxy
			// 
			this.btnSetProxy.Location = new System.Drawing.Point(250, 210);
			this.btnSetProxy.Name = "btnSetProxy";
			this.btnSetProxy.Size = new System.Drawing.Size(110, 26);
			this.btnSetProxy.TabIndex = 13;
			this.btnSetProxy.Text = "代理设置";
			this.btnSetProxy.Click += new System.EventHandler(this.btnSetProxy_Click);
			// 
			// btnSetting
			// 
			this.btnSetting.Location = new System.Drawing.Point(330, 392);
			this.btnSetting.Name = "btnSetting";
			this.btnSetting.Size = new System.Drawing.Size(84, 26);
			this.btnSetting.TabIndex = 4;
			this.btnSetting.Text = "保存设置";
			this.btnSetting.Click += new System.EventHandler(this.btnSetting_Click);
			// 
			// btnSetNext
			// 
			this.btnSetNext.Location = new System.Drawing.Point(424, 392);
			this.btnSetNext.Name = "btnSetNext";
			this.btnSetNext.Size = new System.Drawing.Size(84, 26);
			this.btnSetNext.TabIndex = 5;
			this.btnSetNext.Text = "下一步";
			this.btnSetNext.Click += new System.EventHandler(this.btnSetNext_Click);
			// 
			// btnSetQuit
			// 
			this.btnSetQuit.Location = new System.Drawing.Point(518, 392);
			this.btnSetQuit.Name = "btnSetQuit";
			this.btnSetQuit.Size = new System.Drawing.Size(84, 26);
			this.btnSetQuit.TabIndex = 6;
			this.btnSetQuit.Text = "退出";
			this.btnSetQuit.Click += new System.EventHandler(this.btnSetQuit_Click);
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(16, 14);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(100, 20);
			this.label9.TabIndex = 0;
			this.label9.Text = "选择产品：";
			// 
			// cmbChooseMajorSys
			// 
			this.cmbChooseMajorSys.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbChooseMajorSys.Location = new System.Drawing.Point(120, 11);
			this.cmbChooseMajorSys.Name = "cmbChooseMajorSys";
			this.cmbChooseMajorSys.Size = new System.Drawing.Size(300, 20);
			this.cmbChooseMajorSys.TabIndex = 1;
			this.cmbChooseMajorSys.SelectedIndexChanged += new System.EventHandler(this.cmbChooseMajorSys_SelectedIndexChanged);
			// 
			// picForMajorSys
			// 
			this.picForMajorSys.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picForMajorSys.TabStop = false;
			this.picForMajorSys.Location = new System.Drawing.Point(16, 48);
			this.picForMajorSys.Name = "picForMajorSys";
			this.picForMajorSys.Size = new System.Drawing.Size(96, 96);
			this.picForMajorSys.TabIndex = 2;
			// 
			// lblMajorSysReadMe
			// 
			this.lblMajorSysReadMe.ReadOnly = true;
			this.lblMajorSysReadMe.Location = new System.Drawing.Point(120, 48);
			this.lblMajorSysReadMe.Name = "lblMajorSysReadMe";
			this.lblMajorSysReadMe.Size = new System.Drawing.Size(486, 270);
			this.lblMajorSysReadMe.TabIndex = 3;
			this.lblMajorSysReadMe.Text = "";
			// 
			// label44
			// 
			this.label44.Location = new System.Drawing.Point(16, 332);
			this.label44.Name = "label44";
			this.label44.Size = new System.Drawing.Size(100, 20);
			this.label44.TabIndex = 4;
			this.label44.Text = "安装路径：";
			// 
			// txtProductInstallPath
			// 
			this.txtProductInstallPath.ReadOnly = true;
			this.txtProductInstallPath.Location = new System.Drawing.Point(120, 329);
			this.txtProductInstallPath.Name = "txtProductInstallPath";
			this.txtProductInstallPath.Size = new System.Drawing.Size(486, 21);
			this.txtProductInstallPath.TabIndex = 5;
			// 
			// btnViewNotice
			// 
			this.btnViewNotice.Location = new System.Drawing.Point(16, 392);
			this.btnViewNotice.Name = "btnViewNotice";
			this.btnViewNotice.Size = new System.Drawing.Size(84, 26);
			this.btnViewNotice.TabIndex = 6;
			this.btnViewNotice.Text = "查看通知";
			this.btnViewNotice.Click += new System.EventHandler(this.btnViewNotice_Click);
			// 
			// button6
			// 
			this.button6.Location = new System.Drawing.Point(142, 392);
			this.button6.Name = "button6";
			this.button6.Size = new System.Drawing.Size(84, 26);
			this.button6.TabIndex = 7;
			this.button6.Text = "系统设置";
			this.button6.Click += new System.EventHandler(this.button6_Click);
			// 
			// btnChooseBack
			// 
			this.btnChooseBack.Location = new System.Drawing.Point(330, 392);
			this.btnChooseBack.Name = "btnChooseBack";
			this.btnChooseBack.Size = new System.Drawing.Size(84, 26);
			this.btnChooseBack.TabIndex = 8;
			this.btnChooseBack.Text = "上一步";
			this.btnChooseBack.Click += new System.EventHandler(this.btnChooseBack_Click);
			// 
			// btnChooseNext
			// 
			this.btnChooseNext.Location = new System.Drawing.Point(424, 392);
			this.btnChooseNext.Name = "btnChooseNext";
			this.btnChooseNext.Size = new System.Drawing.Size(84, 26);
			this.btnChooseNext.TabIndex = 9;
			this.btnChooseNext.Text = "下一步";
			this.btnChooseNext.Click += new System.EventHandler(this.btnChooseNext_Click);
			// 
			// btnChooseQuit
			// 
			this.btnChooseQuit.Location = new System.Drawing.Point(518, 392);
			this.btnChooseQuit.Name = "btnChooseQuit";
			this.btnChooseQuit.Size = new System.Drawing.Size(84, 26);
			this.btnChooseQuit.TabIndex = 10;
			this.btnChooseQuit.Text = "退出";
			this.btnChooseQuit.Click += new System.EventHandler(this.btnChooseQuit_Click);
			// 
			// label23
			// 
			this.label23.Location = new System.Drawing.Point(16, 10);
			this.label23.Name = "label23";
			this.label23.Size = new System.Drawing.Size(200, 20);
			this.label23.TabIndex = 0;
			this.label23.Text = "文件列表：";
			// 
			// ltvFilesCheckVersion
			// 
			this.ltvFilesCheckVersion.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.columnHeader1,
				this.columnHeader2,
				this.columnHeader3,
				this.columnHeader4,
				this.columnHeader5});
			this.ltvFilesCheckVersion.FullRowSelect = true;
			this.ltvFilesCheckVersion.View = System.Windows.Forms.View.Details;
			this.ltvFilesCheckVersion.Location = new System.Drawing.Point(16, 32);
			this.ltvFilesCheckVersion.Name = "ltvFilesCheckVersion";
			this.ltvFilesCheckVersion.Size = new System.Drawing.Size(590, 170);
			this.ltvFilesCheckVersion.TabIndex = 1;
			// 
			// label22
			// 
			this.label22.Location = new System.Drawing.Point(16, 208);
			this.label22.Name = "label22";
			this.label22.Size = new System.Drawing.Size(200, 20);
			this.label22.TabIndex = 2;
			this.label22.Text = "操作信息：";
			// 
			// lstboxInfoCheckVersion
			// 
			this.lstboxInfoCheckVersion.Location = new System.Drawing.Point(16, 230);
			this.lstboxInfoCheckVersion.Name = "lstboxInfoCheckVersion";
			this.lstboxInfoCheckVersion.Size = new System.Drawing.Size(590, 88);
			this.lstboxInfoCheckVersion.TabIndex = 3;
			// 
			// ckbAllDownLoad
			// 
			this.ckbAllDownLoad.Location = new System.Drawing.Point(16, 340);
			this.ckbAllDownLoad.Name = "ckbAllDownLoad";
			this.ckbAllDownLoad.Size = new System.Drawing.Size(260, 22);
			this.ckbAllDownLoad.TabIndex = 4;
			this.ckbAllDownLoad.Text = "下载全部文件";
			// 
			// btnStartCheck
			// 
			this.btnStartCheck.Location = new System.Drawing.Point(16, 392);
			this.btnStartCheck.Name = "btnStartCheck";
			this.btnStartCheck.Size = new System.Drawing.Size(84, 26);
			this.btnStartCheck.TabIndex = 5;
			this.btnStartCheck.Text = "开始检查";
			this.btnStartCheck.Click += new System.EventHandler(this.btnStartCheck_Click);
			// 
			// btnStopCheck
			// 
			this.btnStopCheck.Enabled = false;
			this.btnStopCheck.Location = new System.Drawing.Point(110, 392);
			this.btnStopCheck.Name = "btnStopCheck";
			this.btnStopCheck.Size = new System.Drawing.Size(84, 26);
			this.btnStopCheck.TabIndex = 6;
			this.btnStopCheck.Text = "停止检查";
			this.btnStopCheck.Click += new System.EventHandler(this.btnStopCheck_Click);
			// 
			// btnCheckFront
			// 
			this.btnCheckFront.Location = new System.Drawing.Point(330, 392);
			this.btnCheckFront.Name = "btnCheckFront";
			this.btnCheckFront.Size = new System.Drawing.Size(84, 26);
			this.btnCheckFront.TabIndex = 7;
			this.btnCheckFront.Text = "上一步";
			this.btnCheckFront.Click += new System.EventHandler(this.btnCheckFront_Click);
			// 
			// btnCheckNext
			// 
			this.btnCheckNext.Enabled = false;
			this.btnCheckNext.Location = new System.Drawing.Point(424, 392);
			this.btnCheckNext.Name = "btnCheckNext";
			this.btnCheckNext.Size = new System.Drawing.Size(84, 26);
			this.btnCheckNext.TabIndex = 8;
			this.btnCheckNext.Text = "下一步";
			this.btnCheckNext.Click += new System.EventHandler(this.btnCheckNext_Click);
			// 
			// btnCheckQuit
			// 
			this.btnCheckQuit.Location = new System.Drawing.Point(518, 392);
			this.btnCheckQuit.Name = "btnCheckQuit";
			this.btnCheckQuit.Size = new System.Drawing.Size(84, 26);
			this.btnCheckQuit.TabIndex = 9;
			this.btnCheckQuit.Text = "退出";
			this.btnCheckQuit.Click += new System.EventHandler(this.btnCheckQuit_Click);
			// 
			// label29
			// 
			this.label29.Location = new System.Drawing.Point(16, 10);
			this.label29.Name = "label29";
			this.label29.Size = new System.Drawing.Size(200, 20);
			this.label29.TabIndex = 0;
			this.label29.Text = "文件列表：";
			// 
			// lsvFilesDownLoadFileList
			// 
			this.lsvFilesDownLoadFileList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.columnHeader6,
				this.columnHeader7,
				this.columnHeader8,
				this.columnHeader9,
				this.columnHeader10});
			this.lsvFilesDownLoadFileList.FullRowSelect = true;
			this.lsvFilesDownLoadFileList.View = System.Windows.Forms.View.Details;
			this.lsvFilesDownLoadFileList.Location = new System.Drawing.Point(16, 32);
			this.lsvFilesDownLoadFileList.Name = "lsvFilesDownLoadFileList";
			this.lsvFilesDownLoadFileList.Size = new System.Drawing.Size(590, 170);
			this.lsvFilesDownLoadFileList.TabIndex = 1;
			// 
			// label28
			// 
			this.label28.Location = new System.Drawing.Point(16, 208);
			this.label28.Name = "label28";
			this.label28.Size = new System.Drawing.Size(200, 20);
			this.label28.TabIndex = 2;
			this.label28.Text = "操作信息：";
			// 
			// lstBoxInfoDownLoad
			// 
			this.lstBoxInfoDownLoad.Location = new System.Drawing.Point(16, 230);
			this.lstBoxInfoDownLoad.Name = "lstBoxInfoDownLoad";
			this.lstBoxInfoDownLoad.Size = new System.Drawing.Size(590, 88);
			this.lstBoxInfoDownLoad.TabIndex = 3;
			// 
			// lblProgressInfoDownLoad
			// 
			this.lblProgressInfoDownLoad.Location = new System.Drawing.Point(16, 324);
			this.lblProgressInfoDownLoad.Name = "lblProgressInfoDownLoad";
			this.lblProgressInfoDownLoad.Size = new System.Drawing.Size(300, 18);
			this.lblProgressInfoDownLoad.TabIndex = 4;
			this.lblProgressInfoDownLoad.Text = "";
			// 
			// proBarDownLoad
			// 
			this.proBarDownLoad.Location = new System.Drawing.Point(16, 344);
			this.proBarDownLoad.Name = "proBarDownLoad";
			this.proBarDownLoad.Size = new System.Drawing.Size(290, 18);
			this.proBarDownLoad.TabIndex = 5;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(316, 324);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(100, 18);
			this.label5.TabIndex = 6;
			this.label5.Text = "总进度：";
			// 
			// proBarDownloadForAll
			// 
			this.proBarDownloadForAll.Location = new System.Drawing.Point(316, 344);
			this.proBarDownloadForAll.Name = "proBarDownloadForAll";
			this.proBarDownloadForAll.Size = new System.Drawing.Size(290, 18);
			this.proBarDownloadForAll.TabIndex = 7;
			// 
			// btnDownLoadStart
			// 
			this.btnDownLoadStart.Enabled = false;
			this.btnDownLoadStart.Location = new System.Drawing.Point(16, 392);
			this.btnDownLoadStart.Name = "btnDownLoadStart";
			this.btnDownLoadStart.Size = new System.Drawing.Size(84, 26);
			this.btnDownLoadStart.TabIndex = 8;
			this.btnDownLoadStart.Text = "继续下载";
			this.btnDownLoadStart.Click += new System.EventHandler(this.btnDownLoadStart_Click);
			// 
			// btnDownLoadStop
			// 
			this.btnDownLoadStop.Location = new System.Drawing.Point(110, 392);
			this.btnDownLoadStop.Name = "btnDownLoadStop";
			this.btnDownLoadStop.Size = new System.Drawing.Size(84, 26);
			this.btnDownLoadStop.TabIndex = 9;
			this.btnDownLoadStop.Text = "停止下载";
			this.btnDownLoadStop.Click += new System.EventHandler(this.btnDownLoadStop_Click);
			// 
			// btnDownloadFront
			// 
			this.btnDownloadFront.Enabled = false;
			this.btnDownloadFront.Location = new System.Drawing.Point(330, 392);
			this.btnDownloadFront.Name = "btnDownloadFront";
			this.btnDownloadFront.Size = new System.Drawing.Size(84, 26);
			this.btnDownloadFront.TabIndex = 10;
			this.btnDownloadFront.Text = "上一步";
			this.btnDownloadFront.Click += new System.EventHandler(this.btnDownloadFront_Click);
			// 
			// btnDownLoadNext
			// 
			this.btnDownLoadNext.Enabled = false;
			this.btnDownLoadNext.Location = new System.Drawing.Point(424, 392);
			this.btnDownLoadNext.Name = "btnDownLoadNext";
			this.btnDownLoadNext.Size = new System.Drawing.Size(84, 26);
			this.btnDownLoadNext.TabIndex = 11;
			this.btnDownLoadNext.Text = "下一步";
			this.btnDownLoadNext.Click += new System.EventHandler(this.btnDownLoadNext_Click);
			// 
			// btnDownLoadQuit
			// 
			this.btnDownLoadQuit.Enabled = false;
			this.btnDownLoadQuit.Location = new System.Drawing.Point(518, 392);
			this.btnDownLoadQuit.Name = "btnDownLoadQuit";
			this.btnDownLoadQuit.Size = new System.Drawing.Size(84, 26);
			this.btnDownLoadQuit.TabIndex = 12;
			this.btnDownLoadQuit.Text = "退出";
			this.btnDownLoadQuit.Click += new System.EventHandler(this.btnDownLoadQuit_Click);
			// 
			// label33
			// 
			this.label33.Location = new System.Drawing.Point(16, 10);
			this.label33.Name = "label33";
			this.label33.Size = new System.Drawing.Size(200, 20);
			this.label33.TabIndex = 0;
			this.label33.Text = "文件列表：";
			// 
			// lsvFilesBackupList
			// 
			this.lsvFilesBackupList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.columnHeader11,
				this.columnHeader12,
				this.columnHeader13,
				this.columnHeader14,
				this.columnHeader15});
			this.lsvFilesBackupList.FullRowSelect = true;
			this.lsvFilesBackupList.View = System.Windows.Forms.View.Details;
			this.lsvFilesBackupList.Location = new System.Drawing.Point(16, 32);
			this.lsvFilesBackupList.Name = "lsvFilesBackupList";
			this.lsvFilesBackupList.Size = new System.Drawing.Size(590, 170);
			this.lsvFilesBackupList.TabIndex = 1;
			// 
			// label32
			// 
			this.label32.Location = new System.Drawing.Point(16, 208);
			this.label32.Name = "label32";
			this.label32.Size = new System.Drawing.Size(200, 20);
			this.label32.TabIndex = 2;
			this.label32.Text = "操作信息：";
			// 
			// lstBoxInfoBackup
			// 
			this.lstBoxInfoBackup.Location = new System.Drawing.Point(16, 230);
			this.lstBoxInfoBackup.Name = "lstBoxInfoBackup";
			this.lstBoxInfoBackup.Size = new System.Drawing.Size(590, 88);
			this.lstBoxInfoBackup.TabIndex = 3;
			// 
			// lblProgressBarInfoBackup
			// 
			this.lblProgressBarInfoBackup.Location = new System.Drawing.Point(16, 324);
			this.lblProgressBarInfoBackup.Name = "lblProgressBarInfoBackup";
			this.lblProgressBarInfoBackup.Size = new System.Drawing.Size(300, 18);
			this.lblProgressBarInfoBackup.TabIndex = 4;
			this.lblProgressBarInfoBackup.Text = "";
			// 
			// proBarBackup
			// 
			this.proBarBackup.Location = new System.Drawing.Point(16, 344);
			this.proBarBackup.Name = "proBarBackup";
			this.proBarBackup.Size = new System.Drawing.Size(290, 18);
			this.proBarBackup.TabIndex = 5;
			// 
			// label40
			// 
			this.label40.Location = new System.Drawing.Point(316, 324);
			this.label40.Name = "label40";
			this.label40.Size = new System.Drawing.Size(100, 18);
			this.label40.TabIndex = 6;
			this.label40.Text = "总进度：";
			// 
			// proBarBackupForAll
			// 
			this.proBarBackupForAll.Location = new System.Drawing.Point(316, 344);
			this.proBarBackupForAll.Name = "proBarBackupForAll";
			this.proBarBackupForAll.Size = new System.Drawing.Size(290, 18);
			this.proBarBackupForAll.TabIndex = 7;
			// 
			// btnBackupStart
			// 
			this.btnBackupStart.Enabled = false;
			this.btnBackupStart.Location = new System.Drawing.Point(16, 392);
			this.btnBackupStart.Name = "btnBackupStart";
			this.btnBackupStart.Size = new System.Drawing.Size(84, 26);
			this.btnBackupStart.TabIndex = 8;
			this.btnBackupStart.Text = "继续备份";
			this.btnBackupStart.Click += new System.EventHandler(this.btnBackupStart_Click);
			// 
			// btnBackupStop
			// 
			this.btnBackupStop.Location = new System.Drawing.Point(110, 392);
			this.btnBackupStop.Name = "btnBackupStop";
			this.btnBackupStop.Size = new System.Drawing.Size(84, 26);
			this.btnBackupStop.TabIndex = 9;
			this.btnBackupStop.Text = "停止备份";
			this.btnBackupStop.Click += new System.EventHandler(this.btnBackupStop_Click);
			// 
			// btnBackupFront
			// 
			this.btnBackupFront.Enabled = false;
			this.btnBackupFront.Location = new System.Drawing.Point(330, 392);
			this.btnBackupFront.Name = "btnBackupFront";
			this.btnBackupFront.Size = new System.Drawing.Size(84, 26);
			this.btnBackupFront.TabIndex = 10;
			this.btnBackupFront.Text = "上一步";
			this.btnBackupFront.Click += new System.EventHandler(this.btnBackupFront_Click);
			// 
			// btnBackupNext
			// 
			this.btnBackupNext.Enabled = false;
			this.btnBackupNext.Location = new System.Drawing.Point(424, 392);
			this.btnBackupNext.Name = "btnBackupNext";
			this.btnBackupNext.Size = new System.Drawing.Size(84, 26);
			this.btnBackupNext.TabIndex = 11;
			this.btnBackupNext.Text = "下一步";
			this.btnBackupNext.Click += new System.EventHandler(this.btnBackupNext_Click);
			// 
			// btnBackupQuit
			// 
			this.btnBackupQuit.Enabled = false;
			this.btnBackupQuit.Location = new System.Drawing.Point(518, 392);
			this.btnBackupQuit.Name = "btnBackupQuit";
			this.btnBackupQuit.Size = new System.Drawing.Size(84, 26);
			this.btnBackupQuit.TabIndex = 12;
			this.btnBackupQuit.Text = "退出";
			this.btnBackupQuit.Click += new System.EventHandler(this.btnBackupQuit_Click);
			// 
			// label38
			// 
			this.label38.Location = new System.Drawing.Point(16, 10);
			this.label38.Name = "label38";
			this.label38.Size = new System.Drawing.Size(200, 20);
			this.label38.TabIndex = 0;
			this.label38.Text = "文件列表：";
			// 
			// lsvUpdateFileList
			// 
			this.lsvUpdateFileList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.columnHeader16,
				this.columnHeader17,
				this.columnHeader18,
				this.columnHeader19,
				this.columnHeader20});
			this.lsvUpdateFileList.FullRowSelect = true;
			this.lsvUpdateFileList.View = System.Windows.Forms.View.Details;
			this.lsvUpdateFileList.Location = new System.Drawing.Point(16, 32);
			this.lsvUpdateFileList.Name = "lsvUpdateFileList";
			this.lsvUpdateFileList.Size = new System.Drawing.Size(590, 170);
			this.lsvUpdateFileList.TabIndex = 1;
			// 
			// label37
			// 
			this.label37.Location = new System.Drawing.Point(16, 208);
			this.label37.Name = "label37";
			this.label37.Size = new System.Drawing.Size(200, 20);
			this.label37.TabIndex = 2;
			this.label37.Text = "操作信息：";
			// 
			// lstBoxInfoUpdate
			// 
			this.lstBoxInfoUpdate.Location = new System.Drawing.Point(16, 230);
			this.lstBoxInfoUpdate.Name = "lstBoxInfoUpdate";
			this.lstBoxInfoUpdate.Size = new System.Drawing.Size(590, 88);
			this.lstBoxInfoUpdate.TabIndex = 3;
			// 
			// lblProgressInfoUpdate
			// 
			this.lblProgressInfoUpdate.Location = new System.Drawing.Point(16, 324);
			this.lblProgressInfoUpdate.Name = "lblProgressInfoUpdate";
			this.lblProgressInfoUpdate.Size = new System.Drawing.Size(300, 18);
			this.lblProgressInfoUpdate.TabIndex = 4;
			this.lblProgressInfoUpdate.Text = "";
			// 
			// proBarUpdate
			// 
			this.proBarUpdate.Location = new System.Drawing.Point(16, 344);
			this.proBarUpdate.Name = "proBarUpdate";
			this.proBarUpdate.Size = new System.Drawing.Size(290, 18);
			this.proBarUpdate.TabIndex = 5;
			// 
			// label41
			// 
			this.label41.Location = new System.Drawing.Point(316, 324);
			this.label41.Name = "label41";
			this.label41.Size = new System.Drawing.Size(100, 18);
			this.label41.TabIndex = 6;
			this.label41.Text = "总进度：";
			// 
			// proBarUpdateForAll
			// 
			this.proBarUpdateForAll.Location = new System.Drawing.Point(316, 344);
			this.proBarUpdateForAll.Name = "proBarUpdateForAll";
			this.proBarUpdateForAll.Size = new System.Drawing.Size(290, 18);
			this.proBarUpdateForAll.TabIndex = 7;
			// 
			// btnUpdateStart
			// 
			this.btnUpdateStart.Enabled = false;
			this.btnUpdateStart.Location = new System.Drawing.Point(16, 392);
			this.btnUpdateStart.Name = "btnUpdateStart";
			this.btnUpdateStart.Size = new System.Drawing.Size(84, 26);
			this.btnUpdateStart.TabIndex = 8;
			this.btnUpdateStart.Text = "继续更新";
			this.btnUpdateStart.Click += new System.EventHandler(this.btnUpdateStart_Click);
			// 
			// btnUpdateStop
			// 
			this.btnUpdateStop.Location = new System.Drawing.Point(110, 392);
			this.btnUpdateStop.Name = "btnUpdateStop";
			this.btnUpdateStop.Size = new System.Drawing.Size(84, 26);
			this.btnUpdateStop.TabIndex = 9;
			this.btnUpdateStop.Text = "停止更新";
			this.btnUpdateStop.Click += new System.EventHandler(this.btnUpdateStop_Click);
			// 
			// btnUpdateComplete
			// 
			this.btnUpdateComplete.Enabled = false;
			this.btnUpdateComplete.Location = new System.Drawing.Point(424, 392);
			this.btnUpdateComplete.Name = "btnUpdateComplete";
			this.btnUpdateComplete.Size = new System.Drawing.Size(84, 26);
			this.btnUpdateComplete.TabIndex = 10;
			this.btnUpdateComplete.Text = "完成";
			this.btnUpdateComplete.Click += new System.EventHandler(this.btnUpdateComplete_Click);
			// 
			// btnUpdateQuit
			// 
			this.btnUpdateQuit.Enabled = false;
			this.btnUpdateQuit.Location = new System.Drawing.Point(518, 392);
			this.btnUpdateQuit.Name = "btnUpdateQuit";
			this.btnUpdateQuit.Size = new System.Drawing.Size(84, 26);
			this.btnUpdateQuit.TabIndex = 11;
			this.btnUpdateQuit.Text = "退出";
			this.btnUpdateQuit.Click += new System.EventHandler(this.btnUpdateQuit_Click);
			// 
			// label43
			// 
			this.label43.Location = new System.Drawing.Point(16, 12);
			this.label43.Name = "label43";
			this.label43.Size = new System.Drawing.Size(590, 36);
			this.label43.TabIndex = 0;
			this.label43.Text = "请选择产品的安装目录，点击[导入]按钮导入该目录下EUSC_SystemInfo\\SystemInfos.xml中的产品属性信息。";
			// 
			// label42
			// 
			this.label42.Location = new System.Drawing.Point(16, 58);
			this.label42.Name = "label42";
			this.label42.Size = new System.Drawing.Size(100, 20);
			this.label42.TabIndex = 1;
			this.label42.Text = "产品安装目录：";
			// 
			// txtSystemInfoPath
			// 
			this.txtSystemInfoPath.Location = new System.Drawing.Point(120, 55);
			this.txtSystemInfoPath.Name = "txtSystemInfoPath";
			this.txtSystemInfoPath.Size = new System.Drawing.Size(380, 21);
			this.txtSystemInfoPath.TabIndex = 2;
			// 
			// btnChooseProductInfo
			// 
			this.btnChooseProductInfo.Location = new System.Drawing.Point(506, 54);
			this.btnChooseProductInfo.Name = "btnChooseProductInfo";
			this.btnChooseProductInfo.Size = new System.Drawing.Size(40, 23);
			this.btnChooseProductInfo.TabIndex = 3;
			this.btnChooseProductInfo.Text = "...";
			this.btnChooseProductInfo.Click += new System.EventHandler(this.btnChooseProductInfo_Click);
			// 
			// btnSaveProductInfo
			// 
			this.btnSaveProductInfo.Location = new System.Drawing.Point(552, 54);
			this.btnSaveProductInfo.Name = "btnSaveProductInfo";
			this.btnSaveProductInfo.Size = new System.Drawing.Size(54, 23);
			this.btnSaveProductInfo.TabIndex = 4;
			this.btnSaveProductInfo.Text = "导入";
			this.btnSaveProductInfo.Click += new System.EventHandler(this.btnSaveProductInfo_Click);
			// 
			// lblProductImportIntroduce
			// 
			this.lblProductImportIntroduce.ReadOnly = true;
			this.lblProductImportIntroduce.Location = new System.Drawing.Point(16, 90);
			this.lblProductImportIntroduce.Name = "lblProductImportIntroduce";
			this.lblProductImportIntroduce.Size = new System.Drawing.Size(590, 280);
			this.lblProductImportIntroduce.TabIndex = 5;
			this.lblProductImportIntroduce.Text = "";
			// 
			// button10
			// 
			this.button10.Location = new System.Drawing.Point(330, 392);
			this.button10.Name = "button10";
			this.button10.Size = new System.Drawing.Size(84, 26);
			this.button10.TabIndex = 6;
			this.button10.Text = "系统设置";
			this.button10.Click += new System.EventHandler(this.button10_Click);
			// 
			// button8
			// 
			this.button8.Location = new System.Drawing.Point(424, 392);
			this.button8.Name = "button8";
			this.button8.Size = new System.Drawing.Size(84, 26);
			this.button8.TabIndex = 7;
			this.button8.Text = "下一步";
			this.button8.Click += new System.EventHandler(this.button8_Click);
			// 
			// button9
			// 
			this.button9.Location = new System.Drawing.Point(518, 392);
			this.button9.Name = "button9";
			this.button9.Size = new System.Drawing.Size(84, 26);
			this.button9.TabIndex = 8;
			this.button9.Text = "退出";
			this.button9.Click += new System.EventHandler(this.button9_Click);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "状态";
			this.columnHeader1.Width = 90;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "文件名";
			this.columnHeader2.Width = 150;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "类型";
			this.columnHeader3.Width = 60;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "版本";
			this.columnHeader4.Width = 120;
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "路径";
			this.columnHeader5.Width = 150;
			// 
			// columnHeader6
			// 
			this.columnHeader6.Text = "状态";
			this.columnHeader6.Width = 90;
			// 
			// columnHeader7
			// 
			this.columnHeader7.Text = "文件名";
			this.columnHeader7.Width = 150;
			// 
			// columnHeader8
			// 
			this.columnHeader8.Text = "类型";
			this.columnHeader8.Width = 60;
			// 
			// columnHeader9
			// 
			this.columnHeader9.Text = "版本";
			this.columnHeader9.Width = 120;
			// 
			// columnHeader10
			// 
			this.columnHeader10.Text = "路径";
			this.columnHeader10.Width = 150;
			// 
			// columnHeader11
			// 
			this.columnHeader11.Text = "状态";
			this.columnHeader11.Width = 90;
			// 
			// columnHeader12
			// 
			this.columnHeader12.Text = "文件名";
			this.columnHeader12.Width = 150;
			// 
			// columnHeader13
			// 
			this.columnHeader13.Text = "类型";
			this.columnHeader13.Width = 60;
			// 
			// columnHeader14
			// 
			this.columnHeader14.Text = "版本";
			this.columnHeader14.Width = 120;
			// 
			// columnHeader15
			// 
			this.columnHeader15.Text = "路径";
			this.columnHeader15.Width = 150;
			// 
			// columnHeader16
			// 
			this.columnHeader16.Text = "状态";
			this.columnHeader16.Width = 90;
			// 
			// columnHeader17
			// 
			this.columnHeader17.Text = "文件名";
			this.columnHeader17.Width = 150;
			// 
			// columnHeader18
			// 
			this.columnHeader18.Text = "类型";
			this.columnHeader18.Width = 60;
			// 
			// columnHeader19
			// 
			this.columnHeader19.Text = "版本";
			this.columnHeader19.Width = 120;
			// 
			// columnHeader20
			// 
			this.columnHeader20.Text = "路径";
			this.columnHeader20.Width = 150;
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(632, 454);
			this.Controls.Add(this.tabControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.Name = "Form1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "产品更新向导";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ShowHelpText);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.tabPage3.ResumeLayout(false);
			this.tabPage4.ResumeLayout(false);
			this.tabPage5.ResumeLayout(false);
			this.tabPage6.ResumeLayout(false);
			this.tabPage7.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
