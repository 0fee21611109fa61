namespace Renlera.QP.Update.CheckVersion
{
	/// <summary>
	/// 取得版本检查对象的工厂类
	/// </summary>
	public class VersionFactory
	{
		private VersionFactory()
		{
		}

		/// <summary>
		/// 取得当前产品的版本检查对象
		/// </summary>
		/// <param name="productInstallPath">产品安装路径，为null时取当前产品配置中的安装路径</param>
		/// <returns>IVersion对象</returns>
		public static IVersion NewInstance(string productInstallPath)
		{
			return new ProductVersion(productInstallPath);
		}
	}
}
