/*
 * Runs the update wizard and handles its settings page and its product-import page. Main allows
 * one running copy through a named mutex, converts an old config file when one is found, then runs
 * the form. The settings handlers read and write UpdateDefinition.config, which is static state
 * shared across the wizard, at CurrentSystemIndex and save it through SystemSettingManager. The
 * hasSetting and settingChanged flags decide whether the user may move on to the product choice
 * tab. The import handler validates a SystemInfos.xml file, merges it by system name into the
 * config arrays, writes the EUSC info, and selects the imported product.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using System.Diagnostics;
using System.Data;
using System.IO;
using System.Xml.Serialization;
using System.Xml.Schema;

using Renlera.QP.Update.UpdateCommon;
namespace Renlera.QP.Update.QPUpdate
{
	/// <summary>
	/// Form1 的摘要说明。
	/// </summary>
	public partial class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// WinForms and the folder browser dialog need a single-threaded apartment on the UI
		/// thread.
		/// </summary>
		[STAThread]

		static void Main(string[] args)
		{
			// Receives true only when this call created the mutex and now owns it.
			bool run;
			// The mutex is named, so a second copy of the program opens the same mutex and gets
			// run set to false.
			System.Threading.Mutex m = new System.Threading.Mutex(true,"QPUpdate",out run);
			// A second copy shows a notice and returns before any form is created.
			if(!run)
			{
				MessageBox.Show("应用程序已经在运行，请检查！","提示",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Information);
				return;
			}

			try	
			{
				// Conversion runs only when the new format is in use and the old config.xml file
				// still exists. It runs before the form is constructed.
				if (UpdateCommomMethod.IsNewFormatConfig() )
				{
					if (File.Exists (UpdateDefinition.workDirectory + "config\\config.xml"))
					{	//	存在旧配置文件
						OldConfig2NewConfig.ConvertConfig();
					}
				}
				// 调用应用程序主窗体
				Application.Run(new Form1(args));
			}
			catch (Exception ex)
			{
				// Any exception thrown during conversion, or escaping Application.Run, ends up
				// here. The user sees its message, and Main then falls through to the KeepAlive
				// call.
				string mess = "应用程序启动时发生错误，请处理后重新启动应用程序。";
				mess += "\n错误信息为：" + ex.Message;
				MessageBox.Show(mess,"错误",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Error);
			}
			// The mutex is held until the wizard ends, so it must not be collected before then.
			GC.KeepAlive(m);
		}
		#region 与窗体相关的函数
		/*=====================================================================
		函 数 名：  FillWorkingListView
		参    数：  ListView listView:                     工作中相应窗体中的ListView             key
		            DataTable fileList:                     将用于显示的数据                       key
		函数功能：  将单产品更新过程中用到的数据显示出来       
		=====================================================================*/
		private void FillWorkingListView(ListView listView,DataTable fileList)
		{
			//按照规定的顺序存放数据
			ListViewItem[] lvi=new ListViewItem[fileList.Rows.Count];			
			// Holds the raw type code of each row and the display label shown for it.
			string updateTypeEnglish,updateTypeChinese;

			// Each row becomes one item with five columns: status, filename, type label, version
			// and path. The column order must match the ListView's columns.
			for (int i=0;i<fileList.Rows.Count;i++)
			{
				updateTypeEnglish=fileList.Rows[i]["updatetype"].ToString();
				updateTypeChinese=string.Empty;
				// Only the three known codes get a label. Any other value, including an empty
				// cell, shows the fixed unknown-type text.
				if (updateTypeEnglish==UpdateDefinition.UPDATE_TYPE) 
					updateTypeChinese=UpdateDefinition.UPDATE_TYPE_CHINESE;
				else if (updateTypeEnglish==UpdateDefinition.EXEC_TYPE) 
					updateTypeChinese=UpdateDefinition.EXEC_TYPE_CHINESE;
				else if (updateTypeEnglish==UpdateDefinition.DELETE_TYPE) 
					updateTypeChinese=UpdateDefinition.DELETE_TYPE_CHINESE;
				else
					updateTypeChinese="未知类型";

				// For a DBNull cell, ToString returns an empty string, so a missing value shows as
				// a blank column instead of throwing.
				lvi[i] =new ListViewItem(new string[]{fileList.Rows[i]["status"].ToString(),
										  fileList.Rows[i]["filename"].ToString(),
										  updateTypeChinese,
										  fileList.Rows[i]["fileversion"].ToString(),
										  fileList.Rows[i]["filepath"].ToString()});
			}
			// Items are appended and the view is not cleared, so filling the same ListView twice
			// lists every row twice.
			for (int i=0;i<lvi.Length;i++) listView.Items.Add(lvi[i]);			
		}

		/*=====================================================================
		函 数 名：  AddIntruduceToControl
		参    数：  无
		函数功能：  为EUS的各个控件添加简要说明      
		=====================================================================*/
		private void AddIntruduceToControl()
		{		
			//系统配置界面
			toolTipIntroduce.SetToolTip(this.cmbSetMajorSys,"选择需要设置的产品");			

			toolTipIntroduce.SetToolTip(this.txtWebURL,"输入下载服务器Web地址，必须以http://开头");
			// button1, button2 and button3 open the folder browser for the install, temp and
			// backup paths, as their click handlers below show.
			toolTipIntroduce.SetToolTip(this.button1,"设置产品安装路径");

			toolTipIntroduce.SetToolTip(this.button2,"设置更新过程中使用的临时目录");
			toolTipIntroduce.SetToolTip(this.button3,"设置更新过程中使用的备份目录");
			// button5 empties the temp folder named in txtTmpPath.
			toolTipIntroduce.SetToolTip(this.button5,"手工清除缓冲区");

			toolTipIntroduce.SetToolTip(this.btnSetting,"对输入的配置信息进行保存");
			toolTipIntroduce.SetToolTip(this.btnSetNext,"设置完配置信息，进入到选择更新产品工作界面");
			toolTipIntroduce.SetToolTip(this.btnSetQuit,"退出应用程序");


			//选择产品界面
			toolTipIntroduce.SetToolTip(this.cmbChooseMajorSys,"选择需要更新的产品");
			toolTipIntroduce.SetToolTip(this.btnChooseBack,"对上面选择的产品返回到系统设置界面中进行设置");
			toolTipIntroduce.SetToolTip(this.btnChooseNext,"选择完待更新产品，进入到实际的更新工作界面中");
			toolTipIntroduce.SetToolTip(this.btnChooseQuit,"退出应用程序");

			//更新系统
			toolTipIntroduce.SetToolTip(this.btnViewNotice,"查看所有通知");

			//检查版本工作界面
			toolTipIntroduce.SetToolTip(this.btnStartCheck,"连接服务器，判断选择的产品是否需要更新");
			toolTipIntroduce.SetToolTip(this.btnStopCheck,"停止连接服务器，结束本次更新版本检查");
			toolTipIntroduce.SetToolTip(this.btnCheckFront,"返回到选择更新产品页面");
			toolTipIntroduce.SetToolTip(this.btnCheckNext,"进入到下载文件工作界面");
			toolTipIntroduce.SetToolTip(this.btnCheckQuit,"退出应用程序");

			//下载文件工作界面
			toolTipIntroduce.SetToolTip(this.btnDownLoadStart,"下载失败的文件继续下载");
			toolTipIntroduce.SetToolTip(this.btnDownLoadStop,"停止下载文件");
			toolTipIntroduce.SetToolTip(this.btnDownloadFront,"返回到选择检查版本工作页面");
			toolTipIntroduce.SetToolTip(this.btnDownLoadNext,"进入到备份文件工作界面");
			toolTipIntroduce.SetToolTip(this.btnDownLoadQuit,"退出应用程序");

			//文件备份工作界面
			toolTipIntroduce.SetToolTip(this.btnBackupStart,"备份失败的文件继续备份");
			toolTipIntroduce.SetToolTip(this.btnBackupStop,"停止备份文件");
			toolTipIntroduce.SetToolTip(this.btnBackupFront,"返回到下载文件工作页面");
			toolTipIntroduce.SetToolTip(this.btnBackupNext,"进入到更新文件工作界面");
			toolTipIntroduce.SetToolTip(this.btnBackupQuit,"退出应用程序");

			//文件更新工作界面
			toolTipIntroduce.SetToolTip(this.btnUpdateStart,"更新失败的文件继续更新");
			toolTipIntroduce.SetToolTip(this.btnUpdateStop,"停止更新文件");
			toolTipIntroduce.SetToolTip(this.btnUpdateComplete,"更新成功，退出程序");
			toolTipIntroduce.SetToolTip(this.btnUpdateQuit,"退出应用程序");
		}

		/*=====================================================================
		函 数 名：  ShowHelpText
		参    数：  object sender,KeyEventArgs e              在键盘按下时发生
		函数功能：  如果按下F1键，则打开帮助文件。      
		=====================================================================*/
		private void ShowHelpText(object sender, System.Windows.Forms.KeyEventArgs e)		
		{
			// Only F1 is handled; every other key passes through unchanged.
			if (e.KeyCode==Keys.F1)
			{
				// The relative path is resolved against the current working directory. If the file
				// is absent, F1 does nothing.
				if ((File.Exists (".\\EUS.chm")))
				{
					// Opening a .chm by file name relies on the shell starting the viewer
					// associated with that file type.
					Process p= new Process();
					p.StartInfo.FileName=".\\EUS.chm";				
					p.Start();
				}
			}			
		}           
		#endregion //与窗体相关的函数
		#region 系统设置工作界面

		/*=====================================================================
		函 数 名：  btnSetNext_Click
		参    数：  
		函数功能：  检查配置信息是否正确，如果正确，进入到下一个界面中      
		=====================================================================*/
		private void btnSetNext_Click(object sender, System.EventArgs e)
		{
			string strMess=string.Empty;;
			// hasSetting stays false until a save or an import succeeds. settingChanged is true
			// after any edit that has not been saved.
			if (!hasSetting)
			{
				strMess="没有进行任何设置，请输入配置信息后点击[保存设置]按钮！";
				MessageBox.Show(strMess,"提示",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Information);
				btnSetting.Select();				
			}
			else if (settingChanged)
			{
				strMess="配置信息已经更改，请点击[保存设置]按钮保存信息！";
				MessageBox.Show(strMess,"提示",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Information);
				btnSetting.Select();
			}
			else
			{				
				// Tab 1 is the product choice page, as the button's tooltip says. The tab index
				// numbers are tied to the page order in tabControl1.
				tabControl1.SelectedIndex=1;
				//系统和硬件设备界面
				btnChooseNext.Enabled=true;
				// The index is copied over, so both combo boxes must list the products in the same
				// order.
				cmbChooseMajorSys.SelectedIndex=cmbSetMajorSys.SelectedIndex;
			}
		}

		
		private bool CheckBeforeSetting()
		{
			//检查URL地址
			if (!txtWebURL.Text.StartsWith("http://"))
			{
				MessageBox.Show("下载服务器Web地址必须以http://开头！","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);			
				txtWebURL.Select();
				return false;
			}
			//更新路径
			else if (txtUpdatePath.Text.Trim().Length==0)
			{
				MessageBox.Show("产品安装目录不能为空！","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);				
				txtUpdatePath.Select();
				return false;
			}
			//备份路径
			else if (txtBackupPath.Text.Trim().Length==0)
			{
				MessageBox.Show("备份目录不能为空！","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);				
				txtBackupPath.Select();
				return false;
			}
			return true;
		}


		/*=====================================================================
		函 数 名：btnSetting_Click
		参    数：  
		函数功能：  用于在界面中存储当前的配置信息           
		=====================================================================*/
		private void btnSetting_Click(object sender, System.EventArgs e)
		{
			// A failed check leaves both the config and the flags unchanged.
			if (!CheckBeforeSetting()) return;
			string ClearFlag =string.Empty;

			//清空缓冲区选项
			if (ckbClearFlag.Checked)
				ClearFlag=UpdateDefinition.yesClearTmpBuffer;
			else
				ClearFlag=UpdateDefinition.notClearTmpBuffer;

			//保证路径是以"\"结束
			if (!txtUpdatePath.Text.EndsWith("\\")) txtUpdatePath.Text+="\\";
			// These appends fire the TextChanged handlers and set settingChanged. That is why the
			// flag is cleared only after the save. For example, "D:\Prod" becomes "D:\Prod\", and
			// an empty temp path becomes a lone backslash.
			if (!txtTmpPath.Text.EndsWith("\\")) txtTmpPath.Text+="\\";
			if (!txtBackupPath.Text.EndsWith("\\")) txtBackupPath.Text+="\\";
			string strTmpProxyServer = string.Empty;
			string strTmpProxyType =string.Empty;

			// The proxy type and address come from the pf dialog. The unknown type stores an empty
			// server string.
			strTmpProxyType = pf.GetCurrentProxyType();

			if (strTmpProxyType == UpdateDefinition.UnkownProxyType)
				strTmpProxyServer = "";
			else
				strTmpProxyServer = pf.GetCurrentProxyAddress();
			// Download URL, install path and backup path belong to the product at
			// CurrentSystemIndex, which indexChanged keeps equal to cmbSetMajorSys.SelectedIndex.
			UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].UpdateInfo.DownloadURL=txtWebURL.Text;
			UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].BaseInfo.InstallPath=txtUpdatePath.Text;			
			UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].UpdateInfo.BackupPath=txtBackupPath.Text;
			
			// Cache path, clear flag and proxy settings live on EuscInfo and are shared by all
			// products.
			UpdateDefinition.config.EuscInfo.BaseInfo.CachePath = txtTmpPath.Text;
			UpdateDefinition.config.EuscInfo.BaseInfo.isClearCache = ckbClearFlag.Checked;
			UpdateDefinition.config.EuscInfo.BaseInfo.ProxyServer = strTmpProxyServer;
			UpdateDefinition.config.EuscInfo.BaseInfo.ProxyType= strTmpProxyType;

			// Saves the whole config object, so every product's entries are written, not only the
			// one being edited.
			SystemSettingManager.SaveConfig (UpdateDefinition.config);

			// After this, btnSetNext lets the user move to the product choice tab.
			hasSetting=true;
			settingChanged=false;

			btnSetNext.Select();		
			MessageBox.Show(cmbSetMajorSys.Text+"的配置信息保存完毕！","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);		
		}

		/// <summary>
		/// The single folderbrowse dialog is shared by all three pickers. Each handler sets
		/// ShowNewFolderButton before showing it. The install-path picker hides the button; the
		/// temp and backup pickers show it.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			folderbrowse.ShowNewFolderButton=false;
			if (folderbrowse.ShowDialog()==DialogResult.OK)
				txtUpdatePath.Text=folderbrowse.SelectedPath;			
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			folderbrowse.ShowNewFolderButton=true;
			// Choosing a folder sets the path without a trailing separator. btnSetting_Click adds
			// one when saving.
			if (folderbrowse.ShowDialog()==DialogResult.OK)
				txtTmpPath.Text=folderbrowse.SelectedPath;			
		}

		private void button3_Click(object sender, System.EventArgs e)
		{
			folderbrowse.ShowNewFolderButton=true;
			if (folderbrowse.ShowDialog()==DialogResult.OK)
				txtBackupPath.Text=folderbrowse.SelectedPath;		
		}

		#region 资源自动生成的函数--状态改变		
		/// <summary>
		/// Each of these edits marks the settings as changed. btnSetNext then refuses to move on,
		/// and the quit and product-switch handlers offer to save.
		/// </summary>
		private void txtWebURL_TextChanged(object sender, System.EventArgs e)
		{
			settingChanged=true;		
		}

		private void txtUpdatePath_TextChanged(object sender, System.EventArgs e)
		{
			settingChanged=true;
		}

		private void txtBackupPath_TextChanged(object sender, System.EventArgs e)
		{
			settingChanged=true;		
		}

		private void ckbClearFlag_CheckedChanged(object sender, System.EventArgs e)
		{	
			settingChanged=true;	
		}
		#endregion

		/*=====================================================================
		函 数 名：DealWithChangeProductToAnother
		参    数：  object sender,System.EventArgs e
		函数功能：  在系统升级和系统设置界面中，如果改变了使用的设备,并且当前的            
					系统设置变化，则将先提示用户处理当前的系统设置信息
		=====================================================================*/
		private void DealWithChangeProductToAnother(object sender, System.EventArgs e)
		{				
			// indexOfChoosedProductToSet still points at the product on screen, so the prompt
			// names the product being left.
			if (settingChanged)
			{
				string strMess=string.Empty;

				strMess=majorSysInfo[indexOfChoosedProductToSet].majorSysText + "的配置信息有变化，是否保存新的配置信息？";
				// Saving writes to config at CurrentSystemIndex. It reaches the previous product
				// only while indexChanged has not yet moved that index.
				if (DialogResult.Yes==MessageBox.Show(strMess,"提示",MessageBoxButtons.YesNo,MessageBoxIcon.Question))
					btnSetting_Click(sender,e);        
			}			
		}

		private void indexChanged(object sender, System.EventArgs e)
		{
			//确保在读取Product.xml文件后方能选择，否则以输入的信息为准
			if (UpdateDefinition.config==null) return;
			// Moves the current index first, because ShowInfoFromConfig reads through
			// CurrentSystemIndex.
			UpdateDefinition.config.CurrentSystemIndex = cmbSetMajorSys.SelectedIndex;
			indexOfChoosedProductToSet = cmbSetMajorSys.SelectedIndex;
			ShowInfoFromConfig();
			// Loading the text boxes fires their TextChanged handlers, so the flag is cleared
			// after the load.
			settingChanged = false;
		}

		/*=====================================================================
		函 数 名：ShowInfoFromConfig
		参    数：  东西
		函数功能：  将所有配置信息显示到配置界面上
		=====================================================================*/
		private void ShowInfoFromConfig()
		{
			// The URL and paths come from the selected product. The cache path and clear flag come
			// from the shared EuscInfo.
			txtWebURL.Text = UpdateDefinition.config.SystemInfos [UpdateDefinition.config.CurrentSystemIndex].UpdateInfo.DownloadURL;
			txtUpdatePath.Text = UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].BaseInfo.InstallPath;
			txtBackupPath.Text = UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].UpdateInfo.BackupPath;
			txtTmpPath.Text = UpdateDefinition.config.EuscInfo.BaseInfo.CachePath;
			ckbClearFlag.Checked = UpdateDefinition.config.EuscInfo.BaseInfo.isClearCache;	

			string strproxyAddress = string.Empty;
			string strproxyIP = string.Empty;
			string strproxyPort = string.Empty;
			string strputWebIP = string.Empty;

			// There are three proxy modes: IE proxy, custom address, or none for any other stored
			// type. Each mode sets all six pf properties and returns.
			if (UpdateDefinition.config.EuscInfo.BaseInfo.ProxyType == UpdateDefinition.IEProxyType)
			{
				pf.setIEProxyStatus = true;
				pf.setCustomProxyStatus = false;
				pf.setProxyIP = "";
				pf.setProxyPort = "";
				pf.setProxyAddressEnable = false;
				pf.setProxyPortEnable = false;
				return;
			}
			if (UpdateDefinition.config.EuscInfo.BaseInfo.ProxyType == UpdateDefinition.CustomProxyType)
			{
				strproxyAddress = UpdateDefinition.config.EuscInfo.BaseInfo.ProxyServer;
				strputWebIP = strproxyAddress.Substring(7);
				strproxyIP = strputWebIP.Substring(0, strputWebIP.LastIndexOf(":"));
				strproxyPort = strputWebIP.Substring(strputWebIP.LastIndexOf(":") + 1);

				pf.setIEProxyStatus = false;
				pf.setCustomProxyStatus = true;
				pf.setProxyIP = strproxyIP;
				pf.setProxyPort = strproxyPort;
				pf.setProxyAddressEnable = true;
				pf.setProxyPortEnable = true;
				return;
			}
			// Any other proxy type, including the unknown type, clears and disables the proxy
			// fields.
			pf.setIEProxyStatus = false;
			pf.setCustomProxyStatus = false;
			pf.setProxyIP = "";
			pf.setProxyPort = "";
			pf.setProxyAddressEnable = false;
			pf.setProxyPortEnable = false;
		}

		#endregion //系统设置工作界面
		#region 与设备选择相关的函数

		/*=====================================================================
		函 数 名：button5_Click
		参    数：  东西
		函数功能：  手工清除缓冲区
		=====================================================================*/
		private void button5_Click(object sender, System.EventArgs e)
		{
			//将结尾不为"\"的增加"\"
			string tmpPath =txtTmpPath.Text;
			// The trailing separator is added only to the local copy, so the text box is left
			// unchanged.
			if (!tmpPath.EndsWith("\\")) tmpPath+="\\";
			//缓冲文件列表
			string[] files=null,dirs=null;

			// If listing fails, for example because the path is empty or missing, nothing is
			// deleted and the completion notice is still shown.
			try
			{
				files=Directory.GetFiles(tmpPath);
				dirs=Directory.GetDirectories(tmpPath);
			}
			catch(Exception)
			{
				MessageBox.Show("缓存区清空完毕！","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return;
			}

			// Deletes files first, then each subdirectory with its contents. The first failure
			// stops the loop and shows the exception message; anything already deleted stays
			// deleted.
			try
			{
				//删除文件
				for (int i=0;i<files.Length;i++)
					File.Delete(files[i]);
				//删除子目录
				for (int i=0;i<dirs.Length;i++)
					Directory.Delete(dirs[i],true);
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return;
			}
			MessageBox.Show("缓存区清空完毕！","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
		}
		#endregion //与设备选择相关的函数

		/*=====================================================================
		函 数 名：btnSetQuit_Click
		参    数：  东西
		函数功能：  退出应用程序
		=====================================================================*/
		private void btnSetQuit_Click(object sender, System.EventArgs e)
		{
			// Answering No clears exitFlag and keeps the wizard open. Answering Yes offers to save
			// unsaved changes, then exits.
			if (DialogResult.No ==MessageBox.Show("确认退出吗？","询问",MessageBoxButtons.YesNo,MessageBoxIcon.Question))
			{
				exitFlag = false;
			}
			else
			{
				if(settingChanged)
				{
					string strMess = "配置信息已经更改，是否保存新的信息？";
					if(DialogResult.Yes == MessageBox.Show(strMess,"询问",MessageBoxButtons.YesNo,MessageBoxIcon.Question))
					{
						// If validation fails inside btnSetting_Click, nothing is saved, but the
						// code below still exits.
						btnSetting_Click(sender,e);
					}					
				}
				exitFlag = true;
				Application.Exit();	
			}
		}

		/*=====================================================================
		函 数 名：btnSetProxy_Click
		参    数：  东西
		函数功能：  添加代理设置
		=====================================================================*/
		private void btnSetProxy_Click(object sender, System.EventArgs e)
		{
			// The dialog is modal. btnSetting_Click later reads its values back through
			// GetCurrentProxyType and GetCurrentProxyAddress.
			pf.ShowDialog();
		}

		#region 与升级产品信息格式增加相关的函数
		private void button8_Click(object sender, System.EventArgs e)
		{
			// Tab 1 is the product choice page, as in btnSetNext_Click.
			tabControl1.SelectedIndex = 1;
		}

		//选择要升级的目录
		private void btnChooseProductInfo_Click(object sender, System.EventArgs e)
		{
			// Unlike the settings pickers, this handler leaves ShowNewFolderButton as the last
			// handler set it.
			if (folderbrowse.ShowDialog()==DialogResult.OK)
				txtSystemInfoPath.Text=folderbrowse.SelectedPath;
		}

		/*=====================================================================
		函 数 名：btnSaveProductInfo_Click
		参    数：  东西
		函数功能：  导入产品信息
		=====================================================================*/
		private void btnSaveProductInfo_Click(object sender, System.EventArgs e)
		{
			//存放产品安装目录
			string prdInstallPath = string.Empty;
			// An empty folder box returns silently and keeps the previous import summary.
			if (txtSystemInfoPath.Text.Length == 0) return;
			lblProductImportIntroduce.Text = "";
			// For example, "D:\Prod" gives "D:\Prod\EUSC_SystemInfo\SystemInfos.xml".
			prdInstallPath = txtSystemInfoPath.Text + "\\EUSC_SystemInfo\\SystemInfos.xml";
			
			//先判断该路径是否有效
			if (!File.Exists(prdInstallPath))
			{
				MessageBox.Show("系统没有在产品安装路径[" + txtSystemInfoPath.Text + "]下，找到相应属性文件。\n属性文件完整路径应该为[" + 
					prdInstallPath + "]。\n请确认后再导入。", "警告", 					
								MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			else
			{
				//判断是否为合法的XML文件
				try
				{
					// A schema or parse failure throws. The catch reports it and returns before
					// any config data is changed.
					UpdateCommomMethod.ValidateXmlByXsd(prdInstallPath,UpdateDefinition.workDirectory + "\\config\\SystemInfos.xsd");
				}
				catch(Exception ex)
				{
					MessageBox.Show("导入文件[" + prdInstallPath + "]非法，错误原因：\n" + ex.Message,"提示", 
						MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}	
				#region 如果是个合法的XML文件，则继续执行以下操作

				//从路径中读取系统信息
				//先将文件读取
				SystemInfos tmpSysInfo = 
					OldConfig2NewConfig.GetSystemInfosInstance (txtSystemInfoPath.Text);
				//读取系统安装的目录。
				//表明是否已经增加该系统，如果增加了，则只改变该系统的修改时间
				bool hasAdded = false;
				//表明当前系统在数组中所在的位置
				int currentSysIndex=-1;

				//先处理EUSCInfo.xml文件
				//生成EUSC中的SystemInfos对象
				EUSCSystem euscSystem = new EUSCSystem();
				// The record is built up front but is stored only when the name is new.
				euscSystem.name = tmpSysInfo.SystemName;
				//如果当前系统已经在EUSCInfo.xml文件中记录所在的目录，
				//则替换EUSCInfo.xml文件中的信息
				//而不管目录是否相同
				//如果该系统不存在，则将该系统增加到EUSC中的System属性中，
				//并增加一个该系统的ErrorInfo信息，并将当前系统的目录设置为产品目录
				euscSystem.InstallPath=txtSystemInfoPath.Text;
				//如果EUSCInfo.xml文件中没有任何记录，则直接赋值即可
				//即：直接将新加记录赋值给EUSCinfo.xml文件中的对象
				if (UpdateDefinition.config.EuscInfo.System == null)
				{
					//将系统赋值给EUSCInfo文件
					//先建立一个EUSC系统
					EUSCSystem[] euscSystems  = new EUSCSystem[1];
					// First-import branch: it creates one-element System, ErrorInfo and
					// SystemInfos arrays and an empty LastUpdateSystem, and it replaces any
					// SystemInfos already held.
					euscSystems[0] = euscSystem;
					UpdateDefinition.config.EuscInfo.System = euscSystems;

					//初始化一个错误报告数据
					EUSCErrorInfo euscErrorInfo = new EUSCErrorInfo();
					// Each product gets one error record, filled with empty strings as a starting
					// state.
					euscErrorInfo.SystemName = tmpSysInfo.SystemName;
					euscErrorInfo.Status = string.Empty;
					euscErrorInfo.Params = new EUSCErrorInfoParams();
					euscErrorInfo.Params.FileId = string.Empty;
					euscErrorInfo.Params.FileName = string.Empty;
					euscErrorInfo.Params.FileVersion = string.Empty;
					euscErrorInfo.Params.MajorSysVersion = string.Empty;
					EUSCErrorInfo[] errorInfos = new EUSCErrorInfo[1];
					errorInfos[0] = euscErrorInfo;
					UpdateDefinition.config.EuscInfo.ErrorInfo = errorInfos;

					EUSCLastUpdateSystem lastUpdateSys = new EUSCLastUpdateSystem();
					lastUpdateSys.SystemName = "";
					UpdateDefinition.config.EuscInfo.LastUpdateSystem = lastUpdateSys;

					//将系统属性信息保存到成员变量中

					SystemInfos[] sysInfos  = new SystemInfos[1];
					sysInfos[0] = tmpSysInfo;					
					UpdateDefinition.config.SystemInfos = sysInfos;

					// The first product always lands at index 0.
					currentSysIndex=0;
				}
				else
				{	//如果EUSCInfo文件中已经有记录：
					//如果该系统已经存在，则替换已经存在行的目录记录
					//如果该系统不存在，则将该系统的信息增加到EUSC文件中

					//读取EUSCInfo中的信息，查看该系统是否存在，如果存在，则修改目录信息。
					for (int i=0;i<UpdateDefinition.config.EuscInfo.System.Length;i++)
					{
						//如果EUSCInfo文件中已经存在该系统
						if (UpdateDefinition.config.EuscInfo.System[i].name == tmpSysInfo.SystemName)
						{
							// Names are compared exactly and case-sensitively. For a known
							// product, only its install path is replaced.
							hasAdded=true;
							//替换目录记录
							UpdateDefinition.config.EuscInfo.System[i].InstallPath = txtSystemInfoPath.Text;
							break;
						}
					}
					//如果该系统的信息不在EUSCInfo文件中，则
					//在EUSCInfo的System属性中增加当前系统信息
					if (!hasAdded)
					{
						// Arrays grow by one through a copy. System and ErrorInfo each gain one
						// entry per new product name, and ErrorInfo must already be non-null.
						EUSCSystem[] newEuscSystem = new EUSCSystem[UpdateDefinition.config.EuscInfo.System.Length + 1];
						for (int i = 0; i < UpdateDefinition.config.EuscInfo.System.Length; i ++)
						{
							newEuscSystem[i] = UpdateDefinition.config.EuscInfo.System[i];
						}
						newEuscSystem[UpdateDefinition.config.EuscInfo.System.Length] = euscSystem;
						UpdateDefinition.config.EuscInfo.System = newEuscSystem;
					}

					//如果该系统的信息不在EUSCInfo文件中，则初始化一个错误报告数据
					//并将该错误报告增加到系统中保存错误相关信息的数组中
					if (!hasAdded)
					{
						//初始化一个错误报告数据
						EUSCErrorInfo euscErrorInfo = new EUSCErrorInfo();
						euscErrorInfo.SystemName = tmpSysInfo.SystemName;
						euscErrorInfo.Status = string.Empty;
						euscErrorInfo.Params = new EUSCErrorInfoParams();
						euscErrorInfo.Params.FileId = string.Empty;
						euscErrorInfo.Params.FileName = string.Empty;
						euscErrorInfo.Params.FileVersion = string.Empty;
						euscErrorInfo.Params.MajorSysVersion = string.Empty;

						//分配一个新空间，放置原来的和新增加的数据
						EUSCErrorInfo[] newEuscErrorInfo = new EUSCErrorInfo[UpdateDefinition.config.EuscInfo.ErrorInfo.Length + 1];
						// Copies the existing error records in order and places the new one last.
						for (int i = 0; i < UpdateDefinition.config.EuscInfo.ErrorInfo.Length; i ++)
						{
							newEuscErrorInfo[i] = UpdateDefinition.config.EuscInfo.ErrorInfo[i];
						}
						newEuscErrorInfo[UpdateDefinition.config.EuscInfo.ErrorInfo.Length] = euscErrorInfo;
						UpdateDefinition.config.EuscInfo.ErrorInfo = newEuscErrorInfo;						
					}

					//读取系统信息，查看该系统是否存在，如果存在，则替换该系统信息。
					//先将hasAdded值设置为false
					hasAdded=false;
					//建立一个新的数组
					ArrayList myArrayList = new ArrayList();
					// Rebuilds SystemInfos in the same order. A product that already exists is
					// replaced in place and keeps its index.
					for (int i=0;i<UpdateDefinition.config.SystemInfos.Length;i++)
					{
						//如果已经存在该系统
						if (UpdateDefinition.config.SystemInfos[i].SystemName == tmpSysInfo.SystemName)
						{
							hasAdded=true;
							currentSysIndex=i;
							//如果当前系统已经存在，则将该系统信息存储到该下标的位置
							myArrayList.Add(tmpSysInfo);
						}
						else
							myArrayList.Add(UpdateDefinition.config.SystemInfos[i]);
					}
					//如果该系统的信息不存在，则单独增加
					if (!hasAdded)
					{
						// A new product is appended last. For example, with 3 existing products it
						// gets index 3.
						currentSysIndex=UpdateDefinition.config.SystemInfos.Length;
						myArrayList.Add(tmpSysInfo);
					}
					//计算
					SystemInfos[] sysInfos = new SystemInfos[myArrayList.Count];
					for (int i = 0; i < myArrayList.Count; i ++)
						sysInfos[i] = (SystemInfos)myArrayList[i];
					// Only EuscInfo is serialized below; the merged SystemInfos array stays in
					// memory.
					UpdateDefinition.config.SystemInfos=sysInfos;
				}

				//将EUSCInfo对象序列化保存到文件中
				OldConfig2NewConfig.SerializeEUSCObject(UpdateDefinition.workDirectory+"\\config\\EUSCInfo.xml", UpdateDefinition.config.EuscInfo);
				//刷新combo--下拉列表中的数据
				RefreshComboxFromConfig();
				// Every branch sets currentSysIndex, so it is never -1 here. Both combo boxes
				// select the imported product after being refilled.
				cmbChooseMajorSys.SelectedIndex = currentSysIndex;
				cmbSetMajorSys.SelectedIndex    = currentSysIndex;


				// The summary text comes from the imported file's values, not from the config
				// arrays.
				lblProductImportIntroduce.Text += "导入的产品主要信息如下：\r\n";
				lblProductImportIntroduce.Text += "产品名称:"+tmpSysInfo.BaseInfo.Text+"\r\n";
				lblProductImportIntroduce.Text += "产品安装目录:"+tmpSysInfo.BaseInfo.InstallPath+"\r\n";
				lblProductImportIntroduce.Text += "产品当前版本:"+tmpSysInfo.UpdateInfo.CurrentVersion+"\r\n";
				lblProductImportIntroduce.Text += "产品下载地址:"+tmpSysInfo.UpdateInfo.DownloadURL+"\r\n";		
		
				// An import counts as a saved setting, so btnSetNext can proceed without pressing
				// Save.
				hasSetting=true;
				MessageBox.Show("产品" + tmpSysInfo.BaseInfo.Text + "属性信息导入完毕。","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);

				#endregion //如果是个合法的XML文件，则继续执行以上操作

			}
		}
		#endregion

		private void button9_Click(object sender, System.EventArgs e)
		{
			// This does the same as btnSetQuit_Click but skips the prompt for unsaved settings.
			if (DialogResult.No ==MessageBox.Show("确认退出吗？","询问",MessageBoxButtons.YesNo,MessageBoxIcon.Question))
			{
				exitFlag = false;
			}
			else
			{
				exitFlag = true;
				Application.Exit();	
			}
		}

		private void button6_Click(object sender, System.EventArgs e)
		{	
			// Tab 0 is the settings page, where btnSetNext_Click starts from.
			tabControl1.SelectedIndex = 0;
		}

		private void button10_Click(object sender, System.EventArgs e)
		{
			tabControl1.SelectedIndex = 0;	
		}		
	}
}
