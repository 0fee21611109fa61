/*
 * Runs a product update from the command line. Switches pick a mode: by default it starts EUS.exe
 * with the path and flag and returns at once, while console mode performs the update itself.
 * Console mode runs check, download, backup and update operations from SimplyFactory in that
 * order. The steps share state through UpdateDefinition's static fields: the check fills
 * updateFileList and newXML, and later steps read them. Bad switches print usage and nothing runs.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;

using Renlera.QP.Update.UpdateCommon;
using Renlera.QP.Update.EUSOperation;

namespace Renlera.QP.Update.EUSCommand
{
	public class EUSCommand
	{
		public EUSCommand()
		{
		}

		public static void Main(string[] args)
		{
			string mode;
			string path;
			bool flag;

			mode=string.Empty;
			path=string.Empty;
			flag=false;
			// On false the usage text is printed and no update starts, so one bad switch stops the
			// whole run.
			if(!ParseParameters(args,out mode,out path,out flag))
			{
				UseHelp();
			}
			else
			{
				StartEus(mode,path,flag);
			}
		}

		#region 启动模块
		private static void StartEus(string mode,string productPath,bool downloadAllFlag)
		{
			try
			{
				// "windows" is the default that ParseParameters sets unless /C or /Console is
				// given.
				if(mode=="windows")
				{
					// productPath is null when no /P or /Path switch was given.
					if(productPath==null)
					{
						Process.Start("EUS.exe",Convert.ToString(downloadAllFlag));
					}
					else
					{
						// The product path and the flag reach EUS.exe as two arguments; the path is
						// quoted, with any trailing backslashes doubled so that they do not escape
						// the closing quote. Without a path, only the flag is passed.
						Process.Start("EUS.exe","\""+productPath+new string('\\',productPath.Length-productPath.TrimEnd('\\').Length)+"\" "+Convert.ToString(downloadAllFlag));
					}
					// Windows mode does not wait for EUS.exe, so the console sequence below never
					// runs in this mode.
					return;
				}
				else
				{
					// The conversion runs only when IsNewFormatConfig is true and
					// config\config.xml exists under the work directory. It runs before the config
					// item is built from it.
					if(UpdateCommomMethod.IsNewFormatConfig()&&File.Exists(UpdateDefinition.workDirectory+"config\\config.xml"))
					{
						OldConfig2NewConfig.ConvertConfig();
					}
					UpdateConfigManager.CreateUpdateCofigItem(productPath);
					Console.WriteLine(UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].BaseInfo.Text+
						"的当前版本为:"+UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].UpdateInfo.CurrentVersion+"，开始更新......");
					Operation checkOperation=SimplyFactory.GetCheckOperationObject(UpdateDefinition.config,productPath,downloadAllFlag);
					Console.WriteLine("正在检查版本...");
					// A null updateFileList after the check is read as "already up to date", and
					// the run ends before any download.
					checkOperation.Execute();
					if(UpdateDefinition.updateFileList==null)
					{
						Console.WriteLine("已经最新版本，无需更新！");
						return;
					}
					else
					{
						Console.WriteLine("查询到"+UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].BaseInfo.Text+"的最新版本为："+UpdateDefinition.newXML.MajorSysVersion+"，需要更新！");
					}
					Operation downloadOperation=SimplyFactory.GetDownloadOperationObject(UpdateDefinition.config,UpdateDefinition.updateFileList);
					downloadOperation.Execute();
					// The rows are added to a copy, so the shared updateFileList keeps only the
					// real files.
					DataTable dataTableTemp = UpdateDefinition.updateFileList.Copy();
					// If there is an old client info XML, the backup list gains a row for it, e.g.
					// system "X" gives "X.ClientInfo.xml" in ".\" at the old major version.
					if(UpdateDefinition.oldXML!=null)
					{
						DataRow dataRowTemp=dataTableTemp.NewRow();
						dataRowTemp["status"]=  "";
						dataRowTemp["fileid"]=  "";
						dataRowTemp["filename"]= UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].SystemName + ".ClientInfo.xml";
						dataRowTemp["filepath"]= ".\\";
						dataRowTemp["fileversion"]=   UpdateDefinition.oldXML.MajorSysVersion;
						dataRowTemp["filecrc"]=  "";
						dataRowTemp["cuscode"]=  "";
						dataRowTemp["readme"]=  "";
						dataRowTemp["compilever"]=  "";
						dataRowTemp["updatedate"]=  "";
						dataRowTemp["deploytype"]= "2";
						dataRowTemp["updatetype"]= UpdateDefinition.UPDATE_TYPE;
						dataTableTemp.Rows.Add(dataRowTemp);
					}
					Operation backupOperation=SimplyFactory.GetBackupOperationObject(UpdateDefinition.config,dataTableTemp);
					backupOperation.Execute();
					// A fresh copy drops the backup row, so the update list holds the same file
					// row but at newXML's major version.
					dataTableTemp = UpdateDefinition.updateFileList.Copy();
					DataRow dataRow=dataTableTemp.NewRow();
					dataRow["status"]=  "";
					dataRow["fileid"]=  "";
					dataRow["filename"]= UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].SystemName + ".ClientInfo.xml";
					dataRow["filepath"]= ".\\";
					dataRow["fileversion"]=  UpdateDefinition.newXML.MajorSysVersion;
					dataRow["filecrc"]=  "";
					dataRow["cuscode"]=  "";
					dataRow["readme"]=  "";
					dataRow["compilever"]=  "";
					dataRow["updatedate"]=  "";
					dataRow["deploytype"]= "2";
					dataRow["updatetype"]= UpdateDefinition.UPDATE_TYPE;
					dataTableTemp.Rows.Add(dataRow);
					Operation updateOperation=SimplyFactory.GetUpdateOperationObject(UpdateDefinition.config,dataTableTemp);
					updateOperation.Execute();
					// This reads the same CurrentVersion field as the opening message, now after
					// the update step.
					Console.WriteLine("\n"+UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].BaseInfo.Text+"已经升级到最新版本"+UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].UpdateInfo.CurrentVersion+"!");
				}
			}
			catch(Exception exc)
			{
				// An exception from any step ends the run with only its message, and the steps
				// after it are skipped.
				Console.WriteLine("系统无法执行更新，错误信息为:"+exc.Message);
			}

			return;
		}
		#endregion

		#region 分析启动参数
		private static bool ParseParameters(string[] args,out string mode,out string path,out bool flag)
		{
			bool result=true;

			mode="windows";
			path=null;
			flag=false;
			// Matching is case-insensitive. A repeated /P overwrites the earlier path. With no
			// arguments the defaults stand and the result is true.
			for(int i=0;i<args.Length;i++)
			{
				if(args[i].ToLower().StartsWith("/c"))
				{
					// Only the exact forms "/c" and "/console" are accepted. "/cons" (length 5)
					// returns false.
					if(args[i].Length==2)
					{
						mode="console";
					}
					else if(args[i].Length==8 && (args[i].ToLower().StartsWith("/console")))
					{
						mode="console";
					}
					else
					{
						return false;
					}
				}
				else if(args[i].ToLower().StartsWith("/p"))
				{
					// The switch ends at the first colon, so "/Path:C:\App" gives switch "/Path"
					// and path "C:\App". A colon inside the path stays in the path.
					int splitIndex=args[i].IndexOf(':');
					if(splitIndex==-1)
					{
						return false;
					}
					string pathSwitch=args[i].Substring(0,splitIndex);
					if(pathSwitch.Length==2)
					{
						path=args[i].Substring(args[i].IndexOf(':')+1);
					}
					else if(pathSwitch.Length==5 && args[i].ToLower().StartsWith("/path"))
					{
						path=args[i].Substring(args[i].IndexOf(':')+1);
					}
					else
					{
						return false;
					}
				}
				else if(args[i].ToLower().StartsWith("/f"))
				{
					// Only "/f" or "/flag" sets the full-download flag. "/fl" is rejected.
					if(args[i].Length==2)
					{
						flag=true;
					}
					else if(args[i].Length==5 && args[i].ToLower().StartsWith("/flag"))
					{
						flag=true;
					}
					else
					{
						return false;
					}
				}
				else
				{
					// Any argument not starting with /c, /p or /f, including a bare path, makes
					// parsing fail.
					return false;
				}
			}
			
			return result;
		}
		#endregion

		#region 操作提示
		private static  void UseHelp()
		{
			string helpMessage="\n\n请输入正确的命令格式:\n";
			helpMessage+="EUSCommand.exe [[/Console]|[/Path:需要更新产品的安装路径]|[/Flag]]\n"; 
			helpMessage+="\n参数说明:\n";
			helpMessage+="/Console:启动命令行方式进行程序更新。速写为/C。\n";
			helpMessage+="/Path:需要更新产品的安装路径。速写为/P。\n";
			helpMessage+="/Flag:更新策略为全部下载。速写为/F。\n";

			Console.WriteLine(helpMessage);
			return;
		}
		#endregion
	}
}
