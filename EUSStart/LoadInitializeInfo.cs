/*
 * Joins a host and a page into one URL and passes it with the request to
 * HttpTransferDataTable.DownloadDataTable. QueryByForm then returns the download's own code, -4002
 * for a missing or empty table, or the server's code from the first column of the last row, and
 * sets errString to a fixed message whenever the result is not 0.
 */
using System;
using System.Web;
using System.Data;
namespace EUSStart
{
	/// <summary>
	/// 下载系统基本信息 负责Http请求过程
	/// 从服务器端下载代码在整个代码组织结构中处于什么位置 
	/// ___________________________________	        
	///   ______   ___________     ______
	///  |  UI  |  |  Business |   |data  |
	///   ------   -----------      ------
	/// </summary>
	public class LoadInitializeInfo
	{
		/// <summary>
		/// 检索数据：把参数传送到服务器端页面执行，并取回结果DataTable
		/// </summary>
		public static int QueryByForm(string renleraQPHost,string url,string strRequest,out DataTable dataTable,ref string errString) 
		{
			dataTable = null;
			string strResponse = string.Empty;

			string fullURL = renleraQPHost;
			if(renleraQPHost.EndsWith("/"))
				fullURL += url;
			else
				fullURL = fullURL + "/" + url;

			int iSuccess = HttpTransferDataTable.DownloadDataTable(fullURL,strRequest,out dataTable,ref errString);
			if(iSuccess != 0) 
			{
				errString = "无法从服务器端读取数据，请检查Web地址是否配置正确！";
				return iSuccess;
			}
			//按惯例 如果程序可以正常返回，首先要返回一个数据集 返回处理结果集 即成功或者是错误
			if(dataTable == null || dataTable.Rows.Count == 0) 
			{
				errString = "服务器端错误，传回数据格式不对";
				return QPErrorDefinition.GeneralException.IllegalResult;
			}

			string strResult = dataTable.Rows[dataTable.Rows.Count-1][0] as string;//只取一列的值 　　
			int  iResult = int.Parse(strResult);

			if(iResult != 0) 
			{
				errString = "服务器端错误，请稍候再试";
				return iResult;
			}
			return 0;
		}
	}
}
