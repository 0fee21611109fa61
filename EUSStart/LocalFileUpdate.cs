/*
 * Applies local file changes as undoable operations and keeps a record of them.
 * LocalFileUpdate.UpdateFile commits each UpdateFileTransaction at once and keeps it in an
 * OperationGroup. BeginTrans empties that group to start a batch, RollBack undoes everything kept,
 * and Commit runs the DoCommit and DoFree hooks and then appends the group to a save file by
 * binary serialization. CreateDirTransaction builds a directory path and undoes only the levels it
 * created.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;

namespace EUSStart
{
	/// <summary>
	/// 回滚时，创建目录Transaction--不可逆
	/// </summary>
	[Serializable]
	public class CreateDirTransaction:ITransaction
	{
		private string dirPath;

		// 创建的目录list
		private ArrayList list;

		public CreateDirTransaction(string dir)
		{
			dirPath = dir;
			list = new ArrayList();
		}

		public void Commit()
		{
			CreateDir(dirPath);
		}

		/// <summary>
		/// 创建目录
		/// </summary>
		private void CreateDir(string dir)
		{
			DirectoryInfo DI = new DirectoryInfo(dir);
			string subDir = DI.Parent.FullName;
			// Recursion reaches an existing ancestor first, so parents are created and recorded
			// before children: for C:\a\b with only C:\ present, the list becomes C:\a, then
			// C:\a\b.
			if(subDir == null || !Directory.Exists(subDir))
				CreateDir(subDir);

			Directory.CreateDirectory(dir);
			list.Add(dir);
		}

		public void Rollback()
		{
			// Deleting in reverse removes children before their parents, because Directory.Delete
			// without the recursive flag needs the directory to be empty.
			list.Reverse();
			IEnumerator etor = list.GetEnumerator();
			while(etor.MoveNext())
			{
				string dir = etor.Current as string;
				Directory.Delete(dir);
				Logger.GetLogger().Write("Successful    回滚本地已作的更新，删除目录"+dir+"成功！");
			}
		}
	}

	/// <summary>
	/// Transaction操作工厂类，提供文件系统的更新功能，序列化
	/// </summary>
	public abstract class FileUpdateSaveTransaction:IFileUpdateTransaction
	{
		public abstract void UpdateFile(string destFile,string srcFile,string bakFile);
		public abstract void DeleteFile(string destFile,string bakFile);
		/// <summary>
		/// 创建子类时必须提交一个OperationGroup对象，提供功能缓存
		/// </summary>
		/// <returns>返回所缓存的Operation列</returns>
		protected abstract OperationGroup GetOperationGroup();

		/// <summary>
		/// 和数据库的处理只需一次,而本地文件值更新过程中可能会有很多次
		/// </summary>
		public virtual void BeginTrans()
		{
			GetOperationGroup().Clear();
		}

		/// <summary>
		/// 提交所有功能,如果此过程出错则接着调用RollBack进行恢复操作
		/// </summary>
		public void Commit(string savepath)
		{
			// The hooks run before the save, so if either one throws, nothing is written.
			DoCommit();
			// 後來加的 為了清理緩存
			DoFree();

			DoSave(savepath);
		}
			
		public void RollBack()
		{
			DoRollBack();
			//后来加的 为了清理缓存
			DoFree();
		}

		/// <summary>
		/// 子类要想改变Commit中的顺序，可以重载此过程
		/// </summary>
		protected virtual void DoCommit()
		{
		}
		
		/// <summary>
		/// 网络提交完成后的善后处理
		/// </summary>
		protected virtual void DoFree()
		{
		}

		private void DoSave(string savepath)
		{
			object ob = GetOperationGroup();

			System.IO.Stream stream = null;
			try
			{
                FileInfo savefile = new FileInfo(savepath);
                string dirpath = savefile.DirectoryName;
                Directory.CreateDirectory(dirpath);

				// Append mode adds each commit's group after those already in the file, and
				// creates the file if it is absent.
				stream = System.IO.File.Open(savepath,System.IO.FileMode.Append);
                
				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Serialize(stream,ob);
				stream.Close();
			}
			catch(Exception exp)
			{
                string message = "序列化对象失败，具体原因为："+ exp.Message;
                // Any failure here, including creating the directory, comes out as
                // SerializeErrorException carrying the original message.
                throw new SerializeErrorException(message);
			}
			finally
			{
				if(stream!=null)
					stream.Close();
			}
		}
		
		/// <summary>
		/// 当多次更新之后一次全部回滚，
		/// 这里把所有该回滚的操作堆叠执行
		/// </summary>
		protected virtual void DoRollBack()
		{
			OperationGroup operationGroup = GetOperationGroup();
			IEnumerator etor = operationGroup.GetEnumerator();
			ITransaction transaction = null;
			// Each kept operation is undone in the order the group enumerates them.
			while(etor.MoveNext())
			{
				transaction = etor.Current as ITransaction;
				transaction.Rollback();
			}
		}
	}


	/// <summary>
	///本地文件更新操作管理
	/// 一次存储 多次回滚
	/// </summary>
	public class LocalFileUpdate:FileUpdateSaveTransaction
	{
		private OperationGroup updateRoom = new OperationGroup();

		/// <summary>
		/// 改变文件系统的快照，创建更改的文件、删除文件目录等
		/// </summary>
		public override void UpdateFile(string destFile, string srcFile, string backupFile)
		{
			// The change is applied before it is recorded, so an operation whose Commit throws is
			// never added and will not be undone by RollBack.
			ITransaction operation = new UpdateFileTransaction(destFile,srcFile,backupFile);
			//现在改变原始文件系统，备份原始文件系统
			operation.Commit();
			updateRoom.Add(operation);
		}
		/// <summary>
		/// 目前没有提供功能
		/// </summary>
		public override void DeleteFile(string destFile, string bakFile)
		{
			throw new Exception("目前LocalFileUpdate::DeleteFile方法没有提供功能");
		}
		protected override OperationGroup GetOperationGroup()
		{
			return updateRoom;
		}
	}
}
