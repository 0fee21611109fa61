/*
 * Drives the update-check page. StartCheck gets a check operation from SimplyFactory, built from
 * the shared configuration and the current system's install path, registers this object as its
 * receiver, runs it and then unregisters it. The operation reports through deal, which moves
 * itself onto the UI thread and passes each message type to one handler. The handlers write to the
 * log list box, fill the file list view and set the buttons and cursor. StopCheck only raises the
 * operation's StopFlag; the page is restored later, when the halt message arrives.
 */
using System.Windows.Forms;

namespace Renlera.QP.Update.EUSOperation
{
	/// <summary>
	/// 该类定义显示更新文件列表页面中的相关事件，负责界面相应控件的管理工作
	/// </summary>
	public partial class CheckVersionContinue :IHandleMessage
	{
		//定义相关控件
		private System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.Button btnFront;
		private System.Windows.Forms.Button btnQuit;
		private System.Windows.Forms.Button btnStart;
		private System.Windows.Forms.Button btnStop;
		private System.Windows.Forms.CheckBox ckbAllDownLoad;
		private System.Windows.Forms.ListBox lstBoxInfo;
		private System.Windows.Forms.ListView lstViewFiles;
		/// <summary>
		/// Used for InvokeRequired and Invoke in deal and for switching between the wait cursor and
		/// the arrow cursor.
		/// </summary>
		private Form mainForm;	//主窗口
        /// <summary>
        /// Only DealCheckFinishMessage touches this button, and it only disables it; nothing in
        /// this class enables it again.
        /// </summary>
        private Button btnClearBuffer;

		//声明一个空的CheckOperateion对象
		private Operation checker=null;

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="mainForm">mainForm</param>
		/// <param name="btnNext">下一步</param>
		/// <param name="btnFront">上一步</param>
		/// <param name="btnQuit">退出</param>
		/// <param name="btnStartCheck">开始检查</param>
		/// <param name="lstBoxInfo">检查日志</param>
		/// <param name="lstViewFiles">更新文件</param>
		/// <param name="ckbAllDownLoad">全部下载</param>
		/// <param name="btnStopCheck">停止检查</param>
		/// <param name="btnClearBuffer">清除缓存</param>
		public CheckVersionContinue(Form mainForm,Button btnNext,Button btnFront ,Button btnQuit ,
			Button btnStartCheck,ListBox lstBoxInfo, ListView lstViewFiles, CheckBox ckbAllDownLoad,Button btnStopCheck,Button btnClearBuffer)
		{
			this.mainForm=mainForm;	
			this.btnNext=btnNext;
			this.btnFront=btnFront;
			this.btnQuit=btnQuit;
			this.btnStart=btnStartCheck;
			this.lstBoxInfo=lstBoxInfo;
			this.lstViewFiles=lstViewFiles;
			this.ckbAllDownLoad=ckbAllDownLoad;
			this.btnStop=btnStopCheck;
            this.btnClearBuffer = btnClearBuffer;
		}

		/// <summary>
		/// 开始检查更新文件的操作
		/// </summary>
		public void StartCheck()
		{
			//工厂类中取得检查更新文件操作对象
			this.checker=SimplyFactory.GetCheckOperationObject(UpdateCommon.UpdateDefinition.config,UpdateCommon.UpdateDefinition.config.EuscInfo.System[UpdateCommon.UpdateDefinition.config.CurrentSystemIndex].InstallPath,ckbAllDownLoad.Checked);			//把CheckVersion窗口的消息处理句柄加入
			// Registering before Execute lets every message the operation sends during the run
			// reach deal; RemoveControl after Execute returns detaches this page from this
			// checker.
			this.checker.AddControl(this);	
			//执行检查工作
			this.checker.Execute();				
			this.checker.RemoveControl(this);		
		}
		/// <summary>
		/// 停止检查更新文件的操作
		/// </summary>
		public void StopCheck()
		{
			// Returns quietly when StartCheck has never run, because there is no operation to
			// stop.
			if(this.checker==null)
				return;
			// This is only a request. The buttons and cursor are restored by DealCheckHaltMessage
			// when the operation reports the halt. Disabling Stop below blocks further clicks
			// while the request is pending.
			this.checker.StopFlag=true;
			this.lstBoxInfo.Items.Add("正在停止，请稍等...");
			// Selecting the last entry scrolls the log to the newest line; every handler repeats
			// this after adding a line.
			this.lstBoxInfo.SelectedIndex=this.lstBoxInfo.Items.Count-1;
			this.mainForm.Cursor=Cursors.WaitCursor;
			this.btnStop.Enabled=false;
		}
		/// <summary>
		/// 把窗体恢复到初始状态
		/// </summary>
		private void Init()
		{
			// Restores the page's start layout: Start and Back are enabled, Next and Stop are
			// disabled. Only the halt handler calls this; the fail and not-needed handlers set the
			// same states inline.
			this.btnStart.Enabled=true;
			this.btnStop.Enabled=false;
			this.btnFront.Enabled=true;
			this.btnNext.Enabled=false;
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
				// Invoke blocks the calling thread until the UI thread has run the same call, so
				// messages are handled in the order they were sent. The return stops the calling
				// thread from going on to touch the controls itself.
				this.mainForm.Invoke(new MethodInvoker(delegate { this.deal(msgType,param1,param2); }));
				return;
			}
			// Each known message type goes to exactly one handler, and a type not listed is
			// ignored. param1 and param2 pass through unchanged, and each handler casts them to
			// what it expects.
			if(msgType==UpdateCommon.UpdateDefinition.CheckStartMessage)
				this.DealCheckStartMessage(param1,param2);
			
			
			
