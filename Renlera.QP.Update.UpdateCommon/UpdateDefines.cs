/*
 * Defines XML-serializable shapes for a central updater file (EUSC, saved as EUSCInfo.xml) and a
 * per-system file (SystemInfos, saved below each install path), and migrates the older config.xml
 * and Data.xml into them. ConvertConfig reads the old files through UpdateConfigManager and builds
 * one EUSC with matching ErrorInfo and System entries per major system. It writes each system's
 * SystemInfos.xml and copies its icon, then writes the central file, and only then moves the old
 * files into a backup folder. IsNewConfigVersion checks whether the new layout exists, and the two
 * Get methods read it back.
 */
using System;

using System.Xml.Serialization;
using System.Collections;
using System.IO;


using Renlera.QP.Update.UpdateCommon;
using System.Text;

namespace Renlera.QP.Update.UpdateCommon
{
	/// <summary>
	/// Root is written with an empty namespace, and the XmlElement arrays below become repeated
	/// elements directly under it rather than wrapped lists.
	/// </summary>
	[XmlRootAttribute(Namespace="", IsNullable=false)]
	public class EUSC
	{
    
		/// <summary>
		/// ConvertConfig fills this once, but its proxy fields are assigned again for every system
		/// in the loop.
		/// </summary>
		public EUSCBaseInfo BaseInfo;

		/// <summary>
		/// ConvertConfig fills this and ErrorInfo at the same index for each system, so entry idx
		/// in both arrays describes the same system.
		/// </summary>
		[XmlElementAttribute("System")]
		public EUSCSystem[] System;

		[XmlElementAttribute("ErrorInfo")]
		public EUSCErrorInfo[] ErrorInfo;

		/// <summary>
		/// Holds the name that config.xml records as the last updated object.
		/// </summary>
		public EUSCLastUpdateSystem LastUpdateSystem;
	}

	public class EUSCBaseInfo
	{
    
		/// <summary>
		/// ConvertConfig sets this to workDirectory + "data" with no trailing separator.
		/// </summary>
		public string CachePath;

		public bool isClearCache;

		/// <summary>
		/// ConvertConfig overwrites both proxy fields for each system, so the values from the last
		/// system listed in config.xml are the ones saved.
		/// </summary>
		public string ProxyType;

		public string ProxyServer;
	}

	public class EUSCLastUpdateSystem
	{
    
		public string SystemName;
	}

	public class EUSCErrorInfoParams
	{
    
		/// <summary>
		/// Copied from config.xml's status parameters for the file being processed when that
		/// system's update stopped.
		/// </summary>
		public string FileId;

		public string FileVersion;

		public string FileName;

		public string MajorSysVersion;
	}

	public class EUSCErrorInfo
	{

		/// <summary>
		/// Receives the old Status_Setp value unchanged.
		/// </summary>
		public string Status;
		public EUSCErrorInfoParams Params;

		/// <summary>
		/// Written as an attribute of the ErrorInfo element, not as a child element.
		/// </summary>
		[XmlAttribute]
		public string SystemName;
	}

	public class EUSCSystem
	{
    
		/// <summary>
		/// Points from the central file to the folder where this system's
		/// EUSC_SystemInfo\SystemInfos.xml is written.
		/// </summary>
		public string InstallPath;

		[XmlAttribute]
		public string name;
	}





	/// <summary>
	/// Has only static members, and the private constructor blocks instances.
	/// </summary>
	public class OldConfig2NewConfig
	{


		private OldConfig2NewConfig()
		{
		}



		#region Const Fileds

		/// <summary>
		/// These paths are built once, at type initialization, by plain concatenation, so
		/// workDirectory must already end with a backslash.
		/// </summary>
		private static string newEUSCXmlPath = UpdateDefinition.workDirectory + "config\\EUSCInfo.xml";

		private static string newSystemInfosXmlPath = UpdateDefinition.workDirectory + "config\\SystemInfos.xml";

		private static string newEUSCXsdPath = UpdateDefinition.workDirectory + "config\\EUSCInfo.xsd";

		private static string newSystemInfoXsdPath = UpdateDefinition.workDirectory + "config\\SystemInfos.xsd";

		private static string oldConfigXMLPath = UpdateDefinition.workDirectory + "config\\config.xml";

