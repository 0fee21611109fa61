/*
 * Copies the installed versions of the files listed in a DataTable into a new timestamped folder
 * under the configured backup path, keeping each file's relative subdirectory. Execute reads the
 * current system's backup and install paths from the config and creates the folder. It then walks
 * the rows in order: it checks the stop flag before each row, rejects any relative path that
 * resolves outside either root, skips rows that are deleted or whose source file is absent, and
 * copies the rest with overwrite. Each stage is reported through SendMessage, from the overall
 * start through per-row orientation, start, progress and finish to an overall finish. A failure or
 * stop ends the run early with a fail or halt message instead.
 */
using System;
using System.Data;
using System.IO;
using System.Globalization;

using Renlera.QP.Update.UpdateCommon;

namespace Renlera.QP.Update.EUSOperation
{
    public class BackupOperation : Operation
    {
        /// <summary>
        /// Columns 2 and 3 of each row hold the file name and its relative directory.
        /// </summary>
        private DataTable workFileList       = null;                 //更新文件列表
        private UpdateConfigItem config      = null;

        public BackupOperation(UpdateConfigItem config,DataTable fileList)
        {
            this.config       = config;
            workFileList      = fileList;
        }

        public override void Execute()
        {
            string fileName;                   //文件名
            string downPath;                   //文件相对路径
            string backupDir;                  //总备份目录，是绝对路径
            string productPath;                //产品所在目录，是绝对路径
            string backupProductDir = string.Empty;           //产品备份目录名
            string srcFile=String.Empty;       //生成的源文件的绝对路径名
            string desFile=String.Empty;       //生成的目标文件的绝对路径
            string destortDir;                 //相对路径的文件的绝对路径
            //backupProductDir  由bak+_+SystemName+_+BaseVersion+_+yyyyMMddHHmmss
            //SystemName就是config.xml中相应节点系统名称，

            SendMessage(UpdateDefinition.BackupStartMessage,null,null);
            // Both paths come from the system entry selected by CurrentSystemIndex.
            backupDir              = config.SystemInfos[config.CurrentSystemIndex].UpdateInfo.BackupPath;
            productPath            = config.SystemInfos[config.CurrentSystemIndex].BaseInfo.InstallPath;

            //如果不是以 "\\"结尾的就让它以这个结尾,这样方便后面文件的拼加
            if(!backupDir.EndsWith("\\"))              
                backupDir              = backupDir + "\\";
            if(!productPath.EndsWith("\\"))              
                productPath            = productPath + "\\";

            //备份目录名
            backupProductDir       = "bak_"+config.SystemInfos[config.CurrentSystemIndex].SystemName+"_";
            //产品版本名
            if(UpdateDefinition.oldXML==null)
                backupProductDir       = backupProductDir +UpdateDefinition.InitVersion+"_";
            else
                backupProductDir       = backupProductDir +UpdateDefinition.oldXML.MajorSysVersion+"_";
            // The "u" pattern gives "yyyy-MM-dd HH:mm:ssZ" for the local DateTime.Now without
            // converting it. Dropping the trailing Z and removing spaces, colons and dashes leaves
            // a 14-digit yyyyMMddHHmmss stamp, so the folder name is bak_, system name, version
            // and stamp joined by underscores.
            string gmtime          = DateTime.Now.ToString("u", DateTimeFormatInfo.InvariantInfo);
            gmtime      = gmtime.Substring(0,gmtime.Length-1);     
            gmtime      = gmtime.Replace(" ","");
            gmtime      = gmtime.Replace(":","");
            gmtime      = gmtime.Replace("-","");

            backupProductDir       = backupProductDir + gmtime;

            //建立备份目录
            try
            {
                Directory.CreateDirectory(backupDir+backupProductDir);
            }
            catch(Exception e)
            {
                // If a stop is pending when creating the folder fails, the failure is reported as
                // a halt at row 0 rather than as an error.
                if(stopFlag)
                {
                    this.SendMessage(UpdateDefinition.BackupHaltMessage,0,null);
                    return;
                }
                else
                {
                    this.SendMessage(UpdateDefinition.BackupCreateDirectoryErrorMessage,e.Message,null);
                    return ;				
                }
            }

            for(int i=0; i<workFileList.Rows.Count; i++)
            {
                // Sent before the stop check so the list view scrolls to the row that the halt or
                // the next status refers to.
                SendMessage(UpdateDefinition.OrientationMessage,i,null);
                if(stopFlag)
                {
                    this.SendMessage(UpdateDefinition.BackupHaltMessage,i,null);
                    return;
                }
                else
                {
                    SendMessage(UpdateDefinition.BackupSingleFileStartMessage,i,null);
                    // param1 is progress within the current file and param2 the overall fraction
                    // before this file. The per-file value rises through 0.05, 0.1, 0.15 and 0.2,
                    // then reaches 1 with an overall (i+1)/Count once the file is done.
                    SendMessage(UpdateDefinition.BackupProgressMessage,0.05M ,((decimal)i)/workFileList.Rows.Count);

                    //无效的文件
                    if(workFileList.Rows[i].RowState == DataRowState.Deleted)
                    {
                        // A row left Deleted by an earlier run is reported as finished and counted
                        // without copying.
                        SendMessage(UpdateDefinition.BackupSingleFileFinishMessage,i,null);
                        SendMessage(UpdateDefinition.BackupProgressMessage,1M ,((decimal)(i+1))/workFileList.Rows.Count);
                        continue;
                    }
                    fileName  = workFileList.Rows[i][2].ToString();
                    downPath  = workFileList.Rows[i][3].ToString();

                    //如果不是以 "\\"结尾的就让它以这个结尾 ,以便于进行下面文件名的拼加
                    if(!downPath.EndsWith("\\"))              
                        downPath            = downPath + "\\";

                    // Strips one leading dot and then one leading backslash, so ".\bin" becomes
                    // "bin\" and an empty or "." path becomes empty, which keeps the joins below
                    // relative to each root.
                    if(downPath.StartsWith("."))              
                        downPath            = downPath.Substring(1,downPath.Length-1);
                    if(downPath.StartsWith("\\"))              
                        downPath            = downPath.Substring(1,downPath.Length-1);

                    //文件的相对路径必须位于产品目录和备份目录之内
                    string backupRoot = backupDir+backupProductDir+"\\";
                    // Each candidate path is resolved and must stay under its root, so a relative
                    // path that climbs out with ".." fails; the first such row ends the whole run
                    // with a fail message naming the path.
                    if(!IsUnderDirectory(backupRoot, backupRoot+downPath)
                        || !IsUnderDirectory(backupRoot, backupRoot+downPath+fileName)
                        || !IsUnderDirectory(productPath, productPath+downPath+fileName))
                    {
                        this.SendMessage(UpdateDefinition.BackupSingleFileFailMessage,i,"文件路径超出了目录范围：" + downPath + fileName);
                        return;
                    }


                    SendMessage(UpdateDefinition.BackupProgressMessage,0.1M ,((decimal)i)/workFileList.Rows.Count);
                    //如果备份源文件不存在，跳过当前
                    if(!UpdateCommomMethod.CheckFileExist(productPath+downPath,fileName))
                    {
                        // A missing source means there is nothing to back up, so the row counts as
                        // done.
                        SendMessage(UpdateDefinition.BackupSingleFileFinishMessage,i,null);
                        SendMessage(UpdateDefinition.BackupProgressMessage,1M ,((decimal)(i+1))/workFileList.Rows.Count);
                        continue;
                    }
                    SendMessage(UpdateDefinition.BackupProgressMessage,0.15M ,((decimal)i)/workFileList.Rows.Count);

                    //在备份目录下建立子目录
                    //备份目录是上面的备份目录后面加上相对路径	
                    Directory.CreateDirectory(backupDir+backupProductDir+"\\"+downPath);
                    // Source and destination share downPath plus the file name, under the install
                    // root and the backup folder respectively.
                    destortDir = productPath+downPath;
                    srcFile    = destortDir+fileName;                 //生成的源文件的绝对路径名
                    desFile    = backupDir+backupProductDir+"\\"+downPath+fileName;

                    SendMessage(UpdateDefinition.BackupProgressMessage,0.2M ,((decimal)i)/workFileList.Rows.Count);
                    //复制文件
                    try
                    {
                        // An existing destination file is overwritten.
                        File.Copy(srcFile,desFile,true);
                    }
                    catch(Exception e)
                    {
                        // If a stop is pending, a copy error is reported as a halt for this row;
                        // otherwise the exception text goes out with a fail message, and the
                        // remaining rows are not processed.
                        if(stopFlag)
                        {
                            this.SendMessage(UpdateDefinition.BackupHaltMessage,i,null);
                            return;
                        }
                        else
                        {
                            this.SendMessage(UpdateDefinition.BackupSingleFileFailMessage,i,e.Message);
                            return;				
                        }
                    }

                    SendMessage(UpdateDefinition.BackupSingleFileFinishMessage,i,null);
                    SendMessage(UpdateDefinition.BackupProgressMessage,1M ,((decimal)(i+1))/workFileList.Rows.Count);
                }
            }
            // Reached only when every row was copied or skipped.
            SendMessage(UpdateDefinition.BackupFinishMessage,null,null);
        }

        /// <summary>
        /// Resolves both paths to absolute form and tests, ignoring case, whether path equals
        /// baseDir or lies below it; any exception while resolving, such as from invalid
        /// characters, counts as outside.
        /// </summary>
        private static bool IsUnderDirectory(string baseDir, string path)
        {
            try
            {
                string fullBase = Path.GetFullPath(baseDir);
                // The trailing separator keeps a sibling such as "bak2" from matching the base
                // "bak" by prefix.
                if(!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    fullBase = fullBase + Path.DirectorySeparatorChar;
                string fullPath = Path.GetFullPath(path);
                // Lets a path equal to the base, written without a trailing separator, count as
                // inside.
                if(!fullPath.EndsWith(Path.DirectorySeparatorChar.ToString()) && string.Equals(fullPath + Path.DirectorySeparatorChar, fullBase, StringComparison.OrdinalIgnoreCase))
                    return true;
                return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
            }
            catch(Exception)
            {
                return false;
            }
        }
    }
}
