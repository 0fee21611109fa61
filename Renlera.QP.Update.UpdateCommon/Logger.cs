using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Reflection;

namespace Renlera.QP.Update.UpdateCommon
{
	/// <summary>
	/// Logger which may be used in all other plugins in Renlera.Deliver.
	/// The logfile may be placed in various positions or with different names
	/// by setting LogPath and LogNamePrefix in LoggerConfig.xml.
	/// 
	/// The logger is also divided into 4 different levels: 
	/// Error,Warning,Info and Fatal, each these kind of message can be displayed or not
	/// by setting ShowLevel in LoggerConfig.xml
	/// </summary>
	public class Logger
	{	
		private static bool CheckShow(string level,string[] levelArray)
		{
			// Matching ignores case, but entries are not trimmed, so " Error" with a leading space
			// does not match.
			if( (levelArray==null)||(level==null) ) return false;
		
			for(int i =0;i<levelArray.Length;i++)
			{
				if(levelArray[i]==null)
				{
					continue;
				}
				if(level.ToLower().Equals(levelArray[i].ToLower()))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Any load failure falls back to defaults that show all four levels. They are written to
		/// LoggerConfig.xml only when the file is missing, and a failed write does not stop the
		/// logging.
		/// </summary>
		private static bool GetShowLevel()
		{
			//自动建立一个日志文件配置文件，如果不存在
			try
			{
				xmlDoc.XmlResolver = null;
				xmlDoc.Load(configName);
			}
			//if a LoggerConfig.xml does not exist, create one automatically!
			catch(Exception) 
			{
				string configString = 
					"<?xml version=\"1.0\" encoding=\"utf-8\" ?>"+
					" <log>"+
					"<LogPath>log</LogPath>"+
					"<LogNamePrefix>deliver</LogNamePrefix>"+
					"<!--ShowLevel definition!such as:<ShowLevel>Info,Error,Warning,Fatal</ShowLevel>//-->"+
					"<ShowLevel>Info,Error,Warning,Fatal</ShowLevel>"+
					"</log>";
						
				xmlDoc.LoadXml(configString);
				if(!File.Exists(configName))
				{
					try
					{
						xmlDoc.Save(configName);
					}
					catch(Exception)
					{
					}
				}
			}
			
			XmlNode showLevelNode = xmlDoc.SelectSingleNode("/log/ShowLevel");

			if(showLevelNode!=null)
			{	
				string levelLine = showLevelNode.InnerXml;
				
				if(levelLine!=null)
				{
					string []levelArray = levelLine.Split(",".ToCharArray());

					showInfo    = CheckShow("info",   levelArray);
					showWarning = CheckShow("warning",levelArray);
					showError   = CheckShow("error",  levelArray);
					showFatal   = CheckShow("fatal",  levelArray);
				}
			}
			// Set once, so the level settings are read only on the first log call in the
			// AppDomain.
			hasLoadDoc = true;
			return hasLoadDoc;
		}

		private static string GetLogPath(ref string errorString)
		{
			//Get Name
			string logName=System.DateTime.Now.Month+"";
			logName = logName.PadLeft(2,'0');
			string tmpDay=System.DateTime.Now.Day+"";
			tmpDay = tmpDay.PadLeft(2,'0');
			logName = System.DateTime.Now.Year+logName+tmpDay;
		         
			//Get config
			string tmpPath=string.Empty;
			string logNamePrefix = string.Empty;
			string retPath = null;

			XmlNode tmpNode = null;
			XmlNodeList nodeList = xmlDoc.SelectNodes("/log");
		    
			foreach (XmlNode node in nodeList) 
			{
				tmpNode=node.SelectSingleNode("LogPath");
				if(tmpNode != null)
				{
					tmpPath=tmpNode.InnerXml;
					tmpPath = tmpPath.Trim();
				}

				tmpNode=node.SelectSingleNode("LogNamePrefix");
				if(tmpNode != null)
				{
					logNamePrefix=tmpNode.InnerXml;
					logNamePrefix = logNamePrefix.Trim();
				}
			}

			// An empty prefix falls back to "deliver", and an empty path falls back to the log
			// folder under the base directory.
			if(logNamePrefix == null || logNamePrefix.Length==0)
				logNamePrefix="deliver";

			if(tmpPath==null || tmpPath.Length==0)
				retPath= AppDomain.CurrentDomain.BaseDirectory+"\\log\\";
			else
			{
				if(tmpPath.EndsWith("\\"))
					tmpPath=tmpPath.Substring(0,tmpPath.Length-1);
				// A path whose second character is ':' is used as given. Anything else is taken
				// relative to the base directory, so "log" becomes BaseDirectory\log\.
				if(tmpPath.Length >= 2)
				{
					if(tmpPath[1] != ':')
						tmpPath = AppDomain.CurrentDomain.BaseDirectory+"\\"+tmpPath;
				}
				retPath=tmpPath+"\\";
			}
			Directory.CreateDirectory(retPath);

			// The prefix "deliver" gives "deliver" + year + "0307.log" for the example above, so a
			// new file starts each day.
			retPath=retPath+logNamePrefix+logName+".log";
		
			return retPath;
		}
		
		private static void Log(string logInfo)
		{
			string logAccessFileMutex="Renlera.Deliver.RenleraMutex.Access_LogFile";
			// A named mutex shared by every process serializes writes to the same log file.
			RenleraMutex logFileMutex = new RenleraMutex(logAccessFileMutex);

			string errorString = string.Empty;
			try
			{
				logFileMutex.Lock();

				string filePath=string.Empty;
				filePath=GetLogPath(ref errorString);
				if(filePath==null)
					throw new Exception("cann't find config file");
				
				// The stream is reopened when the path changes, for instance when the date rolls
				// over. FileShare.ReadWrite lets other processes keep the file open.
				if(logStream==null)
				{	
					fileInfo = new FileInfo(filePath);
					logStream = new StreamWriter(fileInfo.Open(FileMode.Append,FileAccess.Write,FileShare.ReadWrite),System.Text.Encoding.GetEncoding("gb2312"));					
				}
				else if(!fileInfo.FullName.Equals(filePath))
				{				
					logStream.Close();
					fileInfo = new FileInfo(filePath);
					logStream = new StreamWriter(fileInfo.Open(FileMode.Append,FileAccess.Write,FileShare.ReadWrite),System.Text.Encoding.GetEncoding("gb2312"));
				}
				logStream.WriteLine(logInfo);
				logStream.Flush();
			}
			catch
			{
			}
			finally 
			{
				logFileMutex.Unlock();
			}

		}
		
		private static void WriteLog(string messageText,string call)
		{
			try
			{
				// Format "u" cut to 19 characters leaves "yyyy-MM-dd HH:mm:ss" and drops the
				// trailing Z.
				string msgWithTimestampe = System.DateTime.Now.ToString("u").Substring(0,19);
				// Keeps only the assembly's simple name, the part of FullName before the first
				// comma.
				call=call.Substring(0, call.IndexOf(","));
				string info="["+msgWithTimestampe+"] "+messageText+"    {"+call+"}";
				Log(info);
			}
			catch
			{
			}
			finally 
			{
				// The stream is closed after every message, so each message reopens the file.
				if(logStream!=null)
				{
					logStream.Close();
					logStream=null;
				}
			}
		}

		/// <summary>
		/// write Error messages into log file
		/// </summary>
		/// <param name="message">messages to write</param>
		public static void Error(string message)
		{
			// The level settings are loaded lazily on the first call.
			if(!hasLoadDoc) GetShowLevel();
			if(showError) 
				WriteLog("Error:   "+message,Assembly.GetCallingAssembly().FullName );

		}

		/// <summary>
		/// write Warning messages into log file
		/// </summary>
		/// <param name="message">messages to write</param>
		public static void Warning(string message)
		{
			if(!hasLoadDoc) GetShowLevel();
			if(showWarning) WriteLog("Warning: "+message,Assembly.GetCallingAssembly().FullName );	
		}

		/// <summary>
		/// write Info messages into log file
		/// </summary>
		/// <param name="message">messages to write</param>
		public static void Info(string message)
		{
			if(!hasLoadDoc) GetShowLevel();
			if(showInfo) WriteLog("Info:    "+message,Assembly.GetCallingAssembly().FullName );
		}

		/// <summary>
		/// write Fatal messages into log file
		/// </summary>
		/// <param name="message">messages to write</param>
		public static void Fatal(string message)
		{
			if(!hasLoadDoc) GetShowLevel();
			if(showFatal) WriteLog("Fatal:   "+message,Assembly.GetCallingAssembly().FullName );
		}

		private static FileInfo fileInfo=null;
		private static StreamWriter logStream=null;

		private static bool showInfo=false;
		private static bool showWarning=false;
		private static bool showError=false;
		private static bool showFatal=false;

		private static string configName=AppDomain.CurrentDomain.BaseDirectory+"\\LoggerConfig.xml";
		private static XmlDocument xmlDoc = new XmlDocument();
		private static bool hasLoadDoc = false;
	}
}
