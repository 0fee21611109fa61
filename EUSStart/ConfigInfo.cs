/*
 * Holds the updater's settings in one mutable object. xmlConfig fills it from its XML files,
 * WebDownLoad and work read and update it, and UpdateConfig writes it back. Every string starts
 * empty and UpdateState starts false.
 */
using System;

namespace EUSStart
{
	public class ConfigInfo
	{
		private string majorSysName="";
		public string MajorSysName
		{
			get{ return majorSysName;}
			set{ majorSysName=value;}
		}

		private string webURI="";
		public string WebURI
		{
			get{ return webURI;}
			set{ webURI=value;}
		}

		private string curMajroSysVer="";
		public string CurMajorSysVer
		{
			get{ return curMajroSysVer;}
			set{ curMajroSysVer=value;}
		}

		/// <summary>
		/// Stays empty until WebDownLoad finds that an update is needed; when it is set,
		/// UpdateConfig saves it in place of CurMajorSysVer.
		/// </summary>
		private string latestMajroSysVer="";
		public string LatestMajorSysVer
		{
			get{ return latestMajroSysVer;}
			set{ latestMajroSysVer=value;}
		}		

		private bool updateState=false;
		public bool UpdateState
		{
			get{ return updateState;}
			set{ updateState=value;}
		}		

		private string app="";
		public string App
		{
			get{ return app;}
			set{ app=value;}
		}

		private string backupPath="";
		public string BackupPath
		{
			get{ return backupPath;}
			set{ backupPath=value;}
		}

		/// <summary>
		/// Holds "0", "1" or "2" for test, train or run, as mapped by xmlConfig.
		/// </summary>
		private string environment="";
		public string Environment
		{
			get{ return environment;}
			set{ environment=value;}
		}

	}

}
