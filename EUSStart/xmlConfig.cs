/*
 * Reads settings from two XML files and writes back only the second. appstart.conf provides the
 * system name and web URI (attributes of the first child of appstart) and the application path
 * (its second child). appstartu.conf holds, by child position, the environment, major version,
 * update flag and backup path. UpdateConfig rebuilds those four children in that order, because
 * GetConfigInfo reads them by index.
 */
using System;
using System.Xml;

namespace EUSStart
{
	public class xmlConfig:IConfig
	{
		public xmlConfig()
		{
		}

		public void UpdateConfig(ConfigInfo info)
		{
			XmlNodeList xnl		=	null;//节点列表
			XmlNode		xn		=	null;//节点
			XmlElement	xe		=	null;//元素
			XmlAttribute xa		=	null;//属性
			string appname		=	string.Empty;
			XmlDocument doc=new XmlDocument();
			doc.Load("appstartu.conf");
			
			xnl					=	doc.GetElementsByTagName("appstart");
			// Clears the first appstart element's children and attributes before the four settings
			// are appended again.
			xnl.Item(0).RemoveAll();
			
			xn					=	doc.SelectSingleNode("/config/appstart");

			xe=doc.CreateElement("RunEnvironment");
			// Any value other than "0" or "1", including empty, is saved as "run".
			if(info.Environment.CompareTo("0")==0)
				xe.InnerText	=	"test";
			else if(info.Environment.CompareTo("1")==0)
				xe.InnerText	=	"train";
			else
				xe.InnerText	=	"run";
			xn.AppendChild(xe);
			
			xe=doc.CreateElement("MajorSysVersion");

			
			// After a successful update the new version replaces the current one. When no update
			// was found, the current version is kept.
			if(info.LatestMajorSysVer.Length==0)
				xe.InnerText	=	info.CurMajorSysVer;
			else
				xe.InnerText	=	info.LatestMajorSysVer;
			xn.AppendChild(xe);

			xe=doc.CreateElement("UpdateState");
			if(info.UpdateState)
				xe.InnerText	=	"true";
			else
				xe.InnerText	=	"false";
			xn.AppendChild(xe);

			xe=doc.CreateElement("BackupPath");
			xe.InnerText		=	info.BackupPath;
			xn.AppendChild(xe);

			doc.Save("appstartu.conf");

		}
		public ConfigInfo GetConfigInfo()
		{
			ConfigInfo ret		=	new ConfigInfo();
			string item			=	string.Empty;
			XmlDocument doc		=	new XmlDocument();
			XmlNodeList xnl=null;
			doc.Load("appstart.conf");
			
			xnl						=	doc.GetElementsByTagName("appstart");
			// Reads by position, so attribute and child order in appstart.conf must not change.
			ret.MajorSysName		=	xnl.Item(0).ChildNodes.Item(0).Attributes.Item(0).InnerText;
			ret.WebURI				=	xnl.Item(0).ChildNodes.Item(0).Attributes.Item(1).InnerText;
			ret.App					=	xnl.Item(0).ChildNodes.Item(1).InnerText;
			
			doc.Load("appstartu.conf");
			xnl						=	doc.GetElementsByTagName("appstart");

			item					=	xnl.Item(0).ChildNodes.Item(0).InnerText;
			item					=	item.Trim();
			item					=	item.ToLower();
			// Unrecognized text leaves Environment empty, which UpdateConfig later saves as "run".
			if(item.CompareTo("run")==0)
				ret.Environment		=	"2";
			else if(item.CompareTo("train")==0)
				ret.Environment		=	"1";
			else if(item.CompareTo("test")==0)
				ret.Environment		=	"0";

			ret.CurMajorSysVer		=	xnl.Item(0).ChildNodes.Item(1).InnerText;
			// Always starts empty here; only WebDownLoad fills it.
			ret.LatestMajorSysVer	=	string.Empty;
				
			item					=	xnl.Item(0).ChildNodes.Item(2).InnerText;
			item					=	item.Trim();
			item					=	item.ToLower();
			// Text other than "true" or "false" leaves the flag at its default, false.
			if(item.CompareTo("false")==0)
				ret.UpdateState			=	false;
			else if(item.CompareTo("true")==0)
				ret.UpdateState			=	true;
			
			ret.BackupPath			=	xnl.Item(0).ChildNodes.Item(3).InnerText;

			return ret;
		}
	}
}
