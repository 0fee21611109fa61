/*
 * Keeps one system's entry in the updater's config.xml current. The constructor packs the given
 * settings into an UpdateConfigItem, with empty status and error fields. SetSystem creates a
 * skeleton file if none exists and then rewrites the MajorSys element whose first attribute equals
 * the system name. An existing entry keeps its version, date and status values, while its web
 * address, clear flag, paths and proxy are replaced. A separate static SaveConfig serializes two
 * other objects through OldConfig2NewConfig and uses none of this state.
 */
using System;
using System.Xml;
using Renlera.QP.Update.UpdateCommon;
using System.Windows.Forms;

namespace Renlera.QP.Update.QPUpdate
{
	/// <summary>
	/// 处理系统配置文件的类
	/// </summary>
	public class SystemSettingManager
	{
		#region 变量
		/// <summary>
		/// Settings object built once by the constructor and read by the instance SaveConfig when
		/// it writes the MajorSys element.
		/// </summary>
		private UpdateConfigItem updateConfigObject;
		#endregion

		#region 构造方法
		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="version">版本</param>
		/// <param name="updateDate">更新日期</param>
		/// <param name="url">更新包连接</param>
		/// <param name="updatePath">更新包保存路径</param>
		/// <param name="tmpPath">临时目录路径</param>
		/// <param name="backupPath">备份路径</param>
		/// <param name="majorName">主系统名</param>
		/// <param name="flag">是否要清楚管理信息</param>
		/// <param name="type">代理类型</param>
		/// <param name="proxy">代理地址</param>
		public SystemSettingManager(string version,
			string updateDate,
			string url,
			string updatePath,
			string tmpPath,
			string backupPath,
			string majorName,
			string flag,
			string type,
			string proxy)
		{
			// The empty status values are written only when no entry for this system exists yet;
			// an existing entry keeps its own.
			this.updateConfigObject = new UpdateConfigItem(version, // 版本
				updateDate,		// 更新时间
				url,			// web上的更新包位置
				updatePath,		// 本地更新包保存位置
				tmpPath,		// 本地临时目录
				backupPath,		// 本地备份目录
				majorName,		// 主系统命名
				flag,			// 是否要清除管理信息(true/false)
				"",				// 主系统版本
				"",				// 状态步骤
				"",				// 状态参数FileID
				"",				// 状态参数FileVersion
				"",				// 状态参数MajorSysVersion
				"",				// 状态参数FileName
				"",				// 上次错误时间
				"",				// 上次错误代码
				"",				// 上次错误描述
				true,			// 是否启动ACMS
				type,			// 代理类型
				proxy			// 代理地址
				);
		}
		#endregion

		#region 公用方法
		/// <summary>
		/// 保存配置
		/// </summary>
		public void SetSystem()
		{
			string savePath = UpdateDefinition.workDirectory;
			// workDirectory is joined without a separator, so it must end with one; for example,
			// "C:\App\" gives "C:\App\config\config.xml".
			savePath = savePath + "config\\config.xml";
			// Existence is checked once, before the try, and Init runs only when the file is
			// missing, so an existing file is never reset to the skeleton.
			bool haveConfigPath = UpdateCommomMethod.CheckFileExist(savePath);
			try
			{				
				// 如果系统配置文件不存在就生成一个
				if (!haveConfigPath)
					this.Init(savePath);

				//保存配置
				this.SaveConfig(savePath);
			}
			catch (Exception exc)
			{
				// Both helpers have already shown a message box and thrown their own exception,
				// which is passed on here unchanged.
				throw;
			}
		}

