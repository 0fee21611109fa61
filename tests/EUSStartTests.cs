using System;
using System.Data;
using System.IO;
using System.Text;
using System.Threading;
using EUSStart;
using Xunit;

namespace EUS.Tests
{
	/// <summary>EUSStart's self-update of EUS against the server stand-in.</summary>
	[Collection("server")]
	public class EUSStartTests
	{
		private ServerFixture server;

		public EUSStartTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>EUS 9.0.0.0 installed in a folder of its own, with X.dll and Y.dll.</summary>
		private string InstalledEUS()
		{
			string app = TestEnv.NewDir("eusstart");
			File.Copy(Path.Combine(TestEnv.OutDir, "EUSStart.exe"), Path.Combine(app, "EUSStart.exe"));
			File.Copy(Path.Combine(TestEnv.OutDir, "appstartu.conf"), Path.Combine(app, "appstartu.conf"));
			// The config file's server address is replaced with the fixture's URL so EUSStart
			// talks to the fixture.
			File.WriteAllText(Path.Combine(app, "appstart.conf"),
				File.ReadAllText(Path.Combine(TestEnv.OutDir, "appstart.conf")).Replace("http://127.0.0.1:8080", server.Url));
			File.WriteAllBytes(Path.Combine(app, "EUS.exe"), TestEnv.MarkerProgram());
			File.WriteAllText(Path.Combine(app, "X.dll"), "x v1");
			File.WriteAllText(Path.Combine(app, "Y.dll"), "y v1");
			// X.dll at 1.9 and Y.dll at 1.0 are the versions PublishEUS compares against.
			File.WriteAllText(Path.Combine(app, "EUS.ClientInfo.xml"), TestEnv.ClientInfo("EUS", "9.0.0.0",
				TestEnv.FileEntry("1", "X.dll", "1.9", ".\\", "", null, null) + TestEnv.FileEntry("2", "Y.dll", "1.0", ".\\", "", null, null)));
			return app;
		}

		private void PublishEUS(string files)
		{
			server.Publish("EUS", "EUS.ClientInfo.xml", Encoding.UTF8.GetBytes(TestEnv.ClientInfo("EUS", "10.0.0.0",
				TestEnv.FileEntry("1", "X.dll", "1.10", ".\\", "", null, null) + TestEnv.FileEntry("2", "Y.dll", "1.0", ".\\", "", null, null) + files)));
		}

		[Fact]
		public void SelfUpdateSwapsTheFilesInAndRestarts()
		{
			string app = InstalledEUS();
			// Contents are published under file id and version, matching the entries that
			// PublishEUS lists.
			server.Publish("EUS", "1_1.10", Encoding.ASCII.GetBytes("x v2"));
			server.Publish("EUS", "3_2.0", Encoding.ASCII.GetBytes("z v2"));
			server.Publish("EUS", "4_2.0", Encoding.ASCII.GetBytes("s v2"));
			// S.dll lives under sub, and its entry's path .\sub\ must send the new copy there, not
			// into the app root.
			Directory.CreateDirectory(Path.Combine(app, "sub"));
			File.WriteAllText(Path.Combine(app, "sub", "S.dll"), "s v1");
			PublishEUS(TestEnv.FileEntry("3", "Z.dll", "2.0", ".\\", "", null, null) + TestEnv.FileEntry("4", "S.dll", "2.0", ".\\sub\\", "", null, null));

			// EUSStart restarts EUS.exe, the marker program, which writes ran.txt; the test polls
			// up to 600 times, 100 ms apart.
			TestEnv.RunProgram("EUSStart.exe", "", app, null, 60);
			for (int i = 0; i < 600 && !File.Exists(Path.Combine(app, "ran.txt")); i++)
				Thread.Sleep(100);

			Assert.True(File.Exists(Path.Combine(app, "ran.txt")), "the restart did not start the App");
			Assert.Equal("x v2", File.ReadAllText(Path.Combine(app, "X.dll")));
			Assert.Equal("z v2", File.ReadAllText(Path.Combine(app, "Z.dll")));
			// Y.dll keeps version 1.0 on the server, so it is not replaced.
			Assert.Equal("y v1", File.ReadAllText(Path.Combine(app, "Y.dll")));
			Assert.Equal("s v2", File.ReadAllText(Path.Combine(app, "sub", "S.dll")));
			Assert.False(File.Exists(Path.Combine(app, "S.dll")));
			// The replaced X.dll is kept under backup\EUS, in a folder named for the version step.
			Assert.Equal("x v1", File.ReadAllText(Path.Combine(app, "backup", "EUS", "1.0.0.0_to_10.0.0.0", "X.dll")));
			string state = File.ReadAllText(Path.Combine(app, "appstartu.conf"));
			Assert.Contains("<MajorSysVersion>10.0.0.0</MajorSysVersion>", state);
			// The state file must show the new version and no update in progress.
			Assert.Contains("<UpdateState>false</UpdateState>", state);
		}

