/*
 * Drives the download page. StartDownload gets a download operation over leftFileList from
 * SimplyFactory, registers this object as its receiver, runs it and unregisters it, while deal
 * moves each message onto the UI thread and passes it to a handler. Per-file messages carry a row
 * index in param1. That one index addresses both leftFileList.Rows and lsvDownLoadFileList.Items,
 * so the list view must hold one item per row, in the same order. Rows that are finished or need
 * no download are deleted from the very table the operation loops over, which is how a rerun skips
 * them.
 */
using System.Data;
using System.Windows.Forms;
using Renlera.QP.Update.UpdateCommon;

namespace Renlera.QP.Update.EUSOperation
{
	/// <summary>
	/// 该类定义显示下载更新文件列表页面中的相关事件，负责界面相应控件的管理工作
	/// </summary>
	public class DownLoadFilesManager:IHandleMessage
	{
		private ListBox lstBoxInfo;		//提示信息，下载过程信息提示
		private ListView lsvDownLoadFileList;		//显示被下载文件列表
		/// <summary>
		/// This is the same table object the DownloadOperation loops over. Handlers here call
		/// Delete on its rows while the operation runs, and the rows left undeleted are what
		/// remains to download.
		/// </summary>
		private DataTable leftFileList;		//DataTable 目前剩余未下载的列表

		private Button btnStop;
		private Button btnStart;
		private Button btnNext;
		private Button btnFront;
		private Button btnQuit;
		/// <summary>
		/// Shows progress of the current file. The progress handler multiplies a fraction between 0
		/// and 1 by its Maximum; with Maximum 100, a fraction of 0.25m sets the bar to 25.
		/// </summary>
		private ProgressBar progressBar1;//下载进度条
		private Label lblProgressInfo;				
		private Form mainForm;
		/// <summary>
		/// Its Maximum is set to the row count at start, so its value counts files. With 4 rows, an
		/// overall fraction of (1+1)/4 = 0.5 sets the bar to 2.
		/// </summary>
		private ProgressBar progressBarForAll;//进度条2，显示所有文件中，总共下载进度
		/// <summary>
		/// Stays null until StartDownload runs; StopDownload checks for that.
		/// </summary>
		private Operation downloader=null;

		/// <summary>
		///该类的构造函数
		/// </summary>
		/// <param name="mainForm">主窗口</param>
		/// <param name="lstBoxInfo">提示信息</param>
		/// <param name="listview">下载文件列表</param>
		/// <param name="fileList">处理中剩余文件列表</param>
		/// <param name="btnStop">停止按钮</param>
		/// <param name="btnStart">开始按钮</param>
		/// <param name="btnNext">下一步按钮</param>
		/// <param name="btnFront">上一步按钮</param>
		/// <param name="btnQuit">退出按钮</param>
		/// <param name="progressBar1">下载进度情况</param>
		/// <param name="lblProgressInfo">文件</param>
		/// <param name="progressBarForAll">下载进度情况</param>
		public DownLoadFilesManager( Form mainForm,ListBox lstBoxInfo, ListView listview, DataTable fileList,Button btnStop,Button btnStart,Button btnNext,Button btnFront ,Button btnQuit, ProgressBar progressBar1,Label lblProgressInfo ,ProgressBar progressBarForAll )
		{
			this.mainForm=mainForm;
			this.lstBoxInfo = lstBoxInfo;
			this.lsvDownLoadFileList = listview;
			this.leftFileList=fileList;
			this.btnStop=btnStop;
			this.btnStart=btnStart;
			this.btnNext=btnNext;
			this.btnFront=btnFront;
			this.btnQuit=btnQuit;
			this.progressBar1 =progressBar1;
			this.lblProgressInfo=lblProgressInfo;			
			this.progressBarForAll=progressBarForAll;		
		}

