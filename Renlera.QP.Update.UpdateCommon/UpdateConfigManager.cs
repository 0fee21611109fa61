/*
 * Reads and rewrites an XML update config holding one MajorSys element per system, reads a
 * separate data config, and for older installs builds the shared UpdateDefinition.config from
 * EUSCInfo.xml and per-system SystemInfos.xml files. GetUpdateConfigItem turns one MajorSys entry
 * into an UpdateConfigItem by reading attributes and child elements at fixed positions, and
 * UpdateMajorSysConfig(path, item) replaces that entry by removing it and appending a rebuilt one.
 * Every method loads its file afresh, so nothing is cached between calls. The XmlResolver is
 * cleared so external resources named in a file are not fetched while loading.
 */
using System;
using System.Xml;

namespace Renlera.QP.Update.UpdateCommon
{
	/// <summary>
	/// update configuration item management class.
	/// deduce the config information throug xml file.
	/// </summary>
	public class UpdateConfigManager
	{
		#region Construction code
		/// <summary>
		/// Private, so the class is used only through its static methods.
		/// </summary>
		private UpdateConfigManager()
		{
		}
		#endregion

		#region get UpdateConfigItem object method
		/// <summary>
		/// Get the UpdateConfigItem object by path of euc config file and the system name
		/// </summary>
		/// <param name="eusConfigPath">the path of euc config file</param>
		/// <param name="majorSysName">the name of system</param>
		/// <returns>UpdateConfigItem object that has filled the config item</returns>
		public static UpdateConfigItem GetUpdateConfigItem(string eusConfigPath,string majorSysName)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			XmlNodeList nodeList=null;
			XmlNode node=null;
			try
			{
				xmlDoc.Load(eusConfigPath);
				nodeList = xmlDoc.GetElementsByTagName("MajorSys");			
				string nodeName=string.Empty;
				// The first MajorSys whose first attribute equals majorSysName, compared
				// case-sensitively, is used; later entries with the same name are ignored.
				for(int i=0;i<nodeList.Count;i++)
				{
					nodeName=nodeList.Item(i).Attributes.Item(0).InnerText;
					if (nodeName.CompareTo(majorSysName)!=0) continue;
					else 
					{
						node=nodeList.Item(i);
						break;
					}
				}
				// No match, including a file with no MajorSys at all, yields null rather than an
				// exception.
				if (node==null) return null;
				string sysname=majorSysName;
				string cuscode="";
				string appPath="";
				string @params="";
				string startFlag="";
				bool bStartFlag=true;
				// Attributes 1 to 4 are read by position, and a lookup past the end returns null,
				// so an entry carrying only its name throws here; the catch keeps what was read so
				// far, leaving cuscode, appPath and @params empty and bStartFlag true in that
				// case.
				try
				{
					cuscode=node.Attributes.Item(1).InnerText;
					appPath=node.Attributes.Item(2).InnerText;
					@params=node.Attributes.Item(3).InnerText;
					startFlag=node.Attributes.Item(4).InnerText;
					bStartFlag = true;
					// Only "true", after trimming and ignoring case, sets the flag: " TRUE " gives
					// true, "yes" gives false.
					if(startFlag.Trim().ToLower().CompareTo("true") == 0)
						bStartFlag = true;
					else
						bStartFlag = false;
				}
				catch(Exception){}
				// Child elements are read purely by position, so a missing one throws and reaches
				// the caller; an XML comment inside MajorSys also counts as a child and shifts
				// every later position.
				string curver=node.ChildNodes.Item(0).InnerText;
				string updatedate=node.ChildNodes.Item(1).InnerText;
				string webAddr=node.ChildNodes.Item(2).InnerText;
				string clearFlag=node.ChildNodes.Item(3).InnerText;
				string tmpPath=node.ChildNodes.Item(4).ChildNodes.Item(0).InnerText;
				string upPath=node.ChildNodes.Item(4).ChildNodes.Item(1).InnerText;
				string bakPath=node.ChildNodes.Item(4).ChildNodes.Item(2).InnerText;
				string step=node.ChildNodes.Item(5).ChildNodes.Item(0).InnerText;
				string fileid=node.ChildNodes.Item(5).ChildNodes.Item(1).ChildNodes.Item(0).InnerText;
				string filename=node.ChildNodes.Item(5).ChildNodes.Item(1).ChildNodes.Item(1).InnerText;
				string filever=node.ChildNodes.Item(5).ChildNodes.Item(1).ChildNodes.Item(2).InnerText;
				string majorver=node.ChildNodes.Item(5).ChildNodes.Item(1).ChildNodes.Item(3).InnerText;
				string proxyType=string.Empty;
				string proxyServer=string.Empty;
				// ProxyType and ProxyServer are optional: if either is absent both become empty,
				// even when ProxyType alone was present.
				try
				{
					proxyType=node.ChildNodes.Item(6).InnerText;
					proxyServer=node.ChildNodes.Item(7).InnerText;
				}
				catch
				{
					proxyType="";
					proxyServer="";
				}
				node=null;
				// The last error name comes from one document-wide path, not from the matched
				// entry; a missing node gives an empty string.
				node = xmlDoc.SelectSingleNode("/QPUpdate/LastErrorObject/Name");
				string lErrorObj=string.Empty;
				if(node==null)
					lErrorObj=string.Empty;
				else
					lErrorObj=node.InnerText;
				return new UpdateConfigItem(curver,updatedate,webAddr,
					tmpPath, upPath, bakPath, sysname, clearFlag, 
					step, fileid, filever, filename, majorver, lErrorObj, 
					cuscode, appPath, @params, bStartFlag, proxyType, proxyServer);	
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Count the sum of the major systems
		/// </summary>
		/// <param name="eusConfigPath">path of eus config file</param>
		/// <returns>sum of the major systems</returns>
		public static int GetMajorSysCount(string eusConfigPath)
		{
			XmlDocument xmlDoc=new XmlDocument();
			xmlDoc.XmlResolver = null;
			XmlNodeList nodeList=null;
			try
			{
				xmlDoc.Load(eusConfigPath);
				// Counts MajorSys elements at any depth in the document, whatever their parent.
				nodeList=xmlDoc.GetElementsByTagName("MajorSys");
				if(nodeList!=null)
					return nodeList.Count;
				else
					return 0;
			}
			catch(Exception ex)
			{
				throw ex;
			}

		}

		/// <summary>
		/// get the name's array of  the major systems
		/// </summary>
		/// <param name="eusConfigPath">the path of euc config file</param>
		/// <returns>name's array of  the major systems</returns>
		public static string[] GetMajorSysNames(string eusConfigPath)
		{
			string[] majorSysNames=null;
			XmlDocument xmlDoc=new XmlDocument();
			xmlDoc.XmlResolver = null;
			XmlNodeList nodeList=null;
			// No try block here, so load failures propagate. Each MajorSys must carry at least one
			// attribute, whose value is taken as the name; names come back in document order.
			xmlDoc.Load(eusConfigPath);
			nodeList = xmlDoc.SelectNodes("//MajorSys");
			if(nodeList==null)
				return majorSysNames;
			else 
			{
				majorSysNames=new string[nodeList.Count];
				for(int i=0;i<nodeList.Count;i++)
					majorSysNames[i]=nodeList.Item(i).Attributes.Item(0).InnerText;	
				return majorSysNames;	
			}
		}

		/// <summary>
		/// get the name's string of the last error object
		/// </summary>
		/// <param name="eusConfigPath">the path of euc config file</param>
		/// <returns>name's string of the last error object</returns>
		public static string GetLastTimeUpdateObjectName(string eusConfigPath)
		{
			string lastErrorObjName=string.Empty;
			XmlDocument xmlDoc=new XmlDocument();
			xmlDoc.XmlResolver = null;
			XmlNodeList  nodeList =null;
			XmlNode  node =null;
			try
			{
				xmlDoc.Load(eusConfigPath);
				// Returns the text of the first child of the first LastErrorObject; a missing
				// file, a missing element or any other failure is swallowed and gives an empty
				// string.
				nodeList= xmlDoc.GetElementsByTagName("LastErrorObject");
				if(nodeList.Item(0).ChildNodes.Count==0)
					return lastErrorObjName;
				else
					lastErrorObjName=nodeList.Item(0).ChildNodes[0].InnerText;
			}
			catch(Exception)
			{
			}
			return lastErrorObjName;
		}
		#endregion
			
		#region udpate config file methods
		/// <summary>
		/// update the item of major system object
		/// </summary>
		/// <param name="eusConfigPath">the path of euc config file</param>
		/// <param name="newObject">the new major system object</param>
		public static void UpdateMajorSysConfig(string eusConfigPath, UpdateConfigItem newObject)
		{	
			XmlDocument xmlDoc=new XmlDocument();
			xmlDoc.XmlResolver = null;
			try
			{
				xmlDoc.Load(eusConfigPath);
				string name=newObject.MajorSysName;				
				
				//Create the major system node using the newobject.
				XmlNodeList teList = xmlDoc.GetElementsByTagName("MajorSys");
				XmlNode te = null;
				if(teList !=null )
				{
					// GetElementsByTagName returns a live list that shrinks as nodes are removed,
					// so every entry with this name is deleted. With entries A, B, B, removing
					// index 1 moves the second B to index 1, and i-- makes the next pass check
					// index 1 again instead of skipping it.
					for(int i=0;i<teList.Count; i++)
					{
						string hasName=teList.Item(i).Attributes.Item(0).InnerText;
						if (hasName.CompareTo(name)!=0) continue;
						else
						{
							te=teList.Item(i);
							te.ParentNode.RemoveChild(te);
							i--;
						}
					}
				}

				// Any existing Name under LastErrorObject is removed first so the document holds a
				// single Name once the new one is appended.
				te = xmlDoc.SelectSingleNode("/QPUpdate/LastErrorObject/Name");
				if(te != null) te.ParentNode.RemoveChild(te);
				
				//add subnodes
				XmlElement childNode = xmlDoc.CreateElement("MajorSys");
				XmlAttribute childAtt =xmlDoc.CreateAttribute("name");
				childAtt.Value=newObject.MajorSysName;
				childNode.SetAttributeNode(childAtt);
				// The four optional attributes are written only when CusCode is non-empty, so
				// CusCode must not be null; without them GetUpdateConfigItem falls back to its
				// defaults.
				if(newObject.CusCode.Length != 0)
				{
					childAtt =xmlDoc.CreateAttribute("cuscode");
					childAtt.Value=newObject.CusCode;
					childNode.SetAttributeNode(childAtt);
					childAtt =xmlDoc.CreateAttribute("AppPath");
					childAtt.Value=newObject.StartAppPath;
					childNode.SetAttributeNode(childAtt);
					childAtt =xmlDoc.CreateAttribute("Params");
					childAtt.Value=newObject.StartAppParams;
					childNode.SetAttributeNode(childAtt);
					childAtt =xmlDoc.CreateAttribute("StartFlag");
					if(newObject.StartFlag)
						childAtt.Value="true";
					else
						childAtt.Value="false";
					childNode.SetAttributeNode(childAtt);
				}
				// The rebuilt entry goes to the end of MajorSysList, so an updated system moves to
				// the end of the list. /QPUpdate/MajorSysList must exist, otherwise this throws,
				// and since Save is the last step the file is left untouched.
				XmlNode headNode= xmlDoc.SelectSingleNode("/QPUpdate/MajorSysList").AppendChild(childNode);

				childNode =xmlDoc.CreateElement("CurVersion");
				childNode.InnerText =newObject.CurVersion;
				headNode.AppendChild(childNode);
				childNode =xmlDoc.CreateElement("UpdateDate");
				childNode.InnerText =newObject.UpdateDate;
				headNode.AppendChild(childNode);
				childNode =xmlDoc.CreateElement("WebAddress");
				childNode.InnerText =newObject.WebURL;
				headNode.AppendChild(childNode);
				childNode =xmlDoc.CreateElement("ClearFlag");
				childNode.InnerText =newObject.ClearFlag;
				headNode.AppendChild(childNode);

				childNode =xmlDoc.CreateElement("Path");
				XmlNode pathNode=headNode.AppendChild(childNode);
				childNode =xmlDoc.CreateElement("LocalUpdate");
				childNode.InnerText =newObject.LocalUpdatePath;
				pathNode.AppendChild(childNode);
				childNode =xmlDoc.CreateElement("Tmp");
				childNode.InnerText =newObject.LocalTmpPath;
				pathNode.AppendChild(childNode);
				childNode =xmlDoc.CreateElement("Backup");
				childNode.InnerText =newObject.LocalBackupPath;
				pathNode.AppendChild(childNode);

				childNode =xmlDoc.CreateElement("Status");
				XmlNode curtStatusNode=headNode.AppendChild(childNode);
				childNode =xmlDoc.CreateElement("step");
				childNode.InnerText =newObject.Status_Setp;
				curtStatusNode.AppendChild(childNode);
				
				childNode =xmlDoc.CreateElement("para");
				XmlNode paraNode= curtStatusNode.AppendChild(childNode);
				childNode =xmlDoc.CreateElement("fileid");
				childNode.InnerText =newObject.Status_Para_FileID;
				paraNode.AppendChild(childNode);
				childNode =xmlDoc.CreateElement("filever");
				childNode.InnerText =newObject.Status_Para_FileVersion;
				paraNode.AppendChild(childNode);
				childNode =xmlDoc.CreateElement("filename");
				childNode.InnerText =newObject.Status_Para_FileName;
				paraNode.AppendChild(childNode);
				childNode =xmlDoc.CreateElement("majorSysVersion");
				childNode.InnerText =newObject.Status_Para_MajorSysVersion;
				paraNode.AppendChild(childNode);

				// The proxy elements come last, at child positions 6 and 7, which
				// GetUpdateConfigItem reads as optional.
				childNode =xmlDoc.CreateElement("ProxyType");
				childNode.InnerText =newObject.ProxyType;
				headNode.AppendChild(childNode);
				childNode =xmlDoc.CreateElement("ProxyServer");
				childNode.InnerText =newObject.ProxyServer;
				headNode.AppendChild(childNode);

				//Refresh Last Error Object.
				childNode =xmlDoc.CreateElement("Name");
				childNode.InnerText =newObject.LastErrorObject_Name;
				// /QPUpdate/LastErrorObject must already exist; only its Name child is rebuilt.
				xmlDoc.SelectSingleNode("/QPUpdate/LastErrorObject").AppendChild(childNode);

				xmlDoc.Save(eusConfigPath);
			}
			catch(Exception)
			{
				throw;
			}
		}
		#endregion 

		#region Data Config file

		/// <summary>
		/// Get the DataConfigFileInfo object hashTable from data config file
		/// </summary>
		/// <param name="dataConfigPath">path of data config file</param>
		/// <returns>the DataConfigFileInfo object hashTable by the files's info</returns>
		public static System.Collections.Hashtable GetDataConfigFileInfos(string dataConfigPath)
		{
			System.Collections.Hashtable htTmp=null;

			XmlDocument xmlDoc=new XmlDocument();
			xmlDoc.XmlResolver = null;
			xmlDoc.Load(dataConfigPath);
			XmlNodeList nodeList = xmlDoc.SelectNodes("//MajorSys");
			if(nodeList==null)
				return htTmp;

			htTmp = new System.Collections.Hashtable();
			for(int i=0;i<nodeList.Count;i++)
			{
				DataConfigFileInfo info = new DataConfigFileInfo();
				// Children are read by position as MajorSysName, MajorSysText, Readme and
				// IconPath. The name is the table key, and Hashtable.Add throws on a duplicate, so
				// two entries with the same name fail the whole call.
				info.MajorSysName = nodeList.Item(i).ChildNodes.Item(0).InnerText;
				info.MajorSysText = nodeList.Item(i).ChildNodes.Item(1).InnerText;
				info.Readme = nodeList.Item(i).ChildNodes.Item(2).InnerText;
				info.IconPath = nodeList.Item(i).ChildNodes.Item(3).InnerText;
				htTmp.Add(info.MajorSysName,info);
			}
			return htTmp;
		}
		#endregion

		#region compatible old version
		/// <summary>
		/// Update and deserialize the updateConfigItem into EUSCInfo.xml and SystemInfos.xml
		/// </summary>
		/// <param name="updater">updater object</param>
		public static void UpdateMajorSysConfig(UpdateConfigItem updater)
		{	
			string euscFile = UpdateDefinition.workDirectory+"config\\EUSCInfo.xml";
			string sysFile =string.Empty;
			// The SystemInfos.xml path comes from the first EUSC system whose name matches the
			// current system's SystemName, so CurrentSystemIndex must be a valid index into
			// SystemInfos; with no match sysFile stays empty.
			for(int i=0;i<updater.EuscInfo.System.Length;i++)
				if(updater.EuscInfo.System[i].name ==updater.SystemInfos[updater.CurrentSystemIndex].SystemName)
				{
					sysFile = updater.EuscInfo.System[i].InstallPath + "\\EUSC_SystemInfo\\SystemInfos.xml";
					break;
				}
			OldConfig2NewConfig.SerializeEUSCObject(euscFile,updater.EuscInfo);
			OldConfig2NewConfig.SerializeSystemInfosObject( sysFile,updater.SystemInfos[updater.CurrentSystemIndex]);		
		}

		/// <summary>
		/// Compatible the old version,get the UpdateConfigItem object
		/// </summary>
		/// <param name="productInstallPath">install path of the product system </param>
		public static void  CreateUpdateCofigItem(string productInstallPath)
		{
			// Each call replaces the shared UpdateDefinition.config with a new item; EUSCInfo.xml
			// is passed to ValidateXmlByXsd with its schema before being read.
			UpdateDefinition.config=new UpdateConfigItem();			
			UpdateCommomMethod.ValidateXmlByXsd(UpdateDefinition.workDirectory+"\\config\\EUSCInfo.xml",UpdateDefinition.workDirectory+"\\config\\EUSCInfo.xsd");
			UpdateDefinition.config.EuscInfo=OldConfig2NewConfig.GetEUSCInstance(
				UpdateDefinition.workDirectory+"\\config\\EUSCInfo.xml");
			// With no systems listed the method returns before SystemInfos is filled or a current
			// index is chosen.
			if(UpdateDefinition.config.EuscInfo.System==null) return;
			// SystemInfos runs parallel to EuscInfo.System: entry i of one belongs to entry i of
			// the other, read from that system's install path.
			UpdateDefinition.config.SystemInfos=new SystemInfos[UpdateDefinition.config.EuscInfo.System.Length];

			for(int i=0;i<UpdateDefinition.config.EuscInfo.System.Length;i++)
			{
				UpdateCommomMethod.ValidateXmlByXsd(UpdateDefinition.config.EuscInfo.System[i].InstallPath+"\\EUSC_SystemInfo\\SystemInfos.xml",UpdateDefinition.workDirectory+"\\config\\SystemInfos.xsd");
				UpdateDefinition.config.SystemInfos[i]=OldConfig2NewConfig.GetSystemInfosInstance(UpdateDefinition.config.EuscInfo.System[i].InstallPath);
			}

			//由产品调升级器的开启方式
			if(productInstallPath!=null)
			{
				// When a product install path is given, that product's SystemInfos decides the
				// current system, matched by name against the EUSC system list.
				SystemInfos sysInfo=OldConfig2NewConfig.GetSystemInfosInstance(productInstallPath);
				bool  bExist=false;
				EUSCSystem tmpOb=new EUSCSystem();
				tmpOb.name=sysInfo.SystemName;
				tmpOb.InstallPath=productInstallPath; 
		
				for(int i=0;i<UpdateDefinition.config.EuscInfo.System.Length;i++)					
				if(UpdateDefinition.config.EuscInfo.System[i].name==sysInfo.SystemName)
				{
					// A known system keeps its index; only its install path is replaced.
					bExist=true;
					UpdateDefinition.config.EuscInfo.System[i].InstallPath=productInstallPath;
					UpdateDefinition.config.CurrentSystemIndex = i;
					break;
				}
		
				if(!bExist)
				{
					// Arrays are fixed size, so each list is copied into one longer by one.
					// SystemInfos and EuscInfo.System grow together to stay parallel, and
					// ErrorInfo gets a matching entry with empty status and parameters.
					SystemInfos [] nodes=	new SystemInfos[UpdateDefinition.config.SystemInfos.Length+1];
					for(int i=0;i<UpdateDefinition.config.SystemInfos.Length;i++)
						nodes[i]	=	UpdateDefinition.config.SystemInfos[i];
					nodes[UpdateDefinition.config.SystemInfos.Length]=sysInfo;
					UpdateDefinition.config.SystemInfos=nodes;

					EUSCSystem [] nodes1=new EUSCSystem[UpdateDefinition.config.EuscInfo.System.Length+1];
					for(int i=0;i<UpdateDefinition.config.EuscInfo.System.Length;i++)
						nodes1[i]=UpdateDefinition.config.EuscInfo.System[i];
					nodes1[UpdateDefinition.config.EuscInfo.System.Length]=tmpOb;
					UpdateDefinition.config.EuscInfo.System=nodes1;


					EUSCErrorInfo errInfo=new EUSCErrorInfo();
					errInfo.SystemName=sysInfo.SystemName;
					errInfo.Status=string.Empty;
					errInfo.Params=new EUSCErrorInfoParams();
					errInfo.Params.FileId=string.Empty;
					errInfo.Params.FileName=string.Empty;
					errInfo.Params.FileVersion=string.Empty;
					errInfo.Params.MajorSysVersion=string.Empty;
					EUSCErrorInfo [] nodes2=new EUSCErrorInfo[UpdateDefinition.config.EuscInfo.ErrorInfo.Length+1];
					for(int i=0;i<UpdateDefinition.config.EuscInfo.ErrorInfo.Length;i++)
						nodes2[i]=UpdateDefinition.config.EuscInfo.ErrorInfo[i];
					nodes2[UpdateDefinition.config.EuscInfo.ErrorInfo.Length]=errInfo;
					UpdateDefinition.config.EuscInfo.ErrorInfo=nodes2;

					// The appended system becomes current: with two systems already listed, the
					// arrays reach length 3 and the index becomes 2.
					UpdateDefinition.config.CurrentSystemIndex = UpdateDefinition.config.SystemInfos.Length - 1;
				}
				// Both the found and the appended case are saved back to EUSCInfo.xml and
				// SystemInfos.xml.
				UpdateMajorSysConfig(UpdateDefinition.config);
			}
			else
			{
				// Without an install path, the system named by LastUpdateSystem becomes current;
				// an empty or null name selects index 0, and a name with no match leaves the index
				// as the new UpdateConfigItem set it.
				string tmpName=UpdateDefinition.config.EuscInfo.LastUpdateSystem.SystemName;
				if(tmpName==null||tmpName.Length==0) 
					UpdateDefinition.config.CurrentSystemIndex=0;
				else
				{
					for(int i=0;i<UpdateDefinition.config.SystemInfos.Length;i++)
						if(UpdateDefinition.config.SystemInfos[i].SystemName==tmpName)
						{
							UpdateDefinition.config.CurrentSystemIndex=i;
							break;
						}
				}
			}		

		}
		#endregion		
	}
}
