/*
 * Parses an update manifest XML into a major-system name, a version string and a table of file
 * rows, then compares two parsed manifests. GetDifferFileList indexes the other manifest's rows by
 * fileid. It keeps each file of this one that is missing there or has a greater version by
 * CompareVersion. GetFileList keeps every file of its argument. Both reshape rows through
 * AddItemToDataTable, which depends on the column order built in the constructor.
 */
using System;
using System.Xml;
using System.Data;

namespace EUSStart
{
	[Serializable]
	public class ClientInfoXML
	{
		private string majorSysName;
		private string majorSysVersion;
		private DataTable fileInfoList;
		public ClientInfoXML(string xmlFilePath)
		{
			majorSysName	=	string.Empty;
			majorSysVersion	=	string.Empty;
			fileInfoList	=	new DataTable();
			fileInfoList.Columns.Add("fileid",typeof(string));
			fileInfoList.Columns.Add("filename",typeof(string));
			fileInfoList.Columns.Add("fileversion",typeof(string));
			fileInfoList.Columns.Add("filepath",typeof(string));
			fileInfoList.Columns.Add("filecrc",typeof(string));
			fileInfoList.Columns.Add("cuscode",typeof(string));
			fileInfoList.Columns.Add("readme",typeof(string));
			fileInfoList.Columns.Add("compilever",typeof(string));
			fileInfoList.Columns.Add("updatedate",typeof(string));

			XmlDocument xmlDoc	=	new XmlDocument();
			// With no resolver, external DTDs and entities named in the file are not fetched
			// during Load.
			xmlDoc.XmlResolver	=	null;
			XmlNodeList xmlNodeList	=	null;
			DataRow	item			=	null;
			try
			{
				xmlDoc.Load(xmlFilePath);

				xmlNodeList	=	xmlDoc.GetElementsByTagName("MajorSys");
				// Name and version are taken by position from the first and second child of the
				// first MajorSys element; a file without MajorSys throws a NullReferenceException
				// here.
				majorSysName=	xmlNodeList.Item(0).ChildNodes.Item(0).InnerText;
				majorSysVersion=xmlNodeList.Item(0).ChildNodes.Item(1).InnerText;
				
				xmlNodeList	=	xmlDoc.GetElementsByTagName("FileList");
				XmlNode xmlNode=	xmlNodeList.Item(0);
				for(int i=0;i<xmlNode.ChildNodes.Count;i++)
				{
					item		=	fileInfoList.NewRow();
					// Each file element needs an id attribute for column 0; its children then fill
					// columns 1 onward in document order, so filename, fileversion, filepath land
					// in 1, 2, 3, and a ninth child throws.
					item[0]		=	xmlNode.ChildNodes[i].Attributes["id"].InnerText;

					for(int j=0;j<xmlNode.ChildNodes[i].ChildNodes.Count;j++)
					{
						XmlNode tempNode	=	xmlNode.ChildNodes[i].ChildNodes[j];
						item[j+1]	=	tempNode.InnerText;
					}
					fileInfoList.Rows.Add(item);
				}
			}
			catch(Exception)
			{
				throw;
			}
		}
		
