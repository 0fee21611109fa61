/*
 * Static factories that return the concrete XML config, web download and local file-update objects
 * behind their interfaces.
 */
namespace EUSStart
{
	public class WorkEnvFactory
	{
		public WorkEnvFactory()
		{
		}

		public static IConfig NewXmlConfigInstance()
		{
			return new xmlConfig();
		}


		public static IDownload NewWebDownLoadInstance(ConfigInfo info)
		{
			return new WebDownLoad(info);
		}

		public static IFileUpdateTransaction NewLocalFileUpdateInstance()
		{
			return new LocalFileUpdate();
		}
	}
}
