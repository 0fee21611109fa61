/*
 * Tests the version check and the console update end to end against the shared server fixture.
 * PublishUpdate publishes version 2.0 of a product with one file to change, add, run and remove
 * and one left alone, then writes the product installed at 1.0. Some tests drive the check
 * operation from SimplyFactory with a MessageRecorder attached and assert which messages it sent.
 * Others run EUSCommand.exe as a separate process and inspect its output and the files it left.
 * Every class in the "server" collection shares one fixture, and xUnit does not run them in
 * parallel.
 */
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Renlera.QP.Update.EUSOperation;
using Renlera.QP.Update.UpdateCommon;
using Xunit;

namespace EUS.Tests
{
	/// <summary>The version check (CheckVersion) and the console update that runs through it.</summary>
	[Collection("server")]
	public class CheckVersionTests
	{
		private ServerFixture server;

		public CheckVersionTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>Publishes version 2.0 of a product whose installed version is 1.0; returns the install path.</summary>
		private string PublishUpdate(string system, out string backupPath)
		{
			byte[] changed = Encoding.ASCII.GetBytes("a v2");
			byte[] added = Encoding.ASCII.GetBytes("b v2");
			byte[] marker = TestEnv.MarkerProgram();
			// Published files are named by file id and version, so mark.exe is served as "3_"
			// followed by its run version.
			string runVersion = "202601011200001";
			server.Publish(system, "1_2.0", changed);
			server.Publish(system, "2_2.0", added);
			server.Publish(system, "3_" + runVersion, marker);
			// a.dll moves from 1.0 to 2.0, b.dll is new under sub\, and same.dll keeps version
			// 1.0. The trailing arguments on mark.exe and old.txt are what make the first run and
			// the second be removed, as the console test asserts.
			server.Publish(system, system + ".ClientInfo.xml", Encoding.UTF8.GetBytes(TestEnv.ClientInfo(system, "2.0",
				TestEnv.FileEntry("1", "a.dll", "2.0", ".\\", TestEnv.Crc(changed), null, null) +
				TestEnv.FileEntry("2", "b.dll", "2.0", "sub\\", TestEnv.Crc(added), null, null) +
				TestEnv.FileEntry("3", "mark.exe", runVersion, ".\\", TestEnv.Crc(marker), "2", "2") +
				TestEnv.FileEntry("4", "old.txt", "2.0", ".\\", "", "2", "3") +
				TestEnv.FileEntry("5", "same.dll", "1.0", ".\\", "", null, null))));

			string product = TestEnv.NewDir("product");
			backupPath = TestEnv.NewDir("backup");
			// The backup path ends in a separator; the update creates one folder inside it per
			// run.
			TestEnv.WriteProduct(product, system, "1.0", server.Url, backupPath + "\\",
				TestEnv.FileEntry("1", "a.dll", "1.0", ".\\", "", null, null) +
				TestEnv.FileEntry("4", "old.txt", "1.0", ".\\", "", null, null) +
				TestEnv.FileEntry("5", "same.dll", "1.0", ".\\", "", null, null));
			// Only the files the installed list names exist on disk; b.dll and mark.exe are absent
			// before the update.
			File.WriteAllText(Path.Combine(product, "a.dll"), "a v1");
			File.WriteAllText(Path.Combine(product, "old.txt"), "old");
			File.WriteAllText(Path.Combine(product, "same.dll"), "same");
			return product;
		}

		[Fact]
		public void ConsoleUpdateInstallsTheNewVersion()
		{
			string backup;
			string product = PublishUpdate("CONSOLE", out backup);
			string home = TestEnv.NewDir("home");
			TestEnv.WriteHomeConfig(home, TestEnv.EuscInfo(TestEnv.NewDir("cache") + "\\", "CONSOLE", product));

			// /C selects the console update, and the /P: path is quoted as one argument.
			string output = TestEnv.RunProgram("EUSCommand.exe", "/C \"/P:" + product + "\"", home, home, 120);

			Assert.Contains("已经升级到最新版本2.0", output);
			Assert.Equal("a v2", File.ReadAllText(Path.Combine(product, "a.dll")));
			Assert.Equal("b v2", File.ReadAllText(Path.Combine(product, "sub", "b.dll")));
			// ran.txt exists only if the published marker program was executed.
			Assert.True(File.Exists(Path.Combine(product, "ran.txt")));
			Assert.False(File.Exists(Path.Combine(product, "old.txt")));
			Assert.Equal("same", File.ReadAllText(Path.Combine(product, "same.dll")));
			// Exactly one backup folder is created, and it holds the 1.0 copies of the replaced
			// a.dll and the removed old.txt; same.dll, being unchanged, stays in place.
			string[] backups = Directory.GetDirectories(backup);
			Assert.Single(backups);
			Assert.Equal("a v1", File.ReadAllText(Path.Combine(backups[0], "a.dll")));
			Assert.Equal("old", File.ReadAllText(Path.Combine(backups[0], "old.txt")));
			// The product's own system info must now record 2.0, or the next check would offer the
			// same update again.
			Assert.Contains("<CurrentVersion>2.0</CurrentVersion>", File.ReadAllText(Path.Combine(product, "EUSC_SystemInfo", "SystemInfos.xml")));
		}

		[Fact]
		public void WrongArgumentsPrintTheHelp()
		{
			string home = TestEnv.NewDir("home");

			string output = TestEnv.RunProgram("EUSCommand.exe", "/X", home, home, 30);

			Assert.Contains("请输入正确的命令格式", output);
		}

