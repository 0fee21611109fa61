/*
 * Tests the rules behind the download, backup and update operations. The constructor gives each
 * test a fresh product OPS installed at 1.0 and a cache folder, and loads the config into the
 * shared UpdateDefinition.config. FileList builds a one-row list through ClientInfoXML the way the
 * check step does. Run attaches a MessageRecorder and executes an operation so the tests can
 * assert on the messages it sent.
 */
using System.Data;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Renlera.QP.Update.EUSOperation;
using Renlera.QP.Update.UpdateCommon;
using Renlera.QP.Update.UpdateTransfer;
using Xunit;

namespace EUS.Tests
{
	/// <summary>The rules the download, backup and update steps rest on.</summary>
	[Collection("server")]
	public class OperationTests
	{
		private ServerFixture server;
		private string product;
		private string cache;

		public OperationTests(ServerFixture server)
		{
			this.server = server;
			product = TestEnv.NewDir("product");
			cache = TestEnv.NewDir("cache");
			TestEnv.WriteProduct(product, "OPS", "1.0", server.Url, TestEnv.NewDir("backup") + "\\", null);
			TestEnv.LoadConfig(TestEnv.EuscInfo(cache + "\\", "OPS", product), null);
		}

		/// <summary>A one-row file list as the check step builds it.</summary>
		private DataTable FileList(string id, string name, string version, string path, string crc, string updateType)
		{
			// The list row gets "2" and updateType as the entry's two trailing fields.
			ClientInfoXML clientInfo = new ClientInfoXML(WriteClientInfo(TestEnv.FileEntry(id, name, version, path, crc, "2", updateType)));
			return clientInfo.GetFileList(clientInfo);
		}

		private string WriteClientInfo(string files)
		{
			string file = Path.Combine(TestEnv.NewDir("clientinfo"), "OPS.ClientInfo.xml");
			File.WriteAllText(file, TestEnv.ClientInfo("OPS", "2.0", files));
			return file;
		}

		private MessageRecorder Run(Operation operation)
		{
			MessageRecorder recorder = new MessageRecorder();
			operation.AddControl(recorder);
			operation.Execute();
			return recorder;
		}

		[Fact]
		public void DownloadKeepsACacheHitAndRefusesABadCrc()
		{
			byte[] cached = Encoding.ASCII.GetBytes("cached");
			// The cached file is named by id and version with a matching CRC, so the download
			// finishes although nothing with id 7 is published.
			File.WriteAllBytes(Path.Combine(cache, "7_2.0"), cached);
			MessageRecorder hit = Run(SimplyFactory.GetDownloadOperationObject(UpdateDefinition.config, FileList("7", "c.dll", "2.0", ".\\", TestEnv.Crc(cached), "1")));
			Assert.Contains(UpdateDefinition.DownloadFinishMessage, hit.Types);

			server.Publish("OPS", "8_2.0", Encoding.ASCII.GetBytes("served"));
			// The server's bytes arrive, but the given CRC does not match them, so only the check
			// fails.
			MessageRecorder bad = Run(SimplyFactory.GetDownloadOperationObject(UpdateDefinition.config, FileList("8", "d.dll", "2.0", ".\\", "00000000", "1")));
			Assert.Equal("文件下载成功，但是校验文件CRC失败！", bad.Params2[bad.Types.IndexOf(UpdateDefinition.DownloadSingleFileFailMessage)]);
			Assert.DoesNotContain(UpdateDefinition.DownloadFinishMessage, bad.Types);
		}

		[Fact]
		public void StopDuringAFileHaltsItsTransfer()
		{
			// Forty blocks keep the transfer running long enough for the stop to land partway
			// through.
			byte[] data = new byte[HttpTransferFileToken.FILE_BLOCK_SIZE * 40];
			server.Publish("OPS", "9_2.0", data);
			string cached = Path.Combine(cache, "9_2.0");
			Operation download = SimplyFactory.GetDownloadOperationObject(UpdateDefinition.config, FileList("9", "e.dll", "2.0", ".\\", TestEnv.Crc(data), "1"));
			Thread stopper = new Thread(delegate()
			{
				// The stopper waits, up to 30000 one-millisecond sleeps, until at least one block
				// has reached the cache file.
				for (int i = 0; i < 30000 && !(File.Exists(cached) && new FileInfo(cached).Length >= HttpTransferFileToken.FILE_BLOCK_SIZE); i++)
					Thread.Sleep(1);
				download.StopFlag = true;
			});
			stopper.Start();
			MessageRecorder recorder;
			try
			{
				recorder = Run(download);
				stopper.Join();
			}
			finally
			{
				// The shared stopOperation flag is reset even on failure so later tests are not
				// halted.
				UpdateDefinition.stopOperation = false;
			}

			Assert.Equal(0, recorder.Param1Of(UpdateDefinition.DownloadHaltMessage));
			Assert.DoesNotContain(UpdateDefinition.DownloadFinishMessage, recorder.Types);
			// The cache file must hold only part of the data.
			Assert.True(new FileInfo(cached).Length < data.Length);
		}

		[Fact]
		public void BackupRefusesAPathOutsideTheProduct()
		{
			// The path ..\..\ points outside the product, so the backup must fail for that file
			// and never finish.
			MessageRecorder recorder = Run(SimplyFactory.GetBackupOperationObject(UpdateDefinition.config, FileList("1", "x.dll", "2.0", "..\\..\\", "", "1")));

			Assert.Contains(UpdateDefinition.BackupSingleFileFailMessage, recorder.Types);
			Assert.DoesNotContain(UpdateDefinition.BackupFinishMessage, recorder.Types);
		}

		[Fact]
		public void UpdateRefusesAPathOutsideTheProduct()
		{
			File.WriteAllText(Path.Combine(cache, "1_2.0"), "x");
			DataTable list = FileList("1", "x.dll", "2.0", "..\\..\\", "", "1");
			list.Rows.Add(list.NewRow());

			MessageRecorder recorder = Run(SimplyFactory.GetUpdateOperationObject(UpdateDefinition.config, list));

			Assert.Contains(UpdateDefinition.UpdateSingleFileFailMessage, recorder.Types);
			// Nothing must be written two levels above the product.
			Assert.False(File.Exists(Path.Combine(product, "..", "..", "x.dll")));
		}

		[Fact]
		public void UpdatePageMarksFilesToRunAndNotices()
		{
			DataTable list = FileList("1", "x.dll", "2.0", ".\\", "", "1");
			list.Rows.Add(list.NewRow());
			list.AcceptChanges();
			ListView files = new ListView();
			files.Items.Add(new ListViewItem(new string[] { "待更新...", "run.exe" }));
			files.Items.Add(new ListViewItem(new string[] { "待更新...", "notice.txt" }));
			UpdateFilesManager manager = new UpdateFilesManager(new Form(), new ListBox(), files, list, new Button(), new Button(),
				new Button(), new Button(), new ProgressBar(), new Label(), new ProgressBar());

			// The second argument is the row index in the ListView, so execute marks row 0 and
			// notice marks row 1.
			manager.deal(UpdateDefinition.UpdateAddExecuteMessage, 0, null);
			manager.deal(UpdateDefinition.UpdateAddNoticeMessage, 1, null);

			Assert.Equal("已加入执行列表", files.Items[0].SubItems[0].Text);
			Assert.Equal("已加入通知列表", files.Items[1].SubItems[0].Text);
		}
	}
}
