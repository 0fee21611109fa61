using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.CSharp;
using Renlera.QP.Update.EUSOperation;
using Renlera.QP.Update.UpdateCommon;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EUS.Tests
{
	/// <summary>
	/// Paths and files shared by the tests. UpdateDefinition.workDirectory comes from QPUpdate_Home,
	/// which the test command sets once for the whole run.
	/// </summary>
	public static class TestEnv
	{
		/// <summary>The build's output folder, where the programs and the server stand-in are.</summary>
		public static readonly string OutDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
		public static readonly string Home = Environment.GetEnvironmentVariable("QPUpdate_Home");

		public static string NewDir(string name)
		{
			string dir = Path.Combine(Path.GetTempPath(), "eustest", name + "_" + Guid.NewGuid().ToString("N").Substring(0, 8));
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>A config folder holding the shipped schemas and the given EUSCInfo.xml.</summary>
		public static void WriteHomeConfig(string home, string euscInfoXml)
		{
			Directory.CreateDirectory(Path.Combine(home, "config"));
			foreach (string xsd in new string[] { "EUSCInfo.xsd", "SystemInfos.xsd" })
				File.Copy(Path.Combine(OutDir, "config", xsd), Path.Combine(home, "config", xsd), true);
			File.WriteAllText(Path.Combine(home, "config", "EUSCInfo.xml"), euscInfoXml);
		}

		public static string EuscInfo(string cachePath, string systemName, string installPath)
		{
			string system = systemName == null ? "" :
				"<System name=\"" + systemName + "\"><InstallPath>" + installPath + "</InstallPath></System>" +
				"<ErrorInfo SystemName=\"" + systemName + "\"><Status /><Params><FileId /><FileVersion /><FileName /><MajorSysVersion /></Params></ErrorInfo>";
			return "<?xml version=\"1.0\"?><EUSC><BaseInfo><CachePath>" + cachePath + "</CachePath><isClearCache>false</isClearCache>" +
				"<ProxyType>3</ProxyType><ProxyServer /></BaseInfo>" + system + "<LastUpdateSystem><SystemName /></LastUpdateSystem></EUSC>";
		}

		/// <summary>An installed product: EUSC_SystemInfo\SystemInfos.xml, its ClientInfo.xml and files.</summary>
		public static void WriteProduct(string installPath, string systemName, string version, string url, string backupPath, string clientInfoFiles)
		{
			Directory.CreateDirectory(Path.Combine(installPath, "EUSC_SystemInfo"));
			File.WriteAllText(Path.Combine(installPath, "EUSC_SystemInfo", "SystemInfos.xml"),
				"<?xml version=\"1.0\"?><SystemInfos SystemName=\"" + systemName + "\"><BaseInfo><InstallPath>" + installPath + "\\</InstallPath>" +
				"<Text>测试产品</Text><Presentation>测试用的产品</Presentation><IconPath /></BaseInfo><UpdateInfo><DownloadURL>" + url + "</DownloadURL>" +
				"<BackupPath>" + backupPath + "</BackupPath><CurrentVersion>" + version + "</CurrentVersion><LastUpdateTime /></UpdateInfo>" +
				"<OptionalInfo><CusCode>C01</CusCode><AppPath /><AppParams /><StartFlag>false</StartFlag></OptionalInfo></SystemInfos>");
			if (clientInfoFiles != null)
				File.WriteAllText(Path.Combine(installPath, systemName + ".ClientInfo.xml"), ClientInfo(systemName, version, clientInfoFiles));
		}

		public static string ClientInfo(string systemName, string version, string files)
		{
			return "<?xml version=\"1.0\" encoding=\"gb2312\"?><Renlera><MajorSys><Name>" + systemName + "</Name><Version>" + version +
				"</Version></MajorSys><FileList>" + files + "</FileList></Renlera>";
		}

		/// <summary>One File element; type and deploy are left out when null.</summary>
		public static string FileEntry(string id, string name, string version, string path, string crc, string deployType, string updateType)
		{
			string tail = updateType == null ? "" : "<DeployType>" + deployType + "</DeployType><UpdateType>" + updateType + "</UpdateType>";
			return "<File id=\"" + id + "\"><Name>" + name + "</Name><Version>" + version + "</Version><Path>" + path + "</Path><Crc>" + crc +
				"</Crc><CusCode /><Readme /><CompileVer /><UpdateDate />" + tail + "</File>";
		}

		public static string Crc(byte[] data)
		{
			return Renlera.Pub.Trans.ComToolsCSharp.CalCrc32(data, data.Length);
		}

		/// <summary>Loads the configuration the way the programs do, from the test run's home.</summary>
		public static void LoadConfig(string euscInfoXml, string productPath)
		{
			WriteHomeConfig(Home, euscInfoXml);
			UpdateConfigManager.CreateUpdateCofigItem(productPath);
		}

		/// <summary>A small program that, when run, writes its arguments, '|'-joined, to "ran.txt" beside itself.</summary>
		public static byte[] MarkerProgram()
		{
			string exe = Path.Combine(NewDir("marker"), "mark.exe");
			CompilerParameters options = new CompilerParameters();
			options.GenerateExecutable = true;
			options.OutputAssembly = exe;
			CompilerResults result = new CSharpCodeProvider().CompileAssemblyFromSource(options,
				"class M { static void Main(string[] a) { System.IO.File.WriteAllText(System.AppDomain.CurrentDomain.BaseDirectory + \"ran.txt\", string.Join(\"|\", a)); } }");
			Assert.False(result.Errors.HasErrors);
			return File.ReadAllBytes(exe);
		}

		/// <summary>Runs one of the built programs and returns what it printed.</summary>
		public static string RunProgram(string exe, string arguments, string workingDirectory, string home, int timeoutSeconds)
		{
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(OutDir, exe) + "\" " + arguments);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.WorkingDirectory = workingDirectory;
			info.EnvironmentVariables["MONO_IOMAP"] = "all";
			if (home != null) info.EnvironmentVariables["QPUpdate_Home"] = home;
			using (Process p = Process.Start(info))
			{
				System.Threading.Tasks.Task<string> output = p.StandardOutput.ReadToEndAsync();
				bool ended = p.WaitForExit(timeoutSeconds * 1000);
				if (!ended)
					p.Kill();
				Assert.True(ended, exe + " did not end");
				return output.Result;
			}
		}

		public static int FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>
		/// Answers the download requests in turn, as the server half does: a 256-byte head for a
		/// file of totalLength, then the block. A block shorter than blockLength breaks the
		/// connection off after it. Returns the page's URL.
		/// </summary>
		public static string ServeBlocks(long totalLength, int blockLength, params byte[][] blocks)
		{
			string prefix = "http://127.0.0.1:" + FreePort() + "/";
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(prefix);
			listener.Start();
			Thread serve = new Thread(delegate()
			{
				for (int k = 0; k < blocks.Length; k++)
				{
					HttpListenerContext context = listener.GetContext();
					context.Request.InputStream.CopyTo(Stream.Null);
					byte[] head = Encoding.ASCII.GetBytes(("File_Total_Length=" + totalLength + "&File_Block_Sequence_Number=" + k +
						"&File_End_Token=" + (k == blocks.Length - 1 ? 0 : 1)).PadRight(256));
					context.Response.ContentLength64 = head.Length + blockLength;
					context.Response.OutputStream.Write(head, 0, head.Length);
					context.Response.OutputStream.Write(blocks[k], 0, blocks[k].Length);
					if (blocks[k].Length < blockLength)
						context.Response.Abort();
					else
						context.Response.Close();
				}
			});
			serve.IsBackground = true;
			serve.Start();
			return prefix + "download.aspx";
		}
	}

	/// <summary>Keeps every message an operation sends, as a handler of the test's own.</summary>
	public class MessageRecorder : IHandleMessage
	{
		public List<int> Types = new List<int>();
		public List<object> Params1 = new List<object>();
		public List<object> Params2 = new List<object>();

		public void deal(int msgType, object param1, object param2)
		{
			Types.Add(msgType);
			Params1.Add(param1);
			Params2.Add(param2);
		}

		public object Param1Of(int msgType)
		{
			int index = Types.IndexOf(msgType);
			return index < 0 ? null : Params1[index];
		}
	}

	/// <summary>
	/// The update-server stand-in (stubs/UpdateServer) started once for the tests that need it,
	/// listening for any host name on a free port of this machine.
	/// </summary>
	public class ServerFixture : IDisposable
	{
		public readonly string FilesDir = TestEnv.NewDir("files");
		public readonly int Port = TestEnv.FreePort();
		private Process server;

		public ServerFixture()
		{
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(TestEnv.OutDir, "UpdateServer.exe") + "\" \"" +
				Path.Combine(TestEnv.OutDir, "site") + "\" \"" + FilesDir + "\" http://*:" + Port + "/");
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			server = Process.Start(info);
			string line = server.StandardOutput.ReadLine();
			Assert.True(line != null && line.StartsWith("UpdateServer listening"), "server did not start: " + line);
		}

		public string Url
		{
			get { return "http://127.0.0.1:" + Port; }
		}

		/// <summary>Publishes a file for a system: files\system\name.</summary>
		public void Publish(string system, string name, byte[] data)
		{
			Directory.CreateDirectory(Path.Combine(FilesDir, system));
			File.WriteAllBytes(Path.Combine(FilesDir, system, name), data);
		}

		public void Dispose()
		{
			if (!server.HasExited) server.Kill();
		}
	}

	[CollectionDefinition("server")]
	public class ServerCollection : ICollectionFixture<ServerFixture>
	{
	}
}
