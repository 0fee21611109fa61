/*
 * Holds six update-related strings given to the constructor and exposes each one through a
 * read-write property, with no checks or conversion.
 */
namespace Renlera.QP.Update.UpdateCommon
{
	public class SettingItems
	{
		private string webUrl;
		private string localUpdatePath;
		private string localTmpPath;
		private string localBackupPath;
		private string majorSysName;
		private string clearFlag;

		/// <summary>
		/// Each argument is stored as given, null or empty included; every setter can later replace
		/// its value on its own, so an instance can be filled in parts.
		/// </summary>
		public SettingItems(string url,string updatePath,string tmpPath,string backupPath,string majorName,string flag)
		{
			webUrl=url;
			localUpdatePath=updatePath;
			localTmpPath=tmpPath;
			localBackupPath=backupPath;
			majorSysName=majorName;
			clearFlag=flag;
		}
		public string WebURL
		{
			get
			{
				return webUrl;
			}
			set
			{
				webUrl=value;
			}
		}
		public string LocalUpdatePath
		{
			get
			{	
				return localUpdatePath;
			}
			set
			{
				localUpdatePath = value;
			}
		}
		public string LocalTmpPath
		{
			get
			{
				return localTmpPath;
			}
			set
			{
				localTmpPath = value;
			}
		}
		public string LocalBackupPath
		{
			get
			{
				return localBackupPath;
			}
			set
			{
				localBackupPath = value;
			}
		}
		public string MajorSysName
		{
			get 
			{
				return majorSysName;
			}
			set
			{
				majorSysName = value;
			}
		}
		/// <summary>
		/// ClearFlag is kept as text; nothing here interprets or validates its value.
		/// </summary>
		public string ClearFlag
		{
			get
			{
				return clearFlag;
			}
			set
			{
				clearFlag = value;
			}
		}
	}
}
