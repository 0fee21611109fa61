/*
 * Drives a file update from a WinForms screen. StartUpdate gets an Operation from SimplyFactory
 * for the shared config and the pending-file table, registers this manager as its listener, runs
 * Execute, and then unregisters. While Execute runs, the operation reports each step by calling
 * deal with a message code and two untyped parameters. deal moves the call onto the form's thread
 * and passes it to one handler per code. The handlers set the status column of the list view, add
 * lines to the info list box, move the progress bars and switch the Start, Stop, Complete and Quit
 * buttons on or off. List view items and table rows are addressed by the same index, so both must
 * list the files in the same order.
 */
using System.Windows.Forms;
using System.Data;
using System.Collections;

using Renlera.QP.Update.UpdateCommon;
using Renlera.QP.Update.Notice;
namespace Renlera.QP.Update.EUSOperation
{
    /// <summary>
    /// 更新文件管理类。
    /// </summary>
    public class UpdateFilesManager : IHandleMessage
    {
        private ListView lsvUpdateFileList = null;			// 更新文件显示列表
        private DataTable leftFileList = null;						// 待更新文件列表
        /// <summary>
        /// Created anew by each StartUpdate and null until the first one, so StopUpdate does
        /// nothing before an update has begun.
        /// </summary>
        private Operation updater = null;

        private Button btnStop = null;
        private Button btnComplete = null;
        private Button btnQuit = null;
        private ListBox lstBoxInfo = null;
        private ProgressBar progressBar1 = null;
        private Label lblProgressInfo = null;
        private Button btnStart = null;
        private ProgressBar progressBarForAll = null;
        private Form mainForm;
        private ArrayList execArrayList = new ArrayList();
        private ArrayList noticesArrayList = new ArrayList();
        /// <summary>
        /// Only stores the references. No control events are wired here.
        /// </summary>
        public UpdateFilesManager(Form mainForm
            , ListBox lstBoxInfo
            , ListView listview
            , DataTable fileList
            ,Button stop
            ,Button complete
            ,Button quit
            ,Button start
            ,ProgressBar progressBar1
            ,Label lblProgressInfo
            ,ProgressBar progressBarForAll)
        {
            this.mainForm = mainForm;
            this.lstBoxInfo = lstBoxInfo;
            this.lsvUpdateFileList = listview;			
            this.leftFileList = fileList;						
            this.btnStop = stop;
            this.btnComplete = complete;
            this.btnQuit = quit;
            this.btnStart = start;
            this.progressBar1 = progressBar1;
            this.lblProgressInfo = lblProgressInfo;
            this.progressBarForAll = progressBarForAll;
        }
        // 进行更新文件操作
        public void StartUpdate()
        {
            // The factory chooses the Operation type. The config comes from the shared
            // UpdateDefinition.config, not from a parameter.
            updater=SimplyFactory.GetUpdateOperationObject(UpdateDefinition.config,this.leftFileList);
            updater.AddControl(this);
            // Execute runs on the calling thread and returns only after the whole run has ended,
            // including executables and the notice dialog. If StartUpdate is called on a worker
            // thread, messages raised during Execute reach deal off the UI thread, which is why
            // deal marshals them.
            updater.Execute();
            // Unregistering after Execute returns stops this manager from receiving any later
            // messages from this operation.
            updater.RemoveControl(this);
        }

        public void StopUpdate()
		{
            if (updater == null) return;
            // Only requests a stop. UpdateOperation checks the flag at the start of each row and
            // in its exception handler, then sends UpdateHaltMessage, whose handler restores the
            // buttons and the cursor.
            updater.StopFlag = true;			
            lstBoxInfo.Items.Add("正在停止，请稍等...");
            lstBoxInfo.SelectedIndex = lstBoxInfo.Items.Count-1;
            this.btnStop.Enabled = false;
				
            // DealUpdateHaltMessage sets the cursor back to Arrow.
            this.mainForm.Cursor = Cursors.WaitCursor;
		}


