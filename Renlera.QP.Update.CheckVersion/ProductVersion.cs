/*
 * Decides whether the currently selected system needs an update. It downloads the server's
 * ClientInfo.xml for that system into the cache folder and compares its major system version with
 * the installed copy. Settings come from the shared UpdateDefinition.config, and the downloaded
 * and local manifests are left in UpdateDefinition.newXML and oldXML for the later update steps to
 * read.
 */
using System;
using System.IO;
using Renlera.QP.Update.UpdateCommon;
using Renlera.QP.Update.UpdateTransfer;

namespace Renlera.QP.Update.CheckVersion
{
	/// <summary>
	/// 从服务器端取得当前产品最新的ClientInfo.xml，并与本地的ClientInfo.xml比较版本
	/// </summary>
	public class ProductVersion : IVersion
	{
		/// <summary>
		/// When this is null, IsNeedUpdate uses the install path from the configuration.
		/// </summary>
		private string productInstallPath;

		public ProductVersion(string productInstallPath)
		{
			this.productInstallPath = productInstallPath;
		}

		/// <summary>
		/// 下载服务器端的ClientInfo.xml到缓存区，设置newXML和oldXML，判断是否需要更新
		/// </summary>
		/// <returns>本地没有ClientInfo.xml或服务器端主系统版本更高时返回true</returns>
		public bool IsNeedUpdate()
		{
			UpdateConfigItem config = UpdateDefinition.config;
			SystemInfos system = config.SystemInfos[config.CurrentSystemIndex];
			string clientInfoName = system.SystemName + ".ClientInfo.xml";

			string serverURL = system.UpdateInfo.DownloadURL;
			if (!serverURL.EndsWith("/")) serverURL += "/";
			serverURL += "download.aspx";
			// The form data asks download.aspx for the manifest (OpType=1) for this system and
			// customer code; the values are concatenated without URL encoding.
			string postData = "OpType=1&FileName=" + clientInfoName + "&MajorSysName=" + system.SystemName
				+ "&CusCode=" + system.OptionalInfo.CusCode;

			string cachePath = config.EuscInfo.BaseInfo.CachePath;
			if (!cachePath.EndsWith("\\")) cachePath += "\\";
			string errInfo = string.Empty;
			//从服务器端下载最新的ClientInfo.xml到缓存区
			if (HttpTransferFile.DownloadFile(serverURL, postData, cachePath + clientInfoName, ref errInfo) != 0)
				throw new Exception(errInfo);
			UpdateDefinition.newXML = new ClientInfoXML(cachePath + clientInfoName);

			//本地的ClientInfo.xml，不存在时表示第一次安装
			string installPath = productInstallPath;
			if (installPath == null) installPath = system.BaseInfo.InstallPath;
			if (!installPath.EndsWith("\\")) installPath += "\\";
			// No local manifest means a first install: oldXML becomes null and an update is always
			// reported as needed.
			if (File.Exists(installPath + clientInfoName))
				UpdateDefinition.oldXML = new ClientInfoXML(installPath + clientInfoName);
			else
				UpdateDefinition.oldXML = null;

			// Otherwise an update is needed only when the server's major version compares higher;
			// an equal or lower version returns false.
			return UpdateDefinition.oldXML == null || UpdateDefinition.newXML.MajorSysVersionCompare(UpdateDefinition.oldXML) > 0;
		}
	}
}