		private static string oldDataXMLPath = UpdateDefinition.workDirectory + "config\\Data.xml";

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns true only when both schemas and EUSCInfo.xml exist; SystemInfos.xml is not
		/// checked, and nothing is validated against the schemas.
		/// </summary>
		public static bool IsNewConfigVersion()
		{
			bool bReturn = false;

			if(!File.Exists(newEUSCXsdPath) || !File.Exists(newSystemInfoXsdPath) || !File.Exists(newEUSCXmlPath))
			{
				return bReturn;
			}

			bReturn = true;
			return bReturn;
		}

		/// <summary>
		/// The old files must still be in place when this runs, because they are read throughout
		/// and moved away only at the very end.
		/// </summary>
		public static void ConvertConfig()
		{



			EUSC eusc = new EUSC();
			eusc.BaseInfo = new EUSCBaseInfo();
			// 缓存清理标志保留
			eusc.BaseInfo.isClearCache = true;
			eusc.BaseInfo.CachePath = UpdateDefinition.workDirectory + "data";

			eusc.LastUpdateSystem = new EUSCLastUpdateSystem();
			eusc.LastUpdateSystem.SystemName = UpdateConfigManager.GetLastTimeUpdateObjectName(oldConfigXMLPath);

			// Keys are system names; each value is cast to DataConfigFileInfo when it is read
			// below.
			Hashtable dataInfos = UpdateConfigManager.GetDataConfigFileInfos(oldDataXMLPath);
			string[] systemNames = UpdateConfigManager.GetMajorSysNames(oldConfigXMLPath);

			// Both arrays are sized from the same name list, so an empty list produces empty
			// arrays and no SystemInfos.xml files.
			eusc.ErrorInfo = new EUSCErrorInfo[systemNames.Length];
			eusc.System = new EUSCSystem[systemNames.Length];

			for (int idx = 0;idx < systemNames.Length;idx++)
			{
				UpdateConfigItem configItem = UpdateConfigManager.GetUpdateConfigItem(oldConfigXMLPath,systemNames[idx]);

				eusc.ErrorInfo[idx] = new EUSCErrorInfo();
				eusc.ErrorInfo[idx].SystemName = systemNames[idx];
				eusc.ErrorInfo[idx].Status = configItem.Status_Setp;

				eusc.ErrorInfo[idx].Params = new EUSCErrorInfoParams();
				eusc.ErrorInfo[idx].Params.FileId = configItem.Status_Para_FileID;
				eusc.ErrorInfo[idx].Params.FileName = configItem.Status_Para_FileName;
				eusc.ErrorInfo[idx].Params.FileVersion = configItem.Status_Para_FileVersion;
				eusc.ErrorInfo[idx].Params.MajorSysVersion = configItem.Status_Para_MajorSysVersion;

				// This object is not kept in eusc; it lives only until it is written to this
				// system's own SystemInfos.xml.
				SystemInfos systemInfos = new SystemInfos();
				systemInfos.SystemName = systemNames[idx];
				systemInfos.BaseInfo = new SystemInfosBaseInfo();
				systemInfos.BaseInfo.InstallPath = configItem.LocalUpdatePath;
				// A system missing from Data.xml keeps null Text, Presentation and IconPath.
				if(dataInfos.ContainsKey(systemNames[idx]))
				{
					systemInfos.BaseInfo.Text = ((DataConfigFileInfo)dataInfos[systemNames[idx]]).MajorSysText;
					systemInfos.BaseInfo.Presentation = ((DataConfigFileInfo)dataInfos[systemNames[idx]]).Readme;
				}

				eusc.BaseInfo.ProxyServer = configItem.ProxyServer;
				eusc.BaseInfo.ProxyType = configItem.ProxyType;

				systemInfos.UpdateInfo = new SystemInfosUpdateInfo();
				systemInfos.UpdateInfo.DownloadURL = configItem.WebURL;
				systemInfos.UpdateInfo.CurrentVersion = configItem.CurVersion;
				systemInfos.UpdateInfo.LastUpdateTime = configItem.UpdateDate;
				systemInfos.UpdateInfo.BackupPath = configItem.LocalBackupPath;

				systemInfos.OptionalInfo = new SystemInfosOptionalInfo();
				systemInfos.OptionalInfo.CusCode = configItem.CusCode;
				systemInfos.OptionalInfo.AppPath = configItem.StartAppPath;
				systemInfos.OptionalInfo.AppParams = configItem.StartAppParams;
				systemInfos.OptionalInfo.StartFlag = configItem.StartFlag;




				eusc.System[idx] = new EUSCSystem();
				eusc.System[idx].name = configItem.MajorSysName;

				// LocalUpdatePath is concatenated directly, so it must end with a backslash;
				// creating the config subfolder also creates EUSC_SystemInfo, which the write
				// below needs.
				Directory.CreateDirectory(configItem.LocalUpdatePath + "EUSC_SystemInfo\\config\\");
				string quaPromotionHomePath = string.Empty;
				// The variable must be set, because a null result makes the EndsWith call below
				// throw.
				quaPromotionHomePath = System.Environment.GetEnvironmentVariable("QPUpdate_Home"); 
				// For example, "C:\QP" becomes "C:\QP\", so the relative icon path can be appended
				// to it.
				if(!quaPromotionHomePath.EndsWith("\\"))
				{
					quaPromotionHomePath += "\\";
				}
        
				// Only a system listed in Data.xml has an icon to copy, as with the text above.
				if(dataInfos.ContainsKey(systemNames[idx]))
				{
					// For example, with home "C:\QP\" and IconPath "img\a.ico", the copy goes from
					// "C:\QP\img\a.ico" to the install path + ".\EUSC_SystemInfo\img\a.ico", and
					// only the relative form is stored.
					string oldIconUrl = quaPromotionHomePath + ((DataConfigFileInfo)dataInfos[systemNames[idx]]).IconPath;
					string newRelativeIconUrl = ".\\EUSC_SystemInfo\\" + ((DataConfigFileInfo)dataInfos[systemNames[idx]]).IconPath;
					string newAbsoluteIconUrl = systemInfos.BaseInfo.InstallPath + newRelativeIconUrl;

					systemInfos.BaseInfo.IconPath = newRelativeIconUrl;
					// The copy overwrites an existing icon but creates no folders, so any
					// subfolder in IconPath must already exist.
					File.Copy(oldIconUrl,newAbsoluteIconUrl,true);
				}

				eusc.System[idx].InstallPath = configItem.LocalUpdatePath;

				SerializeSystemInfosObject(configItem.LocalUpdatePath + "EUSC_SystemInfo\\SystemInfos.xml",systemInfos);


			}

			// The central file is written only after every system succeeds; an exception in the
			// loop skips it and the backup step, so the old files stay in place.
			SerializeEUSCObject(newEUSCXmlPath,eusc);

			// This runs last because it moves the old files that the steps above read from.
			BackupOldConfig();
		}

