/*
 * Applies a list of file updates from a local cache folder to the current system's install folder,
 * reporting every step to listeners through SendMessage. Execute walks the table rows in order.
 * Notice and executable rows are copied and queued, delete rows remove the installed file, and
 * every other row is copied over its target. The last row is taken from the system's
 * ClientInfo.xml in the cache. After the loop, queued executables run one at a time in sorted
 * order and queued notices are shown sorted in one dialog. The cache may then be emptied, the
 * config records the new version and is saved, the target application may be started, and
 * UpdateFinishMessage is sent last. A stop or an exception inside the loop returns early with a
 * halt or fail message, so none of the later steps run.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;

using System.Data;
using System.IO;
using Renlera.QP.Update.UpdateCommon;
using Renlera.QP.Update.Notice;

namespace Renlera.QP.Update.EUSOperation
{
    /// <summary>
    /// 更新操作类
    /// </summary>
    public class UpdateOperation : Operation
    {
        /// <summary>
        /// 待更新文件列表
        /// </summary>
        private DataTable workFileList = null;

        /// <summary>
        /// 配置文件
        /// </summary>
        private UpdateConfigItem config = null;
        /// <summary>
        /// 执行文件list
        /// </summary>
        private ArrayList execArrayList = new ArrayList();
        /// <summary>
        /// 通知文件list
        /// </summary>
        private ArrayList noticesArrayList = new ArrayList();
        /// <summary>
        /// Keeps references only. Rows are read by index and column during Execute; this class
        /// itself never changes them.
        /// </summary>
        public UpdateOperation(UpdateConfigItem config, DataTable fileList)
        {
            this.config = config;
            this.workFileList = fileList;
        }
        /// <summary>
        /// 确认路径位于指定目录之内
        /// </summary>
        private static void EnsureInsideFolder(string folder, string path)
        {
            // Both sides are made absolute, and the folder gets a trailing separator. This means a
            // sibling such as C:\App2 does not count as inside C:\App.
            string fullFolder = Path.GetFullPath(folder);
            if (!fullFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                fullFolder += Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            // A path equal to the folder itself, given without a trailing separator, is accepted:
            // for example, folder C:\App with path C:\App.
            if (!fullPath.EndsWith(Path.DirectorySeparatorChar.ToString()) && string.Equals(fullPath + Path.DirectorySeparatorChar, fullFolder, StringComparison.OrdinalIgnoreCase))
                return;
            // The check ignores case. A path outside the folder throws IOException, which the
            // catch in Execute reports as a failure of the current row.
            if (!fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase))
                throw new IOException("文件路径超出目标目录：" + path);
        }
        /// <summary>
        /// 重载操作类执行方法
        /// </summary>
        public override void Execute()
        {
            string fileName = string.Empty;
            string filePath = string.Empty;
            string cachePath = string.Empty;
            string installPath = string.Empty;
            string completeFilePath = string.Empty;
            string targetFilePath = string.Empty;
            string completefileName = string.Empty;
            string fileVersion = string.Empty;

            // 获得缓冲区路径
            cachePath = config.EuscInfo.BaseInfo.CachePath;
            // 获得安装文件主目录
            installPath = config.SystemInfos[config.CurrentSystemIndex].BaseInfo.InstallPath;
            // Both roots get a trailing backslash because later paths are built by plain
            // concatenation. For example, C:\App plus bin\ plus a.dll gives C:\App\bin\a.dll.
            if (!cachePath.EndsWith("\\"))
                cachePath += "\\";
            if (!installPath.EndsWith("\\"))
                installPath += "\\";

            // Lets the listener set up the overall progress range before any row is reported.
            SendMessage(
                UpdateDefinition.UpdateStartMessage,
                null, null);

            // i is the row index reported if the catch block runs. It is set once a row has passed
            // the Deleted check.
            int i = 0;
            try
            {
                for (int j = 0; j < workFileList.Rows.Count; j++)// 开始更新文件操作，增加了代更新文件个数统计功能
                {
                    SendMessage(
                        UpdateDefinition.OrientationMessage,
                        j, null);
                    // Checked before any column is read, because reading a field of a Deleted
                    // DataRow throws. Such rows are reported done and advance the overall
                    // progress: for example, row 2 of 5 sets it to 3/5 = 0.6.
                    if (workFileList.Rows[j].RowState == DataRowState.Deleted)
                    {
                        SendMessage(
                            UpdateDefinition.UpdateHasUpdatedMessage,
                            j, null);
                        SendMessage(
                            UpdateDefinition.UpdateProgressMessage,
                            1m, (decimal)(j + 1) / workFileList.Rows.Count);
                        continue;
                    }

                    fileName = workFileList.Rows[j]["filename"].ToString();
                    filePath = workFileList.Rows[j]["filepath"].ToString();
                    // filePath is made to end in a backslash so the file name can be appended
                    // directly.
                    if (!filePath.EndsWith("\\")) filePath += "\\";
                    i = j;

                    // The stop flag is checked once per row, before that row's file work, so a
                    // stop requested mid-row takes effect when the next row starts.
                    if (this.stopFlag == true) // 如果遇到停止标记，停止操作
                    {
                        SendMessage(
                            UpdateDefinition.UpdateHaltMessage,
                            j, null);
                        return;
                    }

                    // The branch order sets precedence: deploytype CLIENT_NOTICE comes first, then
                    // updatetype EXEC_TYPE, then DELETE_TYPE, and anything else is a plain copy.
                    if (workFileList.Rows[j]["deploytype"].ToString() == UpdateDefinition.CLIENT_NOTICE)
                    {// 如果是 通知类文件
                        completefileName = workFileList.Rows[j]["fileid"].ToString();
                        fileVersion = workFileList.Rows[j]["fileversion"].ToString();
                        // The cached copy is named fileid + "_" + fileversion: for example, fileid
                        // 10 and version 3 give cache\10_3.
                        completeFilePath = cachePath + completefileName + "_" + fileVersion;
                        targetFilePath = installPath + filePath + fileName;
                        // All three paths are checked before anything is deleted or created, so an
                        // out-of-folder row throws without touching the disk.
                        EnsureInsideFolder(cachePath, completeFilePath);
                        EnsureInsideFolder(installPath, installPath + filePath);
                        EnsureInsideFolder(installPath, targetFilePath);

                        if (File.Exists(targetFilePath))
                            File.Delete(targetFilePath);
                        Directory.CreateDirectory(installPath + filePath);
                        File.Copy(completeFilePath, targetFilePath, true);

                        // 添加成功加入  待通知的文件列表 中
                        noticesArrayList.Add(targetFilePath);

                        SendMessage(
                            UpdateDefinition.UpdateAddNoticeMessage,
                            j, null);
                        SendMessage(
                            UpdateDefinition.UpdateProgressMessage,
                            1m, (decimal)(j + 1) / workFileList.Rows.Count);
                    }
                    else if (workFileList.Rows[j]["updatetype"].ToString() == UpdateDefinition.EXEC_TYPE)
                    {
                        completefileName = workFileList.Rows[j]["fileid"].ToString();
                        fileVersion = workFileList.Rows[j]["fileversion"].ToString();
                        completeFilePath = cachePath + completefileName + "_" + fileVersion;
                        // The version is put in front of the target name: for example, version 1.0
                        // and setup.exe give 1.0_setup.exe. The run loop below sorts by the first
                        // 15 characters of this name and drops the first 16 for display.
                        targetFilePath = installPath + filePath + fileVersion + "_" + fileName;
                        EnsureInsideFolder(cachePath, completeFilePath);
                        EnsureInsideFolder(installPath, installPath + filePath);
                        EnsureInsideFolder(installPath, targetFilePath);

                        Directory.CreateDirectory(installPath + filePath);
                        // The directory is created first because File.Delete throws when the
                        // directory is missing, but not when only the file is.
                        File.Delete(targetFilePath);
                        File.Copy(completeFilePath, targetFilePath, true);

                        // 添加成功加入  可执行文件名列表 中
                        execArrayList.Add(targetFilePath);

                        SendMessage(
                            UpdateDefinition.UpdateAddExecuteMessage,
                            j, null);
                        SendMessage(
                            UpdateDefinition.UpdateProgressMessage,
                            1m, (decimal)(j + 1) / workFileList.Rows.Count);
                    }
                    else if (workFileList.Rows[j]["updatetype"].ToString() == UpdateDefinition.DELETE_TYPE)
                    {
                        EnsureInsideFolder(installPath, installPath + filePath + fileName);
                        // A file that is already gone is skipped, and the row is still reported as
                        // deleted.
                        if (File.Exists(installPath + filePath + fileName)) File.Delete(installPath + filePath + fileName);
                        SendMessage(
                            UpdateDefinition.UpdateDeleteFileMessage,
                            j, null);
                        SendMessage(
                            UpdateDefinition.UpdateProgressMessage,
                            1m, (decimal)(j + 1) / workFileList.Rows.Count);
                    }
                    else
                    {
                        // A plain copy reports per-file progress in steps of 0.05, 0.10 and 0.25,
                        // then 1. The overall value stays at j/count until the row is done, then
                        // becomes (j+1)/count.
                        SendMessage(
                            UpdateDefinition.UpdateSingleFileStartMessage,
                            j, null);//向界面发送消息，要求其显示文件正在更新的信息

                        SendMessage(
                            UpdateDefinition.UpdateProgressMessage,
                            0.05m, (decimal)j / workFileList.Rows.Count);


                        EnsureInsideFolder(installPath, installPath + filePath);
                        EnsureInsideFolder(installPath, installPath + filePath + fileName);
                        Directory.CreateDirectory(installPath + filePath); //产生新的目录

                        SendMessage(
                            UpdateDefinition.UpdateProgressMessage,
                            0.10m, (decimal)j / workFileList.Rows.Count);

                        targetFilePath = installPath + filePath + fileName;// 赋值目标发布文件名

                        // The last row takes its source from the system name instead of the row: a
                        // system named Main reads cache\Main.ClientInfo.xml. Other rows use column
                        // positions 1 and 4 rather than names, so the table's column order matters
                        // here.
                        if (j == workFileList.Rows.Count - 1)// 如果是最后一个文件，就是Major系统对应的更新文件信息配置文件（也就是“Major系统名字”.ClientInfo.xml）特殊处理
                            completeFilePath = cachePath + config.SystemInfos[config.CurrentSystemIndex].SystemName + ".ClientInfo.xml";
                        else
                            completeFilePath = cachePath + workFileList.Rows[j][1].ToString() + "_" + workFileList.Rows[j][4].ToString();

                        SendMessage(
                            UpdateDefinition.UpdateProgressMessage,
                            0.25m, (decimal)j / workFileList.Rows.Count);
                        EnsureInsideFolder(cachePath, completeFilePath);
                        // Overwrites any existing target.
                        File.Copy(completeFilePath, targetFilePath, true);


                        SendMessage(
                            UpdateDefinition.UpdateSingleFileFinishMessage,
                            j, null);
                        SendMessage(
                            UpdateDefinition.UpdateProgressMessage,
                            1m, (decimal)(j + 1) / workFileList.Rows.Count);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception raised while a stop is pending is reported as a halt, not as a
                // failure.
                if (this.stopFlag == true)// 如果遇到停止标记，停止操作
                {
                    SendMessage(
                        UpdateDefinition.UpdateHaltMessage,
                        i, null);
                    return;
                }
                // ex.Message reaches the listener as param2.
                SendMessage(
                    UpdateDefinition.UpdateSingleFileFailMessage,
                    i, ex.Message);
                // Returning here skips executables, notices, cache clearing, the config save and
                // the finish message.
                return;
            }

            string exefileNameBefore = string.Empty;
            string exefileName = string.Empty;
            bool isOk = false;
            FileInfo fileinfo = null;
            ArrayList desArrayList = new ArrayList();
            // Insertion sort of the queued executables by the first 15 characters of their file
            // name, which start with the version prefix added above. Ordering uses string
            // CompareTo.
            for (int i2 = 0; i2 < this.execArrayList.Count; i2++)
            {
                isOk = false;
                exefileName = this.execArrayList[i2] as string;
                fileinfo = new FileInfo(exefileName);
                exefileNameBefore = fileinfo.Name;
                // The first file simply starts the sorted list.
                if (desArrayList.Count == 0)
                {
                    desArrayList.Add(exefileName);
                    continue;
                }
                fileName = exefileNameBefore.Substring(0, 15);
                for (int m = 0; m < desArrayList.Count; m++)
                {
                    string tempfile = desArrayList[m] as string;
                    fileinfo = new FileInfo(tempfile);
                    completeFilePath = fileinfo.Name;
                    // The new file goes before the first entry whose key is equal or greater,
                    // keeping the list ascending. For example, keys B then A end up as A, B.
                    if (fileName.CompareTo(completeFilePath.Substring(0, 15)) <= 0)
                    {
                        desArrayList.Insert(m, exefileName);
                        isOk = true;
                        break;
                    }
                }
                if (!isOk) desArrayList.Add(exefileName);
            }


            for (int j = 0; j < desArrayList.Count; j++)
            {
                fileinfo = new FileInfo(desArrayList[j] as string);

                // Dropping the first 16 characters leaves the plain name for display. The full
                // path is still what runs.
                fileName = fileinfo.Name.Substring(16);

                SendMessage(
                    UpdateDefinition.UpdateExecuteFileMessage,
                    fileName, null);
                ExecFileProcess execfileprocess = new ExecFileProcess(fileinfo.FullName);
                // Each executable gets its own thread, but Join makes Execute wait for the process
                // to exit before starting the next, so they run strictly one after another.
                Thread t = new Thread(new ThreadStart(execfileprocess.Exec));
                t.Start();
                t.Join();
            }
            if (noticesArrayList.Count > 0)
            {
                SendMessage(
                    UpdateDefinition.UpdateShowNoticeMessage,
                    null, null);
                string noticeKey = string.Empty;
                string noticeFile = string.Empty;
                string sortedKey = string.Empty;
                string sortedFile = string.Empty;
                ArrayList desnoticeArrayList = new ArrayList();
                for (int k = 0; k < noticesArrayList.Count; k++)
                {
                    noticeFile = noticesArrayList[k] as string;
                    // The key is the 12 characters that end 4 before the end of the path: for
                    // ...ABCDEFGHIJKL.txt, the key is ABCDEFGHIJKL.
                    noticeKey = noticeFile.Substring(noticeFile.Length - 16, 12);
                    if (desnoticeArrayList.Count == 0)
                    {
                        desnoticeArrayList.Add(noticeFile);
                        continue;
                    }
                    bool isok = false;
                    for (int m = 0; m < desnoticeArrayList.Count; m++)
                    {
                        sortedFile = desnoticeArrayList[m] as string;
                        sortedKey = sortedFile.Substring(sortedFile.Length - 16, 12);
                        // Inserted before the first entry with an equal or greater key, so notices
                        // are shown in ascending key order.
                        if (sortedKey.CompareTo(noticeKey) >= 0)
                        {
                            desnoticeArrayList.Insert(m, noticeFile);
                            isok = true;
                            break;
                        }
                    }
                    if (!isok) desnoticeArrayList.Add(noticeFile);
                }

                EUSNotice notice = new EUSNotice(desnoticeArrayList);
                // ShowDialog blocks until the user closes the notice window. The cache clearing,
                // the config save and the finish message all wait for it.
                notice.ShowDialog();
            }

            // Any error while clearing the cache is ignored, so the config is still updated and
            // saved.
            try
            {
                if (config.EuscInfo.BaseInfo.isClearCache)//是否清除缓存目录
                {
                    SendMessage(
                        UpdateDefinition.UpdateClearCacheMessage,
                        null, null);
                    // Only top-level entries are listed. Files are deleted one by one, and each
                    // subfolder is removed with its contents.
                    string[] files = Directory.GetFiles(config.EuscInfo.BaseInfo.CachePath);
                    string[] directorys = Directory.GetDirectories(config.EuscInfo.BaseInfo.CachePath);
                    for (int idx = 0; idx < files.Length; idx++)
                        File.Delete(files[idx]);
                    for (int idx = 0; idx < directorys.Length; idx++)
                        Directory.Delete(directorys[idx], true);
                }
            }
            catch (Exception)
            {
            }
            // 保存相应的系统配置信息，用于以后的主页显示
            config.SystemInfos[config.CurrentSystemIndex].UpdateInfo.CurrentVersion = UpdateDefinition.newXML.MajorSysVersion;
            // The date is stored as yyyy-MM-dd in local time.
            config.SystemInfos[config.CurrentSystemIndex].UpdateInfo.LastUpdateTime = System.DateTime.Now.ToString("yyyy-MM-dd");
            //去除正在更新状态
            config.EuscInfo.ErrorInfo[config.CurrentSystemIndex].Status = "";
            // With Status cleared above, emptying these fields leaves no record of a file in
            // progress for this system.
            config.EuscInfo.ErrorInfo[config.CurrentSystemIndex].Params.FileId = "";
            config.EuscInfo.ErrorInfo[config.CurrentSystemIndex].Params.FileName = "";
            config.EuscInfo.ErrorInfo[config.CurrentSystemIndex].Params.FileVersion = "";
            //记录最后一次的更新信息: 上次更新的系统的名字
            config.EuscInfo.LastUpdateSystem.SystemName = config.SystemInfos[config.CurrentSystemIndex].SystemName;

            //更新完成之后，写文件   write conifg info into  .xml
            UpdateConfigManager.UpdateMajorSysConfig(config);


            // Reached only after the config has been saved.
            if (config.SystemInfos[config.CurrentSystemIndex].OptionalInfo.StartFlag)//是否启动目标应用程序
            {
                string path = config.SystemInfos[config.CurrentSystemIndex].OptionalInfo.AppPath;
                string param = config.SystemInfos[config.CurrentSystemIndex].OptionalInfo.AppParams;
                // An empty application path skips the start even when StartFlag is set.
                if (path != "")
                {
                    try
                    {
                        // Process.Start does not wait for the application. A start error is
                        // reported with its own message, and the run still finishes normally.
                        Process.Start(path, param);
                    }
                    catch (Exception ex)
                    {
                        SendMessage(
                            UpdateDefinition.UpdateStartOtherApplicationFailMessage,
                            "启动应用程序:[" + path + "   " + param + "]失败。错误信息为:" + ex.Message, null);
                    }
                }
            }
            // Sent last, so the listener's finish handling runs only after the config has been
            // saved and any application has been started.
            SendMessage(
                UpdateDefinition.UpdateFinishMessage,
                null, null);
        }
    }
}
