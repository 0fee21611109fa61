/*
 * Downloads each file in a DataTable of pending updates into the configured cache folder. It
 * reports every step to the registered receivers as messages that carry the row index and progress
 * fractions. For each row it skips rows already deleted and rows of DELETE_TYPE, reuses a cached
 * copy whose CRC matches, and otherwise posts a form to download.aspx and verifies the CRC of the
 * result. A stop request, a failed transfer or a CRC mismatch returns at once and leaves the
 * remaining rows in the table for a later run. DownloadFinishMessage is sent only when every row
 * has been handled, and an empty table goes straight to it without a start message.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Renlera.QP.Update.UpdateCommon;
using Renlera.QP.Update.UpdateTransfer;

namespace Renlera.QP.Update.EUSOperation
{
	/// <summary>
	/// 该类负责对将要进行更新的文件进行下载工作，包括缓存区文件的检查工作
	/// </summary>
	public class DownloadOperation:Operation
	{
		/// <summary>
		/// The same table the download page holds as leftFileList. That page deletes rows in
		/// response to messages sent here, which is what the RowState check in the loop relies on
		/// during a later run.
		/// </summary>
		private DataTable workFileList=null;//DataTable型，工作中的文件列表
		private UpdateConfigItem config=null;

		/// <summary>
		/// 构造函数。
		/// </summary>
		/// <param name="config">管理员配置数据</param>
		/// <param name="fileList">Data.DataTable,待下载更新文件列表</param>
		public DownloadOperation(UpdateConfigItem config, DataTable fileList)
		{
			this.config=config;
			this.workFileList=fileList;			
		}		

		#region 重载的实现抽象父类Operation的抽象方法
		/// <summary>
		/// 对一个文件下载相关操作的方法
		/// </summary>		
		public override void Execute()
		{
			//定义临时变量
			string tempFileName=string.Empty;	//待下载文件名
			string tempCachePath=string.Empty;	//缓存区路径
			string tempServerURL=string.Empty;	//服务器端URL
			string tempPostData=string.Empty;	//通信数据帧
			string tempErrInfo=string.Empty;	//错误返回信息

			//在workFileList中含有数据的前提下执行相关操作			
			if(workFileList.Rows.Count!=0)
			{
				//下载启动
				this.SendMessage(UpdateDefinition.DownloadStartMessage,null,null);	

				//循环对每个文件进行下载操作
				for(int i=0;i<this.workFileList.Rows.Count;i++)
				{	
					//通知前台转到当前指定的记录
					this.SendMessage(UpdateDefinition.OrientationMessage,i,null);	

					//如果被迫终止操作的话
					if(this.stopFlag)
					{	
						//下载取消消息
						this.SendMessage(UpdateDefinition.DownloadHaltMessage,i,null);				
						//直接返回，此时DataTable文件列表中有剩余内容
						return ;
					}
					//如果该文件已经有了结果，直接进行下一个
					if(this.workFileList.Rows[i].RowState==DataRowState.Deleted)
					{
						//下载操作处理完毕
						this.SendMessage(UpdateDefinition.DownloadHasDownloadMessage,i,null);		
						//调整总进度条
						this.SendMessage(UpdateDefinition.DownloadProgressMessage,1m,(decimal)(i+1)/(decimal)this.workFileList.Rows.Count);	
						//已经处理完毕,进行下一个
						continue;
					}
					else if(this.workFileList.Rows[i]["updatetype"].ToString()==UpdateDefinition.DELETE_TYPE)
					{						
						//下载时，文件无需下载消息
						this.SendMessage(UpdateDefinition.DownloadNotNeedMessage,i,null);		
						//调整总进度条
						this.SendMessage(UpdateDefinition.DownloadProgressMessage,1m,(decimal)(i+1)/(decimal)this.workFileList.Rows.Count);	
						//已经处理完毕,进行下一个
						continue;
					}

					//下载单个文件开始消息 
					string downLoadInfo="下载文件"+this.workFileList.Rows[i]["filename"].ToString()+"：";
					// Per-file progress moves through 0.05, 0.1, 0.15, 0.25 and then 1 as the
					// cache check, download and CRC check complete. The overall fraction is i/n
					// until the file ends and (i+1)/n after it; with 4 rows and i=1 it reads 0.25
					// while working and 0.5 after.
					this.SendMessage(UpdateDefinition.DownloadSingleFileStartMessage,i,null);
					this.SendMessage(UpdateDefinition.DownloadProgressMessage, 0.05m, (decimal)i/(decimal)this.workFileList.Rows.Count);


					//下面的所有代码是处理需要下载这种情况

					//首先检查配置文件中指定的缓存区路径
					tempFileName=this.workFileList.Rows[i]["fileid"].ToString()+"_";
					// The cache file name is fileid_fileversion, so each version of a file has its
					// own cache entry; id 12 at version 3 gives 12_3.
					tempFileName+=this.workFileList.Rows[i]["fileversion"].ToString();

					tempCachePath=this.config.EuscInfo.BaseInfo.CachePath;
					// Adds a trailing backslash so that appending the file name forms a path;
					// C:\cache becomes C:\cache\.
					if(!tempCachePath.EndsWith("\\")) tempCachePath+="\\";

										
					//判断缓存区中是否有相应的文件，并检查其CRC
					this.SendMessage(UpdateDefinition.DownloadCheckCacheMessage,null,null);	
					//先判断文件名，再比较文件CRC
					
					bool retBool=UpdateCommomMethod.CheckFileExist(tempCachePath,tempFileName);
					this.SendMessage(UpdateDefinition.DownloadProgressMessage, 0.1m, (decimal)i/(decimal)this.workFileList.Rows.Count);
					//如果缓存区中含有相应的文件，并且该文件的CRC与数据库表中的相应值一致
					if(retBool)
					{
						this.SendMessage(UpdateDefinition.DownloadComputeCRCMessage,null,null);
						// A cached file whose CRC matches the row's expected value is used instead
						// of a download. A missing file or a mismatch falls through to a fresh
						// download into the same cache path.
						if(UpdateCommomMethod.CheckFileCrc(tempCachePath,tempFileName,this.workFileList.Rows[i][5].ToString()))
						{
							//调用窗口消息处理函数(从缓存区提取)
							this.SendMessage(UpdateDefinition.DownloadSingleFileFinishMessage,i,null);	
							//调整总进度条
							this.SendMessage(UpdateDefinition.DownloadProgressMessage,1m,(decimal)(i+1)/(decimal)this.workFileList.Rows.Count);	
							// Skips the download for this row; the finish message has already made
							// the page delete the row.
							continue;
						}
					}

					//假设缓存区中没有相应的文件或者尽管缓存区里含有相应的文件但是与服务器端的记录不一致，则重新下载文件

					//从配置文件中取得下载文件URL
					tempServerURL=this.config.SystemInfos[this.config.CurrentSystemIndex].UpdateInfo.DownloadURL;
					// Adds a separator when the configured URL lacks a trailing slash, so
					// download.aspx is appended as a path segment.
					if(!tempServerURL.EndsWith("/")) tempServerURL+="/";
					tempServerURL+="download.aspx";

					//构造模拟表单提交的模式:参数名为OpType、FileID和FileVer，分别传递操作类型(下载)、文件编号和文件的版本号
					tempPostData="OpType=3&FileID=";
					// The form fields are OpType, FileID, FileVer, MajorSysName and CusCode,
					// joined as name=value pairs with &. The last two come from the current
					// system's configuration.
					tempPostData+=this.workFileList.Rows[i]["fileid"].ToString() + "&FileVer=";
					tempPostData+=this.workFileList.Rows[i]["fileversion"].ToString();
					tempPostData+="&MajorSysName="+this.config.SystemInfos[this.config.CurrentSystemIndex].SystemName;
					tempPostData+="&CusCode="+this.config.SystemInfos[this.config.CurrentSystemIndex].OptionalInfo.CusCode;
					this.SendMessage(UpdateDefinition.DownloadProgressMessage, 0.15m, (decimal)i/(decimal)this.workFileList.Rows.Count);

					//缓存区路径加上本地保存的文件名						
					string tempLocalFileWholeName=tempCachePath+tempFileName;

					//调用HttpTransferFile.DownloadFile方法从服务器端下载文件				
					int ret=HttpTransferFile.DownloadFile(tempServerURL,tempPostData,tempLocalFileWholeName,ref tempErrInfo);

					//返回结果
					if(ret<0)
					{
						//如果下载失败,如果是因为被迫终止操作的话
						if(this.stopFlag)
						{
							//下载取消消息							
							this.SendMessage(UpdateDefinition.DownloadHaltMessage,i,null);									
						}
						else
						{							
							// Reached only when the failure was not caused by a stop request. The
							// negative return code is put into the text the page shows.
							string retInfo = "文件下载失败，错误返回值:"+ret.ToString();
							//下载单个文件出现失败的消息															
							this.SendMessage(UpdateDefinition.DownloadSingleFileFailMessage,i,retInfo);										
						}

						//直接返回，此时DataTable文件列表中有剩余内容
						return;
					}
					else
					{
						this.SendMessage(UpdateDefinition.DownloadProgressMessage, 0.25m, (decimal)i/(decimal)this.workFileList.Rows.Count);
						//下载成功的情况
						//校验下载文件的CRC值
						this.SendMessage(UpdateDefinition.DownloadComputeCRCMessage,null,null);
						// The downloaded file must match the row's filecrc before the row counts
						// as finished; a mismatch ends the whole run.
						if(UpdateCommomMethod.CheckFileCrc(tempCachePath,tempFileName,this.workFileList.Rows[i]["filecrc"].ToString()))
						{						
							//调用窗口消息处理函数(从服务器端提取)
							this.SendMessage(UpdateDefinition.DownloadSingleFileFinishMessage,i,null);	
							//调整总进度条
							this.SendMessage(UpdateDefinition.DownloadProgressMessage,1m,(decimal)(i+1)/(decimal)this.workFileList.Rows.Count);	
						}
						else
						{
							//如果下载失败,如果是因为被迫终止操作的话
							if(this.stopFlag)
							{
								//下载取消消息
								this.SendMessage(UpdateDefinition.DownloadHaltMessage,i,null);									
							}
							else
							{	
								//下载单个文件出现CRC校验失败的消息															
								this.SendMessage(UpdateDefinition.DownloadSingleFileFailMessage,i,"文件下载成功，但是校验文件CRC失败！");										
								// Drops the per-file bar to 0 after the failure, while the overall
								// fraction stays at i/n.
								this.SendMessage(UpdateDefinition.DownloadProgressMessage, 0m, (decimal)i/(decimal)this.workFileList.Rows.Count);
							}

							//直接返回，此时DataTable文件列表中有剩余内容
							return;
						}
					}//文件下载结束
				}//循环更新结束
			}//if(this.workFileList.Rows.Count!=0)			
			//下载操作成功完毕，否则前面会直接返回
			this.SendMessage(UpdateDefinition.DownloadFinishMessage,null,null);
		}//方法结束
		#endregion 重载的实现抽象父类Operation的抽象方法
	}
}
