/*
 * Handles the backup and update pages of the wizard form, including the resume paths that pick up
 * an interrupted run. The work runs on background threads: BackupFilesManager and
 * UpdateFilesManager receive the form's controls and a "left" DataTable of files still to process,
 * and the stop buttons call their Stop methods. The handlers share static state in
 * UpdateDefinition (config, updateFileList, newXML, oldXML, stopOperation) and flags in
 * EUSOperationState. Quitting writes the remaining and full file lists to LeftUpdateFileList.xml
 * and AllUpdateFileList.xml in the cache folder, serializes the manifests and records a per-system
 * error status. ResumeBackupFile and ResumeUpdateFile read these back on the next run.
 */
using System;
using System.Data;
using System.Threading;
using System.Windows.Forms;
using Renlera.QP.Update.UpdateCommon;

using Renlera.QP.Update.EUSOperation;

namespace Renlera.QP.Update.QPUpdate
{
    public partial class Form1 : Form
    {
        #region 备份事件处理

        /// <summary>
        /// 进入下一步：启动更新文件，或切换到更新文件页面
        /// </summary>
        private void btnBackupNext_Click(object sender, EventArgs e)
        {
            //标记停止备份/更新操作状态为fasle
            UpdateDefinition.stopOperation = false;

            //当不是续传文件，只是由备份文件那一步后退一步时，直接转到更新页面
            if (!EUSOperationState.isUpdatedFlag)
            {
                //切换到更新文件页面
                this.tabControl1.SelectedIndex = 5;

                //在更新列表末尾加入客户端清单文件
                leftUpdateFileList = UpdateDefinition.updateFileList.Copy();
                // The row is added to a copy, so UpdateDefinition.updateFileList itself never
                // gains the manifest row; AddClientInfoRow needs UpdateDefinition.newXML to be
                // set.
                AddClientInfoRow(leftUpdateFileList);

                // Column 0 holds the status text shown in the list view; every row is reset to
                // pending.
                for (int i=0;i<leftUpdateFileList.Rows.Count;i++)
                    leftUpdateFileList.Rows[i][0] = "待更新...";
                // AcceptChanges marks every row Unchanged. A row later removed with Delete() then
                // stays in Rows with state Deleted until the next AcceptChanges, and the quit
                // handler relies on that when it counts the files left.
                leftUpdateFileList.AcceptChanges();
                // This updateFileList is the form's own field: a snapshot of the full list taken
                // before the worker starts changing leftUpdateFileList.
                updateFileList = leftUpdateFileList.Copy();
                FillWorkingListView(this.lsvUpdateFileList, leftUpdateFileList);

                //启动更新文件线程
                updater = new UpdateFilesManager(
                    this,
                    lstBoxInfoUpdate,
                    lsvUpdateFileList,
                    leftUpdateFileList,
                    btnUpdateStop,
                    btnUpdateComplete,
                    btnUpdateQuit,
                    btnUpdateStart,
                    proBarUpdate,
                    lblProgressInfoUpdate,
                    proBarUpdateForAll);
                // The handler returns at once; progress and button states are left to the
                // UpdateFilesManager running on this thread.
                Thread updateThread = new Thread(new ThreadStart(updater.StartUpdate));
                updateThread.Start();
            }
            //当是续传文件时，直接跳转到更新文件页面
            else
                this.tabControl1.SelectedIndex = 5;
        }

        /// <summary>
        /// 在更新列表末尾加入客户端清单文件（新版本）
        /// </summary>
        private void AddClientInfoRow(DataTable fileList)
        {
            // The table must have every column named here. The file version is the new manifest's
            // major version, and deploytype "2" and updatetype UPDATE_TYPE are stored as given.
            DataRow newRow = fileList.NewRow();
            newRow["status"] = "";
            newRow["fileid"] = "";
            newRow["filename"] = UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].SystemName + ".ClientInfo.xml";
            newRow["filepath"] = ".\\";
            newRow["fileversion"] = UpdateDefinition.newXML.MajorSysVersion;
            newRow["filecrc"] = "";
            newRow["cuscode"] = "";
            newRow["readme"] = "";
            newRow["compilever"] = "";
            newRow["updatedate"] = "";
            newRow["deploytype"] = "2";
            newRow["updatetype"] = UpdateDefinition.UPDATE_TYPE;
            fileList.Rows.Add(newRow);
        }