				//当截获CheckDownloadAllMessage消息,调用该方法
			else if(msgType==UpdateCommon.UpdateDefinition.CheckDownloadAllMessage)
				this.DealCheckDownloadAllMessage(param1,param2);

																			
				//当截获CheckDownloadNotAllMessage消息,调用该方法
			else if(msgType==UpdateCommon.UpdateDefinition.CheckDownloadNotAllMessage)
				this.DealCheckDownloadNotAllMessage(param1,param2);

			else if(msgType==UpdateCommon.UpdateDefinition.CheckFailMessage)
				this.DealCheckFailMessage(param1,param2);
			
			else if(msgType==UpdateCommon.UpdateDefinition.CheckHaltMessage)
				this.DealCheckHaltMessage(param1,param2);

			else if(msgType==UpdateCommon.UpdateDefinition.CheckFillUpdateListMessage)
				this.DealCheckFillUpdateListMessage(param1,param2);

			else if(msgType==UpdateCommon.UpdateDefinition.CheckNeedDownloadMessage)
				this.DealCheckNeedDownloadMessage(param1,param2);
			
			else if(msgType==UpdateCommon.UpdateDefinition.CheckNotNeedDownloadMessage)
				this.DealCheckNotNeedDownloadMessage(param1,param2);

				//当截获CheckFinishMessage消息,调用该方法
			else if(msgType==UpdateCommon.UpdateDefinition.CheckFinishMessage)
				this.DealCheckFinishMessage(param1,param2);

		}
		
		/// <summary>
		/// 处理CheckStartMessage消息
		/// </summary>
		/// <param name="param1">参数1</param>
		/// <param name="param2">参数2</param>
		private void DealCheckStartMessage(object param1,object param2)
		{
			//显示提示，正在连接服务器
			this.lstBoxInfo.Items.Add("正在连接服务器，获取最新的下载文件列表...");			
			this.lstBoxInfo.SelectedIndex=this.lstBoxInfo.Items.Count-1;
			this.mainForm.Cursor=Cursors.WaitCursor;			
		}
		
		/// <summary>
		/// 处理CheckFailMessage消息
		/// </summary>
		/// <param name="param1">参数1</param>
		/// <param name="param2">参数2</param>
		private void DealCheckFailMessage(object param1,object param2)
		{
			// param1 must be a string or null, otherwise the cast throws; it becomes the text of
			// the message box.
			string info=(string)param1;
			this.lstBoxInfo.Items.Add("程序终止！");			
			this.lstBoxInfo.SelectedIndex=this.lstBoxInfo.Items.Count-1;
			// The message box is modal, so the buttons below are reset only after the user closes
			// it.
			MessageBox.Show(info,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);			
			//在检查出现问题的时侯，按钮状态应该是初始状态，即原来是什么，现在还是什么
			this.btnStop.Enabled=false;
			this.btnStart.Enabled=true;
			this.btnNext.Enabled=false;
			this.btnFront.Enabled=true;			
			this.btnQuit.Enabled=true;	
			this.mainForm.Cursor=Cursors.Arrow;			
		}
		
		/// <summary>
		/// 处理CheckHaltMessage消息
		/// </summary>
		/// <param name="param1">参数1</param>
		/// <param name="param2">参数2</param>
		private void DealCheckHaltMessage(object param1,object param2)
		{
			//更新信息ListBox画面为下载取消
			this.lstBoxInfo.Items.Add("已经停止！");			
			this.lstBoxInfo.SelectedIndex=this.lstBoxInfo.Items.Count-1;		
			// Resets the wait cursor set by StopCheck or DealCheckStartMessage.
			this.mainForm.Cursor=Cursors.Arrow;
			//检查操作被迫终止时，按钮状态应该是初始状态
			this.Init();			
		}
		