		private static void BackupOldConfig()
		{
			// The doubled separator after workDirectory is tolerated by Windows paths.
			string backupPath = UpdateDefinition.workDirectory + "\\config\\backup\\";
			Directory.CreateDirectory(backupPath);

			string newFileName;
      
			newFileName = backupPath + "config.xml";
			// File.Move fails when the target exists, so an earlier backup is deleted first; the
			// same applies to each move below.
			if(File.Exists(newFileName))
			{
				File.Delete(newFileName);
			}
			File.Move(oldConfigXMLPath,newFileName);

			newFileName = backupPath + "Data.xml";
			if(File.Exists(newFileName))
			{
				File.Delete(newFileName);
			}      
			File.Move(oldDataXMLPath,newFileName);

			string[] tmpFiles = Directory.GetFiles(UpdateDefinition.workDirectory + "config");
      
			foreach(string tmpS in tmpFiles)
			{
				// EndsWith is case-sensitive here, so a file ending in ".JPG" is left in place.
				if(tmpS.EndsWith(".jpg"))
				{
					FileInfo finfo = new FileInfo(tmpS);
					if(File.Exists(backupPath + finfo.Name))
					{
						File.Delete(backupPath + finfo.Name);
					}
					File.Move(tmpS,backupPath + finfo.Name);
				}
			}
		}