        /// <summary>
        /// 启动备份
        /// </summary>
        private void btnBackupStart_Click(object sender, EventArgs e)
        {
            //标记停止备份/更新操作状态为fasle
            UpdateDefinition.stopOperation = false;

            //设置退出标记
            this.exitFlag = false;

            //设置按钮状态
            this.btnBackupStart.Enabled = false;
            // Only Stop is enabled while the backup thread runs, so the user cannot start a second
            // worker or leave the page.
            this.btnBackupStop.Enabled = true;
            this.btnBackupNext.Enabled = false;
            this.btnBackupFront.Enabled = false;
            this.btnBackupQuit.Enabled = false;

            //开始备份
            this.tabControl1.SelectedIndex = 4;
            this.lstBoxInfoBackup.Items.Add("");
            this.lstBoxInfoBackup.Items.Add("启动继续备份文件...");
            this.lstBoxInfoBackup.SelectedIndex = this.lstBoxInfoBackup.Items.Count - 1;
            // The worker is given leftBackupFileList as it stands, including any state left by an
            // earlier run.
            backuper = new BackupFilesManager(
                this,
                lsvFilesBackupList,
                leftBackupFileList,
                btnBackupStop,
                btnBackupStart,
                btnBackupQuit,
                btnBackupNext,
                btnBackupFront,
                lblProgressBarInfoBackup,
                proBarBackup,
                lstBoxInfoBackup,
                proBarBackupForAll);

            Thread backupThread = new Thread(new ThreadStart(backuper.StartBackup));
            backupThread.Start();
        }

        /// <summary>
        /// 停止备份
        /// </summary>
        private void btnBackupStop_Click(object sender, EventArgs e)
        {
            // This only asks the worker to stop; the handler does not wait for the thread.
            if (backuper != null)
                backuper.StopBackup();
        }

