namespace Renlera.QP.Update.CheckVersion
{
	/// <summary>
	/// 检查产品版本的接口
	/// </summary>
	public interface IVersion
	{
		/// <summary>
		/// 判断产品是否需要更新
		/// </summary>
		/// <returns>需要更新返回true</returns>
		bool IsNeedUpdate();
	}
}