		/// <summary>
		/// Loads the file with XmlResolver set to null so external resources are not fetched. It
		/// then re-encodes OuterXml as UTF-8 in memory and deserializes that, throwing if the file
		/// is missing.
		/// </summary>
		public static EUSC GetEUSCInstance(string euscInfoPath)
		{
			EUSC eusc = null;

			if(!File.Exists(euscInfoPath))
			{
				throw new Exception("没有找到文件[" + euscInfoPath + "]。");
			}
			System.Xml.XmlDocument oDoc = new System.Xml.XmlDocument();
			oDoc.XmlResolver = null;
			oDoc.Load(euscInfoPath);

			System.Xml.Serialization.XmlSerializer oSer = new System.Xml.Serialization.XmlSerializer(typeof(EUSC));
			byte[] bXmlData = Encoding.UTF8.GetBytes(oDoc.OuterXml);
			System.IO.MemoryStream oMS = new System.IO.MemoryStream();

			oMS.Write(bXmlData, 0, bXmlData.Length);
			// The stream must be rewound after writing, or Deserialize would start reading at its
			// end.
			oMS.Seek(0, System.IO.SeekOrigin.Begin);
			eusc = (EUSC)oSer.Deserialize(oMS);

			return eusc;
		}

		/// <summary>
		/// Inserts its own separator, so productInstallPath should not end with one, unlike the
		/// paths ConvertConfig uses.
		/// </summary>
		public static SystemInfos GetSystemInfosInstance(string productInstallPath)
		{
			SystemInfos systemInfos = null;
      
			string systemInfoPath = productInstallPath + "\\EUSC_SystemInfo\\SystemInfos.xml";

			if(!File.Exists(systemInfoPath))
			{
				throw new Exception("没有找到文件[" + systemInfoPath + "]。");
			}
			System.Xml.XmlDocument oDoc = new System.Xml.XmlDocument();
			oDoc.XmlResolver = null;
			oDoc.Load(systemInfoPath);

			System.Xml.Serialization.XmlSerializer oSer = new System.Xml.Serialization.XmlSerializer(typeof(SystemInfos));
			byte[] bXmlData = Encoding.UTF8.GetBytes(oDoc.OuterXml);
			System.IO.MemoryStream oMS = new System.IO.MemoryStream();

			oMS.Write(bXmlData, 0, bXmlData.Length);
			oMS.Seek(0, System.IO.SeekOrigin.Begin);
			systemInfos = (SystemInfos)oSer.Deserialize(oMS);

			return systemInfos;
		}

		/// <summary>
		/// FileMode.Create truncates an existing file, and the finally block closes the stream even
		/// when Serialize throws, which can leave a partly written file.
		/// </summary>
		public static void SerializeEUSCObject(string savePath,EUSC eusc)
		{
			System.Xml.Serialization.XmlSerializer ser=new System.Xml.Serialization.XmlSerializer(typeof(EUSC));
			Stream Configstream=new FileStream(savePath, FileMode.Create, FileAccess.Write);
			try
			{
				ser.Serialize(Configstream,eusc);		
			}
			finally
			{
				Configstream.Close();	
			}
		}

		public static void SerializeSystemInfosObject(string savePath,SystemInfos systemInfos)
		{
			System.Xml.Serialization.XmlSerializer ser=new System.Xml.Serialization.XmlSerializer(typeof(SystemInfos));
			Stream Configstream=new FileStream(savePath, FileMode.Create, FileAccess.Write);
			try
			{
				ser.Serialize(Configstream,systemInfos);		
			}
			finally
			{
				Configstream.Close();	
			}
		}

		#endregion
	}

	[XmlRootAttribute(Namespace="", IsNullable=false)]
	public class SystemInfos
	{
    
		/// <summary>
		/// ConvertConfig always creates BaseInfo, UpdateInfo and OptionalInfo for each system.
		/// </summary>
		public SystemInfosBaseInfo BaseInfo;

		public SystemInfosUpdateInfo UpdateInfo;

		public SystemInfosOptionalInfo OptionalInfo;

		[XmlAttribute]
		public string SystemName;
	}


	public class SystemInfosBaseInfo
	{
    
		public string InstallPath;

		public string Text;

		public string Presentation;

		public string IconPath;
	}

	public class SystemInfosOptionalInfo
	{
    
		public string CusCode;

		public string AppPath;

		public string AppParams;

		public bool StartFlag;
	}