        /// <summary>
        /// Button state for an idle screen, where a new update can be started or the form can be
        /// left. It is used after a halt.
        /// </summary>
        private void Init()
        {
            this.btnStart.Enabled = true;
            this.btnStop.Enabled = false;
            this.btnComplete.Enabled = false;
            this.btnQuit.Enabled = true;
        }

        #region IHandleMessage 成员

        public void deal(int msgType, object param1, object param2)
        {
            //界面控件只能在创建它们的线程中操作，工作线程发来的消息转到该线程处理
            if (this.mainForm.InvokeRequired)
            {
                // Invoke blocks the sending thread until the handler has run on the UI thread. UI
                // changes therefore happen in message order, and the operation waits for each one,
                // including any message box.
                this.mainForm.Invoke(new MethodInvoker(delegate { this.deal(msgType, param1, param2); }));
                return;
            }
            // A code that matches no branch is ignored.
            if (msgType == UpdateDefinition.UpdateStartMessage)//开始操作
                DealUpdateStartMessage(param1,param2);
            else if (msgType == UpdateDefinition.UpdateSingleFileStartMessage)
                DealUpdateSingleFileStartMessage(param1,param2);//开始更新单个文件
            else if (msgType == UpdateDefinition.UpdateSingleFileFinishMessage)	//单个文件更新完毕					
                DealUpdateSingleFileFinishMessage(param1,param2);
            else if (msgType == UpdateDefinition.UpdateSingleFileFailMessage)
                DealUpdateSingleFileFailMessage(param1,param2);
            else if (msgType == UpdateDefinition.UpdateHaltMessage)
                DealUpdateHaltMessage(param1,param2);
            else if (msgType == UpdateDefinition.UpdateFinishMessage)// 更新文件操作结束后的一系列动作
                DealUpdateFinishMessage(param1,param2);
            else if (msgType == UpdateDefinition.UpdateDeleteFileMessage)// 删除文件
                DealUpdateDeleteFileMessage(param1,param2);
            else if (msgType == UpdateDefinition.UpdateExecuteFileMessage)
                DealUpdateExecuteFileMessage(param1,param2);
            else if (msgType == UpdateDefinition.UpdateShowNoticeMessage)				
                DealUpdateShowNoticeMessage(param1,param2);
            else if (msgType == UpdateDefinition.OrientationMessage)
                DealOrientationMessage(param1,param2);
            else if (msgType == UpdateDefinition.UpdateProgressMessage)
                DealUpdateProgressMessage(param1,param2);
            else if (msgType == UpdateDefinition.UpdateHasUpdatedMessage)
                DealUpdateHasUpdatedMessage(param1,param2);
            else if (msgType == UpdateDefinition.UpdateAddNoticeMessage)
                DealUpdateAddNoticeMessage(param1,param2);
            else if (msgType == UpdateDefinition.UpdateAddExecuteMessage)
                DealUpdateAddExecuteMessage(param1,param2);
            else if (msgType == UpdateDefinition.UpdateClearCacheMessage)
                DealUpdateClearCacheMessage(param1,param2);
            else if (msgType == UpdateDefinition.UpdateStartOtherApplicationFailMessage)
                DealUpdateStartOtherApplicationFailMessage(param1,param2);
        }

        #endregion



        /// <summary>
        /// 处理 开始更新文件
        /// </summary>
        /// <param name="param1"></param>
        /// <param name="param2"></param>
        private void DealUpdateStartMessage(object param1, object param2)
        {
            lstBoxInfo.Items.Add("更新操作正在启动，请稍等...");
            lstBoxInfo.SelectedIndex = lstBoxInfo.Items.Count - 1;
            progressBarForAll.Minimum = 0;
            // Maximum is the row count, so one Step per file would fill the bar.
            // DealUpdateProgressMessage instead sets Value from a fraction times Maximum: for
            // example 0.5 with 8 rows gives 4.
            progressBarForAll.Maximum = leftFileList.Rows.Count;
            progressBarForAll.Step = 1;
        }