        /// <summary>
        /// 退出备份
        /// </summary>
        private void btnBackupQuit_Click(object sender, EventArgs e)
        {
            //找出哪部分剩余文件没有备份
            int currentIndex = -1;
            int leftFiles = 0;
            DataRow currentRow = null;
            // The first row not marked Deleted is taken as the next unfinished file, and leftFiles
            // counts it and every row after it. Example: 10 rows with the first 3 Deleted give
            // currentIndex 3 and leftFiles 7. If no such row exists, currentIndex stays -1 and
            // leftFiles 0.
            for (int i = 0; i < leftBackupFileList.Rows.Count; i++)
            {
                if (leftBackupFileList.Rows[i].RowState == DataRowState.Deleted)
                    continue;
                else
                {
                    currentIndex = i;
                    leftFiles = leftBackupFileList.Rows.Count - i;
                    currentRow = leftBackupFileList.Rows[i];
                    break;
                }
            }

            string text = string.Empty;
            if (leftFiles != 0)
                text = "你还有" + leftFiles.ToString() + "个文件没有备份，确认退出吗？";
            else
                text = "确认退出吗？";

            // Answering No only clears exitFlag; nothing is saved.
            if (DialogResult.No == MessageBox.Show(text, "询问", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                this.exitFlag = false;
            else
            {
                // currentIndex -1 means no backup row is left. The status is saved as
                // CancleBackupFiles with empty file details, and the saved remaining list is the
                // whole update list plus the manifest row, so a resume continues at the update
                // step.
                if (currentIndex == -1)
                {
                    //保存系统错误状态
                    for (int i = 0; i < UpdateDefinition.config.EuscInfo.ErrorInfo.Length; i++)
                    {
                        // The error entry is found by system name; if no entry matches, no status
                        // is recorded.
                        if (UpdateDefinition.config.EuscInfo.ErrorInfo[i].SystemName == UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].SystemName)
                        {
                            UpdateDefinition.config.EuscInfo.ErrorInfo[i].Status = UpdateDefinition.CancleBackupFiles;
                            UpdateDefinition.config.EuscInfo.ErrorInfo[i].Params.FileId = string.Empty;
                            UpdateDefinition.config.EuscInfo.ErrorInfo[i].Params.FileName = string.Empty;
                            UpdateDefinition.config.EuscInfo.ErrorInfo[i].Params.FileVersion = string.Empty;
                            UpdateDefinition.config.EuscInfo.ErrorInfo[i].Params.MajorSysVersion = string.Empty;
                            UpdateDefinition.config.EuscInfo.LastUpdateSystem.SystemName = UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].SystemName;
                            break;
                        }
                    }

                    //保存数据
                    try
                    {
                        // LeftUpdateFileList.xml gets the full update list with the manifest row,
                        // because no file has been updated yet; AllUpdateFileList.xml gets the
                        // list without that row.
                        DataSet tempWritedSet1 = new DataSet();
                        DataTable leftUpdateFileListTemp1 = UpdateDefinition.updateFileList.Copy();
                        AddClientInfoRow(leftUpdateFileListTemp1);
                        tempWritedSet1.Tables.Add(leftUpdateFileListTemp1);
                        string filePath1 = UpdateDefinition.config.EuscInfo.BaseInfo.CachePath;
                        tempWritedSet1.WriteXml(filePath1 + "LeftUpdateFileList.xml");

                        DataSet tempWritedSet = new DataSet();
                        DataTable leftUpdateFileListTemp = UpdateDefinition.updateFileList.Copy();
                        tempWritedSet.Tables.Add(leftUpdateFileListTemp);
                        string filePath = UpdateDefinition.config.EuscInfo.BaseInfo.CachePath;
                        tempWritedSet.WriteXml(filePath + "AllUpdateFileList.xml");

                        // On resume, newXML is restored from NewClientInfo, while oldXML is
                        // reloaded from the install folder.
                        if (UpdateDefinition.newXML != null)
                            UpdateCommomMethod.SerializeObject(UpdateDefinition.newXML, "NewClientInfo");
                        if (UpdateDefinition.oldXML != null)
                            UpdateCommomMethod.SerializeObject(UpdateDefinition.oldXML, "OldClientInfo");

                        // The configuration with the new error status is saved last, so a failure
                        // in any earlier write skips it.
                        UpdateConfigManager.UpdateMajorSysConfig(UpdateDefinition.config);
                    }
                    catch (Exception ex)
                    {
                        string message = "退出时保存信息失败！";                        
                        message += "\n异常信息为：" + ex.Message;
                        message += "\n是否继续？";
                        // After a save failure, Yes still quits with whatever was written before
                        // the failure, and No keeps the form open.
                        if (DialogResult.No == MessageBox.Show(message, "询问", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                        {
                            this.exitFlag = false;
                            return;
                        }
                    }

                    this.exitFlag = true;
                    Application.Exit();
                    return;
                }

                //保存系统错误状态
                for (int i = 0; i < UpdateDefinition.config.EuscInfo.ErrorInfo.Length; i++)
                {
                    if (UpdateDefinition.config.EuscInfo.ErrorInfo[i].SystemName == UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].SystemName)
                    {
                        // The status becomes BackupFilesError, and the first unfinished row's
                        // columns 1, 2 and 4 are saved, by position, as file id, name and version.
                        UpdateDefinition.config.EuscInfo.ErrorInfo[i].Status = UpdateDefinition.BackupFilesError;
                        UpdateDefinition.config.EuscInfo.ErrorInfo[i].Params.FileId = currentRow[1].ToString();
                        UpdateDefinition.config.EuscInfo.ErrorInfo[i].Params.FileName = currentRow[2].ToString();
                        UpdateDefinition.config.EuscInfo.ErrorInfo[i].Params.FileVersion = currentRow[4].ToString();
                        // Without a local manifest, the saved major version is InitVersion.
                        if (UpdateDefinition.oldXML == null)
                            UpdateDefinition.config.EuscInfo.ErrorInfo[i].Params.MajorSysVersion = UpdateDefinition.InitVersion;
                        else
                            UpdateDefinition.config.EuscInfo.ErrorInfo[i].Params.MajorSysVersion = UpdateDefinition.oldXML.MajorSysVersion;
                        UpdateDefinition.config.EuscInfo.LastUpdateSystem.SystemName = UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].SystemName;
                        break;
                    }
                }

                //保存数据
                try
                {
                    DataSet tempWritedSet = new DataSet();
                    DataTable leftUpdateFileListTemp = new DataTable();
                    // Here the remaining backup rows, not the update list, go to
                    // LeftUpdateFileList.xml, and ResumeBackupFile reads that file back as its
                    // backup work list.
                    leftUpdateFileListTemp = leftBackupFileList.Copy();
                    tempWritedSet.Tables.Add(leftUpdateFileListTemp);
                    string filePath = UpdateDefinition.config.EuscInfo.BaseInfo.CachePath;
                    tempWritedSet.WriteXml(filePath + "LeftUpdateFileList.xml");

                    DataSet tempWritedSet1 = new DataSet();
                    DataTable updateFileListTemp = new DataTable();
                    updateFileListTemp = UpdateDefinition.updateFileList.Copy();
                    tempWritedSet1.Tables.Add(updateFileListTemp);
                    string filePath1 = UpdateDefinition.config.EuscInfo.BaseInfo.CachePath;
                    tempWritedSet1.WriteXml(filePath1 + "AllUpdateFileList.xml");

                    if (UpdateDefinition.newXML != null)
                        UpdateCommomMethod.SerializeObject(UpdateDefinition.newXML, "NewClientInfo");
                    if (UpdateDefinition.oldXML != null)
                        UpdateCommomMethod.SerializeObject(UpdateDefinition.oldXML, "OldClientInfo");

                    UpdateConfigManager.UpdateMajorSysConfig(UpdateDefinition.config);
                }
                catch (Exception ex)
                {
                    string message = "退出时保存信息失败！";
                    message += "\n异常信息为：" + ex.Message;
                    message += "\n是否继续？";
                    if (DialogResult.No == MessageBox.Show(message, "询问", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                    {
                        this.exitFlag = false;
                        return;
                    }
                }

                this.exitFlag = true;
                Application.Exit();
            }
        }

        /// <summary>
        /// 续传备份文件
        /// </summary>
        private void ResumeBackupFile()
        {
            // No returns to the check-version page with its controls reset. Yes restores state
            // from the cache and restarts the backup thread on the saved remaining list. A saved
            // status of CancleDownLoadFiles picks the wording about quitting at the backup step;
            // any other status names the file the backup stopped at.
            string info = string.Empty;
            if (UpdateDefinition.config.EuscInfo.ErrorInfo[UpdateDefinition.config.CurrentSystemIndex].Status == UpdateDefinition.CancleDownLoadFiles)
                info += "上次更新" + this.cmbChooseMajorSys.Text + "时，执行到备份文件步骤就退出了，本次更新是否接着上次步骤继续？";
            else
            {
                info += "上次更新" + this.cmbChooseMajorSys.Text + "时，从文件" + UpdateDefinition.config.EuscInfo.ErrorInfo[UpdateDefinition.config.CurrentSystemIndex].Params.FileName + "开始所有的剩余文件都没备份。";
                info += "\n本次更新是否接着上次步骤继续？";
            }

            if (DialogResult.No == MessageBox.Show(info, "询问", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                this.tabControl1.SelectedIndex = 2;

                //清空检查版本界面状态
                this.lstboxInfoCheckVersion.Items.Clear();
                this.ltvFilesCheckVersion.Items.Clear();
                this.ckbAllDownLoad.Checked = false;
                this.btnCheckFront.Enabled = true;
                this.btnCheckNext.Enabled = false;
                this.btnStartCheck.Enabled = true;
                this.btnStopCheck.Enabled = false;
                this.btnCheckQuit.Enabled = true;
                this.lstboxInfoCheckVersion.Items.Add("更新" + this.majorSysInfo[this.cmbChooseMajorSys.SelectedIndex].majorSysText + "，请点击[开始检查]按钮，启动检查版本操作...");
                this.lstboxInfoCheckVersion.SelectedIndex = this.lstboxInfoCheckVersion.Items.Count - 1;
                EUSOperationState.isChoosedFlag = true;
            }
            else
            {
                //如果检查更新记录文件或者新的客户端清单文件不存在继续更新失败
                if (!UpdateCommomMethod.CheckMustExistFilesToContinue())
                {
                    info = "上次退出时保存的信息不全，本次更新不能接着上次步骤继续更新，请重新选择更新方式！";
                    // Throws rather than returning, so the caller must catch the exception and
                    // show this message.
                    throw new Exception(info);
                }

                //反序列化最新的客户端配置文件内容
                UpdateCommomMethod.DeSerializeObject(out UpdateDefinition.newXML, "NewClientInfo");
                string tempFileDir = UpdateDefinition.config.EuscInfo.BaseInfo.CachePath + UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].SystemName + ".ClientInfo.xml";
                UpdateCommomMethod.ConvertObjectToFile(UpdateDefinition.newXML, tempFileDir);

                string oldClientInfoDir = UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].BaseInfo.InstallPath;
                if (!oldClientInfoDir.EndsWith("\\"))
                    oldClientInfoDir += "\\";
                oldClientInfoDir += UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].SystemName + ".ClientInfo.xml";
                try
                {
                    // A missing or unreadable local manifest leaves oldXML null and is treated as
                    // a first install, the same rule IsNeedUpdate uses.
                    UpdateDefinition.oldXML = new ClientInfoXML(oldClientInfoDir);
                }
                catch (Exception)
                {
                    UpdateDefinition.oldXML = null;
                }

                //恢复文件列表信息
                UpdateDefinition.updateFileList = UpdateCommomMethod.ResumeFileList("AllUpdateFileList.xml");
                leftBackupFileList = UpdateCommomMethod.ResumeFileList("LeftUpdateFileList.xml");

                //将备份文件列表的状态修改为"待备份..."
                for (int i = 0; i < leftBackupFileList.Rows.Count; i++)
                {
                    leftBackupFileList.Rows[i][0] = "待备份...";
                }
                // As on a fresh start, AcceptChanges lets the quit handler's Deleted check work on
                // this list.
                leftBackupFileList.AcceptChanges();
                // backupFileList keeps the full snapshot taken before the worker changes the
                // remaining list.
                backupFileList = leftBackupFileList.Copy();
                FillWorkingListView(this.lsvFilesBackupList, leftBackupFileList);

                //续传备份
                this.tabControl1.SelectedIndex = 4;
                backuper = new BackupFilesManager(
                    this,
                    lsvFilesBackupList,
                    leftBackupFileList,
                    btnBackupStop,
                    btnBackupStart,
                    btnBackupQuit,
                    btnBackupNext,
                    btnBackupFront,
                    lblProgressBarInfoBackup,
                    proBarBackup,
                    lstBoxInfoBackup,
                    proBarBackupForAll);

                Thread backupThread = new Thread(new ThreadStart(backuper.StartBackup));
                backupThread.Start();
                return;
            }
        }