	public class SystemInfosUpdateInfo
	{
    
		public string DownloadURL;

		public string BackupPath;

		public string CurrentVersion;

		public string LastUpdateTime;
	}




	/// <summary>
	/// Carries one system's settings from the old config.xml. EuscInfo, SystemInfos and
	/// CurrentSystemIndex are set only through their properties, never by the constructors.
	/// </summary>
	public class UpdateConfigItem
	{
    
		public EUSC EuscInfo
		{
			get
			{
				return euscInfo;
			}
			set
			{
				this.euscInfo = value;
			}
		}

		public SystemInfos[] SystemInfos
		{
			get
			{
				return this.systemInfos;
			}
			set
			{
				this.systemInfos = value;
			}
		}

		/// <summary>
		/// Defaults to 0 and is not checked against the length of SystemInfos.
		/// </summary>
		public int CurrentSystemIndex
		{
			get
			{
				return this.currentSystemIndex;
			}
			set
			{
				this.currentSystemIndex = value;
			}
		}


		private EUSC euscInfo = null;

		private SystemInfos[] systemInfos = null;

		private int currentSystemIndex = 0;
    
		#region define
		//当前系统的版本号
		private string curVersion;
    
		//当前系统的上次更新时间
		private string updateDate;
    
		//从服务器端获取升级信息的URL地址
		private string webUrl;
    
		//下载到的本地升级文件的路径
		private string localUpdatePath;
    
		//升级完成之前，存放升级文件的临时路径
		private string localTmpPath;
    
		//原有版本文件的备份路径
		private string localBackupPath;
    
		//大系统的名称
		private string majorSysName;
    
		//清理当前大系统缓存文件的标志，在大系统升级中断之后，可判断清除之
		private string clearFlag;
    
		//记录当前大系统的升级步骤
		private string status_step;
    
		//记录当前正在下载的文件ID
		private string status_para_fileid;
    
		//记录当前正在下载的文件版本
		private string status_para_filever;
    
		//记录当前正在下载的文件名称
		private string status_para_filename;
    
		//记录当前正在升级的大系统的版本号
		private string status_para_majorversion;
    
		//记录上一次失败升级的系统的名称
		private string lasterrorobject_name;
    
		//产品编码
		private string cuscode;
    
		//启动应用程序的路径
		private string startAppPath;
    
		//启动应用程序的参数
		private string startAppParams;
    
		//是否立即启动应用程序的标志位
		private bool startFlag;
    
		//代理类型
		private string proxyType;
    
		//代理服务器地址
		private string proxyServer;
    
    
		#endregion
    
		#region 构造函数
		public UpdateConfigItem()
		{
		}
    
		/// <summary>
		/// Arguments are positional, and the file name comes before the file version, so callers
		/// must keep this order.
		/// </summary>
		public UpdateConfigItem(string CurVersion,string UpdateDate,string WebUrl,string UpdatePath,string TmpPath,
			string BackupPath,string MajorName,string ClearFlag,
			string Status_Step,string Status_Para_FileID,string Status_Para_FileName,string Status_Para_FileVersion,
			string Status_Para_MajorSysVersion,string LastErrorObject_Name,
			string cuscode,string app,string paras,bool flag,string type,string proxy)
		{
			curVersion = CurVersion;
			updateDate = UpdateDate;
			webUrl = WebUrl;
			localUpdatePath = UpdatePath;
			localTmpPath = TmpPath;
			localBackupPath = BackupPath;
			majorSysName = MajorName;
			clearFlag = ClearFlag;
			status_step = Status_Step;
			status_para_fileid = Status_Para_FileID;
			status_para_filename = Status_Para_FileName;
			status_para_filever = Status_Para_FileVersion;
			status_para_majorversion = Status_Para_MajorSysVersion;
			lasterrorobject_name = LastErrorObject_Name;
      
			// 这个地方需引起注意：代理配置保存的地方
			this.cuscode = cuscode;
			this.startAppPath = app;
			this.startAppParams = paras;
			this.startFlag = flag;
			this.proxyType = type;
			this.proxyServer = proxy;
      
		}

