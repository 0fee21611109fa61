/*
 * Moves one file as an undoable step. Commit creates the target folder if it is missing and moves
 * the file there. Rollback moves the file back and removes any folder that Commit created.
 * Rollback logs a failed move instead of throwing, so one bad step does not stop the rest of a
 * rollback.
 */
using System;
using System.IO;

namespace EUSStart
{
	[Serializable]
	public class MoveFileTransaction : ITransaction 
	{
		private string destFile;
		private string srcFile;
		private CreateDirTransaction dir=null;
		public MoveFileTransaction(string src,string dest)
		{
			destFile=dest;
			srcFile=src;
		}

	
		public void Commit()
		{
			FileInfo destFi=new FileInfo(destFile);
			string destDir=destFi.DirectoryName;
			if(!Directory.Exists(destDir))
			{
				// The folder step is kept only when this call created the folder, so Rollback
				// never removes a folder that existed before.
				dir=new CreateDirTransaction(destDir);
				dir.Commit();
			}
			try
			{
				File.Move(srcFile,destFile);
			}
			catch(Exception e)
			{
				Logger.GetLogger().Write("Info          更新本地文件时，抛出异常，异常信息为:"+e.Message);
				//源文件不存在（新增的文件没有可备份的旧文件）时照常继续，其余失败都要终止本次更新
				if(File.Exists(srcFile))
					throw;
			}
			return;
		}

		public void Rollback()
		{
			bool isRollback=true;
			try
			{
				File.Move(destFile,srcFile);
			}
			catch(Exception e)
			{
				Logger.GetLogger().Write("Fail          回滚本地已作的更新，将文件"+destFile+"移到"+srcFile+"失败！");
				Logger.GetLogger().Write("Info          异常信息为:"+e.Message);
				isRollback=false;
			}
			if(isRollback)
			{
				Logger.GetLogger().Write("Successful    回滚本地已做的更新，将文件"+destFile+"移到"+srcFile+"成功！");
			}
			// The folder is rolled back after the file has moved out, so the folder can be emptied
			// first.
			if(dir!=null)dir.Rollback();
			return;
		}
	}
}
