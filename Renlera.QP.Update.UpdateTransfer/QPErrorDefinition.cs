/*
 * Groups integer error codes by area into nested classes (file, web, format, general, web server,
 * FTP, login, value checks) and maps a code back to readable text. Each area has its own block of
 * negative codes, from the -1000s for files up to the -8000s. Only the web-server and FTP groups
 * reserve 0 for success. GetErrorMessage never reads the fields; it switches on literal numbers,
 * so fields and messages are linked only by matching values.
 */
using System;

namespace Renlera.QP.Update.UpdateCommon
{
    /// <summary>
    /// Holds only static members; codes are reached through the nested classes, e.g.
    /// QPErrorDefinition.FileException.IOException.
    /// </summary>
    public class QPErrorDefinition
    {
        #region File Exception
        /// <summary>
        /// Codes -1000 to -1009; apart from the catch-all -1000, each is named after a .NET file or
        /// path exception, and GetErrorMessage returns text describing that exception's usual
        /// cause.
        /// </summary>
        public class FileException
        {
            //未知的异常错误
            public static readonly int Exception = -1000;
            //文件路径错误
            public static readonly int ArgumentNullException = -1001;
            //参数错误
            public static readonly int ArgumentException = -1002;
            //不合法的参数
            public static readonly int ArgumentOutOfRangeException = -1003;
            //文件不存在
            public static readonly int FileNotFoundException = -1004;
            //文件IO异常
            public static readonly int IOException = -1005;
            //安全性问题,权限不足
            public static readonly int SecurityException = -1006;
            //目录不存在
            public static readonly int DirectoryNotFoundException = -1007;
            //不具有访问权限
            public static readonly int UnauthorizedAccessException = -1008;
            //路径太长
            public static readonly int PathTooLongException = -1009;
        }
        #endregion


        #region Web Exception
        /// <summary>
        /// Web request codes in the -2000 block; send and receive failures have separate codes, so
        /// a caller can tell which side of the exchange failed.
        /// </summary>
        public class WebException
        {
            //Web请求的总异常，此异常出现的几率很小
            public static readonly int Exception = -2000;
            //发送数据失败，对方没有正确接收到
            public static readonly int ERROR_WEB_SEND = -2001;
            //接收数据失败
            public static readonly int ERROR_WEB_RECEIVE = -2002;
            //下载文件失败
            public static readonly int DownloadFileError = -2003;
        }
        #endregion


        #region FormatException
        /// <summary>
        /// Format codes: -3000 for any malformed content, -3001 only for a non-integer line count
        /// in a proxy file header.
        /// </summary>
        public class FormatException
        {
            //数据内容格式不正确，如传过来的错误个数是非数字
            public static readonly int Exception = -3000;
            //文件消费代理协议中文件头中行数不对，传过来的值不是整数
            public static readonly int ERROR_FILE_PROXY_HEAD_NUMBER = -3001;
        }
        #endregion

        #region General Exception
        /// <summary>
        /// General codes -4000 to -4004. Warning (-4004) is documented as not blocking processing,
        /// but GetErrorMessage has no case for it and returns its not-found text.
        /// </summary>
        public class GeneralException
        {
            ///<summary>
            ///General Error exception 
            ///</summary>
            public static readonly int Exception = -4000;
            ///<summary>
            ///General ArgumentException
            ///</summary>
            public static readonly int ArgumentException = -4001;
            ///<summary>
            ///返回结果正确性检查失败
            ///</summary>
            public static readonly int IllegalResult = -4002;
            ///<summary>
            ///下载的文件没有通过检查
            ///</summary>
            public static readonly int PassFileCheck = -4003;
            ///<summary>
            ///需要警告，不阻断处理流程
            ///</summary>
            public static readonly int Warning = -4004;
        }
        #endregion

