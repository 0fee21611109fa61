/*
 * Builds a page address from a host and relative path, downloads a DataTable from it, and turns
 * the outcome into an integer code plus message. Zero means success; the server's own status sits
 * in the first column of the last row.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Data;
using Renlera.QP.Update.UpdateCommon;

namespace Renlera.QP.Update.UpdateTransfer
{
	/// <summary>
	/// Summary description for LoadInitializeInfo.
	/// </summary>
	public class LoadInitializeInfo
	{

		///<summary>
		///走一个指定的url,并获取相关信息
		///</summary>
		///<param name="renleraQPHost">eport的主机网址</param>
		///<param name="url">请求页面网址，不包括/</param>
		///<param name="strRequest">?Request</param>
		///<param name="dataTable">返回的datatable信息</param>
		///<param name="errString">返回的错误信息</param>
		///<returns>错误代码</returns>
		public static int QueryByForm(string renleraQPHost, string url, string strRequest,
			out DataTable dataTable, ref string errString)
		{
			dataTable = null;
			string htmlSource = string.Empty;
			string loginWeb = renleraQPHost;
			if (renleraQPHost.EndsWith("/"))
				loginWeb += url;
			else
				loginWeb += "/" + url;
			int iSuccess = HttpTransferDataTable.DownloadDataTable(loginWeb, strRequest, out dataTable, ref errString);
			if (iSuccess != 0)
			{
				// The download's detailed message is logged before being replaced with a fixed one
				// for the caller.
				Logger.Error(errString);
				errString = "无法从服务器端读取数据，请检查Web地址是否配置正确！";
				return iSuccess;
			}

			//情况1
			if(dataTable == null || dataTable.Rows.Count == 0)
			{
				errString = "服务器端错误，传回数据格式不对";
	
				return QPErrorDefinition.GeneralException.IllegalResult;
			}
			//情况2
			string lastValue = dataTable.Rows[dataTable.Rows.Count - 1][0] as string;
            // A nonzero status is returned as the code, so "5" returns 5; text that int.Parse
            // cannot read throws instead.
            if (int.Parse(lastValue) != 0)
            {
                 errString = "服务器端错误，请稍候再试";
                 return int.Parse(lastValue);
            }
			return 0;
		}
	}
}
