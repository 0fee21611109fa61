/*
 * Drives the backup step of the update wizard on a Windows Forms screen. StartBackup gets a backup
 * Operation for the pending file table, registers this object as its message handler, runs it to
 * completion and then unregisters. While it runs, the operation reports each stage through deal,
 * which moves the call onto the form's thread and routes it to one handler per message type. Those
 * handlers write status into the list view, the info list box, the label and two progress bars,
 * and switch the wizard buttons on or off. StopBackup only raises the operation's stop flag, and
 * the operation answers with a halt message at its next check.
 */
using System.Windows.Forms;
using System.Data;

using Renlera.QP.Update.UpdateCommon;
using Renlera.QP.Update.UpdateTransfer;

namespace Renlera.QP.Update.EUSOperation
{
    public class BackupFilesManager:IHandleMessage
    {
        /// <summary>
        /// Items are addressed by the same index as rows of leftFileList, so the list view must
        /// hold one item per table row, in the same order.
        /// </summary>
        ListView lsvBackupList;
        /// <summary>
        /// Table of files still to back up; a row is deleted once its backup finishes, and a later
        /// backup run skips rows already in the Deleted state.
        /// </summary>
        DataTable leftFileList;
        Button btnStop;
        Button btnNext;
        Button btnFront;
        Button btnStart;
        ListBox lstBoxInfo;
        ProgressBar progressBar1;
        Label lblProgressBarInfo;
        Button btnQuit;
        ProgressBar progressBarForAll;

        private Operation backuper = null;
        Form mainForm;
        public BackupFilesManager(Form mainForm,ListView listview, DataTable fileList ,Button stop , Button start ,Button quit ,Button next, Button front,Label lblProgressBarInfo, ProgressBar progressBar1 , ListBox lstBoxInfo , ProgressBar progressBarForAll)
        {
            this.mainForm = mainForm;
            lsvBackupList = listview;
            leftFileList   = fileList;

            btnStop  = stop;
            btnNext  = next;
            btnFront = front;
            btnStart = start;
            this.lstBoxInfo      = lstBoxInfo;
            this.progressBar1     = progressBar1;
            this.lblProgressBarInfo = lblProgressBarInfo;
            btnQuit          = quit;
            this.progressBarForAll = progressBarForAll;
        }

        /// <summary>
        /// Puts the buttons back to their state before a run, with only Start and Quit enabled;
        /// used after a failed or halted backup so the user can start again or leave.
        /// </summary>
        private void Init()
        {
            btnFront.Enabled  = false;
            btnNext.Enabled   = false;
            btnStop.Enabled   = false;
            btnStart.Enabled  = true;
            btnQuit.Enabled   = true;
        }

        /// <summary>
        /// 点击"执行"按钮时，开始备份
        /// </summary>
        public void StartBackup()
        {
            // Execute runs synchronously on the calling thread, and RemoveControl runs only after
            // it returns, so every message of the run reaches this handler.
            backuper = SimplyFactory.GetBackupOperationObject(UpdateCommon.UpdateDefinition.config,leftFileList);
            backuper.AddControl(this);
            backuper.Execute();
            backuper.RemoveControl(this);
        }

        public void StopBackup()
        {
            // Before the first StartBackup there is no operation to stop, so the request is
            // ignored.
            if(backuper==null)return;
            backuper.StopFlag = true;
            lstBoxInfo.Items.Add("正在停止，请稍等...");
            lstBoxInfo.SelectedIndex = lstBoxInfo.Items.Count-1;
            // Stop is disabled so the request cannot be repeated, and the wait cursor stays until
            // DealBackupHaltMessage restores the arrow.
            btnStop.Enabled = false;
            mainForm.Cursor = Cursors.WaitCursor;
        }

        public void deal(int msgType, object param1, object param2)
        {
            //界面控件只能在创建它们的线程中操作，工作线程发来的消息转到该线程处理
            if (this.mainForm.InvokeRequired)
            {
                // Invoke blocks the sending thread until the UI thread has handled the message, so
                // updates are applied in the order they were sent.
                this.mainForm.Invoke(new MethodInvoker(delegate { this.deal(msgType, param1, param2); }));
                return;
            }
            if(msgType == UpdateDefinition.BackupStartMessage)
                DealBackupStartMessage(param1, param2);
            else if(msgType == UpdateDefinition.BackupSingleFileStartMessage)
                DealBackupSingleFileStartMessage(param1, param2);
            else if(msgType == UpdateDefinition.BackupSingleFileFinishMessage)
                DealBackupSingleFileFinishMessage(param1, param2);
            else if(msgType == UpdateDefinition.BackupSingleFileFailMessage)
                DealBackupSingleFileFailMessage(param1, param2);
            else if(msgType == UpdateDefinition.BackupHaltMessage)
                DealBackupHaltMessage(param1, param2);
            else if(msgType == UpdateDefinition.BackupFinishMessage)
                DealBackupFinishMessage(param1, param2);
            else if(msgType == UpdateDefinition.BackupCreateDirectoryErrorMessage)
                DealBackupCreateDirectoryErrorMessage(param1,param2);
            else if(msgType == UpdateDefinition.OrientationMessage)
                DealOrientationMessage(param1,param2);
            else if(msgType == UpdateDefinition.BackupProgressMessage)
                DealBackupProgressMessage(param1,param2);
        }

