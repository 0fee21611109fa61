/*
 * Event handlers for a tabbed update wizard. The pages are product choice (tab 1), version check
 * (tab 2), download (tab 3), backup (tab 4) and settings (tab 6). The static EUSOperationState
 * flags record which steps have run; once a step has run, its "next" button only switches tabs
 * instead of starting the step again, and choosing another product clears every flag. The check,
 * download and backup steps each run on a new thread, through a manager object that is given that
 * page's controls. Quitting from the download page writes the file lists, ClientInfo objects and
 * config to the cache, along with a status code. On the next run, btnChooseNext_Click reads that
 * code and picks a resume path.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using Renlera.QP.Update.UpdateCommon;
using Renlera.QP.Update.EUSOperation;
using Renlera.QP.Update.Notice;
using System.Drawing.Imaging;
namespace Renlera.QP.Update.QPUpdate
{
	public partial class Form1 : System.Windows.Forms.Form
	{
		#region 第一选择界面事件方法
		/// <summary>
		/// Runs its checks only the first time; after isChoosedFlag is set, it just shows the check
		/// page again. A product must be selected. The saved status for the current system index
		/// then decides whether to resume a broken download, backup or update instead of starting a
		/// fresh check.
		/// </summary>
		private void btnChooseNext_Click(object sender, System.EventArgs e)//按“下一步按钮”
		{
			if(!EUSOperationState.isChoosedFlag)//选择过需要更新的文件包，则直接进入“检查版本”界面
			{
				//判断是否选中需要更新的系统
				if(cmbChooseMajorSys.SelectedIndex == -1)//没有选择需要更新的产品
				{
					MessageBox.Show("请选择需要更新的产品！","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
					cmbChooseMajorSys.Select();
					return;
				}

				//判断上次更新是否有未完成的下载文件操作
				try
				{
					// The three status tests are tried in order: download error, then cancelled
					// download or backup error, then cancelled backup or update error. The first
					// match returns before the check page is set up.
					if(UpdateDefinition.config.EuscInfo.ErrorInfo[UpdateDefinition.config.CurrentSystemIndex].Status == UpdateDefinition.DownLoadFilesError)
					{
						ResumeDownLoadFile();
						return;
					}
				
					//判断上次更新是否有未完成的备份文件操作
					if(UpdateDefinition.config.EuscInfo.ErrorInfo[UpdateDefinition.config.CurrentSystemIndex].Status == UpdateDefinition.CancleDownLoadFiles
						|| UpdateDefinition.config.EuscInfo.ErrorInfo[UpdateDefinition.config.CurrentSystemIndex].Status == UpdateDefinition.BackupFilesError)
					{
						ResumeBackupFile();
						return;
					}
				
					//判断上次更新是否有未完成的更新文件操作
					if(UpdateDefinition.config.EuscInfo.ErrorInfo[UpdateDefinition.config.CurrentSystemIndex].Status == UpdateDefinition.CancleBackupFiles
						|| UpdateDefinition.config.EuscInfo.ErrorInfo[UpdateDefinition.config.CurrentSystemIndex].Status == UpdateDefinition.UpdateFilesError)
					{
						ResumeUpdateFile();
						return;
					}
				}
				catch (Exception ex)
				{
					// This also catches the exception that ResumeDownLoadFile throws when the
					// cached resume files are incomplete. The user stays on the choose page.
					MessageBox.Show(ex.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
					return;
				}

				// Fresh start: clear the check page and allow only starting the check, going back
				// or quitting. "Next" stays disabled here.
				tabControl1.SelectedIndex = 2;
				lstboxInfoCheckVersion.Items.Clear();
				ltvFilesCheckVersion.Items.Clear();
			
				btnCheckFront.Enabled		= true;
				btnCheckNext.Enabled		= false;
				btnStartCheck.Enabled		= true;
				btnStopCheck.Enabled		= false;
				btnCheckQuit.Enabled		= true;
				lstboxInfoCheckVersion.Items.Add("更新" + majorSysInfo[cmbChooseMajorSys.SelectedIndex].majorSysText + "，请点击[开始检查]按钮，启动检查版本操作...");
				lstboxInfoCheckVersion.SelectedIndex = lstboxInfoCheckVersion.Items.Count-1;

				// Marks the choice as done, so later clicks on "next" skip the resume checks and
				// go straight to tab 2.
				EUSOperationState.isChoosedFlag = true;
			}
			else
				tabControl1.SelectedIndex = 2;
		}

		/// <summary>
		/// Opens the settings page with the product currently chosen on this page and clears the
		/// intro and path fields. settingChanged starts false for this visit, and hasSetting is
		/// set.
		/// </summary>
		private void btnChooseBack_Click(object sender, System.EventArgs e) //点“设置界面”
		{
			tabControl1.SelectedIndex = 6;
			lblProductImportIntroduce.Text = "";
			txtSystemInfoPath.Text = "";

			cmbSetMajorSys.SelectedIndex = cmbChooseMajorSys.SelectedIndex;
			settingChanged = false;
			hasSetting = true;
		}
		
		/// <summary>
		/// Changing product drops all four step managers and clears every step flag, so the wizard
		/// starts over. CurrentSystemIndex, which the other handlers use to index SystemInfos and
		/// ErrorInfo, follows the combo's index.
		/// </summary>
		private void cmbChooseMajorSys_SelectedIndexChanged(object sender, System.EventArgs e) //选择不同的镜像触发
		{
			checker = null;
			downloader = null;
			backuper = null;
			updater = null;
			btnChooseNext.Enabled = true;
			EUSOperationState.isChoosedFlag = false;
			EUSOperationState.isCheckedFlag = false;
			EUSOperationState.isDownloadFlag = false;
			EUSOperationState.isBackupedFlag = false;
			EUSOperationState.isUpdatedFlag = false;

			UpdateDefinition.config.CurrentSystemIndex = this.cmbChooseMajorSys.SelectedIndex;
			txtProductInstallPath.Text = UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].BaseInfo.InstallPath;
			lblMajorSysReadMe.Text = UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].BaseInfo.Presentation;
			lblMajorSysReadMe.Text +=  "\n\n安装路径为：" + txtProductInstallPath.Text;
			lblMajorSysReadMe.Text +=  "\n\n当前版本为：" + UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].UpdateInfo.CurrentVersion;
			lblMajorSysReadMe.Text +=  "\n\n上次更新时间为：" + UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].UpdateInfo.LastUpdateTime;
			lblMajorSysReadMe.Text.Replace("\n","\r\n");
			
			try
			{
				// The icon path is InstallPath and IconPath joined directly, with no separator
				// added between them.
				string picPath = UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].BaseInfo.InstallPath +
					UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].BaseInfo.IconPath;
				// Image.FromFile keeps the file open while the image lives. The old picture is
				// disposed before it is replaced, so its resources are released.
				Image img = Image.FromFile(picPath);
				if (this.picForMajorSys.Image != null)
					this.picForMajorSys.Image.Dispose();
				this.picForMajorSys.Image = img;
			}
			catch(Exception ex)
			{
				// Load failures, such as a missing icon file, are swallowed. In that case the
				// previous picture stays in place.
				string strEx = ex.Message;
			}
		}

		/// <summary>
		/// "No" records exitFlag as false and keeps the wizard open. "Yes" sets exitFlag true
		/// before calling Application.Exit.
		/// </summary>
		private void btnChooseQuit_Click(object sender, System.EventArgs e)//按“退出按钮”
		{
			if(System.Windows.Forms.DialogResult.No == MessageBox.Show("确认退出吗？","询问",MessageBoxButtons.YesNo,MessageBoxIcon.Question))
			{
				exitFlag = false;
				return;
			}
			else
			{
				exitFlag = true;
				Application.Exit();
			}
		}
		
		/// <summary>
		/// Creates the notice folder if it is missing, so GetFiles never fails on it. The files are
		/// then sorted by a key taken from each name, and the sorted paths are passed to the notice
		/// window.
		/// </summary>
		private void btnViewNotice_Click(object sender, System.EventArgs e)//按“查看公告按钮”
		{
			string noticeDir = UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].BaseInfo.InstallPath + "notice";//notice文件夹路径
			if (!Directory.Exists(noticeDir))
				Directory.CreateDirectory(noticeDir);
			
			string[] fileList = Directory.GetFiles(noticeDir);
			ArrayList unSortedFileList = new ArrayList();
			foreach(string tempFilePath in fileList)
			{
				unSortedFileList.Add(tempFilePath);
			}

			string noticeKey = string.Empty;
			string noticeFile = string.Empty;
			string sortedKey = string.Empty;
			string sortedFile = string.Empty;

			ArrayList sortedFileList = new ArrayList();

			for(int i=0; i<unSortedFileList.Count; i++)
			{
				noticeFile = unSortedFileList[i] as string;
				// The sort key is the 12 characters just before the last 4 of the full path. For
				// "...\ABCDEFGHIJKL.txt" the key is "ABCDEFGHIJKL".
				noticeKey = noticeFile.Substring(noticeFile.Length - 16, 12);
				if(sortedFileList.Count == 0)
				{
					sortedFileList.Add(noticeFile);
					continue;
				}
				
				bool flag = false;
				for(int j=0; j<sortedFileList.Count; j++)
				{
					sortedFile = sortedFileList[j] as string;
					sortedKey = sortedFile.Substring(sortedFile.Length - 16, 12);
					// This is an insertion sort. Each file goes before the first sorted entry
					// whose key is greater than or equal to its own, so the list stays ascending.
					// Equal keys place the newer file in front.
					if (sortedKey.CompareTo(noticeKey) >= 0)
					{
						//把noticeFile插在前面
						sortedFileList.Insert(j, noticeFile);
						flag = true;
						break;
					}
				}

				// A key larger than every sorted key is appended at the end.
				if(!flag)
					sortedFileList.Add(noticeFile);

			}//把公告文件排序完毕

			// The window is opened with Show, not ShowDialog, so this handler returns at once.
			EUSNotice notice = new EUSNotice(sortedFileList);
	        notice.Show();
		}
		#endregion

		#region 第二选择界面事件方法
		private void btnCheckFront_Click(object sender, System.EventArgs e)//按“上一步”按钮
		{
			tabControl1.SelectedIndex = 1;
		}

		/// <summary>
		/// On the first press, stopOperation is cleared and every button except "stop" is disabled.
		/// CheckVersionContinue then runs StartCheck on its own thread. If the check has already
		/// been done, only the back and next buttons are enabled again.
		/// </summary>
		private void btnStartCheck_Click(object sender, System.EventArgs e)
		{
			if(!EUSOperationState.isCheckedFlag)//还没检查过，则开始检查
			{	
				UpdateDefinition.stopOperation = false;
				btnStopCheck.Enabled		= true;
				btnStartCheck.Enabled		= false;
				btnCheckNext.Enabled		= false;
				btnCheckFront.Enabled		= false;
				btnCheckQuit.Enabled		= false;
				checker = new CheckVersionContinue(this,btnCheckNext,btnCheckFront,btnCheckQuit,btnStartCheck,lstboxInfoCheckVersion,
					ltvFilesCheckVersion,ckbAllDownLoad, btnStopCheck, button5);
				Thread t = new Thread(new ThreadStart(checker.StartCheck));
				t.Start();
			}
			else //已经检查过，点击开始检查时不做任何事
			{
				btnStartCheck.Enabled		= false;
				btnStopCheck.Enabled		= false;
				btnCheckFront.Enabled		= true;
				btnCheckNext.Enabled		= true;
			}
		}

		/// <summary>
		/// Does nothing if no check has been started since the last product change.
		/// </summary>
		private void btnStopCheck_Click(object sender, System.EventArgs e)
		{
			if(checker!=null)
				checker.StopCheck();
		}

		/// <summary>
		/// stopOperation is cleared so a stop from an earlier step does not end the download at
		/// once. The first time, the download works on a copy of updateFileList, so the master list
		/// keeps its own status values.
		/// </summary>
		private void btnCheckNext_Click(object sender, System.EventArgs e)//按“下一步按钮”
		{
			UpdateDefinition.stopOperation = false;

			if(!EUSOperationState.isDownloadFlag)//下载过文件包，则直接进入“下载文件”界面
			{
				tabControl1.SelectedIndex = 3;

				leftDownLoadFileList = UpdateDefinition.updateFileList.Copy();
				for(int i=0; i<leftDownLoadFileList.Rows.Count; i++)
				{
					leftDownLoadFileList.Rows[i]["status"] = "待下载...";
				}
				// AcceptChanges makes the "待下载..." rows the baseline. After this, only rows
				// deleted later show RowState Deleted, which btnDownLoadQuit_Click relies on to
				// count the files still left.
				leftDownLoadFileList.AcceptChanges();
				downLoadFileList = leftDownLoadFileList.Copy();
				
				FillWorkingListView(this.lsvFilesDownLoadFileList,leftDownLoadFileList);
				downloader = new DownLoadFilesManager(this,lstBoxInfoDownLoad,lsvFilesDownLoadFileList,leftDownLoadFileList,
					btnDownLoadStop,btnDownLoadStart,btnDownLoadNext,btnDownloadFront,btnDownLoadQuit,proBarDownLoad,
					lblProgressInfoDownLoad,proBarDownloadForAll);
				Thread t = new Thread(new ThreadStart(downloader.StartDownload));
				t.Start();
			}
			else
				tabControl1.SelectedIndex = 3;
		}

		/// <summary>
		/// Works the same way as btnChooseQuit_Click.
		/// </summary>
		private void btnCheckQuit_Click(object sender, System.EventArgs e) //按“退出按钮”
		{
			if(System.Windows.Forms.DialogResult.No == MessageBox.Show("确认退出吗？","询问",MessageBoxButtons.YesNo,MessageBoxIcon.Question))
			{
				exitFlag = false;
				return;
			}
			else
			{
				exitFlag = true;
				Application.Exit();
			}
		}
		#endregion
		
		#region 第三选择界面事件方法
		private void btnDownloadFront_Click(object sender, System.EventArgs e) //按“上一步按钮”
		{
			tabControl1.SelectedIndex = 2;
		}

		/// <summary>
		/// The first time, builds the backup list from a copy of updateFileList and starts
		/// BackupFilesManager on a new thread. Later presses only switch to tab 4.
		/// </summary>
		private void btnDownLoadNext_Click(object sender, System.EventArgs e)//按“下一步按钮”
		{
			UpdateDefinition.stopOperation = false;

			if(!EUSOperationState.isBackupedFlag) //文件列表已备份过，就直接跳到文件更新
			{
				tabControl1.SelectedIndex = 4;

				leftBackupFileList = UpdateDefinition.updateFileList.Copy();
				// A non-null oldXML means an earlier install exists. An extra row is added so that
				// the product's own ClientInfo.xml is backed up from the install root, with the
				// old major version as its file version.
				if(UpdateDefinition.oldXML != null) //说明不是第一次安装，需要备份文件，这里额外添加备份ClientInfo
				{
					DataRow backupList = leftBackupFileList.NewRow();
					backupList["status"] = "";
					backupList["fileid"] = "";
					backupList["filename"] = UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].SystemName + ".ClientInfo.xml";
					//保存所有文件时，".ClientInfo.xml"不保存到子目录，但是版本号记录在"新.ClientInfo.xml"中，这里需要特别处理下
					backupList["filepath"] = @".\";
					backupList["fileversion"] = UpdateDefinition.oldXML.MajorSysVersion;
					backupList["filecrc"] = "";
					backupList["cuscode"] = "";
					backupList["readme"] = "";
					backupList["compilever"] = "";
					backupList["updatedate"] = "";
					backupList["deploytype"] = "2";
					backupList["updatetype"] = UpdateDefinition.UPDATE_TYPE;

					leftBackupFileList.Rows.Add(backupList);
				}

				for(int i=0; i<leftBackupFileList.Rows.Count; i++)
				{
					// Writes the first column of every row, including the ClientInfo row added
					// above.
					leftBackupFileList.Rows[i][0] = "待备份...";
				}
				leftBackupFileList.AcceptChanges();
				backupFileList = leftBackupFileList.Copy();
				
				FillWorkingListView(this.lsvFilesBackupList,leftBackupFileList);
				backuper = new BackupFilesManager(this,lsvFilesBackupList,leftBackupFileList,btnBackupStop,btnBackupStart,
					btnBackupQuit,btnBackupNext,btnBackupFront,lblProgressBarInfoBackup,proBarBackup,lstBoxInfoBackup,
					proBarBackupForAll);
				Thread t = new Thread(new ThreadStart(backuper.StartBackup));
				t.Start();
			}
			else
				tabControl1.SelectedIndex = 4;
		}

		/// <summary>
		/// Starts a new download manager over the same leftDownLoadFileList, so downloading picks
		/// up with whatever rows that table still holds.
		/// </summary>
		private void btnDownLoadStart_Click(object sender, System.EventArgs e)// "下载界面"事件
		{
			UpdateDefinition.stopOperation = false;
			exitFlag = false;
			btnDownLoadStart.Enabled		= false;
			btnDownLoadStop.Enabled			= true;
			btnDownLoadNext.Enabled			= false;
			btnDownloadFront.Enabled		= false;
			btnDownLoadQuit.Enabled			= false;
			tabControl1.SelectedIndex = 3;
			lstBoxInfoDownLoad.Items.Add("");
			lstBoxInfoDownLoad.Items.Add("启动继续下载文件...");
			lstBoxInfoDownLoad.SelectedIndex		= lstBoxInfoDownLoad.Items.Count-1;

			downloader = new DownLoadFilesManager(this,lstBoxInfoDownLoad,lsvFilesDownLoadFileList,leftDownLoadFileList,
				btnDownLoadStop,btnDownLoadStart,btnDownLoadNext,btnDownloadFront,btnDownLoadQuit,proBarDownLoad,
				lblProgressInfoDownLoad,proBarDownloadForAll);
			Thread t = new Thread(new ThreadStart(downloader.StartDownload));
			t.Start();
		}

		/// <summary>
		/// Does nothing if no downloader exists yet.
		/// </summary>
		private void btnDownLoadStop_Click(object sender, System.EventArgs e)//点击"下载界面"的停止按钮
		{
			if(downloader!=null)
				downloader.StopDownload();
		}

		/// <summary>
		/// The loop finds the first row not marked Deleted. leftFiles counts from that row to the
		/// end: with 10 rows of which the first 3 are deleted, i is 3 and leftFiles is 7. With an
		/// empty or fully deleted table, index stays -1 and leftFiles stays 0.
		/// </summary>
		private void btnDownLoadQuit_Click(object sender, System.EventArgs e) //按“退出按钮”
		{
			//保存下载状态xml

			//统计最近一个未下载的更新文件信息
			int index = -1;
			int leftFiles = 0;
			DataRow fileItems = null;
			for(int i=0; i<leftDownLoadFileList.Rows.Count; i++)
			{
				if(leftDownLoadFileList.Rows[i].RowState == DataRowState.Deleted)
				{
					continue;
				}
				index = i;
				leftFiles = leftDownLoadFileList.Rows.Count - i;
				fileItems = leftDownLoadFileList.Rows[i];
				break;
			}

			string confirmInfo = string.Empty;
			if(leftFiles != 0)
				confirmInfo = "你还有" + leftFiles.ToString() + "个文件没有下载，确认退出吗？";
			else
				confirmInfo = "确认退出吗？";

			// The prompt names the number of files left, if there are any.
			if(System.Windows.Forms.DialogResult.No == MessageBox.Show(confirmInfo,"询问",MessageBoxButtons.YesNo,MessageBoxIcon.Question))
			{
				exitFlag = false;
				return;
			}
			else
			{
				//如果下载文件表为空，则：
				if(index == -1)
				{
					// Nothing is left to download, so the current system's entry is matched by
					// name and marked CancleDownLoadFiles with cleared params. On the next run,
					// btnChooseNext_Click sends this status to ResumeBackupFile.
					for(int i=0; i<UpdateDefinition.config.EuscInfo.ErrorInfo.Length; i++)
					{
						if(UpdateDefinition.config.EuscInfo.ErrorInfo[i].SystemName == UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].SystemName)
						{
							UpdateDefinition.config.EuscInfo.ErrorInfo[i].Status	= UpdateDefinition.CancleDownLoadFiles;
							
							//下次直接从下载文件失败开始接着做
							UpdateDefinition.config.EuscInfo.ErrorInfo[i].Params.FileId = string.Empty;
							UpdateDefinition.config.EuscInfo.ErrorInfo[i].Params.FileName = string.Empty;
							UpdateDefinition.config.EuscInfo.ErrorInfo[i].Params.FileVersion = string.Empty;
							UpdateDefinition.config.EuscInfo.ErrorInfo[i].Params.MajorSysVersion = string.Empty;
					
							UpdateDefinition.config.EuscInfo.LastUpdateSystem.SystemName = UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].SystemName;
							break;
						}
					}

					// Both LeftUpdateFileList.xml and AllUpdateFileList.xml get the full
					// updateFileList here. After that, the ClientInfo objects that exist and the
					// config are saved.
					try
					{
						//保存更新文件列表
						DataSet dsFilesList = new DataSet();
						DataTable dtFilesList = UpdateDefinition.updateFileList.Copy();
						dsFilesList.Tables.Add(dtFilesList);
						dsFilesList.WriteXml(UpdateDefinition.config.EuscInfo.BaseInfo.CachePath + "LeftUpdateFileList.xml");
						
						//保存更新文件列表
						DataSet dsFilesList1 = new DataSet();
						DataTable dtFilesList1 = UpdateDefinition.updateFileList.Copy();
						dsFilesList1.Tables.Add(dtFilesList1);
						dsFilesList1.WriteXml(UpdateDefinition.config.EuscInfo.BaseInfo.CachePath + "AllUpdateFileList.xml");

						//保存"NewClientInfo.xml"文件：
						if(UpdateDefinition.newXML != null)
							UpdateCommomMethod.SerializeObject(UpdateDefinition.newXML,"NewClientInfo");
			
						//保存"OldClientInfo.xml"文件：
						if(UpdateDefinition.oldXML != null)
							UpdateCommomMethod.SerializeObject(UpdateDefinition.oldXML,"OldClientInfo");

						//保存"config.xml"文件：
						UpdateConfigManager.UpdateMajorSysConfig(UpdateDefinition.config);
					}
					catch(Exception ex)
					{
						// If saving fails, the user may cancel the exit by answering "No" or quit
						// anyway by answering "Yes".
						string message = "退出时保存信息失败！";
						message += "\n异常信息为：" + ex.Message;
						message += "\n是否继续？";
						if(System.Windows.Forms.DialogResult.No == MessageBox.Show(message,"询问",MessageBoxButtons.YesNo,MessageBoxIcon.Question))
						{
							exitFlag = false;
							return;
						}
					}

					exitFlag = true;
					Application.Exit();

				}
				else
				{
					// Files remain, so the status becomes DownLoadFilesError. Cells 1, 2 and 4 of
					// the first pending row are stored as FileId, FileName and FileVersion. The
					// next run routes this status to ResumeDownLoadFile, whose prompt shows
					// FileName.
					for(int i=0; i<UpdateDefinition.config.EuscInfo.ErrorInfo.Length; i++)
					{
						if(UpdateDefinition.config.EuscInfo.ErrorInfo[i].SystemName == UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].SystemName)
						{
							UpdateDefinition.config.EuscInfo.ErrorInfo[i].Status	= UpdateDefinition.DownLoadFilesError;
							
							//下次下载开始是从未下载成功的状态开始
							UpdateDefinition.config.EuscInfo.ErrorInfo[i].Params.FileId = fileItems[1].ToString();	//如果第一次没有下载过一个文件就直接退出
							UpdateDefinition.config.EuscInfo.ErrorInfo[i].Params.FileName = fileItems[2].ToString();	//则下次下载文件继续下原来的文件列表继续下载
							UpdateDefinition.config.EuscInfo.ErrorInfo[i].Params.FileVersion = fileItems[4].ToString();
							
							if(UpdateDefinition.oldXML == null)
								UpdateDefinition.config.EuscInfo.ErrorInfo[i].Params.MajorSysVersion = UpdateDefinition.InitVersion;
							else
								UpdateDefinition.config.EuscInfo.ErrorInfo[i].Params.MajorSysVersion = UpdateDefinition.oldXML.MajorSysVersion;
					
							UpdateDefinition.config.EuscInfo.LastUpdateSystem.SystemName = UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].SystemName;
							break;
						}
					}

					try
					{
						//保存未下载文件列表
						DataSet dsFilesList = new DataSet();
						// Unlike the branch above, only the pending rows go to
						// LeftUpdateFileList.xml, and the full list goes to AllUpdateFileList.xml.
						DataTable dtFilesList = new DataTable();
						dtFilesList = leftDownLoadFileList.Copy();
						dsFilesList.Tables.Add(dtFilesList);
						dsFilesList.WriteXml(UpdateDefinition.config.EuscInfo.BaseInfo.CachePath + "LeftUpdateFileList.xml");
						
						
						//保存全部文件列表
						DataSet dsFilesList1 = new DataSet();
						DataTable dtFilesList1 = new DataTable();
						dtFilesList1 = UpdateDefinition.updateFileList.Copy();
						dsFilesList1.Tables.Add(dtFilesList1);
						dsFilesList1.WriteXml(UpdateDefinition.config.EuscInfo.BaseInfo.CachePath + "AllUpdateFileList.xml");

						//保存"NewClientInfo.xml"文件：
						if(UpdateDefinition.newXML != null)
							UpdateCommomMethod.SerializeObject(UpdateDefinition.newXML,"NewClientInfo");

						//保存"OldClientInfo.xml"文件：
						if(UpdateDefinition.oldXML != null)
							UpdateCommomMethod.SerializeObject(UpdateDefinition.oldXML,"OldClientInfo");

						//保存"config.xml"文件：
						UpdateConfigManager.UpdateMajorSysConfig(UpdateDefinition.config);
					}
					catch(Exception ex)
					{
						string message = "退出时保存信息失败！";
						message += "\n异常信息为：" + ex.Message;
						message += "\n是否继续？";
						if(System.Windows.Forms.DialogResult.No == MessageBox.Show(message,"询问",MessageBoxButtons.YesNo,MessageBoxIcon.Question))
						{
							exitFlag = false;
							return;
						}
					}

					exitFlag = true;
					Application.Exit();
				}
			}
		}
		#endregion
		
		#region 更新文件操作执行前检查
		/// <summary>
		/// "Yes" restores the state saved on quit and starts downloading the remaining files at
		/// once. "No" sets up a fresh version check instead. The exception thrown when saved files
		/// are missing is caught by btnChooseNext_Click.
		/// </summary>
		private void ResumeDownLoadFile()
		{
			string confirmInfo = string.Empty;
			confirmInfo = "上次更新" + cmbChooseMajorSys.Text + "时，" +
				"从文件" + UpdateDefinition.config.EuscInfo.ErrorInfo[UpdateDefinition.config.CurrentSystemIndex].Params.FileName +
				"开始所有的剩余文件都没下载。";
			confirmInfo += "\n本次更新是否接着上次步骤继续？";
			if (System.Windows.Forms.DialogResult.Yes == System.Windows.Forms.MessageBox.Show(confirmInfo, "询问", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question))
			{
				if(!UpdateCommomMethod.CheckMustExistFilesToContinue())
				{
					confirmInfo = "上次退出时保存的信息不全，本次更新不能接着上次步骤继续更新，请重新选择更新方式！";
					throw new Exception(confirmInfo);
				}

				// The saved NewClientInfo is loaded and written to the cache as
				// "<SystemName>.ClientInfo.xml".
				UpdateCommomMethod.DeSerializeObject(out UpdateDefinition.newXML,"NewClientInfo");
				//生成新的ClientInfo.xml文件(主系统版本号可能没有变化，但是微调子系统可能会被重罗，故ClientInfo.xml文件永远都是最新的)
				string tempFileDir = UpdateDefinition.config.EuscInfo.BaseInfo.CachePath + UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].SystemName + ".ClientInfo.xml";
				UpdateCommomMethod.ConvertObjectToFile(UpdateDefinition.newXML,tempFileDir);

				//加载"OldClientInfo.xml"文件
				string oldClientInfoDir = UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].BaseInfo.InstallPath;
				// A trailing backslash is added if missing, so the file name is not glued onto the
				// last folder name.
				if(!oldClientInfoDir.EndsWith(@"\"))
					oldClientInfoDir += @"\";
				oldClientInfoDir += UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].SystemName + ".ClientInfo.xml";
				try
				{
					UpdateDefinition.oldXML = new ClientInfoXML(oldClientInfoDir);
				}
				catch(Exception)
				{
					// If the installed ClientInfo cannot be loaded, oldXML is set to null. The
					// backup step then treats the system as a first install and adds no ClientInfo
					// row.
					UpdateDefinition.oldXML = null;
				}
				
				// Both lists come back from the cache. Their statuses are reset to "待下载...", then
				// AcceptChanges sets the baseline, as in btnCheckNext_Click.
				UpdateDefinition.updateFileList = UpdateCommomMethod.ResumeFileList("AllUpdateFileList.xml");
				leftDownLoadFileList = UpdateCommomMethod.ResumeFileList("LeftUpdateFileList.xml");

				for(int i=0; i<leftDownLoadFileList.Rows.Count; i++)
				{
					leftDownLoadFileList.Rows[i][0] = "待下载...";
				}
				leftDownLoadFileList.AcceptChanges();
				downLoadFileList = leftDownLoadFileList.Copy();
				
				FillWorkingListView(this.lsvFilesDownLoadFileList,leftDownLoadFileList);
				tabControl1.SelectedIndex = 3;
				downloader = new DownLoadFilesManager(this,lstBoxInfoDownLoad,lsvFilesDownLoadFileList,leftDownLoadFileList,
					btnDownLoadStop,btnDownLoadStart,btnDownLoadNext,btnDownloadFront,btnDownLoadQuit,proBarDownLoad,
					lblProgressInfoDownLoad,proBarDownloadForAll);
				Thread t = new Thread(new ThreadStart(downloader.StartDownload));
				t.Start();
			}
			else
			{
				// Same setup as the fresh path in btnChooseNext_Click, except that the
				// all-download checkbox is also cleared.
				tabControl1.SelectedIndex = 2;
				lstboxInfoCheckVersion.Items.Clear();
				ltvFilesCheckVersion.Items.Clear();
				ckbAllDownLoad.Checked = false;
			
				btnCheckFront.Enabled		= true;
				btnCheckNext.Enabled		= false;
				btnStartCheck.Enabled		= true;
				btnStopCheck.Enabled		= false;
				btnCheckQuit.Enabled		= true;
				lstboxInfoCheckVersion.Items.Add("更新" + majorSysInfo[cmbChooseMajorSys.SelectedIndex].majorSysText + "，请点击[开始检查]按钮，启动检查版本操作...");
				lstboxInfoCheckVersion.SelectedIndex = lstboxInfoCheckVersion.Items.Count-1;

				EUSOperationState.isChoosedFlag = true;
			}
		}

		#endregion
		#region 保存文件操作
		/// <summary>
		/// Returns to the download page.
		/// </summary>
		private void btnBackupFront_Click(object sender, System.EventArgs e)
		{
			tabControl1.SelectedIndex = 3;
		}
		#endregion
	}
}
