/*
 * Shared state and constants for the update program: the loaded configuration, the old and new
 * ClientInfoXML, the pending file list, resume and error codes, operation and proxy type codes,
 * new-format config paths, and the integer message codes used for progress feedback to the
 * interface. Every field is public static and can be changed, so any part of the program can read
 * or replace them. showErrorMessage turns error codes built on errorBase into message boxes that
 * name workDirectory. MajorSysInfo holds one system's name, text, readme and icon path, as filled
 * by UpdateCommomMethod.LoadMajorSysName.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace Renlera.QP.Update.UpdateCommon
{
	#region 公用变量定义
	/// <summary>
	/// Eport升级程序公用变量定义类
	/// </summary>
	public class UpdateDefinition
	{
		public UpdateDefinition()
		{ 
		}

      /// <summary>
      /// 显示操作系统异常异常信息
      /// </summary>
      /// <param name="rtnValue">操作系统的异常信息</param>
		public static void showErrorMessage(int rtnValue) 
		{  
			// Codes are errorBase minus an offset, and subtracting errorBase leaves the offset. For
			// example, -1010 becomes -10, the no-write-permission message. Any other value shows
			// nothing.
			int rtnValuetmp = rtnValue - errorBase;
			switch(rtnValuetmp)
			{ 
				case -10:
					// workDirectory already ends with a backslash, so appending config\ names the
					// config subfolder of the QPUpdate_Home directory.
					MessageBox.Show("保存配置文件config.xml，" + workDirectory + "config\\" + "目录没有写权限，请检查！","Eport更新工具",MessageBoxButtons.OK,MessageBoxIcon.Information);  
					break;  
				case -20:  
					MessageBox.Show("写config.xml配置文件时，抛出Argument异常！","Eport更新工具",MessageBoxButtons.OK,MessageBoxIcon.Information);
					break; 
				case -30:
					// Names workDirectory itself, the QPUpdate_Home directory with its trailing
					// backslash.
					MessageBox.Show("保存配置文件config.xml，" + workDirectory + "目录下没有config目录，请检查！","Eport更新工具",MessageBoxButtons.OK,MessageBoxIcon.Information);  
					break; 
				case -40:  
					MessageBox.Show("在写config.xml文件时，抛出IO异常！","Eport更新工具",MessageBoxButtons.OK,MessageBoxIcon.Information);	
					break;  
				case -50:  
					MessageBox.Show("保存配置文件config.xml，抛出Security异常！","Eport更新工具",MessageBoxButtons.OK,MessageBoxIcon.Information);  
					break; 
				case -60:  
					MessageBox.Show("在写config.xml文件时，抛出未知异常！","Eport更新工具",MessageBoxButtons.OK,MessageBoxIcon.Information); 
					break;
			}
		}

		#region 公用变量  
		//预定义cache目录下的文件名
		public static string yesClearTmpBuffer    = "Y";
		public static string notClearTmpBuffer    = "N";
		/// <summary>
		/// Undone by showErrorMessage, which subtracts it again.
		/// </summary>
		public static int    errorBase			  = -1000; 
		public static bool   stopOperation        = false;

      /// <summary>
      /// 将要更新的文件表
      /// </summary>
		public static DataTable updateFileList = null;

      /// <summary>
      /// 全局的配置文件
      /// </summary>
      public static UpdateConfigItem config = null;

      /// <summary>
      /// 路径都是ts\，这个是在程序中不含这个ts（没有斜杠）
      /// </summary>
		private static string eusPath = System.Environment.GetEnvironmentVariable("QPUpdate_Home");
		/// <summary>
		/// Static fields are initialized in text order, so eusPath must stay above this line; if
		/// QPUpdate_Home is unset, eusPath is null and workDirectory becomes just a single
		/// backslash.
		/// </summary>
		public static string workDirectory = eusPath + "\\";

		//升级中断和继续升级需要定义的信息文件
   		//DT_STRING 下载文件错误  
		public static string DownLoadFilesError   = "101";
		//DT_STRING 备份文件错误 
		public static string BackupFilesError     = "201";
		//DT_STRING 更新文件错误   
		public static string UpdateFilesError     = "301";
		//DT_STRING 终止下载文件
		public static string CancleDownLoadFiles  = "1001";
		//DT_STRING 终止备份文件
		public static string CancleBackupFiles    = "2001";
		//DT_STRING 终止更新文件
		public static string CancleUpdateFiles    = "3001";

      //每次下载完成后，首先把服务器端传来的信息生成一个ClientInfoXML类，该类中保存了刚刚从服务器端下载的信息
      //第一个，加上经过简体化等处理后，这个就是最新的信息
		public static ClientInfoXML newXML = null;
      //第二个，关于本地的信息，是由当前XML的信息经过简体化和危险操作类型的转换后得到的信息
		public static ClientInfoXML oldXML = null;

		public static bool isContinueUpdate = false;
		// index:0 checkresult ; 1 , 2 ; 3 DownloadResult; 4 DeleteResult ; 5 backresult ; 6 updateResult  
		public static int[] indexOfContinueStep = new int[]{-1,-1,-1,-1,-1,-1}; 
		public static string messageForTest = string.Empty;

		public static string InitVersion = "1.0.0.0"; 
		public static string InitUpdateDate = ""; 

      //操作代码的常量  
		public static string UPDATE_TYPE = "1";
		/// <summary>
		/// Operation codes are strings, not numbers, so they must be compared as text; UPDATE_TYPE,
		/// EXEC_TYPE and DELETE_TYPE each have a display text below, and CLIENT_NOTICE has none.
		/// </summary>
		public static string EXEC_TYPE	= "2";
		public static string DELETE_TYPE = "3";
		public static string CLIENT_NOTICE = "4";

		//操作类型的中文含义，用于界面显示
		public static string UPDATE_TYPE_CHINESE = "更新";
		public static string EXEC_TYPE_CHINESE	= "执行";
		public static string DELETE_TYPE_CHINESE = "删除"; 

		/// <summary>
		/// Proxy types are also string codes, "1" to "3".
		/// </summary>
		public static string IEProxyType = "1";
		public static string CustomProxyType = "2";
		public static string UnkownProxyType = "3";
		//新格式的定义

		public static string NewFormat_EUSCInfoXMLRelativePath = @"\config\EUSCInfo.xml";
		/// <summary>
		/// Each relative path starts with a backslash and is appended to a home directory;
		/// IsNewFormatConfig checks the two XSD files and EUSCInfo.xml.
		/// </summary>
		public static string NewFormat_EUSCInfoXSDRelativePath = @"\config\EUSCInfo.xsd";
		public static string NewFormat_SystemInfosXMLRelativePath = @"\config\SystemInfos.xml";
		public static string NewFormat_SystemInfosXSDRelativePath = @"\config\SystemInfos.xsd"; 

		#endregion

		#region 界面反馈的INT定义   


		/// <summary>
		/// The message codes below are computed once, when the type is initialized, from this
		/// value; changing EUS_MESSAGE_BASE later does not shift them. They run from base+1 to
		/// base+45 with no repeats, with 45 taken by UpdateAddExecuteMessage ahead of 42 to 44.
		/// </summary>
		public static int EUS_MESSAGE_BASE = 0;
		//定位到某个系统
		public static int OrientationMessage = EUS_MESSAGE_BASE + 1;

		//刷新进度条
		public static int ProgressMessage =EUS_MESSAGE_BASE + 2;

		//Check到某个系统
		public static int CheckStartMessage = EUS_MESSAGE_BASE + 3;
		//Check到本机版本与服务器端版本一致
		public static int CheckDownloadAllMessage = EUS_MESSAGE_BASE + 4;
		//Check到本机版本与服务器端版本不一致，需要下载
		public static int CheckDownloadNotAllMessage = EUS_MESSAGE_BASE + 5;
		//Check到某些组件需要下载
		public static int CheckNeedDownloadMessage = EUS_MESSAGE_BASE + 6;
		//Check到某些组件不需要下载
		public static int CheckNotNeedDownloadMessage = EUS_MESSAGE_BASE + 7;
		//Check到填充更新列表
		public static int CheckFillUpdateListMessage = EUS_MESSAGE_BASE + 8;
		//Check到某个系统失败
		public static int CheckFailMessage = EUS_MESSAGE_BASE + 9;
		//Check到停止操作
		public static int CheckHaltMessage = EUS_MESSAGE_BASE + 10;
		//Check到某个系统结束
		public static int CheckFinishMessage = EUS_MESSAGE_BASE + 11;

		//开始下载
		public static int DownloadStartMessage = EUS_MESSAGE_BASE + 12;
		//开始下载某个文件
		public static int DownloadSingleFileStartMessage = EUS_MESSAGE_BASE + 13;
		//下载某个文件完成
		public static int DownloadSingleFileFinishMessage = EUS_MESSAGE_BASE + 14;
		//下载某个文件失败
		public static int DownloadSingleFileFailMessage	= EUS_MESSAGE_BASE + 15;
		//下载不需要下载的文件
		public static int DownloadNotNeedMessage = EUS_MESSAGE_BASE + 16;
		//下载完毕
		public static int DownloadFinishMessage = EUS_MESSAGE_BASE + 17;
		//下载停止操作
		public static int DownloadHaltMessage = EUS_MESSAGE_BASE + 18;
		//下载验证cache文件中的这个文件
		public static int DownloadCheckCacheMessage = EUS_MESSAGE_BASE + 19;
		//下载计算某个文件的CRC
		public static int DownloadComputeCRCMessage = EUS_MESSAGE_BASE + 20;
		//下载cache文件中某个文件已经下载过了
		public static int DownloadHasDownloadMessage = EUS_MESSAGE_BASE + 21;
		//下载进度条刷新消息
		public static int DownloadProgressMessage = EUS_MESSAGE_BASE + 22;

		//开始备份
		public static int BackupStartMessage = EUS_MESSAGE_BASE + 23;
		//开始备份某个文件
		public static int BackupSingleFileStartMessage = EUS_MESSAGE_BASE + 24;
		//备份某个文件完毕
		public static int BackupSingleFileFinishMessage = EUS_MESSAGE_BASE + 25;
		//备份某个文件失败
		public static int BackupSingleFileFailMessage = EUS_MESSAGE_BASE + 26;
		//备份完成
		public static int BackupFinishMessage = EUS_MESSAGE_BASE + 27;
		//备份停止操作
		public static int BackupHaltMessage = EUS_MESSAGE_BASE + 28;
		//备份创建目录失败消息
		public static int BackupCreateDirectoryErrorMessage = EUS_MESSAGE_BASE + 29;
		//备份进度条刷新消息
		public static int BackupProgressMessage = EUS_MESSAGE_BASE + 30;

   		//开始更新
		public static int UpdateStartMessage = EUS_MESSAGE_BASE + 31;
		//开始更新某个文件
		public static int UpdateSingleFileStartMessage = EUS_MESSAGE_BASE + 32;
		//更新某个文件完成
		public static int UpdateSingleFileFinishMessage = EUS_MESSAGE_BASE + 33;
		//更新某个文件失败
		public static int UpdateSingleFileFailMessage = EUS_MESSAGE_BASE + 34;
		//更新停止操作
		public static int UpdateHaltMessage = EUS_MESSAGE_BASE + 35;
		//更新删除某个文件
		public static int UpdateDeleteFileMessage = EUS_MESSAGE_BASE + 36;
		//执行某个命令
		public static int UpdateExecuteFileMessage = EUS_MESSAGE_BASE + 37;
 		//保存显示通知信息
		public static int UpdateShowNoticeMessage = EUS_MESSAGE_BASE + 38;
		//更新完毕
		public static int UpdateFinishMessage = EUS_MESSAGE_BASE + 39;
		//这个文件更新完毕，因为这个文件已经备份过了
		public static int UpdateHasUpdatedMessage = EUS_MESSAGE_BASE + 40;
		//增加到客户端提示中
		public static int UpdateAddNoticeMessage = EUS_MESSAGE_BASE + 41;
		//增加到执行中
		public static int UpdateAddExecuteMessage = EUS_MESSAGE_BASE + 45;   
      //清除CACHE以前的数据
      public static int UpdateClearCacheMessage = EUS_MESSAGE_BASE + 42;
      //启动设置程序失败的消息
      public static int UpdateStartOtherApplicationFailMessage = EUS_MESSAGE_BASE + 43;

      //刷新进度条
      public static int UpdateProgressMessage = EUS_MESSAGE_BASE + 44;
		#endregion 

	}
	#endregion 公用变量定义

   /// <summary>
   ///  应用程序信息(主系统信息)
   /// </summary>
	public struct MajorSysInfo
	{
		/// <summary>
		/// Filled from config.SystemInfos[i] by LoadMajorSysName; majorSysText can be null when the
		/// system has no text.
		/// </summary>
		public string majorSysName;
		public string majorSysText;
		public string readMe;
		public string iconPath;
	}
}
