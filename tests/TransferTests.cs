/*
 * Runs UpdateTransfer's client calls against the server fixture shared by the "server" collection.
 * Each test publishes files through server.Publish, fetches them with HttpTransferFile,
 * UpdateTransferManager or HttpTransferDataTable, and checks the bytes, rows, return codes or
 * exception messages. A zero return from the transfer methods means success and any other value
 * means failure, with err passed by reference. xUnit builds a new instance for every test, so the
 * constructor loads a configuration with a fresh cache folder before each one.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Hosting;
using Renlera.QP.Update.UpdateCommon;
using Renlera.QP.Update.UpdateTransfer;
using Xunit;

namespace EUS.Tests
{
	/// <summary>UpdateTransfer's client half against its server half, run by the server stand-in.</summary>
	[Collection("server")]
	public class TransferTests
	{
		/// <summary>
		/// Shared by the whole collection; its Url and Port address the running server half.
		/// </summary>
		private ServerFixture server;

		public TransferTests(ServerFixture server)
		{
			this.server = server;
			// Runs before every test, so each test starts from a configuration whose cache is a
			// new folder ending in a backslash, like the other paths built here.
			TestEnv.LoadConfig(TestEnv.EuscInfo(TestEnv.NewDir("cache") + "\\", null, null), null);
		}

		[Fact]
		public void FileOfSeveralBlocksArrivesWholeWithItsCrc()
		{
			// Two full blocks plus 12345 bytes, so the download has to loop over three blocks and
			// the last one is partial.
			byte[] data = new byte[HttpTransferFileToken.FILE_BLOCK_SIZE * 2 + 12345];
			// A fixed seed keeps the content identical on every run, so a failure can be repeated.
			new Random(7).NextBytes(data);
			server.Publish("BIG", "5_1.0", data);
			string dir = TestEnv.NewDir("download");
			string err = string.Empty;

			// The file is asked for by FileID and FileVer, 5 and 1.0, which match the name 5_1.0
			// it was published under and is saved under.
			int ret = HttpTransferFile.DownloadFile(server.Url + "/download.aspx",
				"OpType=3&FileID=5&FileVer=1.0&MajorSysName=BIG&CusCode=", dir + "\\5_1.0", ref err);

			Assert.Equal(0, ret);
			Assert.Equal(data, File.ReadAllBytes(Path.Combine(dir, "5_1.0")));
			// CheckFileCrc takes the folder with its trailing separator and the bare file name,
			// and compares against the CRC TestEnv computes over the original bytes.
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

			// The data file comes first, the client info second, and the last row holds "0", the
			// result row that the next test expects to be nonzero on failure.
			Assert.Equal(new string[] { "1_2.0", "LIST.ClientInfo.xml", "0" },
				new string[] { (string)table.Rows[0][0], (string)table.Rows[1][0], (string)table.Rows[2][0] });
		}

		[Fact]
		public void ResultRowOtherThanZeroIsTheServersError()
		{
			DataTable table;
			string err = string.Empty;

			// Nothing is published for NOSUCH, so the result row is not "0" and GetRemoteFile
			// throws a plain Exception carrying the server-error text.
			Exception e = Assert.Throws<Exception>(() =>
				new UpdateTransferManager().GetRemoteFile(server.Url, "query.aspx", "MajorSysName=NOSUCH", out table, ref err));

			Assert.Equal("服务器端错误，请稍候再试", e.Message);
		}

		[Fact]
		public void TransferCutShortIsAnError()
		{
			byte[] block = new byte[100];
			new Random(3).NextBytes(block);
			// A server whose blocks stop short of what it announces; DownloadFile must return
			// nonzero.
			string url = TestEnv.ServeBlocks(200, 100, new byte[50], block);
			string err = string.Empty;
			byte[] read = null;

			Assert.NotEqual(0, HttpTransferFile.DownloadFile(url, "OpType=3&FileID=6&FileVer=1.0&MajorSysName=CUT&CusCode=",
				TestEnv.NewDir("cut") + "\\6_1.0", ref err));
			// The same short read at the lowest level: 10 bytes asked for from a 3-byte stream.
			Assert.NotEqual(0, HttpWebUtils.ReadStream(new MemoryStream(new byte[3]), 10, ref read));
		}

		/// <summary>A request posted to the server half with the given body.</summary>
		private class PostedRequest : SimpleWorkerRequest
		{
			private byte[] body;

			/// <summary>
			/// Only the request side is read, so the response goes to TextWriter.Null.
			/// </summary>
			public PostedRequest(byte[] body) : base("query.aspx", "", TextWriter.Null)
			{
				this.body = body;
			}

			public override string GetHttpVerbName()
			{
				return "POST";
			}

			public override string GetKnownRequestHeader(int index)
			{
				// Only Content-Length is answered, from the body size, so HttpRequest reads
				// exactly the preloaded bytes; every other header is absent.
				return index == HeaderContentLength ? body.Length.ToString() : null;
			}

			public override byte[] GetPreloadedEntityBody()
			{
				return body;
			}

			public override bool IsEntireEntityBodyIsPreloaded()
			{
				// Reporting the whole body as preloaded keeps HttpRequest from asking the worker
				// for more data.
				return true;
			}
		}

		[Fact]
		public void TableSentAsXmlIsReadAndAnythingElseIsAnError()
		{
			DataTable sent = new DataTable("Files");
			sent.Columns.Add("FileName", typeof(string));
			sent.Rows.Add("a.dll");
			MemoryStream xml = new MemoryStream();
			// WriteSchema embeds the schema, so the reading side can rebuild the table and its
			// column types.
			sent.WriteXml(xml, XmlWriteMode.WriteSchema);
			DataTable table;
			string err = string.Empty;

			Assert.Equal(0, HttpTransferDataTable.GetDataTableFromRequest(new HttpContext(new PostedRequest(xml.ToArray())).Request, out table, ref err));
			Assert.Equal("a.dll", table.Rows[0][0]);
			// A body that is not table XML must give a nonzero return rather than an exception.
			Assert.NotEqual(0, HttpTransferDataTable.GetDataTableFromRequest(new HttpContext(new PostedRequest(Encoding.ASCII.GetBytes("no table"))).Request, out table, ref err));

			// The same non-XML body, published as a ClientInfo file, checks that DownloadDataTable
			// also reports failure.
			server.Publish("NOTABLE", "NOTABLE.ClientInfo.xml", Encoding.ASCII.GetBytes("no table"));
			Assert.NotEqual(0, HttpTransferDataTable.DownloadDataTable(server.Url + "/download.aspx",
				"OpType=1&FileName=NOTABLE.ClientInfo.xml&MajorSysName=NOTABLE", out table, ref err));
		}

		[Fact]
		public void LoggingAFailedQueryNeitherThrowsNorOverwritesTheLoggerConfig()
		{
			// Logger's private statics are reached by reflection; both are set for every config
			// tried and put back in the finally block.
			FieldInfo configName = typeof(Logger).GetField("configName", BindingFlags.Static | BindingFlags.NonPublic);
			FieldInfo hasLoadDoc = typeof(Logger).GetField("hasLoadDoc", BindingFlags.Static | BindingFlags.NonPublic);
			string shipped = (string)configName.GetValue(null);
			string edited = Path.Combine(TestEnv.NewDir("logger"), "LoggerConfig.xml");
			// The root tag is never closed, so this config cannot load; the last assert checks the
			// logger leaves the file as written.
			File.WriteAllText(edited, "<log><ShowLevel>Error</ShowLevel>");
			// A free port with nothing listening, so the query cannot connect.
			string noServer = "http://127.0.0.1:" + TestEnv.FreePort();
			DataTable table;
			string err = string.Empty;
			try
			{
				// First the malformed config, then a path whose folder does not exist; in both
				// cases the logger's trouble must not replace the expected exception.
				foreach (string config in new string[] { edited, Path.Combine(TestEnv.NewDir("logger"), "nofolder", "LoggerConfig.xml") })
				{
					configName.SetValue(null, config);
					hasLoadDoc.SetValue(null, false);
					Exception e = Assert.Throws<Exception>(() => new UpdateTransferManager().GetRemoteFile(noServer, "query.aspx", "", out table, ref err));
					Assert.Equal("无法从服务器端读取数据，请检查Web地址是否配置正确！", e.Message);
				}
			}
			finally
			{
				// Restored even on failure, so later tests log with the shipped config.
				configName.SetValue(null, shipped);
				hasLoadDoc.SetValue(null, false);
			}
			Assert.Equal("<log><ShowLevel>Error</ShowLevel>", File.ReadAllText(edited));
		}

		[Fact]
		public void DownloadGoesThroughTheSavedProxy()
		{
			server.Publish("PROXY", "PROXY.ClientInfo.xml", new byte[] { 1, 2, 3 });
			// The .invalid name never resolves, so only a proxy that forwards the absolute URL,
			// here the fixture itself, can reach the server.
			string url = "http://eus-update.invalid:" + server.Port + "/download.aspx";
			string request = "OpType=1&FileName=PROXY.ClientInfo.xml&MajorSysName=PROXY";
			string dir = TestEnv.NewDir("proxy");
			string err = string.Empty;

			Assert.NotEqual(0, HttpTransferFile.DownloadFile(url, request, dir + "\\direct", ref err));
			// Changing the loaded configuration is enough; the next DownloadFile call picks up the
			// proxy.
			UpdateDefinition.config.EuscInfo.BaseInfo.ProxyServer = "http://127.0.0.1:" + server.Port;
			Assert.Equal(0, HttpTransferFile.DownloadFile(url, request, dir + "\\viaproxy", ref err));
			Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(dir, "viaproxy")));
		}
	}
}