        private void DealUpdateSingleFileStartMessage(object param1, object param2)
        {
            // param1 is the row index, used for both the list view item and the table row.
            int index = (int)param1;
            this.lsvUpdateFileList.Items[index].SubItems[0].Text = "正在更新...";
            // The file name is read from the table's "filename" column, not from the list view.
            lblProgressInfo.Text = "更新文件" + leftFileList.Rows[index]["filename"].ToString();
            lstBoxInfo.Items.Add("正在更新文件" + leftFileList.Rows[index]["filename"].ToString() + "...");
            lstBoxInfo.SelectedIndex = lstBoxInfo.Items.Count - 1;
        }

        private void DealUpdateSingleFileFinishMessage(object param1, object param2)
        {
            int index = (int)param1;
            // 对界面控件的操作
            lsvUpdateFileList.Items[index].SubItems[0].Text = "更新完毕！";
            lstBoxInfo.Items.Add("更新完毕！");
            lstBoxInfo.Items.Add("");
            lstBoxInfo.SelectedIndex = lstBoxInfo.Items.Count - 1;
            lblProgressInfo.Text = "更新完毕！";
            // Delete marks an unchanged row as Deleted. UpdateOperation skips rows in that state
            // and reports them as already updated.
            leftFileList.Rows[index].Delete();
        }



        private void DealUpdateSingleFileFailMessage(object param1, object param2)
        {
            int index = (int)param1;
            // param2 carries the exception message sent by the operation.
            string message = (string)param2;

            lsvUpdateFileList.Items[index].SubItems[0].Text = "更新失败！！";
            lstBoxInfo.Items.Add("文件更新失败！");
            lstBoxInfo.SelectedIndex = lstBoxInfo.Items.Count - 1;
            lblProgressInfo.Text = "更新文件失败！";
            btnComplete.Enabled = false;
            btnStop.Enabled = false;
            // Start and Quit are enabled again so the user can retry or leave after a failure.
            // Complete stays off.
            btnStart.Enabled = true;
            btnQuit.Enabled = true;
            string msg = "更新文件抛出异常！";
            msg += "\n错误信息为:" + message;
            // The box is modal, and because deal was reached through Invoke, the sending thread
            // also waits until it is closed.
            MessageBox.Show(msg
                , "提示"
                , MessageBoxButtons.OK
                , MessageBoxIcon.Information
                );
        }

        private void DealUpdateHaltMessage(object param1, object param2)
        {
            // param1 is the index of the row at which the stop was noticed.
            int index = (int)param1;
            this.lsvUpdateFileList.Items[index].SubItems[0].Text = "取消更新！";
            lstBoxInfo.Items.Add("更新取消！");
            lstBoxInfo.SelectedIndex = lstBoxInfo.Items.Count - 1;
            lblProgressInfo.Text = "用户已经取消更新文件！";
            // Only the per-file bar is reset. The overall bar keeps its value.
            this.progressBar1.Value = 0;
            this.Init();
            this.mainForm.Cursor = Cursors.Arrow;
        }

