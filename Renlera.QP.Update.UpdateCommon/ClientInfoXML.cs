using System;
using System.Xml;
using System.Data;

namespace Renlera.QP.Update.UpdateCommon
{
	/// <summary>
	/// In order to cache all the "FileInfo" data.
	/// This class parses a client info xml file
	/// and caches all the data.
	/// </summary>
	[Serializable]
	public class ClientInfoXML
	{
		private string		majorSysName;
		private string		majorSysVersion;
		private DataTable	fileInfoList;

		/// <summary>
		/// Initialize major system name, major system version and "FileInfo"'s data in the object.
		/// </summary>
		/// <param name="xmlFilePath">
		/// the path of the client info xml file
		/// </param>
		public ClientInfoXML(string xmlFilePath)
		{
			majorSysName		= string.Empty;
			majorSysVersion		= string.Empty;
			fileInfoList		= new DataTable("FileInfo");

			// Column order matters: row[0] is fileid, and FileInfo child j goes to column j+1. A
			// file with more than eight children overwrites deploytype and updatetype, and one
			// with more than ten throws.
			fileInfoList.Columns.Add("fileid",	typeof(string));
			fileInfoList.Columns.Add("filename",typeof(string));
			fileInfoList.Columns.Add("fileversion",typeof(string));
			fileInfoList.Columns.Add("filepath",typeof(string));
			fileInfoList.Columns.Add("filecrc",	typeof(string));
			fileInfoList.Columns.Add("cuscode", typeof(string));
			fileInfoList.Columns.Add("readme",typeof(string));
			fileInfoList.Columns.Add("compilever",typeof(string));
			fileInfoList.Columns.Add("updatedate",typeof(string));
			fileInfoList.Columns.Add("deploytype",typeof(string));
			fileInfoList.Columns.Add("updatetype",typeof(string));
		
			XmlDocument xmlDoc=new XmlDocument();
			xmlDoc.XmlResolver = null;
			XmlNodeList nodeList=null;
			DataRow row=null;

			try
			{			
				xmlDoc.Load(xmlFilePath);

				nodeList=xmlDoc.GetElementsByTagName("MajorSys");
				// Only the first MajorSys and the first FileList are read. The name and version
				// are the first two children.
				majorSysName	=	nodeList.Item(0).ChildNodes.Item(0).InnerText;
				majorSysVersion	=	nodeList.Item(0).ChildNodes.Item(1).InnerText;

				nodeList=xmlDoc.GetElementsByTagName("FileList");
				XmlNode xmlNode = nodeList.Item(0);

				for(int i=0;i<xmlNode.ChildNodes.Count;i++)
				{
					row = fileInfoList.NewRow();
					row[0] = xmlNode.ChildNodes[i].Attributes["id"].InnerText;
					// These two values are defaults that a ninth or tenth child element would
					// overwrite.
					row["deploytype"]="2";
					row["updatetype"]=UpdateDefinition.UPDATE_TYPE;
					for(int j=0 ;j<xmlNode.ChildNodes[i].ChildNodes.Count ; j++)
					{
						XmlNode tempNode = xmlNode.ChildNodes[i].ChildNodes[j];
						row[j+1] = tempNode.InnerText ;				
					}
					fileInfoList.Rows.Add(row);
				}	
			}
			catch(Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Compare the major systems' version
		/// </summary>
		/// <param name="oldClientInfoXML">old system's xml</param>
		/// <returns>between the two system</returns>
		public int MajorSysVersionCompare(ClientInfoXML oldClientInfoXML)
		{
			int ret=0;
			string s1 = string.Empty;
			string s2 = string.Empty;

			s1 = MajorSysVersion;
			s2 = oldClientInfoXML.MajorSysVersion;

			// Positive means this version is the newer one.
			ret = CompareVersion(s1, s2);
			
			return ret;
		}

		/// <summary>
		/// Compares two versions part by part, split at '.': numeric parts as numbers, so "1.10"
		/// is newer than "1.9", other parts as text. When the common parts are equal, the version
		/// with more parts is the newer one.
		/// </summary>
		private static int CompareVersion(string version1, string version2)
		{
			string[] parts1 = version1.Split('.');
			string[] parts2 = version2.Split('.');
			for (int i = 0; i < parts1.Length && i < parts2.Length; i++)
			{
				long number1, number2;
				int result = long.TryParse(parts1[i], out number1) && long.TryParse(parts2[i], out number2) ? number1.CompareTo(number2) : parts1[i].CompareTo(parts2[i]);
				if (result != 0)
					return result;
			}
			return parts1.Length.CompareTo(parts2.Length);
		}

		/// <summary>
		/// Get file list of the version
		/// </summary>
		/// <param name="newClientInfoXML">the ClientInfoXML object</param>
		/// <returns>The datatable object that include all the file's info</returns>
		public DataTable GetFileList(ClientInfoXML newClientInfoXML)
		{
			// This instance's own list is not used; every file of the argument is returned.
			DataTable ret = new DataTable();

			ret.Columns.Add("status", typeof(string));
			ret.Columns.Add("fileid", typeof(string));
			ret.Columns.Add("filename", typeof(string));
			ret.Columns.Add("filepath", typeof(string));
			ret.Columns.Add("fileversion", typeof(string));
			ret.Columns.Add("filecrc", typeof(string));
			ret.Columns.Add("cuscode", typeof(string));
			ret.Columns.Add("readme", typeof(string));
			ret.Columns.Add("compilever", typeof(string));
			ret.Columns.Add("updatedate", typeof(string));
			ret.Columns.Add("deploytype", typeof(string));
			ret.Columns.Add("updatetype", typeof(string));

			DataTable newFileList = newClientInfoXML.FileInfoList;

			for(int i=0;i<newFileList.Rows.Count;i++)
				AddItemToDataTable(ret, newFileList.Rows[i]);

			return ret;
		}

		/// <summary>
		/// Compare the major system to old system
		/// </summary>
		/// <param name="oldClientInfoXML">the ClientInfoXML object</param>
		/// <returns> file list of the updation </returns>
		public DataTable GetDifferFileList(ClientInfoXML oldClientInfoXML)
		{
			DataTable newFileList = fileInfoList;
			DataTable oldFileList = oldClientInfoXML.FileInfoList;

			DataColumn[] dataColumn = new DataColumn[1];
			dataColumn[0] = oldFileList.Columns["fileid"];
			// Setting the key changes the other object's table and throws if that table holds a
			// duplicate fileid.
			oldFileList.PrimaryKey = dataColumn;
			
			DataTable differFileList = null;

			differFileList = new DataTable();
			differFileList.Columns.Add("status", typeof(string));
			differFileList.Columns.Add("fileid", typeof(string));
			differFileList.Columns.Add("filename", typeof(string));
			differFileList.Columns.Add("filepath", typeof(string));
			differFileList.Columns.Add("fileversion", typeof(string));
			differFileList.Columns.Add("filecrc", typeof(string));
			differFileList.Columns.Add("cuscode", typeof(string));
			differFileList.Columns.Add("readme", typeof(string));
			differFileList.Columns.Add("compilever", typeof(string));
			differFileList.Columns.Add("updatedate", typeof(string));
			differFileList.Columns.Add("deploytype", typeof(string));
			differFileList.Columns.Add("updatetype", typeof(string));
		
			DataRow foundRow=null; 
			string findKey = null;

			// A file is listed when its id is new or its version is newer. Files removed from
			// the new list never appear.
			for(int i=0;i<newFileList.Rows.Count;i++) 
			{
				findKey=newFileList.Rows[i]["fileid"].ToString();
				foundRow = oldFileList.Rows.Find(findKey);
				if(foundRow != null) 
				{
					// Index 2 is fileversion in the column layout built by the constructor.
					string strNewFileVersion=newFileList.Rows[i][2].ToString();
					string strOldFileVersion=foundRow[2].ToString();
					int result=CompareVersion(strNewFileVersion,strOldFileVersion);
					if(result>0)
						AddItemToDataTable(differFileList, newFileList.Rows[i]);
				}
				else
					AddItemToDataTable(differFileList, newFileList.Rows[i]);
			}

			return differFileList;
		}

		private void AddItemToDataTable(DataTable ret,DataRow addItem)
		{
			DataRow row=ret.NewRow();

			// Every output row starts with the same pending status text, and all other columns are
			// copied as strings.
			row["status"]		=	"待更新...";
			row["fileid"]		=	addItem["fileid"].ToString();
			row["filename"]		=	addItem["filename"].ToString();
			row["filepath"]		=	addItem["filepath"].ToString();
			row["fileversion"]	=	addItem["fileversion"].ToString();
			row["filecrc"]		= 	addItem["filecrc"].ToString();
			row["cuscode"]		=	addItem["cuscode"].ToString();
			row["readme"]		=	addItem["readme"].ToString();
			row["compilever"]	=	addItem["compilever"].ToString();
			row["updatedate"]	=	addItem["updatedate"].ToString();
			row["deploytype"]	=	addItem["deploytype"].ToString();
			row["updatetype"]	=	addItem["updatetype"].ToString();

			ret.Rows.Add(row);
		}

		/// <summary>
		/// Get the major system name
		/// </summary>
		public string MajorSysName
		{ 
			get
			{
				return majorSysName;
			}
		}

		/// <summary>
		/// Get the major system version
		/// </summary>
		public string MajorSysVersion
		{
			get
			{
				return majorSysVersion;
			}
		}

		/// <summary>
		/// Get the file list's data
		/// </summary>
		public DataTable FileInfoList
		{
			get
			{
				return fileInfoList;
			}
		}
	}
}