		/// <summary>
		/// 开始下载更新文件的操作
		/// </summary>
		public void StartDownload()
		{
			//工厂类中取得下载操作对象
			this.downloader=SimplyFactory.GetDownloadOperationObject(UpdateDefinition.config,leftFileList);
			//把下载窗口的消息处理句柄加入
			this.downloader.AddControl(this);
			//执行下载工作
			this.downloader.Execute();		
			// Detaches this page once Execute has returned, so this downloader no longer reports
			// to it.
			this.downloader.RemoveControl(this);		
		}
		/// <summary>
		/// 停止下载更新文件的操作
		/// </summary>
		public void StopDownload()
		{
			// Returns when no download has been started.
			if(this.downloader==null)
				return;
			// Only a request. DownloadOperation reads the flag before each file and after a failed
			// transfer or CRC check, and the page is reset when DownloadHaltMessage arrives.
			this.downloader.StopFlag=true;
			this.lstBoxInfo.Items.Add("正在停止，请稍等...");
			this.lstBoxInfo.SelectedIndex=this.lstBoxInfo.Items.Count-1;
			this.btnStop.Enabled=false;
			this.mainForm.Cursor=Cursors.WaitCursor;
		}
		/// <summary>
		/// 把窗体恢复到初始状态
		/// </summary>
		private void Init()
		{
			// Unlike the check page, Back stays disabled here. Only the halt handler uses this
			// layout; the single-file fail handler sets the same states inline.
			this.btnStart.Enabled=true;
			this.btnStop.Enabled=false;
			this.btnNext.Enabled=false;
			this.btnFront.Enabled=false;
			this.btnQuit.Enabled=true;
		}

		/// <summary>
		/// 定义所截获的消息的处理抽象方法，所截获的消息为该类所处理的消息，当前类是IHandleMessage的实现
		/// </summary>
		/// <param name="msgType">消息类型</param>
		/// <param name="param1">参数1</param>
		/// <param name="param2">参数2</param>
		public void deal(int msgType,object param1,object param2)
		{
			//界面控件只能在创建它们的线程中操作，工作线程发来的消息转到该线程处理
			if(this.mainForm.InvokeRequired)
			{
				// Invoke blocks the calling thread until the UI thread has run the same call, and
				// the return keeps the calling thread from touching the controls.
				this.mainForm.Invoke(new MethodInvoker(delegate { this.deal(msgType,param1,param2); }));
				return;
			}
			//当截获DownloadStartMessage消息,调用该方法      窗口初始化
			if(msgType==UpdateDefinition.DownloadStartMessage)
				this.DealDownloadStartMessage(param1,param2);

			//当截获DownloadSingleFileStartMessage消息,调用该方法
			else if(msgType==UpdateDefinition.DownloadSingleFileStartMessage)
				this.DealDownloadSingleFileStartMessage(param1,param2);			
		
			else if(msgType==UpdateDefinition.DownloadSingleFileFinishMessage)
				this.DealDownloadSingleFileFinishMessage(param1,param2);
			
			else if(msgType==UpdateDefinition.DownloadSingleFileFailMessage)
				this.DealDownloadSingleFileFailMessage(param1,param2);
			
			else if(msgType==UpdateDefinition.DownloadHaltMessage)
				this.DealDownloadHaltMessage(param1,param2);

			//当截获DownloadFinishMessage消息,调用该方法
			else if(msgType==UpdateDefinition.DownloadFinishMessage)
				this.DealDownloadFinishMessage(param1,param2);
				
			else if(msgType==UpdateDefinition.DownloadCheckCacheMessage)
				this.DealDownloadCheckCacheMessage(param1,param2);
			
			else if(msgType==UpdateDefinition.DownloadComputeCRCMessage)
				this.DealDownloadComputeCRCMessage(param1,param2);
			
			else if(msgType==UpdateDefinition.DownloadNotNeedMessage)
				this.DealDownloadNotNeedMessage(param1,param2);

			else if(msgType==UpdateDefinition.OrientationMessage)
				this.DealOrientationMessage(param1,param2);

			else if(msgType==UpdateDefinition.DownloadProgressMessage)
				this.DealDownloadProgressMessage(param1,param2);

			else if(msgType==UpdateDefinition.DownloadHasDownloadMessage)
				this.DealDownloadHasDownloadMessage(param1,param2);

		}
	
		/// <summary>
		/// 处理DownloadStartMessage消息
		/// </summary>
		/// <param name="param1">参数1</param>
		/// <param name="param2">参数2</param>
		private void DealDownloadStartMessage(object param1,object param2)
		{
			//更新信息ListBox画面为下载启动
			this.lstBoxInfo.Items.Add("下载操作正在启动，请稍等...");			
			this.lstBoxInfo.SelectedIndex=this.lstBoxInfo.Items.Count-1;
			//对总进度条进行初始化
			this.progressBarForAll.Minimum=0;
			// Rows already marked Deleted by an earlier run still count here, and the operation
			// also sends progress for them, so the overall bar still reaches its Maximum.
			this.progressBarForAll.Maximum=this.leftFileList.Rows.Count;
			this.progressBarForAll.Step=1;
		}