		/// <summary>
		/// 处理CheckFillUpdateListMessage消息
		/// </summary>
		/// <param name="param1">参数1</param>
		/// <param name="param2">参数2</param>
		private void DealCheckFillUpdateListMessage(object param1,object param2)
		{
			// param1 must be a DataTable with the columns updatetype, status, filename,
			// fileversion and filepath. The table goes into the shared static field, while the
			// list view gets strings copied from its rows.
			UpdateCommon.UpdateDefinition.updateFileList=(System.Data.DataTable)param1;
			this.lstBoxInfo.Items.Add("获取最新的下载文件列表成功，正在显示...");			
			this.lstBoxInfo.SelectedIndex=this.lstBoxInfo.Items.Count-1;
			// The items are built into an array first and added between BeginUpdate and EndUpdate,
			// so the list view repaints once rather than once per row.
			ListViewItem[] lvts=new ListViewItem[UpdateCommon.UpdateDefinition.updateFileList.Rows.Count];
			for(int i=0;i<UpdateCommon.UpdateDefinition.updateFileList.Rows.Count;i++)
			{
				string tempType=UpdateCommon.UpdateDefinition.updateFileList.Rows[i]["updatetype"].ToString();
				string tempTypeCN=string.Empty;
				// Maps the stored type code to its display label. For example, a row whose
				// updatetype equals DELETE_TYPE shows DELETE_TYPE_CHINESE, and a value matching
				// none of the three codes shows 未知类型.
				if(tempType==UpdateCommon.UpdateDefinition.UPDATE_TYPE)
					tempTypeCN=UpdateCommon.UpdateDefinition.UPDATE_TYPE_CHINESE;
				else if(tempType==UpdateCommon.UpdateDefinition.EXEC_TYPE)
					tempTypeCN=UpdateCommon.UpdateDefinition.EXEC_TYPE_CHINESE;
				else if(tempType==UpdateCommon.UpdateDefinition.DELETE_TYPE)
					tempTypeCN=UpdateCommon.UpdateDefinition.DELETE_TYPE_CHINESE;
				else
					tempTypeCN="未知类型";
				// The column order is status, file name, type label, version, path, and it must
				// match the columns defined on lstViewFiles.
				lvts[i]=new ListViewItem(new string[5]{UpdateCommon.UpdateDefinition.updateFileList.Rows[i]["status"].ToString(),UpdateCommon.UpdateDefinition.updateFileList.Rows[i]["filename"].ToString(),tempTypeCN,UpdateCommon.UpdateDefinition.updateFileList.Rows[i]["fileversion"].ToString(),UpdateCommon.UpdateDefinition.updateFileList.Rows[i]["filepath"].ToString()});
			}
			this.lstViewFiles.BeginUpdate();
			for(int i=0;i<lvts.Length;i++)
				this.lstViewFiles.Items.Add(lvts[i]);
			this.lstViewFiles.EndUpdate();			
		}
		
		/// <summary>
		/// 处理CheckNotNeedDownloadMessage消息
		/// </summary>
		/// <param name="param1">参数1</param>
		/// <param name="param2">参数2</param>
		private void DealCheckNotNeedDownloadMessage(object param1,object param2)
		{
			// After the modal box closes, this applies the same button and cursor reset as the
			// fail handler. Next stays disabled because nothing needs downloading.
			this.lstBoxInfo.Items.Add("已经是最新版本了，不需要再更新！");			
			this.lstBoxInfo.SelectedIndex=this.lstBoxInfo.Items.Count-1;
			MessageBox.Show("已经是最新版本了，不需要再更新！","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
			this.btnStop.Enabled=false;
			this.btnStart.Enabled=true;
			this.btnNext.Enabled=false;
			this.btnFront.Enabled=true;			
			this.btnQuit.Enabled=true;	
			this.mainForm.Cursor=Cursors.Arrow;
		}
		
		
		/// <summary>
		/// 处理CheckFinishMessage消息
		/// </summary>
		/// <param name="param1">参数1</param>
		/// <param name="param2">参数2</param>
		private void DealCheckFinishMessage(object param1,object param2)
		{
			// The only handler that enables Next. It also disables Start, Stop and the
			// clear-buffer button, leaving Next, Back and Quit as the ways off this page.
			this.lstBoxInfo.Items.Add("请点击[下一步]，下载待更新文件...");
			this.lstBoxInfo.SelectedIndex=this.lstBoxInfo.Items.Count-1;
			this.btnNext.Enabled=true;
			this.btnFront.Enabled=true;
			this.btnQuit.Enabled=true;	
			this.btnStart.Enabled=false;
			this.btnStop.Enabled=false;
            this.btnClearBuffer.Enabled = false;
			this.mainForm.Cursor=Cursors.Arrow;
		}

	}
}