        #endregion
        #region 更新事件处理

        /// <summary>
        /// 启动更新
        /// </summary>
        private void btnUpdateStart_Click(object sender, EventArgs e)
        {
            //标记停止备份/更新操作状态为fasle
            UpdateDefinition.stopOperation = false;

            //设置退出标记
            this.exitFlag = false;

            //设置按钮状态
            this.btnUpdateStart.Enabled = false;
            // The worker restarts on leftUpdateFileList as it currently stands.
            this.btnUpdateStop.Enabled = true;
            this.btnUpdateComplete.Enabled = false;
            this.btnUpdateQuit.Enabled = false;
            this.tabControl1.SelectedIndex = 5;
            this.lstBoxInfoUpdate.Items.Add("");
            this.lstBoxInfoUpdate.Items.Add("启动继续更新文件...");
            this.lstBoxInfoUpdate.SelectedIndex = this.lstBoxInfoUpdate.Items.Count - 1;

            //启动更新文件线程
            updater = new UpdateFilesManager(
                this,
                lstBoxInfoUpdate,
                lsvUpdateFileList,
                leftUpdateFileList,
                btnUpdateStop,
                btnUpdateComplete,
                btnUpdateQuit,
                btnUpdateStart,
                proBarUpdate,
                lblProgressInfoUpdate,
                proBarUpdateForAll);
            Thread updateThread = new Thread(new ThreadStart(updater.StartUpdate));
            updateThread.Start();
        }