		/// <summary>
		/// 主系统配置信息
		/// </summary>
		/// <param name="savePath">主系统配置文件路径</param>
		private void SaveConfig(String savePath)
		{
			XmlDocument doc = new XmlDocument();
			// With no resolver, external resources such as DTDs referenced by the file are not
			// fetched while loading.
			doc.XmlResolver = null;
			String curVersion = String.Empty;
			String updateDate = String.Empty;
			XmlNode findNode = null;
			XmlNode cloneNode = null;
			try
			{
				doc.Load(savePath);

				// 检查主系统是否存在，存在就替换
				string majorName = updateConfigObject.MajorSysName;
				XmlNodeList majorList = doc.GetElementsByTagName("MajorSys");
				if (majorList != null)
				{
					for (int index = 0; index < majorList.Count; index++)
					{
						// Matching uses the first attribute of each MajorSys, whatever its name;
						// elements written here always put "name" first. Only the first match is
						// used.
						string name = majorList.Item(index).Attributes.Item(0).InnerText;
						if (name.CompareTo(majorName) == 0)
						{
							findNode = majorList.Item(index);
							break;
						}
					}
				}
				// A matching entry is cloned and then removed, and the new element is appended at
				// the end of MajorSysList, so a rewritten entry moves to the end of the list.
				if (findNode != null)
				{
					curVersion = findNode.ChildNodes.Item(0).InnerText;
					updateDate = findNode.ChildNodes.Item(1).InnerText;
					// 复制一个存在的节点
					cloneNode = findNode.Clone();
					findNode.ParentNode.RemoveChild(findNode);
				}

				// 创建主系统节点（带属性）
				XmlNode tempNode = doc.CreateElement("MajorSys");
				XmlAttribute tempAttribute = doc.CreateAttribute("name");
				tempAttribute.Value = updateConfigObject.MajorSysName;
				((XmlElement)tempNode).SetAttributeNode(tempAttribute);

				//可选的属性，不需要设置默认值(因为无用)
				try
				{
					// These attributes are written only when CusCode is non-empty. Any exception
					// here, such as a null CusCode, is swallowed, and the element keeps whatever
					// attributes were set before the failure.
					if (UpdateDefinition.config.CusCode.Length != 0)
					{
						tempAttribute = doc.CreateAttribute("cuscode");
						tempAttribute.Value = UpdateDefinition.config.CusCode;
						((XmlElement)tempNode).SetAttributeNode(tempAttribute);

						tempAttribute = doc.CreateAttribute("AppPath");
						tempAttribute.Value = UpdateDefinition.config.StartAppPath;
						((XmlElement)tempNode).SetAttributeNode(tempAttribute);

						tempAttribute = doc.CreateAttribute("Params");
						tempAttribute.Value = UpdateDefinition.config.StartAppParams;
						((XmlElement)tempNode).SetAttributeNode(tempAttribute);

						tempAttribute = doc.CreateAttribute("StartFlag");
						if (UpdateDefinition.config.StartFlag) tempAttribute.Value = "true";
						else tempAttribute.Value = "false";
						((XmlElement)tempNode).SetAttributeNode(tempAttribute);
					}
				}
				catch (Exception ex)
				{
				}

				// Requires /QPUpdate/MajorSysList, which Init creates; if it is absent,
				// SelectSingleNode returns null and the resulting exception reaches the catch
				// below.
				XmlNode resultNode = doc.SelectSingleNode("/QPUpdate/MajorSysList").AppendChild(tempNode);
				//设置属性
				tempNode = doc.CreateElement("CurVersion");
				// Old values are read by child position, so the order written here must not
				// change: 0 CurVersion, 1 UpdateDate, 2 WebAddress, 3 ClearFlag, 4 Path, 5 Status.
				if (findNode == null) tempNode.InnerText = updateConfigObject.CurVersion;
				else tempNode.InnerText = cloneNode.ChildNodes.Item(0).InnerText;
				resultNode.AppendChild(tempNode);

				tempNode = doc.CreateElement("UpdateDate");
				if (findNode == null) tempNode.InnerText = updateConfigObject.UpdateDate;
				else tempNode.InnerText = cloneNode.ChildNodes.Item(1).InnerText;
				resultNode.AppendChild(tempNode);

				// WebAddress, ClearFlag and the three paths always come from the new settings,
				// even when an entry already exists.
				tempNode = doc.CreateElement("WebAddress");
				tempNode.InnerText = updateConfigObject.WebURL;
				resultNode.AppendChild(tempNode);

				tempNode = doc.CreateElement("ClearFlag");
				tempNode.InnerText = updateConfigObject.ClearFlag;
				resultNode.AppendChild(tempNode);

				tempNode = doc.CreateElement("Path");
				XmlNode childNode = resultNode.AppendChild(tempNode);
				tempNode = doc.CreateElement("LocalUpdate");
				tempNode.InnerText = updateConfigObject.LocalUpdatePath;
				childNode.AppendChild(tempNode);
				tempNode = doc.CreateElement("Tmp");
				tempNode.InnerText = updateConfigObject.LocalTmpPath;
				childNode.AppendChild(tempNode);
				tempNode = doc.CreateElement("Backup");
				tempNode.InnerText = updateConfigObject.LocalBackupPath;
				childNode.AppendChild(tempNode);
				tempNode = doc.CreateElement("Status");
				childNode = resultNode.AppendChild(tempNode);
				tempNode = doc.CreateElement("step");
				if (findNode == null) tempNode.InnerText = updateConfigObject.Status_Setp;
				else tempNode.InnerText = cloneNode.ChildNodes.Item(5).ChildNodes.Item(0).InnerText;
				childNode.AppendChild(tempNode);
				tempNode = doc.CreateElement("para");
				XmlNode childNodePara = childNode.AppendChild(tempNode);
				tempNode = doc.CreateElement("fileid");
				if (findNode == null) tempNode.InnerText = updateConfigObject.Status_Para_FileID;
				else tempNode.InnerText = cloneNode.ChildNodes.Item(5).ChildNodes.Item(1).ChildNodes.Item(0).InnerText;
				childNodePara.AppendChild(tempNode);
				tempNode = doc.CreateElement("filever");
				if (findNode == null) tempNode.InnerText = updateConfigObject.Status_Para_FileVersion;
				else tempNode.InnerText = cloneNode.ChildNodes.Item(5).ChildNodes.Item(1).ChildNodes.Item(1).InnerText;
				childNodePara.AppendChild(tempNode);
				tempNode = doc.CreateElement("filename");
				if (findNode == null) tempNode.InnerText = updateConfigObject.Status_Para_FileName;
				else tempNode.InnerText = cloneNode.ChildNodes.Item(5).ChildNodes.Item(1).ChildNodes.Item(2).InnerText;
				childNodePara.AppendChild(tempNode);
				tempNode = doc.CreateElement("majorSysVersion");
				if (findNode == null) tempNode.InnerText = updateConfigObject.Status_Para_MajorSysVersion;
				else tempNode.InnerText = cloneNode.ChildNodes.Item(5).ChildNodes.Item(1).ChildNodes.Item(3).InnerText;
				childNodePara.AppendChild(tempNode);
				// Proxy settings are always replaced with the values passed to the constructor.
				tempNode = doc.CreateElement("ProxyType");
				tempNode.InnerText = updateConfigObject.ProxyType;
				resultNode.AppendChild(tempNode);
				tempNode = doc.CreateElement("ProxyServer");
				tempNode.InnerText = updateConfigObject.ProxyServer;
				resultNode.AppendChild(tempNode);

				// Saving rewrites the whole file, including the other systems' entries as loaded.
				doc.Save(savePath);
			}
			catch (Exception exc)
			{
				string text = "保存配置信息时抛出异常！";
				text += "\n错误信息为:" + exc.Message;
				text += "\n调用堆栈为:" + exc.StackTrace;
				// Any failure, from loading through saving, shows the message and stack trace,
				// then throws a generic exception without the original as inner exception.
				MessageBox.Show(text, "Eport更新工具", MessageBoxButtons.OK, MessageBoxIcon.Error);
				throw new Exception("保存配置信息失败，程序不能继续执行！");
			}
		}