        private void DealUpdateFinishMessage(object param1, object param2)
        {

            this.btnStart.Enabled = false;
            this.btnStop.Enabled = false;
            this.btnQuit.Enabled = false;
            // Complete becomes the only enabled button, so after a finished run the user cannot
            // start again from this screen.
            this.btnComplete.Enabled = true;

            // Shared flag that marks that an update has been applied.
            EUSOperationState.isUpdatedFlag = true;

            // The product name comes from the current system's entry in the shared config, and the
            // version from UpdateDefinition.newXML.
            string msg = "产品" + UpdateDefinition.config.SystemInfos[UpdateDefinition.config.CurrentSystemIndex].BaseInfo.Text + " 已经升级到版本" + UpdateDefinition.newXML.MajorSysVersion + "！";
            MessageBox.Show(msg, "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }


        private void DealUpdateDeleteFileMessage(object param1, object param2)
        {
            // The file has already been removed by the operation. Here the row is only marked as
            // done.
            int index = (int)param1;
            this.lsvUpdateFileList.Items[index].SubItems[0].Text = "删除完毕！";
            leftFileList.Rows[index].Delete();
        }



        private void DealUpdateExecuteFileMessage(object param1, object param2)
        {
            // Unlike most handlers, param1 is a file name string rather than an index. The
            // operation strips the version prefix before sending it.
            string fileName = (string)param1;
            lstBoxInfo.Items.Add("");
            lstBoxInfo.Items.Add("正在执行文件" + fileName + "，请稍等...");
            lstBoxInfo.SelectedIndex = lstBoxInfo.Items.Count - 1;
            lblProgressInfo.Text = "正在执行文件" + fileName + "，请稍等...";
        }

        private void DealUpdateShowNoticeMessage(object param1, object param2)
        {
            lstBoxInfo.Items.Add("");
            lstBoxInfo.Items.Add("开始显示通知，请查看...");
            lstBoxInfo.SelectedIndex = lstBoxInfo.Items.Count - 1;
            // Display only: the operation opens the notice dialog after sending this message.
            lblProgressInfo.Text = "正在显示通知，请查看...";
        }

        private void DealOrientationMessage(object param1, object param2)
        {
            // param1 is a row index. The view scrolls so the row about to be processed is visible,
            // including rows that get skipped.
            int number = (int)param1;
            this.lsvUpdateFileList.EnsureVisible(number);
        }

        private void DealUpdateProgressMessage(object param1, object param2)
        {
            // param1 is the fraction of the current file and param2 the fraction of the whole run,
            // both boxed decimals from 0 to 1. For example, 0.25 with Maximum 100 sets 25. A value
            // boxed as another numeric type would fail this unboxing cast, which is why senders
            // pass literals such as 1m.
            progressBar1.Value = (int)((decimal)param1 * progressBar1.Maximum);
            progressBarForAll.Value = (int)((decimal)param2 * progressBarForAll.Maximum);
        }

        private void DealUpdateHasUpdatedMessage(object param1, object param2)
        {
            // Used for rows that are already Deleted in the table, so only the view text changes
            // and the row is not deleted again.
            int index = (int)param1;
            this.lsvUpdateFileList.Items[index].SubItems[0].Text = "更新完毕！";
        }

        private void DealUpdateAddNoticeMessage(object param1, object param2)
        {
            int index = (int)param1;
            // The file has been copied and queued to be shown after the copy loop. Marking the row
            // Deleted lets a later run skip it.
            lsvUpdateFileList.Items[index].SubItems[0].Text = "已加入通知列表";
            lstBoxInfo.Items.Add("已加入通知列表");
            lstBoxInfo.SelectedIndex = lstBoxInfo.Items.Count - 1;
            leftFileList.Rows[index].Delete();
        }

        private void DealUpdateAddExecuteMessage(object param1, object param2)
        {
            int index = (int)param1;
            // The file has been copied and queued to run after the copy loop. The row is marked
            // done in the same way as notice rows.
            lsvUpdateFileList.Items[index].SubItems[0].Text = "已加入执行列表";
            lstBoxInfo.Items.Add("已加入执行列表");
            lstBoxInfo.SelectedIndex = lstBoxInfo.Items.Count - 1;
            leftFileList.Rows[index].Delete();
        }

        private void DealUpdateClearCacheMessage(object param1, object param2)
        {
            // Display only: the operation deletes the cache contents after sending this message.
            lblProgressInfo.Text = "清空缓冲区";
            lstBoxInfo.Items.Add("");
            lstBoxInfo.Items.Add("清空缓冲区");
            lstBoxInfo.SelectedIndex = lstBoxInfo.Items.Count - 1;
        }

        private void DealUpdateStartOtherApplicationFailMessage(object param1, object param2)
        {
            // param1 already holds the full error text, including the path, parameters and
            // exception message.
            MessageBox.Show(
                (string)param1, 
                "提示", 
                MessageBoxButtons.OK, 
                MessageBoxIcon.Information);
        }
    }
}
