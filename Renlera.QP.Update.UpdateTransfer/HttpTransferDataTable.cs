/*
 * Moves a DataTable over HTTP as XML with its schema written inline. On the client,
 * DownloadDataTable posts through HttpWebUtils.GetRequestFromHttp and rebuilds the reply with
 * DeserializeDataTable. On the server, GetDataTableFromRequest rebuilds a posted body, and
 * SendDataTable writes one out with SerializeDataTable and HttpWebUtils.SendResponseToClient. The
 * public methods return 0 on success or a QPErrorDefinition code, with the message in ErrString.
 * The private helpers create the MemoryStream and hand it back by ref, and the public caller
 * closes it in its finally.
 */
using System;
using System.Data;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.Web;
using System.Xml;

namespace Renlera.QP.Update.UpdateTransfer
{
	/// <summary />
	public class HttpTransferDataTable
	{
		/// <summary />
		public HttpTransferDataTable()
		{
		}
		#region 用于从服务器端下载数据包并序列化为DataTable
		/// <summary>
		/// 下载数据并序列化为DataTable
		/// </summary>
		/// <param name="strURL">服务器网址</param>
		/// <param name="strRequest">请求数据</param>
		/// <param name="dataTable">返回表格</param>
		/// <param name="ErrString">错误信息</param>
		/// <returns></returns>
		public static int DownloadDataTable(string strURL, string strRequest, out DataTable dataTable, ref string ErrString)
		{
			int iSuccess = 0;
			MemoryStream memoryStream = null;
			byte[] byteStream = null;
			dataTable = null;
			try
			{
				//发送，接收数据
				iSuccess = HttpWebUtils.GetRequestFromHttp(strURL, strRequest, out byteStream, ref ErrString);
				// A non-zero code returns early, and so does a missing or empty body. An empty
				// body returns 0 with dataTable still null, so callers must check the table as
				// well as the code.
				if (iSuccess != 0 || byteStream == null || byteStream.Length == 0)
					return iSuccess;
				//反序列化为DataTable
				if (!DeserializeDataTable(byteStream, ref memoryStream, out dataTable, ref ErrString))
					iSuccess = Renlera.QP.Update.UpdateCommon.QPErrorDefinition.FormatException.Exception;
			}
			catch(Exception Ex)
			{
				ErrString = Ex.ToString();
				//没有网络
				ErrString = Ex.Message;
				iSuccess = Renlera.QP.Update.UpdateCommon.QPErrorDefinition.GeneralException.Exception;
			}
			finally
			{
				if (memoryStream != null)
					memoryStream.Close();
			}
			return iSuccess;
		}
		/// <summary>
		/// 把数组反序列化为DataTable
		/// </summary>
		/// <param name="byteStream">byteStream</param>
		/// <param name="memoryStream">MemoryStream</param>
		/// <param name="dataTable">DataTable</param>
		/// <param name="errStr">错误信息</param>
		/// <returns></returns>
		private static bool DeserializeDataTable(byte[] byteStream, ref MemoryStream memoryStream, out DataTable dataTable, ref string errStr)
		{
			// The stream is given to the caller before anything can throw, so the caller's finally
			// closes it even when ReadXml fails with an exception not caught below.
			memoryStream = new MemoryStream();
			memoryStream.Write(byteStream, 0, byteStream.Length);
			// The stream is rewound because Write leaves the position at the end and ReadXml reads
			// from the current position.
			memoryStream.Seek(0, SeekOrigin.Begin); 
			dataTable = null;
			try
			{
				DataTable table = new DataTable();
				// An empty DataTable has no columns, so this depends on the schema that
				// SerializeDataTable writes ahead of the rows.
				table.ReadXml(memoryStream);
				// The result is assigned only after a full read, so a failed parse leaves
				// dataTable null.
				dataTable = table;
			}
			catch (ArgumentNullException e)
			{
				errStr = e.Message;
				return false;
			}
			catch (XmlException e)
			{
				errStr = e.Message;
				return false;
			}
			catch (SerializationException e)
			{
				errStr = e.Message;
				return false;
			}
			return true;
		}
		#endregion