        /// <summary>
        /// 停止更新
        /// </summary>
        private void btnUpdateStop_Click(object sender, EventArgs e)
        {
            if (updater != null)
                updater.StopUpdate();
        }

        /// <summary>
        /// 退出
        /// </summary>
        private void btnUpdateQuit_Click(object sender, EventArgs e)
        {
            //找出哪部分剩余文件没有更新
            int currentIndex = -1;
            int leftFiles = 0;
            DataRow currentRow = null;
            // This is the same scan as the backup quit handler, but an empty result does not
            // branch here: a null currentRow saves empty file details.
            for (int i = 0; i < leftUpdateFileList.Rows.Count; i++)
            {
                if (leftUpdateFileList.Rows[i].RowState == DataRowState.Deleted)
                    continue;
                else
                {
                    currentIndex = i;
                    leftFiles = leftUpdateFileList.Rows.Count - i;
                    currentRow = leftUpdateFileList.Rows[i];
                    break;
                }
            }

            string text = string.Empty;
            if (leftFiles != 0)
                text = "你还有" + leftFiles.ToString() + "个文件没有更新，确认退出吗？";
            else
                text = "确认退出吗？";

            if (DialogResult.No == MessageBox.Show(text, "询问", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                this.exitFlag = false;
            else
            {
                //保存系统错误状态
                for (int i = 0; i < UpdateDefinition.config.EuscInfo.ErrorInfo.Length; i++)
                {
                    if (UpdateDefinition.config.EuscInfo.ErrorInfo[i].SystemName == UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].SystemName)
                    {
                        // The status is UpdateFilesError even when no file is left.
                        UpdateDefinition.config.EuscInfo.ErrorInfo[i].Status = UpdateDefinition.UpdateFilesError;
                        UpdateDefinition.config.EuscInfo.ErrorInfo[i].Params.FileId = currentRow == null ? string.Empty : currentRow[1].ToString();
                        UpdateDefinition.config.EuscInfo.ErrorInfo[i].Params.FileName = currentRow == null ? string.Empty : currentRow[2].ToString();
                        UpdateDefinition.config.EuscInfo.ErrorInfo[i].Params.FileVersion = currentRow == null ? string.Empty : currentRow[4].ToString();
                        if (UpdateDefinition.oldXML == null)
                            UpdateDefinition.config.EuscInfo.ErrorInfo[i].Params.MajorSysVersion = UpdateDefinition.InitVersion;
                        else
                            UpdateDefinition.config.EuscInfo.ErrorInfo[i].Params.MajorSysVersion = UpdateDefinition.oldXML.MajorSysVersion;
                        UpdateDefinition.config.EuscInfo.LastUpdateSystem.SystemName = UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].SystemName;
                        break;
                    }
                }

                //保存数据
                try
                {
                    DataSet tempWritedSet = new DataSet();
                    DataTable leftUpdateFileListTemp = new DataTable();
                    // The remaining update list is saved exactly as it is, with no manifest row
                    // added.
                    leftUpdateFileListTemp = leftUpdateFileList.Copy();
                    tempWritedSet.Tables.Add(leftUpdateFileListTemp);
                    string filePath = UpdateDefinition.config.EuscInfo.BaseInfo.CachePath;
                    tempWritedSet.WriteXml(filePath + "LeftUpdateFileList.xml");

                    DataSet tempWritedSet1 = new DataSet();
                    DataTable updateFileListTemp = new DataTable();
                    updateFileListTemp = UpdateDefinition.updateFileList.Copy();
                    tempWritedSet1.Tables.Add(updateFileListTemp);
                    string filePath1 = UpdateDefinition.config.EuscInfo.BaseInfo.CachePath;
                    tempWritedSet1.WriteXml(filePath1 + "AllUpdateFileList.xml");

                    if (UpdateDefinition.newXML != null)
                        UpdateCommomMethod.SerializeObject(UpdateDefinition.newXML, "NewClientInfo");
                    if (UpdateDefinition.oldXML != null)
                        UpdateCommomMethod.SerializeObject(UpdateDefinition.oldXML, "OldClientInfo");

                    UpdateConfigManager.UpdateMajorSysConfig(UpdateDefinition.config);
                }
                catch (Exception ex)
                {
                    string message = "退出时保存信息失败！";
                    message += "\n异常信息为：" + ex.Message;
                    message += "\n是否继续？";
                    if (DialogResult.No == MessageBox.Show(message, "询问", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                    {
                        this.exitFlag = false;
                        return;
                    }
                }

                this.exitFlag = true;
                Application.Exit();
            }
        }

        /// <summary>
        /// 更新完成
        /// </summary>
        private void btnUpdateComplete_Click(object sender, EventArgs e)
        {
            // Exits without saving the lists or the status.
            this.exitFlag = true;
            Application.Exit();
        }

        /// <summary>
        /// 续传更新文件
        /// </summary>
        private void ResumeUpdateFile()
        {
            string info = string.Empty;
            // A saved status of CancleBackupFiles, written when the user quit after every backup
            // was done, picks the wording about quitting at the update step; any other status
            // names the file the update stopped at.
            if (UpdateDefinition.config.EuscInfo.ErrorInfo[UpdateDefinition.config.CurrentSystemIndex].Status == UpdateDefinition.CancleBackupFiles)
                info += "上次更新" + this.cmbChooseMajorSys.Text + "时，执行到更新文件步骤就退出了，本次更新是否接着上次步骤继续？";
            else
            {
                info += "上次更新" + this.cmbChooseMajorSys.Text + "时，从文件" + UpdateDefinition.config.EuscInfo.ErrorInfo[UpdateDefinition.config.CurrentSystemIndex].Params.FileName + "开始所有的剩余文件都没更新。";
                info += "\n本次更新是否接着上次步骤继续？";
            }

            if (DialogResult.No == MessageBox.Show(info, "询问", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                this.tabControl1.SelectedIndex = 2;

                //清空检查版本界面状态
                this.lstboxInfoCheckVersion.Items.Clear();
                this.ltvFilesCheckVersion.Items.Clear();
                this.ckbAllDownLoad.Checked = false;
                this.btnCheckFront.Enabled = true;
                this.btnCheckNext.Enabled = false;
                this.btnStartCheck.Enabled = true;
                this.btnStopCheck.Enabled = false;
                this.btnCheckQuit.Enabled = true;
                this.lstboxInfoCheckVersion.Items.Add("更新" + this.majorSysInfo[this.cmbChooseMajorSys.SelectedIndex].majorSysText + "，请点击[开始检查]按钮，启动检查版本操作...");
                this.lstboxInfoCheckVersion.SelectedIndex = this.lstboxInfoCheckVersion.Items.Count - 1;
                EUSOperationState.isChoosedFlag = true;
            }
            else
            {
                //如果检查更新记录文件或者新的客户端清单文件不存在继续更新失败
                if (!UpdateCommomMethod.CheckMustExistFilesToContinue())
                {
                    info = "对不起，您上次退出时保存的信息不全，本次更新不能接着上次步骤继续更新，请重新选择更新方式！";
                    // Throws rather than returning, so the caller must catch the exception and
                    // show this message.
                    throw new Exception(info);
                }

                //反序列化最新的客户端配置文件内容
                UpdateCommomMethod.DeSerializeObject(out UpdateDefinition.newXML, "NewClientInfo");
                string tempFileDir = UpdateDefinition.config.EuscInfo.BaseInfo.CachePath + UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].SystemName + ".ClientInfo.xml";
                UpdateCommomMethod.ConvertObjectToFile(UpdateDefinition.newXML, tempFileDir);

                string oldClientInfoDir = UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].BaseInfo.InstallPath;
                if (!oldClientInfoDir.EndsWith("\\"))
                    oldClientInfoDir += "\\";
                oldClientInfoDir += UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].SystemName + ".ClientInfo.xml";
                try
                {
                    UpdateDefinition.oldXML = new ClientInfoXML(oldClientInfoDir);
                }
                catch (Exception)
                {
                    UpdateDefinition.oldXML = null;
                }

                //恢复文件列表信息
                UpdateDefinition.updateFileList = UpdateCommomMethod.ResumeFileList("AllUpdateFileList.xml");
                // LeftUpdateFileList.xml becomes the update work list directly; when the backup
                // quit handler's finished branch wrote it, it already holds the manifest row.
                leftUpdateFileList = UpdateCommomMethod.ResumeFileList("LeftUpdateFileList.xml");

                //将更新文件列表的状态修改为"待更新..."
                for (int i = 0; i < leftUpdateFileList.Rows.Count; i++)
                {
                    leftUpdateFileList.Rows[i][0] = "待更新...";
                }
                // As on a fresh start, AcceptChanges lets the quit handler's Deleted check work on
                // this list.
                leftUpdateFileList.AcceptChanges();
                updateFileList = leftUpdateFileList.Copy();
                FillWorkingListView(this.lsvUpdateFileList, leftUpdateFileList);

                //续传更新
                this.tabControl1.SelectedIndex = 5;
                // Unlike a start from the backup page, no manifest row is added here; the worker
                // runs on the restored list as it is.
                updater = new UpdateFilesManager(
                    this,
                    lstBoxInfoUpdate,
                    lsvUpdateFileList,
                    leftUpdateFileList,
                    btnUpdateStop,
                    btnUpdateComplete,
                    btnUpdateQuit,
                    btnUpdateStart,
                    proBarUpdate,
                    lblProgressInfoUpdate,
                    proBarUpdateForAll);
                Thread updateThread = new Thread(new ThreadStart(updater.StartUpdate));
                updateThread.Start();
                return;
            }
        }

        #endregion
    }
}
