/*
 * Creates the concrete Operation for each update step: check, download, backup and update. Callers
 * hold only the Operation base type and use its AddControl, Execute, RemoveControl and StopFlag.
 * The private constructor leaves these static methods as the only way in.
 */
using System.Data;
using Renlera.QP.Update.UpdateCommon;

namespace Renlera.QP.Update.EUSOperation
{
	/// <summary>
	/// 简单工厂类，提供抽象操作类的实现类对象的创建方式
	/// </summary>
	public class SimplyFactory
	{
		
		/// <summary>
		/// 构造函数
		/// </summary>
		private SimplyFactory()
		{			
		}

		/// <summary>
		/// 静态方法，取得检查更新文件的检查列表操作的对象
		/// </summary>
		/// <param name="config">配置文件对象</param>
		/// <param name="productInfoPath">当前待更新的主系统产品配置信息文件的路径</param>
		/// <param name="downloadAll">是否下载全部文件</param>
		/// <returns>Operation型,Operation的子类，实现具体的检查列表操作</returns>
		public static Operation GetCheckOperationObject(UpdateConfigItem config,string productInfoPath,bool downloadAll)
		{
			// Each call constructs a new operation, so a page that starts a second run gets a
			// fresh object rather than the one it stopped earlier.
			Operation result=new CheckOperation(config,productInfoPath,downloadAll);
			return result;
		}

		/// <summary>
		/// 静态方法，取得下载操作类的实现类对象
		/// </summary>
		/// <param name="config">配置文件对象</param>
		/// <param name="workFileList">DataTable型，包括将要在下面各种操作中处理的文件列表</param>
		/// <returns>Operation型,Operation的子类，实现具体的文件下载操作</returns>
		public static Operation GetDownloadOperationObject(UpdateConfigItem config,DataTable workFileList)
		{
			// The table is passed as a reference, so deletions the download page makes on that
			// table are seen by the operation's loop.
			Operation result=new DownloadOperation(config,workFileList);
			return result;
		}
		
		/// <summary>
		/// 静态方法，取得备份操作类的实现类对象
		/// </summary>
		/// <param name="config">配置文件对象</param>
		/// <param name="workFileList">DataTable型，包括将要在下面各种操作中处理的文件列表</param>
		/// <returns>Operation型,Operation的子类，实现具体的文件备份操作</returns>
		public static Operation GetBackupOperationObject(UpdateConfigItem config,DataTable workFileList)
		{
			Operation result=new BackupOperation(config,workFileList);
			return result;
		}

		/// <summary>
		/// 静态方法，取得更新操作类的实现类对象
		/// </summary>
		/// <param name="config">配置文件对象</param>
		/// <param name="workFileList">DataTable型，包括将要在下面各种操作中处理的文件列表</param>
		/// <returns>Operation型,Operation的子类，实现具体的文件更新操作</returns>
		public static Operation GetUpdateOperationObject(UpdateConfigItem config,DataTable workFileList)
		{
			Operation result=new UpdateOperation(config,workFileList);
			return result;
		}


	}
}