		[Fact]
		public void FileTheServerLacksEndsTheUpdateWithTheLocalFilesAsBefore()
		{
			string app = InstalledEUS();
			server.Publish("EUS", "1_1.10", Encoding.ASCII.GetBytes("x v2"));
			// W.dll is listed but never published, so fetching its content fails.
			PublishEUS(TestEnv.FileEntry("9", "W.dll", "2.0", ".\\", "", null, null));
			string oldDirectory = Environment.CurrentDirectory;
			// The factories run with the app folder as the current directory, which is restored in
			// finally so other tests are unaffected.
			Environment.CurrentDirectory = app;
			try
			{
				ConfigInfo info = WorkEnvFactory.NewXmlConfigInstance().GetConfigInfo();
				IDownload download = WorkEnvFactory.NewWebDownLoadInstance(info);
				Assert.Throws<Exception>(() => download.GetFileContent(download.GetDownLoadFileList()));

				IFileUpdateTransaction update = WorkEnvFactory.NewLocalFileUpdateInstance();
				update.BeginTrans();
				// X.dll was fetched into download before the missing W.dll stopped the download,
				// so swapping it in works until RollBack restores the 1.0 copy.
				update.UpdateFile(Path.Combine(app, "download", "X.dll"), Path.Combine(app, "X.dll"), Path.Combine(app, "backup", "X.dll"));
				Assert.Equal("x v2", File.ReadAllText(Path.Combine(app, "X.dll")));
				update.RollBack();
			}
			finally
			{
				Environment.CurrentDirectory = oldDirectory;
			}

			Assert.Equal("x v1", File.ReadAllText(Path.Combine(app, "X.dll")));
			Assert.False(File.Exists(Path.Combine(app, "W.dll")));
			// After the rollback, the state file shows no update in progress.
			Assert.Contains("<UpdateState>false</UpdateState>", File.ReadAllText(Path.Combine(app, "appstartu.conf")));
		}

		[Fact]
		public void FileThatCannotGoToTheBackupStopsTheUpdate()
		{
			string app = InstalledEUS();
			Directory.CreateDirectory(Path.Combine(app, "download"));
			File.WriteAllText(Path.Combine(app, "download", "X.dll"), "x v2");
			Directory.CreateDirectory(Path.Combine(app, "backup"));
			// An earlier backup already sits at the backup target, so UpdateFile cannot move X.dll
			// there.
			File.WriteAllText(Path.Combine(app, "backup", "X.dll"), "an earlier backup");
			IFileUpdateTransaction update = WorkEnvFactory.NewLocalFileUpdateInstance();
			update.BeginTrans();

			Assert.ThrowsAny<Exception>(() =>
				update.UpdateFile(Path.Combine(app, "download", "X.dll"), Path.Combine(app, "X.dll"), Path.Combine(app, "backup", "X.dll")));

			// The failed step must leave both the installed file and the earlier backup unchanged.
			Assert.Equal("x v1", File.ReadAllText(Path.Combine(app, "X.dll")));
			Assert.Equal("an earlier backup", File.ReadAllText(Path.Combine(app, "backup", "X.dll")));
		}

		[Fact]
		public void QueryReadsTheServersTableAndRefusesAReplyThatIsNone()
		{
			// The published ClientInfo holds text that is not a table.
			server.Publish("QUERY", "QUERY.ClientInfo.xml", Encoding.ASCII.GetBytes("no table"));
			DataTable table;
			string err = string.Empty;

			// QueryByForm returns 0 with the server's file table, whose first cell is the
			// ClientInfo name.
			Assert.Equal(0, LoadInitializeInfo.QueryByForm(server.Url, "query.aspx", "MajorSysName=QUERY", out table, ref err));
			Assert.Equal("QUERY.ClientInfo.xml", table.Rows[0][0]);
			// Downloading that file as a table must give a nonzero code, because its content is
			// not a table.
			Assert.NotEqual(0, HttpTransferDataTable.DownloadDataTable(server.Url + "/download.aspx",
				"OpType=1&FileName=QUERY.ClientInfo.xml&MajorSysName=QUERY", out table, ref err));
		}

		[Fact]
		public void BlockCutShortFailsTheDownload()
		{
			byte[] block = new byte[100];
			// A fixed seed gives the same block bytes on every run.
			new Random(5).NextBytes(block);
			string err = string.Empty;

			// The file is served in blocks with one of them cut short, and DownloadFile must
			// report the failure as a nonzero code.
			Assert.NotEqual(0, HttpTransferFile.DownloadFile(TestEnv.ServeBlocks(200, 100, new byte[50], block),
				"OpType=0&FileID=1&FileVer=1.10&MajorSysName=EUS", TestEnv.NewDir("cut") + "\\X.dll", ref err));
		}
	}
}
