/*
 * Gives each failure a negative integer code, grouped by source into nested classes of static
 * fields, each group in its own band: file -1000s, web -2000s, format -3000s, general -4000s, web
 * server -5000s, FTP -6000s, login from -7001 and publishing at -8001, with 0 for success.
 * GetErrorMessage turns a code back into text.
 */
using System;

namespace EUSStart
{
	/// <summary>
	/// 数据库查询结果定义
	/// </summary>
	public class QPErrorDefinition
	{
		/// <summary>
		/// 文件下载标志位：HttpTransferFile
		/// </summary>
		public class FileException
		{
			/// <summary>
			/// general exception
			/// </summary>
			public static readonly int Exception = -1000;
			/// <summary>
			/// path is a null reference (Nothing in Visual Basic).
			/// </summary>
			public static readonly int ArgumentNullException = -1001;
			/// <summary>
			/// path is an empty string , contains only white space, or contains one or more invalid characters.
			/// </summary>
			public static readonly int ArgumentException = -1002;

			/// <summary>
			/// bufferSize is negative or zero. -or-  mode, access, or share contain an invalid value.
			/// </summary>
			public static readonly int ArgumentOutOfRangeException = -1003;

			/// <summary>
			/// The file cannot be found, such as when mode is FileMode.Truncate or FileMode.Open, and the file specified by path does not exist. The file must already exist in these modes. 
			/// </summary>
			public static readonly int FileNotFoundException = -1004;

			/// <summary>
			/// An I/O error occurs, such as specifying FileMode.CreateNew and the file specified by path already exists. 
			/// </summary>
			public static readonly int IOException = -1005;
			/// <summary>
			/// The caller does not have the required permission. 
			/// </summary>
			public static readonly int SecurityException = -1006;

			/// <summary>
			/// The specified path is invalid, such as being on an unmapped drive.
			/// </summary>
			public static readonly int DirectoryNotFoundException = -1007;
			/// <summary>
			/// The access requested is not permitted by the operating system for the specified path, such as when access is Write or ReadWrite and the file or directory is set for read-only access. 
			/// </summary>
			public static readonly int UnauthorizedAccessException = -1008;
			/// <summary>
			/// The specified path, file name, or both exceed the system-defined maximum length. For example, on Windows-based platforms, paths must be less than 248 characters, and file names must be less than 260 characters. 
			/// </summary>
			public static readonly int PathTooLongException = -1009;
		}
		
		
		/// <summary>
		/// web异常
		/// </summary>
		public class WebException 
		{
			/// <summary>
			/// 发生错误
			/// </summary>
			public static readonly int Exception = -2000;
			/// <summary>
			/// The codes -2001 and -2002 split web failures by direction: GetErrorMessage describes
			/// the first as a send failure, such as a message length limit, and the second as a
			/// receive failure or timeout.
			/// </summary>
			public static readonly int ERROR_WEB_SEND = -2001;
			public static readonly int ERROR_WEB_RECEIVE = -2002;
			/// <summary>
			/// For -2003, GetErrorMessage gives Chinese text meaning a download error, unlike the
			/// English texts of the codes next to it.
			/// </summary>
			public static readonly int DownloadFileError = -2003;
		}

		/// <summary>
		/// 格式异常
		/// </summary>
		public class FormatException
		{
			/// <summary>
			/// 其他格式异常
			/// </summary>
			public static readonly int Exception = -3000;
			/// <summary>
			/// GetErrorMessage handles -3001 next to the web codes rather than under the format
			/// heading; the switch matches by value, so where a case sits does not change the
			/// result.
			/// </summary>
			public static readonly int ERROR_FILE_PROXY_HEAD_NUMBER = -3001;
		}


