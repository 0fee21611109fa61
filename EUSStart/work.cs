/*
 * Drives one self-update run and reports progress through a label. StartWork works in two passes,
 * tied together by UpdateState in the config. On the first pass it downloads, stages the file
 * replacements, saves UpdateState=true and restarts EUSStart.exe. The second pass finds the flag
 * set, clears it, launches the application and exits. Any failure goes to ExceptionHandle, which
 * rolls back staged updates if any exist, still launches the application and exits.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Data;

namespace EUSStart
{
	public class work
	{
		private Label lblInfo=null;
		private IConfig	config=null;
		private IDownload download=null;
		private IFileUpdateTransaction localupdate=null;
		private ConfigInfo configinfo=null;
		private DataTable downloadFileList=null;
		public work(Label lbl)
		{
			lblInfo=lbl;
		}

		public void StartWork()
		{
			lblInfo.Text="系统正在读取配置文件进行初始化，请稍等...";
			config=WorkEnvFactory.NewXmlConfigInstance();

			try
			{
				// This first log write also checks that the folder is writable; if it fails, the
				// run ends before the config is read.
				Logger.GetLogger().Write("***********************应用程序开始执行自更新操作    "+System.DateTime.Now.ToString()+"***********************");
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message+"\n请给当前用户增加操作当前目录、子目录和文件的读写及修改权限，稍后再试！");
				Form1.app_exit();
				return;
			}

			try
			{
				configinfo=this.config.GetConfigInfo();
				// True only after a pass that finished updating, so this pass just launches the
				// application.
				if(configinfo.UpdateState==true)
				{
					
					Logger.GetLogger().Write("应用程序已经作了一次更新，本次无需再更新...");
					configinfo.UpdateState=false;
					config.UpdateConfig(configinfo);
					Logger.GetLogger().Write("***********************                       自更新完毕              ***********************");
					Process.Start(configinfo.App);
					Form1.app_exit();
				}
				else
				{
					lblInfo.Text="系统正在生成下载对象，请稍等...";
					this.DownLoad();
					lblInfo.Text="系统正在生成更新对象，请稍等...";
					this.Update();
					// The flag is saved only after DownLoad and Update both succeed, so a failed
					// pass never leads to a skipped update on the next start.
					configinfo.UpdateState=true;
					config.UpdateConfig(configinfo);
					Logger.GetLogger().Write("***********************                       自更新完毕              ***********************");
					this.RebootApplication();
				}
			}
			catch(UpdateLocalFileException e)
			{
				string msg="系统在结束本次更新前将进行回滚操作，然后启应用程序！";
				this.ExceptionHandle(e,msg);
			}
			catch(Exception e)
			{
				string msg="系统在结束本次更新前将进行回滚操作，然后启动应用程序！";
				this.ExceptionHandle(e,msg);
			}
		}


		private void DownLoad()
		{
			download		=	WorkEnvFactory.NewWebDownLoadInstance(this.configinfo);
			lblInfo.Text	=	"正在下载文件列表，请稍等...";
			downloadFileList		=	download.GetDownLoadFileList();
			lblInfo.Text	=	"正在下载文件，请稍等...";
			download.GetFileContent(downloadFileList);
		}

		private void Update()
		{
			string	currdir		=	string.Empty;
			string  filesr		=	string.Empty;
			string	filedes		=	string.Empty;
			string	filebak		=	string.Empty;
			string	fileName	=	string.Empty;
			string	localFilePath	=	string.Empty;

			// A null list means no update is needed, so no update transaction is created and
			// ExceptionHandle will skip rollback.
			if(downloadFileList==null)
				return;
			localupdate		=	WorkEnvFactory.NewLocalFileUpdateInstance();
			FileInfo fi			=	new FileInfo(this.configinfo.App);
			currdir				=	fi.DirectoryName;
			if(!currdir.EndsWith("\\"))
				currdir			+=	"\\";
//在这个位置初始化配置文件
			DataRow newCfgInfo	=	downloadFileList.NewRow();
			newCfgInfo["fileid"]=	" ";
			newCfgInfo["filename"]=	"EUS.ClientInfo.xml";
			newCfgInfo["fileversion"]=	" ";
			newCfgInfo["filepath"]=	".\\";
			newCfgInfo["filecrc"]=	" ";
			newCfgInfo["cuscode"]=	" ";
			newCfgInfo["readme"]=	" ";
			newCfgInfo["compilever"]=	" ";
			newCfgInfo["updatedate"]=	" ";
			downloadFileList.Rows.Add(newCfgInfo);
			downloadFileList.AcceptChanges();
			try
			{
				Logger.GetLogger().Write("开始更新本地文件...");
				localupdate.BeginTrans();
				for(int i=0;i<downloadFileList.Rows.Count;i++)
				{
					fileName			=	downloadFileList.Rows[i]["filename"].ToString();
					localFilePath		=	downloadFileList.Rows[i]["filepath"].ToString();
					localFilePath		=	localFilePath.Replace("/","\\");
					if(!localFilePath.EndsWith("\\"))
						localFilePath	+=	"\\";
					// Normalizes to a relative folder: ".\" becomes "", "/bin" becomes "bin\",
					// "./x" becomes "x\".
					if(localFilePath.StartsWith(".\\"))
						localFilePath	=	localFilePath.Substring(2,localFilePath.Length-2);
					if(localFilePath.StartsWith("\\"))
						localFilePath	=	localFilePath.Substring(1,localFilePath.Length-1);
					if(localFilePath.StartsWith("."))
						localFilePath	=	localFilePath.Substring(1,localFilePath.Length-1);

					filesr				=	"download\\"+localFilePath+fileName;
					filedes				=	currdir+localFilePath+fileName;

					if(!configinfo.BackupPath.EndsWith("\\"))
						configinfo.BackupPath		+=	"\\";
					// Backups go under BackupPath in a folder named after the system and its
					// from-to versions.
					string bakdir		=	configinfo.BackupPath+"\\"+configinfo.MajorSysName+"\\"+configinfo.CurMajorSysVer+"_to_"+configinfo.LatestMajorSysVer+"\\";
					filebak				=	bakdir+localFilePath+fileName;

					// Each of the three paths must resolve inside its own root; one bad row aborts
					// the whole batch.
					if(!IsInsideFolder("download",filesr) || !IsInsideFolder(currdir,filedes) || !IsInsideFolder(bakdir,filebak))
						throw new UpdateLocalFileException("更新本地文件时，发现文件"+localFilePath+fileName+"的路径非法，更新不能继续！");

					lblInfo.Text="正在更新本地文件"+fileName+"，请稍等...";
					//先判断下载文件库中是否存在该文件。
					if(!File.Exists(Path.GetFullPath(filesr)))
						throw new UpdateLocalFileException("更新本地文件时，发现已下载的文件："+filesr+"不存在，更新不能继续！");

					FileInfo	src=new FileInfo(filesr);
					FileInfo	dest=new FileInfo(filedes);
					FileInfo	bak=new FileInfo(filebak);
					this.localupdate.UpdateFile(src.FullName,dest.FullName,bak.FullName);
				}
			}//尝试结束
			catch(Exception e)
			{
				// Any failure here, including failures from the update transaction, becomes
				// UpdateLocalFileException for StartWork.
				throw new UpdateLocalFileException(e.Message);
			}

				Directory.CreateDirectory("serialize_data");
			// Example: versions "1.0" to "1.1" give
			// ".\serialize_data\localupdate_from_1.0_to_1.1.dat".
			string filename	=	@".\serialize_data\localupdate_from_"+configinfo.CurMajorSysVer+"_to_"+configinfo.LatestMajorSysVer+@".dat";
			lblInfo.Text="正在序列化本地更新对象，请稍等...";
			// Reached only after every row has been staged without error.
			localupdate.Commit(filename);	

			
		}

		private static bool IsInsideFolder(string baseDir,string path)
		{
			string basePath	=	Path.GetFullPath(baseDir.Replace('\\',Path.DirectorySeparatorChar));
			if(!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
				basePath	+=	Path.DirectorySeparatorChar;
			string fullPath	=	Path.GetFullPath(path.Replace('\\',Path.DirectorySeparatorChar));
			return fullPath.StartsWith(basePath,StringComparison.OrdinalIgnoreCase);
		}

		private void RebootApplication()
		{
			lblInfo.Text="系统正在重启...";
			// Started by name from the current directory; the second pass then sees
			// UpdateState=true.
			Process.Start("EUSStart.exe");
			Form1.app_exit();
		}
		private void ExceptionHandle(Exception e,string extraMsg)
		{
			string msg=e.Message+"\n"+extraMsg;
			MessageBox.Show(msg,"EUSStart");
			Logger.GetLogger().Write(e.Message);
			try
			{
				// Rollback and the application launch share one try block, so a failed rollback
				// also skips the launch.
				if(localupdate!=null)	//满足此条件说明已经初始化。
					localupdate.RollBack();
				Process.Start(configinfo.App);
			}
			catch(Exception e2)
			{
				MessageBox.Show(e2.Message,"EUSStart");
				Logger.GetLogger().Write(e2.Message);
			}
			Logger.GetLogger().Write("自更新系统终止！！");
			Form1.app_exit();

		}

	
	
	}
}
