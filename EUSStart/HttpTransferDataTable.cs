/*
 * Fetches or receives an HTTP body whose bytes are a DataTable written as XML with its schema, and
 * rebuilds the table from it. DownloadDataTable is the client side: it posts a request through
 * HttpWebUtils.GetRequestFromHttp and decodes the reply. GetDataTableFromRequest is the
 * server-side mirror: it reads the incoming request body through HttpWebUtils.ReadStream. Both
 * pass the bytes to DeserializeDataTable, which creates the MemoryStream and hands it back by ref
 * so that the caller's finally block can close it. Both return 0 on success or a QPErrorDefinition
 * code, and leave the message in ErrString.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Web;
using System.Data;

namespace EUSStart
{
	/// <summary>
	/// 通过Http方式传送DataTable数据
	/// </summary>
	public class HttpTransferDataTable
	{
		/// <param name="strURL">需要连接的对象URL、esp文件</param>
		/// <param name="strRequest">反馈的String、Asp文件</param>
		/// <param name="dataTable">反馈的DataTable</param>
		/// <param name="ErrString">错误信息</param>
		public static int DownloadDataTable(string strURL,string strRequest,out DataTable dataTable,ref string ErrString) 
		{
			int iSuccess = 0;
			
			MemoryStream memoryStream = null;
			byte[] byteStream = null;
			dataTable = null;
			try
			{
				iSuccess = HttpWebUtils.GetRequestFromHttp(strURL,strRequest,out byteStream,ref ErrString);
				// A nonzero code, or a reply with no bytes, returns at once with dataTable still
				// null; an empty body therefore returns 0 with no table.
				if(iSuccess != 0  || byteStream == null || byteStream.Length == 0) 
				{
					return iSuccess;
				}
			
				// Only the parse failures that DeserializeDataTable catches come back as false and
				// become FormatException.Exception; anything else it throws reaches the general
				// catch below.
				if(!DeserializeDataTable(byteStream,ref memoryStream,out dataTable,ref ErrString))
					iSuccess = QPErrorDefinition.FormatException.Exception;
			}
			catch( Exception e) 
			{
				ErrString = e.ToString();
				ErrString = e.Message;
				iSuccess = QPErrorDefinition.GeneralException.Exception;
			}
			finally
			{
				if(memoryStream != null)
					memoryStream.Close();
			}
			return iSuccess;
		}

		/// <summary>
		/// The caller owns memoryStream and closes it. It is assigned before ReadXml can throw, so
		/// the caller sees it even when parsing fails. strError is appended to, not replaced, so
		/// text set earlier by the caller is kept.
		/// </summary>
		private static bool DeserializeDataTable(byte[] byteStream,ref MemoryStream memoryStream,out DataTable dataTable,ref string strError)
		{
			//Stream Read
			memoryStream = new MemoryStream();
			memoryStream.Write(byteStream,0,byteStream.Length);
				
			// Rewinds after the write; otherwise ReadXml would start at the end of the stream and
			// find nothing.
			memoryStream.Seek(0,SeekOrigin.Begin);
			dataTable = null;
			try
			{
				//服务器端以XML(含架构)形式发送DataTable
				DataTable table = new DataTable();
				table.ReadXml(memoryStream);
				// dataTable is set only after a full read, so a failed parse leaves the out value
				// null.
				dataTable = table;
			}
			catch(ArgumentNullException exp)
			{
				strError += exp.Message;
				return false;
			}
			catch(System.Xml.XmlException exp)
			{
				strError += exp.Message;
				return false;
			}
			catch(System.Runtime.Serialization.SerializationException exp)
			{
				strError += exp.Message;
				return false;
			}
			return true;
		}

		
		/// <summary>
		/// 将传送过来的DataTable数据反序列化 被调用的服务器端
		/// </summary>
		/// <param name="Request">获得的请求对象</param>
		/// <param name="dataTable">获得的DataTable</param>
		/// <param name="ErrString">错误信息</param>
		public static int GetDataTableFromRequest(HttpRequest Request,out DataTable dataTable,ref string ErrString) 
		{
			int iSuccess = 0;
			MemoryStream memoryStream = null;
			dataTable = null;
			
			// The request input stream is closed in the finally block on every path, including the
			// early return after a short read.
			Stream stream = Request.InputStream;
			try
			{
				byte[] byteRequest = null;

				// ReadStream returns a nonzero code when ContentLength is zero or negative, or
				// when the body ends before ContentLength bytes.
				iSuccess = HttpWebUtils.ReadStream(stream,Request.ContentLength,ref byteRequest);
				if(iSuccess != 0) 
				{
					return iSuccess;
				}

				if(!DeserializeDataTable(byteRequest,ref memoryStream,out dataTable,ref ErrString))
					iSuccess = QPErrorDefinition.FormatException.Exception;
			}
			catch(Exception e) 
			{ 
				ErrString = e.ToString();
				iSuccess = QPErrorDefinition.GeneralException.Exception;
			}
			finally
			{
				if(stream != null)
					stream.Close();
				if(memoryStream != null)
					memoryStream.Close();
			}
			return iSuccess;
		}
	}
}
