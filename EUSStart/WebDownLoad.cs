/*
 * Pulls an update from the web server into the local "download" folder. GetDownLoadFileList first
 * downloads the server's EUS.ClientInfo.xml and compares its major version with the copy beside
 * the application. It returns the full file list when there is no local copy, the changed files
 * when the server is newer, and null when the versions match. GetFileContent then fetches each
 * listed file into a matching path under "download". Relative paths depend on the current working
 * directory, so both methods must run from the same directory.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace EUSStart
{
	public class WebDownLoad:IDownload
	{
		private ConfigInfo info;

		/// <summary>
		/// Set by IsNeedDownLoad; oldxmlconfig stays null when no local EUS.ClientInfo.xml exists.
		/// </summary>
		private ClientInfoXML newxmlconfig=null;
		private ClientInfoXML oldxmlconfig=null;

		public WebDownLoad(ConfigInfo info)
		{
			this.info=info;
		}

		public DataTable GetDownLoadFileList()
		{

			//判断是否需要下载文件，如果需要返回文件列表，如果不需要返回null。

			bool		ret=false;
			DataTable	infolist=null;
			string infostream=string.Empty;
			ret=IsNeedDownLoad();

			if(!ret)
				return infolist;

			// A null old config means nothing is installed to compare with, so every file in the
			// new list is taken.
			if(oldxmlconfig==null)
				//将新配置文件中下载文件的列表返回，并以此为依据更新本地文件
				infolist=	this.newxmlconfig.GetFileList(this.newxmlconfig);
			else
				infolist=	this.newxmlconfig.GetDifferFileList(this.oldxmlconfig);

			// Recorded only on the update path, so LatestMajorSysVer stays empty when no update is
			// needed.
			info.LatestMajorSysVer=newxmlconfig.MajorSysVersion;

			return infolist;
		}
		
		public void GetFileContent(DataTable list)
		{
			string url				=	info.WebURI+"/download.aspx";
			string data;
			string fileid,fileverion,fileName,filepath,localpath;
			string errMsg			=	string.Empty;
			if(list==null)
				return;
			for(int i=0;i<list.Rows.Count;i++)
			{
				fileid				=	list.Rows[i]["fileid"].ToString();
				fileName			=	list.Rows[i]["filename"].ToString();
				filepath			=	list.Rows[i]["filepath"].ToString();
				fileverion			=	list.Rows[i]["fileversion"].ToString();

				if(!filepath.EndsWith("\\"))
					filepath		+=	"\\";

				// Example: filepath "bin" becomes "bin\", then "download\bin\", and the file is
				// saved as "download\bin\a.dll".
				localpath			=	"download\\"+filepath;
				// A path such as "..\..\" resolves outside "download" and stops the whole download
				// before anything is written there.
				if(!IsInsideFolder("download",localpath+fileName))
					throw new Exception("下载文件的路径非法："+filepath+fileName);
				Directory.CreateDirectory(localpath);
				localpath		+=	fileName;
				// OpType=0 asks for a file's content by its id and version; a nonzero return code
				// counts as failure.
				data	=	"OpType=0&FileID="+fileid+"&FileVer="+fileverion+"&MajorSysName=EUS";
				if(HttpTransferFile.DownloadFile(url,data,localpath,ref errMsg)!=0)
					throw new Exception("下载文件"+filepath+fileName+"时失败，错误信息为:"+errMsg);
			}
		}

		private static bool IsInsideFolder(string baseDir,string path)
		{
			string basePath	=	Path.GetFullPath(baseDir.Replace('\\',Path.DirectorySeparatorChar));
			// The trailing separator keeps a sibling folder such as "download2" from passing as
			// inside "download".
			if(!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
				basePath	+=	Path.DirectorySeparatorChar;
			string fullPath	=	Path.GetFullPath(path.Replace('\\',Path.DirectorySeparatorChar));
			// Both paths become absolute against the current directory, and the comparison ignores
			// case.
			return fullPath.StartsWith(basePath,StringComparison.OrdinalIgnoreCase);
		}

		//查看是否需要更新，如果需要更新返回true，如果不需要更新，返回false。
		/*
		 * 检测当前配置文件与up配置文件的大系统版本是否相同，
		 * 
		 * 1、相同，不需要更新，返回false;
		 * 
		 * 2、当前配置文件<up配置文件（必须更新)，返回true;
		 * 
		 * 3、当前配置文件>up配置文件(不应该发生)，抛出异常;
		 * 
		 * */
		private bool IsNeedDownLoad()
		{
			bool ret=false;
			string errMsg			=	string.Empty;
			string url				=	info.WebURI+"/download.aspx";
			string data;
			string localxmlpath		=	"download/EUS.ClientInfo.xml";
			
			// The folder must exist before the server's config file is saved into it.
			Directory.CreateDirectory("download");
			// OpType=1 asks for a file by name; here that file is the server's client config.
			data	=	"OpType=1&FileName=EUS.ClientInfo.xml&MajorSysName=EUS";

			//1、data通过网络获得配置文件EUS.ClientInfo.xml(newxml)。
			//2、读取并验证本地配置文件EUS.ClientInfo.xml(oldxml)是否存在
			
			int errCode=HttpTransferFile.DownloadFile(url,data,localxmlpath,ref errMsg);
			if(errCode!=0)
				throw new Exception("连接下载服务器时失败，错误信息为:"+errMsg);
			try
			{
				newxmlconfig		=	new ClientInfoXML(localxmlpath);
			}
			catch(Exception e)
			{
				throw new Exception("解析下载的配置文件EUS.ClientInfo.xml时失败，错误信息为:"+e.Message);
			}
			// The installed config is looked up in the application's folder, not in "download".
			FileInfo fi				=	new FileInfo(this.info.App);
			string localDir			=	fi.DirectoryName;
			string localxml			=	localDir+"/EUS.ClientInfo.xml";
			if(!File.Exists(localxml))	//本地配置文件不存在，直接返回true
				return true;
			
			oldxmlconfig			=	new ClientInfoXML(localxml);

			// The sign of the comparison chooses the case: 0 means same, positive means the server
			// is newer, negative throws.
			int compareResult				=	newxmlconfig.MajorSysVersionCompare(oldxmlconfig);

			if(compareResult==0)				//大系统版本相同，不需要更新
				ret=false;
			else if(compareResult>0)			//down配置文件大系统大于当前大系统，需要更新，返回true
				ret=true;
			else					//当前大系统版本大于DOWN配置文件的大系统版本，当前发生错误。
				throw new CurrentMajorSysVersionIllegalException("当前大系统"+info.MajorSysName+"的版本非法！\n当前版本："+oldxmlconfig.MajorSysVersion+"。\n服务器上最新版本："+newxmlconfig.MajorSysVersion+"。");

			return ret;
		}
	}
}
