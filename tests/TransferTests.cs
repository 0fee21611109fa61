using System;
using System.Data;
using System.IO;
using Renlera.QP.Update.UpdateCommon;
using Renlera.QP.Update.UpdateTransfer;
using Xunit;

namespace EUS.Tests
{
	/// <summary>UpdateTransfer's client half against its server half, run by the server stand-in.</summary>
	[Collection("server")]
	public class TransferTests
	{
		private ServerFixture server;

		public TransferTests(ServerFixture server)
		{
			this.server = server;
			TestEnv.LoadConfig(TestEnv.EuscInfo(TestEnv.NewDir("cache") + "\\", null, null), null);
		}

		[Fact]
		public void FileOfSeveralBlocksArrivesWholeWithItsCrc()
		{
			byte[] data = new byte[HttpTransferFileToken.FILE_BLOCK_SIZE * 2 + 12345];
			new Random(7).NextBytes(data);
			server.Publish("BIG", "5_1.0", data);
			string dir = TestEnv.NewDir("download");
			string err = string.Empty;

			int ret = HttpTransferFile.DownloadFile(server.Url + "/download.aspx",
				"OpType=3&FileID=5&FileVer=1.0&MajorSysName=BIG&CusCode=", dir + "\\5_1.0", ref err);

			Assert.Equal(0, ret);
			Assert.Equal(data, File.ReadAllBytes(Path.Combine(dir, "5_1.0")));
			Assert.True(UpdateCommomMethod.CheckFileCrc(dir + "\\", "5_1.0", TestEnv.Crc(data)));
		}

		[Fact]
		public void RemoteClientInfoListsTheFilesPublishedForASystem()
		{
			server.Publish("LIST", "LIST.ClientInfo.xml", new byte[] { 1 });
			server.Publish("LIST", "1_2.0", new byte[] { 2 });
			DataTable table;
			string err = string.Empty;

			new UpdateTransferManager().GetRemoteClientInfoXML(server.Url, "query.aspx", "MajorSysName=LIST", out table, ref err);

			Assert.Equal(new string[] { "1_2.0", "LIST.ClientInfo.xml", "0" },
				new string[] { (string)table.Rows[0][0], (string)table.Rows[1][0], (string)table.Rows[2][0] });
		}

		[Fact]
		public void ResultRowOtherThanZeroIsTheServersError()
		{
			DataTable table;
			string err = string.Empty;

			Exception e = Assert.Throws<Exception>(() =>
				new UpdateTransferManager().GetRemoteFile(server.Url, "query.aspx", "MajorSysName=NOSUCH", out table, ref err));

			Assert.Equal("服务器端错误，请稍候再试", e.Message);
		}

		[Fact]
		public void DownloadGoesThroughTheSavedProxy()
		{
			server.Publish("PROXY", "PROXY.ClientInfo.xml", new byte[] { 1, 2, 3 });
			string url = "http://eus-update.invalid:" + server.Port + "/download.aspx";
			string request = "OpType=1&FileName=PROXY.ClientInfo.xml&MajorSysName=PROXY";
			string dir = TestEnv.NewDir("proxy");
			string err = string.Empty;

			Assert.NotEqual(0, HttpTransferFile.DownloadFile(url, request, dir + "\\direct", ref err));
			UpdateDefinition.config.EuscInfo.BaseInfo.ProxyServer = "http://127.0.0.1:" + server.Port;
			Assert.Equal(0, HttpTransferFile.DownloadFile(url, request, dir + "\\viaproxy", ref err));
			Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(dir, "viaproxy")));
		}
	}
}