		//比较:当前配置文件的大系统版本比up配置文件的大系统版本比较。
		//当前大系统版本等于up配置文件的大系统版本，返回0；
		//当前大系统版本小于up配置文件的大系统版本，返回-1；
		//当前大系统版本大于up配置文件的大系统版本，返回1；
		public int MajorSysVersionCompare(ClientInfoXML oldClientInfoXML)
		{
			int ret			=	0;

			string curver	=	string.Empty;
			string oldver	=	string.Empty;

			curver	=	this.MajorSysVersion;
			oldver	=	oldClientInfoXML.MajorSysVersion;
			//如果curver与olde相同，则返回0；如果curver大于olde,则返回1，如果curver小于olde，则返回-1
			ret		=	CompareVersion(curver,oldver);
			return ret;
		}
		//按“.”分段比较版本号：两段都是数字时按数值比较（1.10大于1.9），否则按文本比较；前面各段相同时，段数多的版本大。
		private static int CompareVersion(string version1,string version2)
		{
			// Example: "1.2.10" against "1.2.9" ties on 1 and 2, then 10 beats 9 numerically,
			// giving a positive result. "2.0" against "2.0.1" ties on both shared segments, so the
			// shorter one is smaller.
			string[] parts1	=	version1.Split('.');
			string[] parts2	=	version2.Split('.');
			for(int i=0;i<parts1.Length && i<parts2.Length;i++)
			{
				long number1,number2;
				// If either segment is not a whole number, both are compared as text instead.
				int result	=	long.TryParse(parts1[i],out number1) && long.TryParse(parts2[i],out number2) ? number1.CompareTo(number2) : parts1[i].CompareTo(parts2[i]);
				if(result!=0)
					return result;
			}
			return parts1.Length.CompareTo(parts2.Length);
		}
		//获得当前clientInfoXML中的文件清单。
		public DataTable GetFileList(ClientInfoXML newClientInfoXML)
		{
			// Rows come from the argument's FileInfoList, not this instance's.
			DataTable ret			=	new DataTable();
			ret.Columns.Add("status",typeof(string));
			ret.Columns.Add("fileid",typeof(string));
			ret.Columns.Add("filename",typeof(string));
			ret.Columns.Add("filepath",typeof(string));
			ret.Columns.Add("fileversion",typeof(string));
			ret.Columns.Add("filecrc",typeof(string));
			ret.Columns.Add("cuscode",typeof(string));
			ret.Columns.Add("readme",typeof(string));
			ret.Columns.Add("compilever",typeof(string));
			ret.Columns.Add("updatedate",typeof(string));

			DataTable	newFileList			=	newClientInfoXML.FileInfoList;
			for(int i=0;i<newFileList.Rows.Count;i++)
				AddItemToDataTable(ret,newFileList.Rows[i]);
			return ret;
		}
		//与OLDXML文件比较，获得新的差异文件列表，以下载使用。
		public DataTable GetDifferFileList(ClientInfoXML oldClientInfoXML)
		{
			DataTable newFileList		=	fileInfoList;
			DataTable oldFileList		=	oldClientInfoXML.FileInfoList;
			// This sets the key on the other manifest's own table, so Rows.Find can look up by
			// fileid; duplicate fileid values there make this line throw.
			oldFileList.PrimaryKey		=	new DataColumn[]{oldFileList.Columns["fileid"]};
			DataTable ret		=	null;
			ret					=	new DataTable();
			ret.Columns.Add("status",typeof(string));
			ret.Columns.Add("fileid",typeof(string));
			ret.Columns.Add("filename",typeof(string));
			ret.Columns.Add("filepath",typeof(string));
			ret.Columns.Add("fileversion",typeof(string));
			ret.Columns.Add("filecrc",typeof(string));
			ret.Columns.Add("cuscode",typeof(string));
			ret.Columns.Add("readme",typeof(string));
			ret.Columns.Add("compilever",typeof(string));
			ret.Columns.Add("updatedate",typeof(string));

			DataRow filerow		=	null;
			string filekey		=	null;
			for(int i=0;i<newFileList.Rows.Count;i++)
			{
				filekey		=	newFileList.Rows[i][0].ToString();
				filerow		=	oldFileList.Rows.Find(filekey);
				if(filerow!=null)	//新旧配置文件中都含filekey的值，但版本大小还需比较
				{
					
					string	newver		=	newFileList.Rows[i][2].ToString();
					string	oldver		=	filerow[2].ToString();
					// Column 2 is fileversion. A file at 1.0.3 against 1.0.2 is listed; an equal
					// or lower version is left out.
					int		result			=	CompareVersion(newver,oldver);
					if(result>0)
						AddItemToDataTable(ret,newFileList.Rows[i]);
				}
				else				//旧文件中肯定没有此文件
				{
					AddItemToDataTable(ret,newFileList.Rows[i]);
				}
			}
			return ret;
		}

		/// <summary>
		/// Maps a constructor-layout row by index, so source column 2 becomes fileversion and 3
		/// becomes filepath.
		/// </summary>
		private void AddItemToDataTable(DataTable ret, DataRow addItem)
		{
			DataRow insertitem	=	ret.NewRow();
			insertitem["status"]	=	"待更新...";
			insertitem["fileid"]	=	addItem[0].ToString();
			insertitem["filename"]	=	addItem[1].ToString();
			insertitem["filepath"]	=	addItem[3].ToString();
			insertitem["fileversion"]=	addItem[2].ToString();
			insertitem["filecrc"]	=	addItem[4].ToString();
			insertitem["cuscode"]	=	addItem[5].ToString();
			insertitem["readme"]	=	addItem[6].ToString();
			insertitem["compilever"]=	addItem[7].ToString();
			insertitem["updatedate"]=	addItem[8].ToString();
			ret.Rows.Add(insertitem);
		}

		public string MajorSysName
		{
			get{return majorSysName;}
		}
		public string MajorSysVersion
		{
			get{return majorSysVersion;}
		}
		public DataTable FileInfoList
		{
			get{return fileInfoList;}
		}
	}
}