		/// <summary>
		/// 处理DownloadSingleFileStartMessage消息
		/// </summary>
		/// <param name="param1">过程参数，为当前文件对应的下标编号整形号</param>
		/// <param name="param2">过程参数，字符型参数</param>
		private void DealDownloadSingleFileStartMessage(object param1,object param2)
		{
			// param1 must be a boxed int. Reading filename works because the operation sends this
			// message only for rows that are not deleted.
			int workIndex=(int)param1;
			//更新信息ListBox画面为下载启动
			this.lstBoxInfo.Items.Add("正在下载文件"+this.leftFileList.Rows[workIndex]["filename"].ToString()+"...");			
			this.lstBoxInfo.SelectedIndex=this.lstBoxInfo.Items.Count-1;
			// SubItems[0] is the status column; every per-file handler writes its state there.
			this.lsvDownLoadFileList.Items[workIndex].SubItems[0].Text="正在下载...";
		}

		/// <summary>
		/// 处理DownloadSingleFileFailMessage消息
		/// </summary>
		/// <param name="param1">过程参数，为当前文件对应的下标编号整形号</param>
		/// <param name="param2">过程参数，字符型参数</param>
		private void DealDownloadSingleFileFailMessage(object param1,object param2)
		{
			int workIndex=(int)param1;
			// param2 is the text for the message box: either the transfer's negative return code
			// or the CRC-failure text.
			string info=(string)param2;
			this.lstBoxInfo.Items.Add("下载失败！！");			
			this.lstBoxInfo.SelectedIndex=this.lstBoxInfo.Items.Count-1;
			this.lblProgressInfo.Text="从下载服务器下载文件失败！";
			this.lsvDownLoadFileList.Items[workIndex].SubItems[0].Text="下载失败！！";
			//在下载有问题的状态下，按钮应该是初始状态
			this.btnStart.Enabled=true;
			this.btnStop.Enabled=false;
			this.btnNext.Enabled=false;
			// Start stays available so the rows that remain in leftFileList can be tried again;
			// the failed row is not deleted.
			this.btnFront.Enabled=false;			
			this.btnQuit.Enabled=true;
			MessageBox.Show(info,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);				
		}

		/// <summary>
		/// 处理DownloadSingleFileFinishMessage消息
		/// </summary>
		/// <param name="param1">过程参数，为当前文件对应的下标编号整形号</param>
		/// <param name="param2">过程参数，字符型参数</param>
		private void DealDownloadSingleFileFinishMessage(object param1,object param2)
		{
			int workIndex=(int)param1;			
			//更新列表中刚下载成功的文件记录中的下载状态信息
			this.lsvDownLoadFileList.Items[workIndex].SubItems[0].Text="下载完毕！";
			//更新ListBox中刚下载成功的文件记录中的下载状态信息
			this.lstBoxInfo.Items.Add("下载完毕！");							
			this.lstBoxInfo.SelectedIndex=this.lstBoxInfo.Items.Count-1;
			//顶部文件信息显示		
			this.lblProgressInfo.Text="下载完毕！";
			this.lstBoxInfo.Items.Add("");
			//更新状态
			this.lstBoxInfo.SelectedIndex=this.lstBoxInfo.Items.Count-1;
			//更新DataTable，清除下载成功的文件记录
			leftFileList.Rows[workIndex].Delete();
		}

		/// <summary>
		/// 处理DownloadHaltMessage消息
		/// </summary>
		/// <param name="param1">参数1</param>
		/// <param name="param2">参数2</param>
		private void DealDownloadHaltMessage(object param1,object param2)
		{
			int workIndex=(int)param1;
			//更新列表中当前文件记录中的下载状态信息
			this.lsvDownLoadFileList.Items[workIndex].SubItems[0].Text="取消下载！";
			//更新信息ListBox画面为下载取消
			this.lstBoxInfo.Items.Add("下载取消！");							
			this.lstBoxInfo.SelectedIndex=this.lstBoxInfo.Items.Count-1;
			//顶部文件信息显示		
			this.lblProgressInfo.Text="用户已经取消下载文件！";
			// Resets only the per-file bar; the overall bar keeps the value it had reached.
			this.progressBar1.Value=0;
			//恢复按钮状态
			this.Init();			
			// Replaces the wait cursor that StopDownload set.
			this.mainForm.Cursor=Cursors.Arrow;
		}