		[Fact]
		public void SameVersionNeedsNoUpdate()
		{
			// The server's version equals the installed one and lists no files.
			server.Publish("SAME", "SAME.ClientInfo.xml", Encoding.UTF8.GetBytes(TestEnv.ClientInfo("SAME", "1.0", "")));
			string product = TestEnv.NewDir("product");
			TestEnv.WriteProduct(product, "SAME", "1.0", server.Url, product + "\\", "");
			TestEnv.LoadConfig(TestEnv.EuscInfo(TestEnv.NewDir("cache") + "\\", "SAME", product), null);
			MessageRecorder recorder = new MessageRecorder();
			Operation check = SimplyFactory.GetCheckOperationObject(UpdateDefinition.config, product, false);
			check.AddControl(recorder);

			check.Execute();

			Assert.Contains(UpdateDefinition.CheckNotNeedDownloadMessage, recorder.Types);
			Assert.DoesNotContain(UpdateDefinition.CheckFillUpdateListMessage, recorder.Types);
		}

		[Fact]
		public void VersionPartsCompareAsNumbers()
		{
			// Version parts compare as numbers. a.dll goes from 1.9 to 1.10, so its second part
			// rises from 9 to 10 and it is an upgrade. b.dll goes from 1.10 to 1.9, which is not,
			// although comparing the strings would order both the other way.
			server.Publish("TEN", "TEN.ClientInfo.xml", Encoding.UTF8.GetBytes(TestEnv.ClientInfo("TEN", "10.0",
				TestEnv.FileEntry("1", "a.dll", "1.10", ".\\", "", null, null) + TestEnv.FileEntry("2", "b.dll", "1.9", ".\\", "", null, null))));
			string product = TestEnv.NewDir("product");
			TestEnv.WriteProduct(product, "TEN", "9.0", server.Url, product + "\\",
				TestEnv.FileEntry("1", "a.dll", "1.9", ".\\", "", null, null) + TestEnv.FileEntry("2", "b.dll", "1.10", ".\\", "", null, null));
			TestEnv.LoadConfig(TestEnv.EuscInfo(TestEnv.NewDir("cache") + "\\", "TEN", product), null);

			MessageRecorder recorder = new MessageRecorder();
			Operation check = SimplyFactory.GetCheckOperationObject(UpdateDefinition.config, product, false);
			check.AddControl(recorder);

			check.Execute();

			DataTable files = (DataTable)recorder.Param1Of(UpdateDefinition.CheckFillUpdateListMessage);
			// Only a.dll is listed, so the list carries no file whose version went down.
			Assert.Equal(1, files.Rows.Count);
			Assert.Equal("a.dll", files.Rows[0]["filename"]);
		}

		[Fact]
		public void WindowsModeHandsThePathToTheWizardAsOneArgument()
		{
			string folder = TestEnv.NewDir("eus");
			File.WriteAllBytes(Path.Combine(folder, "EUS.exe"), TestEnv.MarkerProgram());
			// The space in the folder name tests that the path is not split into two arguments.
			string product = Path.Combine(TestEnv.NewDir("product"), "my product");

			TestEnv.RunProgram("EUSCommand.exe", "\"/P:" + product + "\"", folder, folder, 30);
			// The wizard starts on its own, so the test polls up to 300 times, sleeping 100 ms
			// each time, for its marker file.
			for (int i = 0; i < 300 && !File.Exists(Path.Combine(folder, "ran.txt")); i++)
				System.Threading.Thread.Sleep(100);

			// The marker program records what it received; the whole path, space included, must
			// arrive before "|False".
			Assert.Equal(product + "|False", File.ReadAllText(Path.Combine(folder, "ran.txt")));
		}

		[Fact]
		public void ServerThatDoesNotAnswerFailsTheCheck()
		{
			string product = TestEnv.NewDir("product");
			// FreePort supplies a port that nothing listens on, so the connection is refused.
			TestEnv.WriteProduct(product, "DOWN", "1.0", "http://127.0.0.1:" + TestEnv.FreePort(), product + "\\", null);
			TestEnv.LoadConfig(TestEnv.EuscInfo(TestEnv.NewDir("cache") + "\\", "DOWN", product), null);
			MessageRecorder recorder = new MessageRecorder();
			Operation check = SimplyFactory.GetCheckOperationObject(UpdateDefinition.config, null, false);
			check.AddControl(recorder);

			check.Execute();

			// The fail message must carry a nonempty reason as its first parameter.
			string text = (string)recorder.Param1Of(UpdateDefinition.CheckFailMessage);
			Assert.False(string.IsNullOrEmpty(text));
		}

		[Fact]
		public void CheckPageListsTheFilesToUpdate()
		{
			string backup;
			string product = PublishUpdate("PAGE", out backup);
			TestEnv.LoadConfig(TestEnv.EuscInfo(TestEnv.NewDir("cache") + "\\", "PAGE", product), null);
			Form form = new Form();
			Button next = new Button(), front = new Button(), quit = new Button(), start = new Button(), stop = new Button(), clear = new Button();
			ListView files = new ListView();
			CheckBox downloadAll = new CheckBox();
			// CheckVersionContinue is the wizard page that runs the check and fills the ListView.
			CheckVersionContinue checker = new CheckVersionContinue(form, next, front, quit, start, new ListBox(), files, downloadAll, stop, clear);

			checker.StartCheck();

			// The rows follow file ids 1 to 4; same.dll, whose version did not change, is left
			// out.
			Assert.Equal(new string[] { "a.dll", "b.dll", "mark.exe", "old.txt" },
				new string[] { files.Items[0].SubItems[1].Text, files.Items[1].SubItems[1].Text, files.Items[2].SubItems[1].Text, files.Items[3].SubItems[1].Text });
			// The third column marks mark.exe as a file to execute.
			Assert.Equal("执行", files.Items[2].SubItems[2].Text);
			Assert.True(next.Enabled);
		}
	}
}