		/// <summary>
		/// 一般异常
		/// </summary>
		public class GeneralException
		{
			/// <summary>
			/// 其他异常
			/// </summary>
			public static readonly int Exception = -4000;
			public static readonly int ArgumentException = -4001;
			/// <summary>
			/// QueryByForm also returns -4002 when the server sends back a missing or empty table,
			/// before any server code is read.
			/// </summary>
			public static readonly int IllegalResult = -4002;
			public static readonly int PassFileCheck = -4003;
			/// <summary>
			/// The code -4004 has no case in GetErrorMessage, so asking for its text gives the
			/// default not-found message.
			/// </summary>
			public static readonly int Warning = -4004;
		}

		/// <summary>
		/// Web服务器返回异常
		/// </summary>
		public class WebServerException
		{
			/// <summary>
			/// Success is 0 here and in FtpException, the same value GetErrorMessage reports as a
			/// successful operation, so zero means success whichever group a caller checks against.
			/// </summary>
			public static readonly int Success = 0;
			/// <summary>
			/// If the last result row from the server holds one of these values, QueryByForm
			/// returns it unchanged, so callers can compare it against these fields directly.
			/// </summary>
			public static readonly int ArgumentFormat = -5000;
			/// <summary>
			/// 不能连接到数据库
			/// </summary>
			public static readonly int NotConnectDB = -5001;
			/// <summary>
			/// 数据库错误
			/// </summary>
			public static readonly int DBError = -5002;
			/// <summary>
			/// 结果不合预订逻辑
			/// </summary>
			public static readonly int IllegalResult = -5003;
			/// <summary>
			/// 输入和输出的结果不一致
			/// </summary>
			public static readonly int InputAndOutputDisaccord = -5004;
			/// <summary>
			/// 输出的结果顺序被改变，导致结果不一致
			/// </summary>
			public static readonly int InputAndOutputDisorder = -5005;
			/// <summary>
			/// Web服务器上的服务不能正确执行
			/// </summary>
			public static readonly int WebServerFailure = -5006;
		}
		/// <summary>
		/// Ftp交互异常
		/// </summary>
		public class FtpException
		{
			public static readonly int Success = 0;
			/// <summary>
			/// 不能连接
			/// </summary>
			public static readonly int ConnectError = -6000;
			/// <summary>
			/// 不能通过认证
			/// </summary>
			public static readonly int AuthError = -6001;
			/// <summary>
			/// 不能传输文件
			/// </summary>
			public static readonly int PutFile = -6002;
			/// <summary>
			/// 不能改变ftp目录
			/// </summary>
			public static readonly int ChangeDir = -6003;
			/// <summary>
			/// 不能获取版本文件
			/// </summary>
			public static readonly int GetVersionFile = -6004;
			/// <summary>
			/// 在获取版本时大系统名称同服务器端注册的系统名称不一致
			/// </summary>
			public static readonly int GetVersionMismatchMajorSysName = -6005;
			/// <summary>
			/// 不能正确解析版本文件
			/// </summary>
			public static readonly int ParseVersionFile = -6006;

			/// <summary>
			/// The codes -6007 to -6010 come after the last FTP case in GetErrorMessage, so all
			/// four map to the default not-found text.
			/// </summary>
			public static readonly int MoveFile = -6007;

            public static readonly int SendVersionFile = -6008;

            public static readonly int DirFile = -6009;

            public static readonly int CreateDir = -6010;
		}
		/// <summary>
		/// 登录退出时异常
		/// </summary>
		public class LoginException
		{
			/// <summary>
			/// The login band starts at -7001 rather than -7000 and runs to -7009, and none of
			/// these codes has a case in GetErrorMessage.
			/// </summary>
			public static readonly int GetCertNo = -7001;

			public static readonly int GetCardNo = -7002;

			public static readonly int GetEntNo = -7003;

			public static readonly int GetEntName = -7004;

			public static readonly int GetUserName = -7005;
			
			public static readonly int VerifyPassword = -7006 ;
			
			public static readonly int SignData = -7007;

			public static readonly int InitKey = -7008;
		    public static readonly int GetUnitType = -7009;
		}
		