		/// <summary>
		/// 初始化主系统配置文件
		/// </summary>
		/// <param name="savePath">配置文件路径</param>
		private void Init(String savePath)
		{
			// The skeleton holds an empty system list and an empty LastErrorObject, and
			// XmlDocument.Save writes the file in the gb2312 encoding named in its declaration.
			string restDoc = @"<?xml version=""1.0"" encoding=""gb2312"" standalone=""yes""?><QPUpdate><MajorSysList></MajorSysList><LastErrorObject></LastErrorObject></QPUpdate>";
			XmlDocument doc = new XmlDocument();

			try
			{
				doc.LoadXml(restDoc);
				doc.Save(savePath);
			}
			catch (Exception exc)
			{
				string text = "保存初始配置信息时抛出异常！";
				text += "\n错误信息为:" + exc.Message;
				text += "\n调用堆栈为:" + exc.StackTrace;
				MessageBox.Show(text, "Eport更新工具", MessageBoxButtons.OK, MessageBoxIcon.Error);
				throw new Exception("保存配置信息失败，程序不能继续执行！");
			}
		}

		public static void SaveConfig(UpdateConfigItem config)
		{
			// The install path is chosen by the passed config's CurrentSystemIndex, while the
			// SystemInfos entry is chosen by UpdateDefinition.config's index. EUSCInfo.xml goes
			// under the work directory and SystemInfos.xml under that install path.
			OldConfig2NewConfig.SerializeEUSCObject(UpdateDefinition.workDirectory + "\\config\\EUSCInfo.xml", config.EuscInfo);
			OldConfig2NewConfig.SerializeSystemInfosObject(config.EuscInfo.System[config.CurrentSystemIndex].InstallPath + "\\EUSC_SystemInfo\\SystemInfos.xml", config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex]);
		}

		#endregion
	}
}
