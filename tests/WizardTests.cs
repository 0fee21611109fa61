/*
 * Drives the update wizard Form1 and the configuration classes behind it without a user, reaching
 * private fields and click handlers by reflection to choose a page, fill a control or press a
 * button. A test writes a home configuration through TestEnv, builds the form, which has already
 * read that configuration when its constructor returns, and then checks the page shown or the
 * configuration read back with UpdateConfigManager.CreateUpdateCofigItem. Steps that open message
 * boxes or end the message loop go through RunWizard, which gives each run its own STA thread and
 * answers the boxes. The conversion test instead starts the built program under mono and waits for
 * the backup it leaves.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Renlera.QP.Update.EUSOperation;
using Renlera.QP.Update.Notice;
using Renlera.QP.Update.QPUpdate;
using Renlera.QP.Update.UpdateCommon;
using Xunit;

namespace EUS.Tests
{
	/// <summary>The wizard's start, the configuration it saves and the files it resumes from.</summary>
	public class WizardTests
	{
		/// <summary>
		/// GetField returns null for an unknown name, so a misspelt field fails here with a
		/// NullReferenceException.
		/// </summary>
		private static object Field(object form, string name)
		{
			return typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
		}

		private static void SetField(object form, string name, object value)
		{
			typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, value);
		}

		/// <summary>Closes the wizard past its quit questions, which would open a MessageBox.</summary>
		private static void Close(Form1 form)
		{
			// Set before Dispose, otherwise the quit questions would wait for an answer that never
			// comes.
			SetField(form, "exitFlag", true);
			form.Dispose();
		}

		private static void Press(Form1 form, string handler)
		{
			// Handlers get a null sender and EventArgs.Empty, so any handler pressed this way must
			// not use the sender.
			typeof(Form1).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty });
		}

		/// <summary>
		/// Runs one start of the wizard on a thread of its own, as a new process would, giving
		/// the answer to each message box it opens; Application.Exit then ends only that thread's
		/// loop.
		/// </summary>
		private static void RunWizard(DialogResult answerWith, ThreadStart run)
		{
			// Set on the wizard thread and read after Join, so an exception there is rethrown on
			// the test thread instead of being lost.
			Exception failure = null;
			Thread thread = new Thread(delegate()
			{
				// A Windows Forms timer ticks on the thread running its message loop, the same
				// thread the boxes are opened on, so it can see and close them.
				System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer();
				answer.Interval = 100;
				answer.Tick += delegate
				{
					// OpenForms is copied first because setting DialogResult closes the box and
					// changes the collection mid-loop; boxes are picked out by type name.
					foreach (Form box in new ArrayList(Application.OpenForms))
						if (box.GetType().Name == "MessageBoxForm")
							box.DialogResult = answerWith;
				};
				answer.Start();
				try
				{
					run();
				}
				catch (Exception e)
				{
					failure = e;
				}
				answer.Dispose();
			});
			// Windows Forms controls and their message boxes need a single-threaded apartment.
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			// Blocks until the run, including any Application.Run it starts, has finished.
			thread.Join();
			if (failure != null)
				throw new Exception("the wizard failed", failure);
		}

		private static string ProductHome(string system, out string product)
		{
			product = TestEnv.NewDir("product");
			// A product folder for the system at version 1.0, with its backup folder inside it.
			TestEnv.WriteProduct(product, system, "1.0", "http://127.0.0.1:1", product + "\\backup\\", null);
			// Returns the text of a home configuration pointing at a new cache folder and at this
			// product.
			return TestEnv.EuscInfo(TestEnv.NewDir("cache") + "\\", system, product);
		}

		[Fact]
		public void StartOpensOnTheProductPageOrTheImportPage()
		{
			string product;
			TestEnv.WriteHomeConfig(TestEnv.Home, ProductHome("WIZ", out product));
			Form1 form = new Form1(new string[0]);
			// With a usable product configured, the wizard opens on page 1 with that product
			// chosen by its display text.
			Assert.Equal(1, ((TabControl)Field(form, "tabControl1")).SelectedIndex);
			Assert.Equal("测试产品", ((ComboBox)Field(form, "cmbChooseMajorSys")).Text);
			Close(form);

			// The configuration shipped in the build's config folder has no product, so the wizard
			// opens on page 6 instead.
			TestEnv.WriteHomeConfig(TestEnv.Home, File.ReadAllText(Path.Combine(TestEnv.OutDir, "config", "EUSCInfo.xml")));
			form = new Form1(new string[0]);
			Assert.Equal(6, ((TabControl)Field(form, "tabControl1")).SelectedIndex);
			Close(form);
		}

		[Fact]
		public void SettingsNextGoesToTheProductPage()
		{
			string product;
			TestEnv.WriteHomeConfig(TestEnv.Home, ProductHome("NEXT", out product));
			Form1 form = new Form1(new string[0]);
			try
			{
				TabControl pages = (TabControl)Field(form, "tabControl1");
				// Page 0 is the settings page; hasSetting is set as if a setting had been edited
				// before Next is pressed.
				pages.SelectedIndex = 0;
				((ComboBox)Field(form, "cmbSetMajorSys")).SelectedIndex = 0;
				SetField(form, "hasSetting", true);

				Press(form, "btnSetNext_Click");

				Assert.Equal(1, pages.SelectedIndex);
			}
			finally
			{
				Close(form);
			}
		}

		[Fact]
		public void OldConfigIsConvertedAtStart()
		{
			string home = TestEnv.NewDir("oldhome");
			// Both paths end in a backslash because they are pasted straight into the old XML,
			// where Tmp and Backup are built by appending to them.
			string product = TestEnv.NewDir("oldproduct") + "\\", unlisted = TestEnv.NewDir("unlisted") + "\\";
			TestEnv.WriteHomeConfig(home, File.ReadAllText(Path.Combine(TestEnv.OutDir, "config", "EUSCInfo.xml")));
			File.WriteAllText(Path.Combine(home, "old.jpg"), "icon");
			// Data.xml lists only OLD, with its display text, readme and the icon written beside
			// it; UNLISTED exists in config.xml alone.
			File.WriteAllText(Path.Combine(home, "config", "Data.xml"),
				"<Data><MajorSys><Name>OLD</Name><Text>旧产品</Text><Readme>旧格式的产品</Readme><Icon>old.jpg</Icon></MajorSys></Data>");
			// One old-format system entry; UNLISTED is made from it by replacing the name and the
			// product path.
			string oldSystem = "<MajorSys name=\"OLD\"><CurVersion>1.5</CurVersion><UpdateDate /><WebAddress>http://127.0.0.1:1</WebAddress>" +
				"<ClearFlag>Y</ClearFlag><Path><LocalUpdate>" + product + "</LocalUpdate><Tmp>" + product + "tmp\\</Tmp><Backup>" + product + "bak\\</Backup></Path>" +
				"<Status><step /><para><fileid /><filever /><filename /><majorSysVersion /></para></Status><ProxyType>3</ProxyType><ProxyServer /></MajorSys>";
			File.WriteAllText(Path.Combine(home, "config", "config.xml"), "<QPUpdate><MajorSysList>" + oldSystem +
				oldSystem.Replace("OLD", "UNLISTED").Replace(product, unlisted) + "</MajorSysList><LastErrorObject><Name>OLD</Name></LastErrorObject></QPUpdate>");
			// Conversion happens at program start, so the built EUS.exe runs as its own process
			// with the home folder as working directory and QPUpdate_Home; MONO_IOMAP=all lets
			// Mono resolve backslash paths and case differences.
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(TestEnv.OutDir, "EUS.exe") + "\"");
			info.UseShellExecute = false;
			info.WorkingDirectory = home;
			info.EnvironmentVariables["QPUpdate_Home"] = home;
			info.EnvironmentVariables["MONO_IOMAP"] = "all";
			string systemInfos = Path.Combine(product.TrimEnd('\\'), "EUSC_SystemInfo", "SystemInfos.xml");

			using (Process eus = Process.Start(info))
			{
				// Polls up to 300 times at 100 ms, about 30 seconds, for backup/Data.xml, taken as
				// the sign that conversion has finished, then kills the process.
				for (int i = 0; i < 300 && !File.Exists(Path.Combine(home, "config", "backup", "Data.xml")); i++)
					Thread.Sleep(100);
				eus.Kill();
			}

			// The old config.xml must be moved into config/backup, not left in place.
			Assert.False(File.Exists(Path.Combine(home, "config", "config.xml")));
			Assert.True(File.Exists(Path.Combine(home, "config", "backup", "config.xml")));
			// Both new files are checked against the schemas in the home config folder.
			UpdateCommomMethod.ValidateXmlByXsd(Path.Combine(home, "config", "EUSCInfo.xml"), Path.Combine(home, "config", "EUSCInfo.xsd"));
			UpdateCommomMethod.ValidateXmlByXsd(systemInfos, Path.Combine(home, "config", "SystemInfos.xsd"));
			// The display text comes from Data.xml and the version from the old CurVersion.
			SystemInfos converted = OldConfig2NewConfig.GetSystemInfosInstance(product.TrimEnd('\\'));
			Assert.Equal("旧产品", converted.BaseInfo.Text);
			Assert.Equal("1.5", converted.UpdateInfo.CurrentVersion);
			Assert.Contains("<System name=\"OLD\">", File.ReadAllText(Path.Combine(home, "config", "EUSCInfo.xml")));
			Assert.Contains("<System name=\"UNLISTED\">", File.ReadAllText(Path.Combine(home, "config", "EUSCInfo.xml")));
			// UNLISTED, though absent from Data.xml, still gets its own converted SystemInfos
			// carrying the old version.
			Assert.Equal("1.5", OldConfig2NewConfig.GetSystemInfosInstance(unlisted.TrimEnd('\\')).UpdateInfo.CurrentVersion);
			TestEnv.WriteHomeConfig(TestEnv.Home, File.ReadAllText(Path.Combine(home, "config", "EUSCInfo.xml")));
			Form1 form = new Form1(new string[0]);
			// The converted systems keep their config order in the product list, OLD first and
			// UNLISTED second.
			Assert.Equal("UNLISTED", ((ComboBox)Field(form, "cmbChooseMajorSys")).Items[1]);
			Close(form);
		}

		[Fact]
		public void SavedSettingsReadBackAndPassTheSchemas()
		{
			string product;
			// LoadConfig fills UpdateDefinition.config directly, without building a form.
			TestEnv.LoadConfig(ProductHome("SAVE", out product), null);
			string cache = TestEnv.NewDir("newcache") + "\\";
			UpdateDefinition.config.SystemInfos[0].UpdateInfo.DownloadURL = "http://127.0.0.1:2";
			UpdateDefinition.config.EuscInfo.BaseInfo.CachePath = cache;
			UpdateDefinition.config.EuscInfo.BaseInfo.isClearCache = true;
			UpdateDefinition.config.EuscInfo.BaseInfo.ProxyType = UpdateDefinition.CustomProxyType;
			UpdateDefinition.config.EuscInfo.BaseInfo.ProxyServer = "http://127.0.0.1:3128";

			SystemSettingManager.SaveConfig(UpdateDefinition.config);
			// Reloads UpdateDefinition.config from disk, so the asserts below read the saved files
			// rather than the objects just edited.
			UpdateConfigManager.CreateUpdateCofigItem(null);

			Assert.Equal("http://127.0.0.1:2", UpdateDefinition.config.SystemInfos[0].UpdateInfo.DownloadURL);
			Assert.Equal(cache, UpdateDefinition.config.EuscInfo.BaseInfo.CachePath);
			Assert.True(UpdateDefinition.config.EuscInfo.BaseInfo.isClearCache);
			Assert.Equal("http://127.0.0.1:3128", UpdateDefinition.config.EuscInfo.BaseInfo.ProxyServer);
		}

		[Fact]
		public void SaveButtonKeepsTheTempFolderAndTheClearFlag()
		{
			string product;
			TestEnv.WriteHomeConfig(TestEnv.Home, ProductHome("TEMP", out product));
			string cache = TestEnv.NewDir("newcache") + "\\";

			// Yes answers any confirmation the save button opens.
			RunWizard(DialogResult.Yes, delegate()
			{
				Form1 form = new Form1(new string[0]);
				((TabControl)Field(form, "tabControl1")).SelectedIndex = 0;
				((ComboBox)Field(form, "cmbSetMajorSys")).SelectedIndex = 0;
				((TextBox)Field(form, "txtTmpPath")).Text = cache;
				((CheckBox)Field(form, "ckbClearFlag")).Checked = true;
				Press(form, "btnSetting_Click");
				Close(form);
			});

			// Reloaded here because the wizard ran on another thread; only what it saved to disk
			// counts.
			UpdateConfigManager.CreateUpdateCofigItem(null);
			Assert.Equal(cache, UpdateDefinition.config.EuscInfo.BaseInfo.CachePath);
			Assert.True(UpdateDefinition.config.EuscInfo.BaseInfo.isClearCache);
		}

		[Fact]
		public void RefusedQuitKeepsTheWizardOpen()
		{
			string product;
			TestEnv.WriteHomeConfig(TestEnv.Home, ProductHome("STAY", out product));
			bool closed = false, openAfterwards = false;

			// No answers the quit question, which must keep the form open.
			RunWizard(DialogResult.No, delegate()
			{
				Form1 form = new Form1(new string[0]);
				form.FormClosed += delegate { closed = true; };
				// A second timer drives the form from inside its own loop: the first tick asks to
				// close, the second, 300 ms later, records whether the form is still visible and
				// not disposed, then closes it past the questions.
				System.Windows.Forms.Timer steps = new System.Windows.Forms.Timer();
				steps.Interval = 300;
				int step = 0;
				steps.Tick += delegate
				{
					if (step++ == 0)
						form.Close();
					else
					{
						steps.Stop();
						openAfterwards = form.Visible && !form.IsDisposed;
						Close(form);
					}
				};
				steps.Start();
				// Blocks until the second tick disposes the form.
				Application.Run(form);
			});

			// FormClosed must not have fired, because the refused quit stopped the close.
			Assert.False(closed);
			Assert.True(openAfterwards);
		}

		[Fact]
		public void UpdateQuitWithNoFileLeftSavesTheResumeState()
		{
			string product;
			TestEnv.WriteHomeConfig(TestEnv.Home, ProductHome("DONE", out product));
			string clientInfo = Path.Combine(TestEnv.NewDir("clientinfo"), "DONE.ClientInfo.xml");
			File.WriteAllText(clientInfo, TestEnv.ClientInfo("DONE", "2.0", TestEnv.FileEntry("1", "a.dll", "2.0", ".\\", "", null, null)));

			RunWizard(DialogResult.Yes, delegate()
			{
				Form1 form = new Form1(new string[0]);
				UpdateDefinition.newXML = new ClientInfoXML(clientInfo);
				// A null oldXML means there is no previous client info to compare against.
				UpdateDefinition.oldXML = null;
				UpdateDefinition.updateFileList = UpdateDefinition.newXML.GetFileList(UpdateDefinition.newXML);
				// A committed copy whose only row is then deleted: no file is left to update,
				// while the row stays in the table in the Deleted state.
				DataTable left = UpdateDefinition.updateFileList.Copy();
				left.AcceptChanges();
				left.Rows[0].Delete();
				SetField(form, "leftUpdateFileList", left);
				Press(form, "btnUpdateQuit_Click");
			});

			UpdateConfigManager.CreateUpdateCofigItem(null);
			// Quitting with nothing left records UpdateFilesError as the resume step for the first
			// system, with no file name to resume from.
			Assert.Equal(UpdateDefinition.UpdateFilesError, UpdateDefinition.config.EuscInfo.ErrorInfo[0].Status);
			Assert.True(string.IsNullOrEmpty(UpdateDefinition.config.EuscInfo.ErrorInfo[0].Params.FileName));
		}

		[Fact]
		public void ProductPathOfAnUnknownProductIsAddedToTheConfiguration()
		{
			string known, added;
			TestEnv.LoadConfig(ProductHome("KNOWN", out known), null);
			ProductHome("ADDED", out added);

			// An unknown product folder is appended after KNOWN as system index 1 and written to
			// the home EUSCInfo.xml.
			UpdateConfigManager.CreateUpdateCofigItem(added);

			Assert.Equal(1, UpdateDefinition.config.CurrentSystemIndex);
			Assert.Equal("ADDED", UpdateDefinition.config.EuscInfo.ErrorInfo[1].SystemName);
			Assert.Contains("<System name=\"ADDED\">", File.ReadAllText(Path.Combine(TestEnv.Home, "config", "EUSCInfo.xml")));
		}

		[Fact]
		public void QuitFilesReadBackForTheResume()
		{
			string product;
			TestEnv.LoadConfig(ProductHome("QUIT", out product), null);
			string clientInfo = Path.Combine(TestEnv.NewDir("clientinfo"), "QUIT.ClientInfo.xml");
			File.WriteAllText(clientInfo, TestEnv.ClientInfo("QUIT", "2.0", TestEnv.FileEntry("1", "a.dll", "2.0", ".\\", "", null, null)));
			UpdateDefinition.newXML = new ClientInfoXML(clientInfo);
			UpdateDefinition.updateFileList = UpdateDefinition.newXML.GetFileList(UpdateDefinition.newXML);
			string cache = UpdateDefinition.config.EuscInfo.BaseInfo.CachePath;
			// Both resume lists are written from the same full file list into the cache as DataSet
			// XML.
			foreach (string name in new string[] { "LeftUpdateFileList.xml", "AllUpdateFileList.xml" })
			{
				DataSet files = new DataSet();
				files.Tables.Add(UpdateDefinition.updateFileList.Copy());
				files.WriteXml(cache + name);
			}
			// The later File.Delete on cache plus NewClientInfo shows these serialized files land
			// in the cache folder.
			UpdateCommomMethod.SerializeObject(UpdateDefinition.newXML, "NewClientInfo");
			UpdateCommomMethod.SerializeObject(UpdateDefinition.newXML, "OldClientInfo");

			// With both lists and both serialized client infos present, resuming is allowed.
			Assert.True(UpdateCommomMethod.CheckMustExistFilesToContinue());
			Assert.Equal("a.dll", UpdateCommomMethod.ResumeFileList("LeftUpdateFileList.xml").Rows[0]["filename"]);
			ClientInfoXML resumed;
			UpdateCommomMethod.DeSerializeObject(out resumed, "NewClientInfo");
			Assert.Equal("2.0", resumed.MajorSysVersion);
			Assert.Equal("a.dll", resumed.FileInfoList.Rows[0]["filename"]);

			File.Delete(cache + "NewClientInfo");
			// Losing NewClientInfo alone is enough to refuse resuming.
			Assert.False(UpdateCommomMethod.CheckMustExistFilesToContinue());
		}

		[Fact]
		public void QuitAfterTheBackupResumesTheUpdateWithTheNewClientInfoLast()
		{
			string product = TestEnv.NewDir("demo"), cache = TestEnv.NewDir("cache");
			// The installed product is at 5.0 and lists a.dll and blocker, but only blocker exists
			// on disk.
			TestEnv.WriteProduct(product, "DEMO", "5.0", "http://127.0.0.1:1", product + "\\backup\\",
				TestEnv.FileEntry("1", "a.dll", "5.0", ".\\", "", null, null) + TestEnv.FileEntry("2", "blocker", "5.0", ".\\", "", null, null));
			File.WriteAllText(Path.Combine(product, "blocker"), "blocker 5.0");
			// The cache holds the 6.0 files under the FileID_FileVer naming used for downloads.
			File.WriteAllText(Path.Combine(cache, "1_6.0"), "a 6.0");
			File.WriteAllText(Path.Combine(cache, "2_6.0"), "blocker 6.0");
			string published = Path.Combine(TestEnv.NewDir("clientinfo"), "DEMO.ClientInfo.xml");
			File.WriteAllText(published, TestEnv.ClientInfo("DEMO", "6.0",
				TestEnv.FileEntry("1", "a.dll", "6.0", ".\\", "", "2", "1") + TestEnv.FileEntry("2", "blocker", "6.0", ".\\", "", "2", "1")));
			TestEnv.WriteHomeConfig(TestEnv.Home, TestEnv.EuscInfo(cache + "\\", "DEMO", product));

			RunWizard(DialogResult.Yes, delegate()
			{
				Form1 form = new Form1(new string[0]);
				UpdateDefinition.newXML = new ClientInfoXML(published);
				UpdateDefinition.oldXML = new ClientInfoXML(Path.Combine(product, "DEMO.ClientInfo.xml"));
				UpdateDefinition.updateFileList = UpdateDefinition.newXML.GetFileList(UpdateDefinition.newXML);
				// Clone copies only the columns, so no backup work is left: the quit comes after
				// the backup finished.
				SetField(form, "leftBackupFileList", UpdateDefinition.updateFileList.Clone());
				Press(form, "btnBackupQuit_Click");
			});
			// Clears the static flags the first run may have set, so the wait below sees only the
			// second run's update.
			EUSOperationState.isChoosedFlag = EUSOperationState.isUpdatedFlag = false;
			RunWizard(DialogResult.Yes, delegate()
			{
				Form1 form = new Form1(new string[0]);
				// Next on the choose page resumes the saved update; the loop pumps messages for up
				// to 600 × 100 ms, about a minute, until isUpdatedFlag is set.
				Press(form, "btnChooseNext_Click");
				for (int i = 0; i < 600 && !EUSOperationState.isUpdatedFlag; i++)
				{
					Application.DoEvents();
					Thread.Sleep(100);
				}
				Close(form);
			});

			// Both files are replaced with the cached 6.0 contents, and the product's own client
			// info reads 6.0 afterwards.
			Assert.Equal("a 6.0", File.ReadAllText(Path.Combine(product, "a.dll")));
			Assert.Equal("blocker 6.0", File.ReadAllText(Path.Combine(product, "blocker")));
			Assert.Equal("6.0", new ClientInfoXML(Path.Combine(product, "DEMO.ClientInfo.xml")).MajorSysVersion);
		}

		[Fact]
		public void NoticeShowsEachFileOldestFirst()
		{
			string dir = TestEnv.NewDir("notice");
			string older = Path.Combine(dir, "a202601011200.txt"), newer = Path.Combine(dir, "b202602011200.txt");
			// Written in gb2312, so the asserts find the Chinese text only if the notice decodes
			// it with that same encoding.
			File.WriteAllText(older, "第一条通知", Encoding.GetEncoding("gb2312"));
			File.WriteAllText(newer, "第二条通知", Encoding.GetEncoding("gb2312"));

			EUSNotice notice = new EUSNotice(new ArrayList(new string[] { older, newer }));

			// All notices share the text of the first child control, each file's name before its
			// contents and the files in the order given.
			string text = notice.Controls[0].Text;
			Assert.True(text.IndexOf("a202601011200.txt") < text.IndexOf("第一条通知"));
			Assert.True(text.IndexOf("第一条通知") < text.IndexOf("第二条通知"));
			notice.Dispose();
		}
	}
}
