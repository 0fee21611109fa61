namespace Renlera.QP.Update.EUSOperation
{
	/// <summary>
	/// CheckVersionContinue中处理版本比较结果消息的部分
	/// </summary>
	public partial class CheckVersionContinue
	{
		/// <summary>
		/// 处理CheckDownloadAllMessage消息
		/// </summary>
		/// <param name="param1">参数1</param>
		/// <param name="param2">参数2</param>
		private void DealCheckDownloadAllMessage(object param1,object param2)
		{
			this.lstBoxInfo.Items.Add("本机版本与服务器端版本一致");
			this.lstBoxInfo.SelectedIndex=this.lstBoxInfo.Items.Count-1;
		}

		/// <summary>
		/// 处理CheckDownloadNotAllMessage消息
		/// </summary>
		/// <param name="param1">参数1</param>
		/// <param name="param2">参数2</param>
		private void DealCheckDownloadNotAllMessage(object param1,object param2)
		{
			this.lstBoxInfo.Items.Add("本机版本与服务器端版本不一致，需要下载");
			this.lstBoxInfo.SelectedIndex=this.lstBoxInfo.Items.Count-1;
		}

		/// <summary>
		/// 处理CheckNeedDownloadMessage消息
		/// </summary>
		/// <param name="param1">参数1</param>
		/// <param name="param2">参数2</param>
		private void DealCheckNeedDownloadMessage(object param1,object param2)
		{
			this.lstBoxInfo.Items.Add("某些组件需要下载");
			this.lstBoxInfo.SelectedIndex=this.lstBoxInfo.Items.Count-1;
		}
	}
}
