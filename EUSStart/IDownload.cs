/*
 * Download in two steps: build the file list, then fetch each listed file.
 */
using System.Data;

namespace EUSStart
{
	public interface IDownload
	{
		DataTable GetDownLoadFileList();
		void GetFileContent(DataTable list);
	}
}
