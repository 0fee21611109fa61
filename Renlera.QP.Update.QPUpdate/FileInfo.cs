namespace Renlera.QP.Update.QPUpdate
{
	/// <summary>
	/// 文件信息
	/// </summary>
	public class FileInfo
	{
		/// <summary>
		/// Every field is a plain string and only getters expose it, so callers get the text as
		/// stored, with no parsing or checking here.
		/// </summary>
		private string	fileID;			//1.文件ID
		private string	fileName;		//2.文件名
		private string	fileVersion;	//3.版本号
		private string	filePath;		//4.路径
		private string	fileCRC;		//5.文件校验值
		private string	cusCode;		//6.文件服务编码
		private string	readme;			//7.公告说明
		private string	compileVersion;	//8.编译版本号
		private string	updateDate;		//9.发布时间

		/// <summary>
		/// 构造函数
		/// </summary>
		public FileInfo()
		{
		}

		/// <summary>
		/// 文件ID
		/// </summary>
		public string FileID
		{
			get{return fileID;}
		}

		/// <summary>
		/// 文件名
		/// </summary>
		public string FileName
		{
			get{return fileName;}
		}

		/// <summary>
		/// 版本号
		/// </summary>
		public string FileVersion
		{
			// The version is text, not a Version object, so comparing two versions as strings
			// orders them by character rather than by number.
			get{return fileVersion;}
		}

		/// <summary>
		/// 文件路径
		/// </summary>
		public string FilePath
		{
			get{return filePath;}
		}

		/// <summary>
		/// 文件校验值
		/// </summary>
		public string FileCRC
		{
			get{return fileCRC;}
		}
		
		/// <summary>
		/// 文件服务编码
		/// </summary>
		public string CusCode
		{
			get{return cusCode;}
		}

		/// <summary>
		/// 公告说明
		/// </summary>
		public string Readme
		{
			get{return readme;}
		}

		/// <summary>
		/// 编译版本号
		/// </summary>
		public string CompileVersion
		{
			get{return compileVersion;}
		}

		/// <summary>
		/// 发布时间
		/// </summary>
		public string UpdateDate
		{
			// The release date stays unparsed text, so any date format is kept as given.
			get{return updateDate;}
		}
	}
}