		/// <summary>
		/// 发布信息异常
		/// </summary>
		public class DeliverException
		{
			/// <summary>
			/// The code -8001 also has no case in GetErrorMessage and gets the default text.
			/// </summary>
			public static readonly int GetLastestVersion = -8001;
		}


		/// <summary>
		/// 返回描述性字符串
		/// </summary>
		/// <param name="errCode"></param>
		public static string GetErrorMessage(int errCode) 
		{
			// The cases are literal numbers, not the fields above, so a field whose value changes
			// without its case here will get the default text.
			switch(errCode) 
			{
				case 0:
				return "操作成功";
				//Web服务器返回异常
				case -5000:
				return "输入参数错误";
				case -5001:
				return "不能连接到数据库";
				case -5002:
				return "数据库错误";
				case -5003:
				return "结果不合预订逻辑";
				case -5004:
				return "输入和输出的结果不一致";
				case -5005:
				// The texts for -5005, -5006, -6005 and -6006 start with a space, and that space
				// is part of the returned string.
				return " 输出的结果顺序被改变，导致结果不一致";
				case -5006:
				return " Web服务器端的服务不能正确执行";

				//Ftp交互异常
				case -6000:
				return "不能连接";
				case -6001:
				return "不能通过认证";
				case -6002:
				return "不能传输文件";
				case -6003:
				return "不能改变ftp目录";
				case -6004:
				return "不能获取版本文件";
				case -6005:
				return " 在获取版本时大系统名称同服务器端注册的系统名称不一致";
				case -6006:
				return " 不能正确解析版本文件";
				
				//一般异常
				case -4000:
				// The codes -1000, -2000, -3000 and -4000 all return the same English
				// general-exception text, so the message alone does not show which group a code
				// came from.
				return "general exception";
				case -4001:
				return "argument is illegal";
				case -4002:
				return "result is illegal";
				case -4003:
				// The text for -4003, PassFileCheck, says the file was not downloaded correctly
				// and fails the check.
				return "文件没有正确下载，不能通过检查";

				//格式异常
				case -3000:
				return "general exception";

				//web异常
				case -2000:
				return "general exception";

				case -2001:
				return "Send error,such as SendFailure,MessageLengthLimitExceeded";
				case -2002:
				return "receiving error,such as ReceiveFailure,Timeout";
				case -2003:
				return "下载文件错误";

				case -3001:
				return "transfer file proxy head number";

				//文件工具异常
				case -1000:
				return "general exception";
				case -1001:
				// The texts for -1001 to -1009 repeat the summaries on the FileException fields
				// word for word, so a change to one belongs in both.
				return "path is a null reference (Nothing in Visual Basic)";
				case -1002:
				return "path is an empty string , contains only white space, or contains one or more invalid characters";
				case -1003:
				return "bufferSize is negative or zero. -or-  mode, access, or share contain an invalid value.";
				case -1004:
				return "The file cannot be found, such as when mode is FileMode.Truncate or FileMode.Open, and the file specified by path does not exist. The file must already exist in these modes. ";
				case -1005:
				return "An I/O error occurs, such as specifying FileMode.CreateNew and the file specified by path already exists. ";
				case -1006:
				return "The caller does not have the required permission.";
				case -1007:
				return "The specified path is invalid, such as being on an unmapped drive.";
				case -1008:
				return "The access requested is not permitted by the operating system for the specified path, such as when access is Write or ReadWrite and the file or directory is set for read-only access. ";
				case -1009:
				return "The specified path, file name, or both exceed the system-defined maximum length. For example, on Windows-based platforms, paths must be less than 248 characters, and file names must be less than 260 characters. ";
				// Any unlisted code, positive ones included, returns the not-found text instead of
				// throwing, so callers always get a string.
				default: 
				return "输入的错误码找不到对应的错误信息";
			}
		}
	}
}