		/// <summary>
		/// 处理DownloadFinishMessage消息
		/// </summary>
		/// <param name="param1">参数1</param>
		/// <param name="param2">参数2</param>
		private void DealDownloadFinishMessage(object param1,object param2)
		{
			//更新信息ListBox画面为下载完毕
			this.lstBoxInfo.Items.Add("点击[下一步]，进行更新文件前的备份操作...");			
			this.lstBoxInfo.SelectedIndex=this.lstBoxInfo.Items.Count-1;
			//启用按钮状态
			this.btnStop.Enabled=false;
			this.btnStart.Enabled=false;
			this.btnFront.Enabled=false;			
			this.btnNext.Enabled=true;
			this.btnQuit.Enabled=true;
			// Gives Next the keyboard focus so the user can move straight on to the backup step.
			this.btnNext.Select();

			//从下载转入备份的标志，以便更新过程中判断程序是从什么地方转入更新的
			EUSOperationState.isDownloadFlag =true;
		}

		/// <summary>
		/// 处理DownloadCheckCacheMessage消息
		/// </summary>
		/// <param name="param1">参数1</param>
		/// <param name="param2">参数2</param>
		private void DealDownloadCheckCacheMessage(object param1,object param2)
		{
			this.lblProgressInfo.Text="正在检查缓存区是否包含该文件...";
		}


		/// <summary>
		/// 处理DownloadComputeCRCMessage消息
		/// </summary>
		/// <param name="param1">参数1</param>
		/// <param name="param2">参数2</param>
		private void DealDownloadComputeCRCMessage(object param1,object param2)
		{
			this.lblProgressInfo.Text="正在计算文件的CRC值...";
		}
		
		/// <summary>
		/// 处理下载时，文件无需下载消息
		/// </summary>
		/// <param name="param1">过程参数，为当前文件对应的下标编号整形号</param>
		/// <param name="param2">参数2</param>
		private void DealDownloadNotNeedMessage(object param1,object param2)
		{
			int workIndex=(int)param1;	//转换数据类型		
			// 更新列表中当前文件记录中的下载状态信息
			this.lsvDownLoadFileList.Items[workIndex].SubItems[0].Text="无需下载!";
			//更新DataTable，清除无需下载的文件记录
			this.leftFileList.Rows[workIndex].Delete();
		}

		/// <summary>
		/// 处理OrientationMessage消息
		/// </summary>
		/// <param name="param1">过程参数，为当前文件对应的下标编号整形号</param>
		/// <param name="param2">参数2</param>
		private void DealOrientationMessage(object param1,object param2)
		{
			int workIndex=(int)param1;			
			// Scrolls the list view so the row being processed is visible.
			this.lsvDownLoadFileList.EnsureVisible(workIndex);
		}

		/// <summary>
		/// 处理DownloadProgressMessage消息
		/// </summary>
		/// <param name="param1">过程参数，动态数字参数，为当前文件对应的下载进度情况</param>
		/// <param name="param2">过程参数，动态数字参数，为所有文件对应的总下载进度情况</param>
		private void DealDownloadProgressMessage(object param1,object param2)
		{
			//修改progressBar1的值
			this.progressBar1.Value = (int)((decimal)param1*this.progressBar1.Maximum);
			
			//修改progressBarForAll的值
			this.progressBarForAll.Value = (int)((decimal)param2*this.progressBarForAll.Maximum);
		}

		/// <summary>
		/// 处理DownloadHasDownloadMessage消息
		/// </summary>
		/// <param name="param1">过程参数</param>
		/// <param name="param2">过程参数</param>
		private void DealDownloadHasDownloadMessage(object param1,object param2)
		{
			// Marks a row that an earlier run already handled; its table row is already deleted,
			// so only the status text changes.
			int workIndex=(int)param1;			
			//更新列表中已处理的文件记录中的下载状态信息
			this.lsvDownLoadFileList.Items[workIndex].SubItems[0].Text="已处理!";
		}


	}
}