        #region Webserver exception
        /// <summary>
        /// Web server results: Success is 0 and every failure is negative, in the -5000 block.
        /// </summary>
        public class WebServerException
        {
            ///<summary>
            ///webserver success
            ///</summary>
            public static readonly int Success = 0;
            /// <summary>
            /// 输入数据的格式错误
            /// </summary>
            public static readonly int ArgumentFormat = -5000;
            ///<summary>
            ///连接数据库失败
            ///</summary>
            public static readonly int NotConnectDB = -5001;
            ///<summary>
            ///数据库出错
            ///</summary>
            public static readonly int DBError = -5002;
            ///<summary>
            ///结果不合理，无法通过逻辑推导出正确的结果
            /// </summary>
            public static readonly int IllegalResult = -5003;
            /// <summary>
            /// 输入和输出的结果不一致,结果肯定有问题
            /// </summary>
            public static readonly int InputAndOutputDisaccord = -5004;
            /// <summary>
            /// 输出的结果顺序被改变了
            /// </summary>
            public static readonly int InputAndOutputDisorder = -5005;
            /// <summary>
            /// WebServer的服务不能正确的执行
            /// </summary>
            public static readonly int WebServerFailure = -5006;
        }
        #endregion

        #region FTP认证异常
        /// <summary>
        /// FTP codes -6000 to -6009 plus Success 0; -6007 to -6009 have no case in GetErrorMessage
        /// and get its default text.
        /// </summary>
        public class FtpException
        {
            /// <summary>
            /// Same value as WebServerException.Success, so case 0 in GetErrorMessage serves both
            /// groups.
            /// </summary>
            public static readonly int Success = 0;
            public static readonly int ConnectError = -6000;
            public static readonly int AuthError = -6001;
            public static readonly int PutFile = -6002;
            public static readonly int ChangeDir = -6003;
            public static readonly int GetVersionFile = -6004;
            public static readonly int GetVersionMismatchMajorSysName = -6005;
            public static readonly int ParseVersionFile = -6006;
            public static readonly int MoveFile = -6007;
            public static readonly int SendVersionFile = -6008;
            public static readonly int DirFile = -6009;
        }
        #endregion

        #region 获取user_keys_entity异常
        /// <summary>
        /// Login codes start at -7001 rather than -7000, unlike the other groups; none of them has
        /// a case in GetErrorMessage.
        /// </summary>
        public class LoginException
        {
            public static readonly int GetCertNo = -7001;

            public static readonly int GetCardNo = -7002;
            public static readonly int GetEntNo = -7003;
            public static readonly int GetEntName = -7004;
            public static readonly int GetUserName = -7005;
            public static readonly int VerifyPassword = -7006;
            public static readonly int SignData = -7007;
            public static readonly int InitKey = -7008;
            public static readonly int GetUnitType = -7009;
        }
        #endregion

        #region 程序取值的检查
        /// <summary>
        /// Single code -8001; like the login codes it has no message case.
        /// </summary>
        public class DeliverException
        {
            public static readonly int GetLastestVersion = -8001;
        }
        #endregion

        /// <summary>
        /// Finds the message by exact match on a literal. The fields are static readonly, not
        /// const, so C# won't accept them as case labels; a field whose value changes must be
        /// changed here too, or its message is lost. Example: passing FtpException.AuthError sends
        /// -6001 and returns the authentication-failure text, while -7001 matches nothing and
        /// returns the default.
        /// </summary>
        public static string GetErrorMessage(int errCode)
        {
            switch (errCode)
            {
                case 0:
                    return "操作成功";
                // -1000, -2000, -3000 and -4000 all return the same "general exception" text, so
                // the message alone doesn't show which group raised it.
                case -1000:
                    return "general exception";
                case -1001:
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
                case -2000:
                    return "general exception";
                case -2001:
                    return "Send error,such as SendFailure,MessageLengthLimitExceeded";
                case -2002:
                    return "receiving error,such as ReceiveFailure,Timeout";
                case -2003:
                    return "下载文件错误";
                case -3000:
                    return "general exception";
                case -3001:
                    return "transfer file proxy head number";
                case -4000:
                    return "general exception";
                case -4001:
                    return "argument is illegal";
                case -4002:
                    return "result is illegal";
                case -4003:
                    return "文件没有正确下载，不能通过检查";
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
                    return " 输出的结果顺序被改变，导致结果不一致";
                case -5006:
                    return " Web服务器端的服务不能正确执行";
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
                // Reached for any unlisted code, positive or negative, including defined ones such
                // as -4004, -6007 and -7001; returns a fixed string instead of throwing.
                default:
                    return "输入的错误码找不到对应的错误信息";

            }
        }
    }
}