		#region 用于从发送端收到满足二进程格式的数据包，反序列化为DataTable

		/// <summary>
		/// //得到从页面Post过来的流数据并反序列化为DataTable
		/// </summary>
		/// <param name="Request"></param>
		/// <param name="dataTable"></param>
		/// <param name="ErrString"></param>
		/// <returns></returns>
		public static int GetDataTableFromRequest(HttpRequest Request, out DataTable dataTable, ref string ErrString)
		{
			int iSuccess = 0;
			MemoryStream memoryStream = null;
			dataTable = null;
			Stream streamMessage = Request.InputStream;

			try
			{
				byte[] byteStream = null;
				// A non-zero code means the body of Request.ContentLength bytes could not be read
				// in full.
				iSuccess = HttpWebUtils.ReadStream(streamMessage, Request.ContentLength, ref byteStream);
				if (iSuccess != 0)
					return iSuccess;
				if (!DeserializeDataTable(byteStream, ref memoryStream, out dataTable, ref ErrString))
					iSuccess = Renlera.QP.Update.UpdateCommon.QPErrorDefinition.FormatException.Exception;
			}
			catch(System.Exception Ex)
			{
				ErrString = Ex.ToString();
				iSuccess = Renlera.QP.Update.UpdateCommon.QPErrorDefinition.GeneralException.Exception;
			}
			finally
			{
				// The request input stream is closed on every path, including success.
				if (streamMessage != null)
					streamMessage.Close();

				if (memoryStream != null)
					memoryStream.Close();
			}
			return iSuccess;
		}
		#endregion

		#region 用于把数据包序列化为二进制格式，并发送数据到客户端
		/// <summary>
		/// 把数据序列化为流格式并发送
		/// </summary>
		/// <param name="dataTable"></param>
		/// <param name="Response"></param>
		/// <param name="ErrString"></param>
		/// <returns></returns>
		public static int SendDataTable(DataTable dataTable, HttpResponse Response, ref string ErrString)
		{
			int iSuccess = 0;
			MemoryStream memoryStream = null;
			byte[] byteResult = null;
			try
			{
				// The result of SerializeDataTable is not checked because it always returns true;
				// its failures arrive as exceptions caught below.
				SerializeDataTable(dataTable, ref memoryStream, out byteResult);
				iSuccess = HttpWebUtils.SendResponseToClient(byteResult, ref Response, ref ErrString);
			}
			catch(System.Exception Ex)
			{
				ErrString = Ex.ToString();
				iSuccess = Renlera.QP.Update.UpdateCommon.QPErrorDefinition.GeneralException.Exception;
			}
			finally
			{
				if (memoryStream != null)
					memoryStream.Close();
			}
			return iSuccess;
		}
		/// <summary>
		/// 把DataTable序列化为数组
		/// </summary>
		/// <param name="dataTable">DataTable</param>
		/// <param name="memoryStream">MemoryStream</param>
		/// <param name="byteResult">数组</param>
		/// <returns></returns>
		private static bool SerializeDataTable(DataTable dataTable, ref MemoryStream memoryStream, out byte[] byteResult)
		{
			// The XML form needs a table name.
			DataTable table = dataTable;
			// WriteXml needs a table name. An unnamed table is copied and the copy is named
			// "DataTable", so the caller's table is not renamed.
			if (table.TableName == null || table.TableName.Length == 0)
			{
				table = dataTable.Copy();
				table.TableName = "DataTable";
			}

			// Create a new memory stream and serialize the object into it.
			memoryStream = new MemoryStream();
			// WriteSchema puts the column definitions ahead of the rows, which is what lets the
			// receiving ReadXml rebuild the table.
			table.WriteXml(memoryStream, XmlWriteMode.WriteSchema);

			// Get a byte array from memoryStream.
			byteResult = memoryStream.ToArray();
			return true;
		}

		#endregion
	}
}
