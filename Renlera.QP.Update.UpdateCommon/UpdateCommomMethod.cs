/*
 * Helpers for the update program: copying and sorting DataTable rows, filling UI lists from the
 * loaded configuration, checking files and CRCs, and saving or restoring update state in the cache
 * directory. Most members read UpdateDefinition.config, so it must be assigned before
 * LoadMajorSysName, ResumeFileList, SerializeObject, DeSerializeObject or
 * CheckMustExistFilesToContinue are called. Cache files are named by joining
 * EuscInfo.BaseInfo.CachePath and a bare file name by plain concatenation, so that path must end
 * with a separator. ClientInfoXML state is written and read with DataContractSerializer, while
 * ConvertObjectToFile writes its own XML layout to whatever path it is given.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using System.IO;
using System.Security;
using System.Runtime.Serialization;
using System.Data;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Text;
using Renlera.Pub.Trans;

namespace Renlera.QP.Update.UpdateCommon
{
	/// <summary>
	/// Eport升级程序公用方法类
	/// </summary>
	public class UpdateCommomMethod
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		public UpdateCommomMethod()
		{
		}

      /// <summary>
      /// 拷贝一个datatable中的两行
      /// </summary>
      /// <param name="src">源</param>
      /// <param name="dest">目标</param>
		private static void CopyData(System.Data.DataRow src, System.Data.DataRow dest)
		{
			// Copies by column position, so dest must have at least as many columns as src;
			// SortDataTableByDesc meets this because dest comes from a Clone of the same table.
			object[] data = src.ItemArray;
			for (int i = 0; i < data.Length; i++)
				dest[i] = src[i];
		}

      /// <summary>
      /// 按照某一列，对DataTable进行排序
      /// </summary>
      /// <param name="dt">要进行排序的DataTable</param>
      /// <param name="sortIndex">要进行排序的列号</param> 
		 public static void SortDataTableByDesc(ref System.Data.DataTable dt,int sortIndex)
		 {  
			 // Copy brings the rows along and Clone only the schema, so rows are read from
			 // tmpTable into an empty table of the same shape; the caller's table is not changed
			 // and is replaced through ref at the end.
			 System.Data.DataTable tmpTable = dt.Copy(); 
			 System.Data.DataTable targetTable = dt.Clone();
			
			 bool isFirst = true; 
			 string tmpId = String.Empty;
			 string targetId = String.Empty; 
			 for(int i=0;i<tmpTable.Rows.Count;i++)
			 {  
				 if(isFirst == true)
				 {
					 System.Data.DataRow rd = targetTable.NewRow();  
					 CopyData(tmpTable.Rows[i],rd);
					 targetTable.Rows.Add(rd);  
					 isFirst = false;
				 }
				 else
				 {  
					 bool isInserted = false;  
					 // Insertion sort in descending order: each row goes before the first target
					 // row whose key it is not less than, as string.CompareTo decides. Trace keys
					 // b, a, c: [b]; a is less than b, so it is appended, giving [b, a]; c is not
					 // less than b, so it goes to index 0, giving [c, b, a]. Equal keys put the
					 // later row first.
					 tmpId = tmpTable.Rows[i][sortIndex] as string;
					 for(int j = 0;j < targetTable.Rows.Count;j++)
					 {
						 targetId = targetTable.Rows[j][sortIndex] as string;  
						 if(tmpId.CompareTo(targetId)  < 0) 
						 { 
							 continue;
						 }
						 System.Data.DataRow rd = targetTable.NewRow(); 
						 CopyData(tmpTable.Rows[i],rd);
						 targetTable.Rows.InsertAt(rd,j);
						 isInserted = true;
						 break;								
					 }
					 // Every target key was larger, so this row is the smallest so far and goes
					 // last.
					 if(isInserted == false)
					 {
						 System.Data.DataRow rd = targetTable.NewRow();
						 CopyData(tmpTable.Rows[i],rd);
						 targetTable.Rows.InsertAt(rd,targetTable.Rows.Count);  
					 }
				 }  
			 } 
			 dt = targetTable;	
		 }

      /// <summary>
      /// 加载所有系统的信息，返回一个结构数组
      /// </summary>
      /// <param name="majorSysInfo">结构数组，填充所有系统信息</param>
      /// <param name="cmbMajorSys">要添加的ComboBox控件</param>
		public static void LoadMajorSysName(out MajorSysInfo[] majorSysInfo,ComboBox cmbMajorSys)
		{
			majorSysInfo = null;
			// The combo box item at index i and majorSysInfo[i] describe the same system, so
			// SelectedIndex can be used to look up the array.
			cmbMajorSys.Items.Clear();

			majorSysInfo = new MajorSysInfo[UpdateDefinition.config.SystemInfos.Length];
			for(int i=0;i<UpdateDefinition.config.SystemInfos.Length;i++)
			{
				// A product without a text, such as one converted from a config.xml system that
				// Data.xml does not list, is shown by its system name.
				cmbMajorSys.Items.Add(UpdateDefinition.config.SystemInfos[i].BaseInfo.Text == null ? UpdateDefinition.config.SystemInfos[i].SystemName : UpdateDefinition.config.SystemInfos[i].BaseInfo.Text);
				// MajorSysInfo is a struct, so these assignments set the array element in place;
				// majorSysText stays null when Text is null, even though the combo box shows the
				// system name.
				majorSysInfo[i].majorSysName = UpdateDefinition.config.SystemInfos[i].SystemName;
				majorSysInfo[i].majorSysText = UpdateDefinition.config.SystemInfos[i].BaseInfo.Text;
				majorSysInfo[i].readMe		 = UpdateDefinition.config.SystemInfos[i].BaseInfo.Presentation;
				majorSysInfo[i].iconPath	 = UpdateDefinition.config.SystemInfos[i].BaseInfo.IconPath;
			}
		}

      /// <summary>
      /// 加载需要更新的文件列表
      /// </summary>
      /// <param name="oldList">服务器端需要更新的文件</param>
      /// <param name="newList">界面需要显示的文件</param>
		public static void ShowList(ListView oldList,ListView newList)
		{  
			ListViewItem[] itemlist = new ListViewItem[oldList.Items.Count];
			for(int i=0;i<oldList.Items.Count;i++)
			{
				// Only the first four subitems are copied, so each source item needs at least
				// four; new items (image index -1) are built because one ListViewItem cannot
				// belong to two lists. Items are appended and newList is not cleared first.
				itemlist[i] = new ListViewItem(new string[]{oldList.Items[i].SubItems[0].Text,oldList.Items[i].SubItems[1].Text, oldList.Items[i].SubItems[2].Text,oldList.Items[i].SubItems[3].Text},-1);
			}
			for(int i=0;i<itemlist.Length;i++)
			{
				newList.Items.Add(itemlist[i]);
			}

		}  

      /// <summary>
      /// 根据path和名字 检查文件是否存在
      /// </summary>
      /// <param name="filePath">文件路径</param>
      /// <param name="fileName">文件名字</param>
      /// <returns>文件是否存在</returns>
		public static bool CheckFileExist(string filePath,string fileName)
		{
			string fileFullName = string.Empty;
			// Plain concatenation, so filePath must end with a separator: C:\a plus b.dll checks
			// C:\ab.dll.
			fileFullName = filePath + fileName; 
			FileInfo fileInfo = new FileInfo(fileFullName); 
			return fileInfo.Exists ;
		}

      /// <summary>
      /// 根据文件的绝对路径检查文件是否存在
      /// </summary>
		public static bool CheckFileExist(string fileAbsolutePath)
		{
			return File.Exists(fileAbsolutePath);
		}  

      /// <summary>
      /// 计算文件的CRC，并与其比对
      /// </summary>
      /// <param name="filePath">文件路径</param>
      /// <param name="fileName">文件名字</param>
      /// <param name="oldFileCrc">原始文件的CRC</param>
      /// <returns>计算对比后的CRC</returns>
		public static bool CheckFileCrc(string filePath,string fileName,string oldFileCrc)
		{
			string fileNewCrc = string.Empty;
			string fileFullName = filePath + fileName; 
			// The whole file is read into one buffer, and the CRC text from CalCrc32 is compared
			// with oldFileCrc; the result is true only when CompareTo returns zero. A missing file
			// makes this constructor throw.
			FileStream fileStream= new FileStream(fileFullName,FileMode.Open,FileAccess.Read,FileShare.Read);
			Int64 fileBytesLength = fileStream.Length;
			byte[] fileBuffer = new byte[fileBytesLength];
			Int64 readLength = fileStream.Read(fileBuffer,0,(int)fileBytesLength);
			fileStream.Close();
			fileNewCrc = ComToolsCSharp.CalCrc32(fileBuffer,(int)fileBytesLength);
			if(fileNewCrc.CompareTo(oldFileCrc) == 0) 
				return true;
			else
				return false;
		}  

      /// <summary>
      /// 根据XML文件得到之前的更新文件列表
      /// </summary>
      /// <param name="fileName">XML文件名字</param>
      /// <returns>DataTable文件</returns>
		public static DataTable ResumeFileList(string fileName)
		{
			DataSet dataSet = new DataSet();
			XmlTextReader xmlReader = new XmlTextReader(UpdateDefinition.config.EuscInfo.BaseInfo.CachePath + fileName);
			// A null resolver stops the reader from fetching external resources, such as DTDs,
			// that the cached file refers to.
			xmlReader.XmlResolver = null;
			try
			{
				dataSet.ReadXml(xmlReader);
			}
			finally
			{
				xmlReader.Close();
			}
			// Only the first table is returned, and a file that yields no table makes this indexer
			// throw. The finally block has already closed the reader, even if ReadXml failed.
			return dataSet.Tables[0]; 
		}  

      /// <summary>
      /// 将类对象序列化到文件中
      /// </summary>
      /// <param name="clientInfo">要序列化的类</param>
      /// <param name="outputFileName">文件名字</param>
		public static void SerializeObject(ClientInfoXML clientInfo,string outputFileName)
		{  
			Stream stream = null;
			try
			{  
				// FileMode.Create truncates an existing file, so each call replaces the state
				// saved earlier.
				stream = File.Open(UpdateDefinition.config.EuscInfo.BaseInfo.CachePath + outputFileName,FileMode.Create); 
				DataContractSerializer serializer = new DataContractSerializer(typeof(ClientInfoXML));  
				serializer.WriteObject(stream,clientInfo); 
			}
			catch(System.Exception)
			{
				throw;
			}
			finally
			{
				if(stream != null)
					stream.Close();
			}
		}  

      /// <summary>
      /// 序列化文件到类对象
      /// </summary>
      /// <param name="info">序列化到日的类</param>
      /// <param name="inputFileName">序列化的文件</param>
		public static void DeSerializeObject(out ClientInfoXML info,string inputFileName)
		{  
			info = null;
			Object obj = null;
			Stream stream = null;
			try
			{ 
				stream = File.Open(UpdateDefinition.config.EuscInfo.BaseInfo.CachePath + inputFileName,FileMode.Open);
				DataContractSerializer serializer = new DataContractSerializer(typeof(ClientInfoXML));
				obj = serializer.ReadObject(stream); 
				// If the stored object is not a ClientInfoXML, info stays null and nothing is
				// thrown; errors while opening or reading the file reach the caller.
				info = obj as ClientInfoXML;
			}
			catch(System.Exception)
			{
				throw;
			}
			finally
			{
				if(stream != null)
					stream.Close();                                                    
			}		
		}  

      /// <summary>
      /// 检查升级的时候必须存在的几个文件
      /// </summary>
      /// <returns>是否存在</returns>
		 public static bool CheckMustExistFilesToContinue()
		 {
			 bool checkFilesExist = false;

			 // Resuming needs all three cache files: the first missing one ends the check with
			 // false, and true is returned only when all of them exist.
			 checkFilesExist = CheckFileExist(UpdateDefinition.config.EuscInfo.BaseInfo.CachePath + "LeftUpdateFileList.xml");
			 if(checkFilesExist == false)  
				 return checkFilesExist;
			 checkFilesExist = CheckFileExist(UpdateDefinition.config.EuscInfo.BaseInfo.CachePath + "AllUpdateFileList.xml");
			 if(checkFilesExist == false)  
				 return checkFilesExist;
			 checkFilesExist = CheckFileExist(UpdateDefinition.config.EuscInfo.BaseInfo.CachePath + "NewClientInfo");
			 if(checkFilesExist == false)  
				 return checkFilesExist;  
			 return checkFilesExist;
		 }  

      /// <summary>
      /// 将一个类中的DataTable存放到文件中
      /// </summary>
      /// <param name="saveObject">要序列化的类</param>
      /// <param name="fileName">要存储的文件名</param>
      public static void ConvertObjectToFile(ClientInfoXML saveObject,string fileName)  
      { 
         // Unlike SerializeObject, fileName is used as given and not joined with the cache path;
         // any old file is deleted and the new one is written in GB2312.
         if(File.Exists(fileName)) 
            File.Delete(fileName);
         
			 string majorSysName = saveObject.MajorSysName;
			 string majorSysVersion = saveObject.MajorSysVersion;
			 DataTable fileList = saveObject.FileInfoList; 
			 XmlTextWriter xmlWr= new XmlTextWriter(fileName,System.Text.Encoding.GetEncoding("GB2312")); 
			 xmlWr.Formatting = Formatting.Indented;  
			 // Passing true marks the document as standalone.
			 xmlWr.WriteStartDocument(true);  
			 xmlWr.WriteStartElement("Renlera");
			 xmlWr.WriteStartElement("MajorSys");//MajorSys
			 xmlWr.WriteElementString("Name",majorSysName); 
			 xmlWr.WriteElementString("Version",majorSysVersion);  
			 xmlWr.WriteEndElement();//MajorSys
			 xmlWr.WriteStartElement("FileList");//FileList  
			 // Columns are read by position 0 to 8 (the id attribute, then Name, Version, Path,
			 // Crc, CusCode, Readme, CompileVer, UpdateDate), so FileInfoList needs at least nine
			 // columns in this order.
			 for(int i = 0;i<fileList.Rows.Count;i++)
			 { 
				 string strFileName = string.Empty;  
				 xmlWr.WriteStartElement("File"); 
				 xmlWr.WriteAttributeString("id",fileList.Rows[i][0].ToString()); 
			  
				 xmlWr.WriteElementString("Name",fileList.Rows[i][1].ToString()); 
				 xmlWr.WriteElementString("Version", fileList.Rows[i][2].ToString()); 
				 xmlWr.WriteElementString("Path",fileList.Rows[i][3].ToString()); 
				 xmlWr.WriteElementString("Crc",fileList.Rows[i][4].ToString()); 
				 xmlWr.WriteElementString("CusCode ",fileList.Rows[i][5].ToString());
				 xmlWr.WriteElementString("Readme",fileList.Rows[i][6].ToString());
				 xmlWr.WriteElementString("CompileVer",fileList.Rows[i][7].ToString());
				 xmlWr.WriteElementString("UpdateDate",fileList.Rows[i][8].ToString());
				 xmlWr.WriteEndElement();  
			 }   
			 // Closes FileList; WriteEndDocument then closes the Renlera root.
			 xmlWr.WriteEndElement();  
			 xmlWr.WriteEndDocument();
			 xmlWr.Flush();
			 xmlWr.Close(); 	 
      }  

      /// <summary>
      /// 判断是否是新格式
      /// </summary>
      /// <returns>bool值，true代表是新格式</returns>
		 public static bool IsNewFormatConfig()
		 {
			 bool isNewFormat = false;
			 string QPUpdate_Home = System.Environment.GetEnvironmentVariable("QPUpdate_Home");
			 // Without QPUpdate_Home there is no configuration of either format.
			 if(QPUpdate_Home == null) return isNewFormat;
			 // A trailing backslash is added when missing; the result is true only if
			 // EUSCInfo.xsd, SystemInfos.xsd and EUSCInfo.xml all exist under that directory.
			 if(!QPUpdate_Home.EndsWith(@"\")) QPUpdate_Home += @"\";  
			 if(File.Exists(QPUpdate_Home + UpdateDefinition.NewFormat_EUSCInfoXSDRelativePath) 
				 && File.Exists(QPUpdate_Home + UpdateDefinition.NewFormat_SystemInfosXSDRelativePath)  
				 && File.Exists(QPUpdate_Home + UpdateDefinition.NewFormat_EUSCInfoXMLRelativePath))  
				 isNewFormat = true;
			 return isNewFormat;
		 }

      /// <summary>
      /// 根据XSD校验某个XML
      /// </summary>
		 public static void ValidateXmlByXsd(string xmlPath,string xsdPath)
		 { 
			 if(!File.Exists(xmlPath))
				 throw new System.Exception("验证xml文件时，系统没有找到xml文件：" + xmlPath + "。");

			 if(!File.Exists(xsdPath))
				 throw new System.Exception("验证xml文件时，系统没有找到xsd文件：" + xsdPath + "。"); 
 
			 XmlTextReader xmlReader =new XmlTextReader(xmlPath);  
			 XmlSchemaCollection schemaCollection =new XmlSchemaCollection();  
			 // A null namespace makes the collection take the target namespace from the schema
			 // itself.
			 schemaCollection.Add(null,xsdPath);   
			 XmlValidatingReader vreader =new XmlValidatingReader(xmlReader);  
			 vreader.Schemas.Add(schemaCollection);  
			 vreader.ValidationType =ValidationType.Schema; 
			 vreader.ValidationEventHandler +=new ValidationEventHandler(vreader_ValidationEventHandler); 
			 try
			 {
				 // Reading to the end drives validation; the first warning or error goes to the
				 // handler, which throws and ends the loop, and the finally block closes both
				 // readers.
				 while(vreader.Read()){ 
				 }  
			 }
			 finally
			 {
				 vreader.Close();    
				 xmlReader.Close();	
			 }
		 } 

      /// <summary>
      /// 用于校验XSD定义的回调函数，用于报错
      /// </summary>
		 private static void vreader_ValidationEventHandler(object sender, System.Xml.Schema.ValidationEventArgs e)
		 { 
			 // Every event, warning or error alike, becomes a plain System.Exception that carries
			 // only the message.
			 throw new System.Exception(e.Message);
		 } 
	}
}