		/// <summary>
		/// Copies the old model's fields one by one; EuscInfo, SystemInfos and CurrentSystemIndex
		/// keep their defaults.
		/// </summary>
		public UpdateConfigItem(UpdateConfigItem old)
		{
			curVersion = old.CurVersion;
			updateDate = old.UpdateDate;
			webUrl = old.WebURL;
			LocalUpdatePath = old.LocalUpdatePath;
			LocalTmpPath = old.LocalTmpPath;
			LocalBackupPath = old.LocalBackupPath;
			majorSysName =old.MajorSysName;
			clearFlag = old.ClearFlag;
			status_step = old.Status_Setp;
			status_para_fileid = old.Status_Para_FileID;
			status_para_filename = old.Status_Para_FileName;
			status_para_filever = old.Status_Para_FileVersion;
			status_para_majorversion = old.Status_Para_MajorSysVersion;
			lasterrorobject_name = old.LastErrorObject_Name;
			cuscode = old.CusCode;
			startAppPath = old.StartAppPath;
			startAppParams =old.StartAppParams;
			startFlag = old.StartFlag;
			ProxyType = old.ProxyType;
			proxyServer = old.ProxyServer;
		}
		#endregion
    
		public string CurVersion
		{
			get{return curVersion;}
			set{curVersion = value;}
		}
    
		public string UpdateDate
		{
			get{return updateDate;}
			set{updateDate = value;}
		}
    
		public string WebURL
		{
			get{return webUrl;}
			set{webUrl = value;}
		}
    
		public string LocalUpdatePath
		{
			get{return localUpdatePath;}
			set{localUpdatePath = value;}
		}
    
		public string LocalTmpPath
		{
			get{return localTmpPath;}
			set{localTmpPath = value;}
		}

		public string LocalBackupPath
		{
			get{return localBackupPath;}
			set{localBackupPath = value;}
		}

		public string MajorSysName
		{
			get{return majorSysName;}
			set{majorSysName = value;}
		}
    
		public string ClearFlag
		{
			get{return clearFlag;}
			set{clearFlag = value;}
		}
    
		/// <summary>
		/// ConvertConfig copies this value into EUSCErrorInfo.Status.
		/// </summary>
		public string Status_Setp 
		{
			get{return status_step;}
			set{status_step = value;}
		}
    
    
		public string Status_Para_FileID 
		{
			get{return status_para_fileid;}
			set{status_para_fileid = value;}
      
		}
		public string Status_Para_FileName 
		{
			get{return status_para_filename;}
			set{status_para_filename = value;}
      
		}
		public string Status_Para_FileVersion 
		{
			get{return status_para_filever;}
			set{status_para_filever = value;}
		}
    
		public string Status_Para_MajorSysVersion 
		{
			get{return status_para_majorversion;}
			set{status_para_majorversion = value;}
		}
    
    
		public string LastErrorObject_Name
		{
			get{return lasterrorobject_name;}
			set{lasterrorobject_name = value;}
		}
    
		public string CusCode
		{
			get{return cuscode;}
			set{cuscode = value;}
		}
    
		public string StartAppPath
		{
			get{return startAppPath;}
			set{startAppPath = value;}
		}
    
		public string StartAppParams
		{
			get{return startAppParams;}
			set{startAppParams = value;}
		}
    
		public bool StartFlag
		{
			get{return startFlag;}
			set{startFlag = value;}
		}
    
		public string ProxyServer
		{
			get{return proxyServer;}
			set{proxyServer = value;}
		}
    
		public string ProxyType
		{
			get{return proxyType;}
			set{proxyType = value;}
		}

	}

	/// <summary>
	/// Holds one system's entry from Data.xml. ConvertConfig looks it up by system name and
	/// resolves IconPath against QPUpdate_Home.
	/// </summary>
	public class DataConfigFileInfo
	{
    
		private string majorSysName;
    
		private string majorSysText;
    
		private string readme;
    
		private string iconPath;
    
		public string MajorSysName
		{
			get{return majorSysName;}
			set{majorSysName = value;}
		}
    
		public string MajorSysText
		{
			get{return majorSysText;}
			set{majorSysText = value;}
		}
    
		public string Readme
		{
			get{return readme;}
			set{readme = value;}
		}
    
		public string IconPath
		{
			get{return iconPath;}
			set{iconPath = value;}
		}

		public DataConfigFileInfo()
		{
		}
	}
}
