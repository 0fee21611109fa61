/*
 * Loads and saves ConfigInfo; xmlConfig implements it over XML files.
 */
namespace EUSStart
{
	public interface IConfig
	{
		void UpdateConfig(ConfigInfo info);
		ConfigInfo GetConfigInfo();
	}
}
