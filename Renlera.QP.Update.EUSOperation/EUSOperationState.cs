/*
 * Process-wide static flags recording which update steps have run; DownLoadFilesManager sets
 * isDownloadFlag when all downloads finish.
 */
namespace Renlera.QP.Update.EUSOperation
{
	/// <summary>
	/// 记录更新各步骤是否进行过的状态
	/// </summary>
	public class EUSOperationState
	{		
		public static bool isSettingFlag=false;	//设置的状态是否进行过
		public static bool isChoosedFlag=false;
		public static bool isCheckedFlag=false;	//检查的状态是否进行过
		public static bool isDownloadFlag=false;//下载的状态是否进行过
		public static bool isBackupedFlag=false;//备份的状态是否进行过
		public static bool isUpdatedFlag=false;	//更新的状态是否进行过
	}
}