        private void DealBackupStartMessage(object param1, object param2)
        {
            lstBoxInfo.Items.Add("备份操作正在启动，请稍等...");
            lstBoxInfo.SelectedIndex = lstBoxInfo.Items.Count-1;
            progressBarForAll.Minimum = 0;
            // The overall bar counts files: its maximum is the row count, and
            // DealBackupProgressMessage scales the overall fraction back to a file index.
            progressBarForAll.Maximum = leftFileList.Rows.Count ;
            progressBarForAll.Step    = 1;
        }

        private void DealBackupSingleFileStartMessage(object param1, object param2)
        {
            int i = (int)param1;
            lblProgressBarInfo.Text = "正在备份...";
            lsvBackupList.Items[i].SubItems[0].Text = "正在备份...";
            lstBoxInfo.Items.Add("正在备份...");
            lstBoxInfo.SelectedIndex = lstBoxInfo.Items.Count-1;
        }

        public void DealBackupSingleFileFinishMessage(object param1, object param2)
        {
            int i = (int)param1;
            lsvBackupList.Items[i].SubItems[0].Text = "备份完毕！";
            lblProgressBarInfo.Text = "备份完毕！";
            lstBoxInfo.Items.Add("备份完毕！");
            lstBoxInfo.SelectedIndex = lstBoxInfo.Items.Count-1;

            // Marking the row deleted lets a later run treat this file as already backed up.
            leftFileList.Rows[i].Delete();
        }

        private void DealBackupSingleFileFailMessage(object param1, object param2)
        {
            int i = (int)param1;
            lsvBackupList.Items[i].SubItems[0].Text = "备份失败！！";
            lstBoxInfo.Items.Add("文件备份失败！！");
            lstBoxInfo.SelectedIndex = lstBoxInfo.Items.Count-1;
            lblProgressBarInfo.Text = "文件备份失败！！";

            string msg = (string)param2;
            string Message = "备份文件失败。";
            Message       = Message + "\n具体异常信息为：" + msg;
            MessageBox.Show(Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);

            // The operation stops after a failed file, so the buttons are reset for another
            // attempt.
            this.Init();
        }

        private void DealBackupHaltMessage(object param1, object param2)
        {
            int i = (int)param1;
            lsvBackupList.Items[i].SubItems[0].Text = "取消备份！";
            lstBoxInfo.Items.Add("备份取消！");
            lstBoxInfo.SelectedIndex = lstBoxInfo.Items.Count-1;
            lblProgressBarInfo.Text = "用户已经取消备份文件！";

            // Only the per-file bar is cleared; the overall bar keeps showing how far the run got.
            this.progressBar1.Value = 0;

            this.Init();
            mainForm.Cursor = Cursors.Arrow;
        }

        public void DealBackupFinishMessage(object param1, object param2)
        {
            lstBoxInfo.Items.Add("");
            lstBoxInfo.Items.Add("点击[下一步]，进行实际更新文件操作...");
            lstBoxInfo.SelectedIndex = lstBoxInfo.Items.Count-1;

            btnFront.Enabled  = false;
            btnNext.Enabled   = true;
            btnQuit.Enabled   = true;
            btnStart.Enabled  = false;
            btnStop.Enabled   = false;

            // Set only here, after the operation has gone through every row without failing or
            // halting.
            EUSOperationState.isBackupedFlag = true;
        }

        public void DealBackupCreateDirectoryErrorMessage(object param1, object param2)
        {
            lstBoxInfo.Items.Add("创建备份目录失败!");
            lblProgressBarInfo.Text = "创建备份目录失败!";
            lstBoxInfo.SelectedIndex = lstBoxInfo.Items.Count-1;
            // param1 carries the exception text from the failed creation of the backup folder.
            MessageBox.Show((string)param1,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
        }

        public void DealOrientationMessage(object param1, object param2)
        {
            int i = (int)param1;
            // param1 is the row index the operation is about to process; it is scrolled into view
            // before that row's status changes.
            this.lsvBackupList.EnsureVisible(i);
        }

        public void DealBackupProgressMessage(object param1, object param2)
        {
            // Both parameters are boxed decimals between 0 and 1, scaled by each bar's maximum:
            // with a per-file Maximum of 100, 0.15M gives 15, and with 10 rows an overall 0.3M
            // gives 3.
            progressBar1.Value = (int)((decimal)param1 * progressBar1.Maximum);
            progressBarForAll.Value = (int)((decimal)param2 * progressBarForAll.Maximum);
        }
    }
}
