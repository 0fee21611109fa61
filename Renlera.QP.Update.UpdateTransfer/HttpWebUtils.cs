/*
 * Posts form data over HTTP and sends byte replies back to HTTP clients for the update transfer.
 * On the client side, GetRequestFromASPNet and GetRequestFromHttp encode a request string and pass
 * it to GetRequestFromHttpBasic. That method POSTs the bytes and reads the whole body into an
 * array sized from the reply's Content-Length. It turns every failure into an error code plus
 * ErrString instead of throwing. On the server side, the SendResponseToClient overloads and
 * SendResponseByHttp write a string, byte array or file to an ASP.NET HttpResponse as octet-stream
 * with an explicit Content-Length, which is what the client side sizes its buffer from. A return
 * of 0 means success everywhere, except SendResponseByHttp, which returns true or throws.
 */
using System;
using System.IO;
using System.Web;
using System.Net;
using System.Text;

using Renlera.QP.Update.UpdateCommon;

namespace Renlera.QP.Update.UpdateTransfer
{
	#region 实现Http机制
	/// <summary>
	/// 基本的Http工具类
	/// </summary>
	public class HttpWebUtils
	{
		/// <summary />
		public HttpWebUtils()
		{
		}

		#region 已经废弃的与aspx页面进行交互的方法
		/// <summary>
		/// 给远程aspx页面发送一个表单,并从远程页面中获取字符串
		/// 不支持中文
		/// </summary>
		/// <param name="strURL">远程页面地址</param>
		/// <param name="strRequest">Form格式</param>
		/// <param name="strResponse">接收端页面返回的字符串</param>
		/// <param name="ErrString">错误信息</param>
		/// <returns></returns>
		public static int GetRequestFromASPNet(string strURL, string strRequest,
											   ref string strResponse,ref string ErrString)
		{
			byte[] byteResponse=null;
			strResponse="";
			int iSuccess =0;
			iSuccess = GetRequestFromHttp(strURL,strRequest,out byteResponse,ref ErrString);
			// Any nonzero code, or a missing buffer, is returned as is, with strResponse left as
			// the empty string set above.
			if (iSuccess != 0 || byteResponse == null)
				return iSuccess;
			// The reply is decoded as UTF-16, the same Encoding.Unicode that the string overload
			// of SendResponseToClient uses to write it.
			string strRes = System.Text.Encoding.Unicode.GetString(byteResponse,0,byteResponse.Length);
			System.IO.StringReader reader = new System.IO.StringReader(strRes);
			string myInput;
			// Lines are joined with no separator, so line breaks are dropped: a reply of "a\r\nb"
			// comes back as "ab".
			while ((myInput = reader.ReadLine()) != null)
				strResponse=strResponse+myInput;
			reader.Close();
			return iSuccess;
		}

		#endregion
		/// <summary>
		/// 发送Http请求
		/// </summary>
		/// <param name="strURL">远程的web地址</param>
		/// <param name="strRequest">请求字符串</param>
		/// <param name="strResponse">返回的字符串数组</param>
		/// <param name="ErrString">错误信息</param>
		/// <returns>错误码</returns>
		public static int GetRequestFromHttp(string strURL, string strRequest, out byte[] strResponse,ref string ErrString)
		{
			// A null request becomes empty, so a POST with zero body bytes is still sent.
			if (strRequest == null) 
				strRequest = string.Empty;
			// The request string is encoded as gb2312 and sent as form-urlencoded data; the
			// encoding of the reply is left to the caller.
			Encoding specificEncoding=System.Text.Encoding.GetEncoding("gb2312");
			byte[] byteRequest = specificEncoding.GetBytes(strRequest);
			string contentType  = "application/x-www-form-urlencoded";
			int iSuccess = GetRequestFromHttpBasic(strURL,byteRequest,contentType,out strResponse, ref ErrString);
			return iSuccess;
		}

		/// <summary>
		/// 向指定的Web发送指定的数据包
		/// </summary>
		/// <param name="strURL">WEB地址</param>
		/// <param name="byteRequest">数据包</param>
		/// <param name="contentType">数据的类型，如utf8,会影响编码</param>
		/// <param name="strResponse">返回的数据</param>
		/// <param name="ErrString">错误码</param>
		/// <returns>错误码</returns>
		private static int GetRequestFromHttpBasic(string strURL, byte[] byteRequest, string contentType, out byte[] strResponse, ref string ErrString)
		{
			int iSuccess =0;
			//设置传送变量
			strResponse=null;
			Stream stmReq=null;
			Stream stmResp=null;
			// A null packet becomes an empty array, so ContentLength is 0 rather than the Length
			// access throwing.
			if (byteRequest == null)
				byteRequest = new byte[0];
			try
			{
				HttpWebRequest aspxRequest=(HttpWebRequest)WebRequest.Create(strURL);

				aspxRequest.ContentType = contentType;

				// With KeepAlive off, every call opens and closes its own connection.
				aspxRequest.KeepAlive=false;
				// Timeout is in milliseconds, so GetRequestStream and GetResponse each get one
				// minute.
				aspxRequest.Timeout = 60000;

				//			创建代理请求
				WebProxy proxy = null;
				// The proxy comes from the shared UpdateDefinition.config; an empty string leaves
				// the request's default proxy in place, and true bypasses the proxy for local
				// addresses.
				if (UpdateDefinition.config.EuscInfo.BaseInfo.ProxyServer != "")
				{
					proxy = new WebProxy(UpdateDefinition.config.EuscInfo.BaseInfo.ProxyServer, true);
					aspxRequest.Proxy = proxy;
				}

				// ContentLength has to be set before GetRequestStream and has to equal the number
				// of bytes written.
				long reqLen=byteRequest.Length;
				//based on MSDN:The HttpWebRequest object adds the content length header and the data stream is automatically closed.

				aspxRequest.ContentLength=reqLen;
				aspxRequest.Method="POST";
				stmReq=aspxRequest.GetRequestStream();
				stmReq.Write(byteRequest, 0, (int)reqLen);

				stmReq.Flush();
				stmReq.Close();
				// Clearing stmReq after closing it keeps the finally block from closing it a
				// second time.
				stmReq=null;
				//必须释放
				byteRequest = null;

				HttpWebResponse aspxResponse=(HttpWebResponse)aspxRequest.GetResponse();
				// GetResponse already throws for error statuses, so this catches other non-OK
				// replies such as 204; a WebException built from a message has Status
				// UnknownError, so such a reply ends up as ERROR_WEB_RECEIVE below.
				if (aspxResponse.StatusCode!=System.Net.HttpStatusCode.OK)
				{
					aspxResponse.Close();
					throw new WebException("statusCode is:"+aspxResponse.StatusCode);
				}
				stmResp=aspxResponse.GetResponseStream();
				// The buffer is sized from the Content-Length header, so the server must send one;
				// both SendResponseToClient overloads and SendResponseByHttp always do.
				reqLen=aspxResponse.ContentLength;
				strResponse = new byte[reqLen];
				//刚出来可能会异常一次
				HttpTransferFile.ReadDataFromResponseStreamBeforeTimeout(ref stmResp, ref strResponse, reqLen);
			}
			catch (System.Net.WebException Ex)
			{
				// Closing the error response frees its connection.
				if (Ex.Response != null)
					Ex.Response.Close();
				// Failures that happen after the request went out map to a receive error; any
				// other status, such as ConnectFailure when nothing listens on the port, maps to a
				// send error.
				if(Ex.Status == System.Net.WebExceptionStatus.KeepAliveFailure || 
					Ex.Status == System.Net.WebExceptionStatus.Pending || 
					Ex.Status == System.Net.WebExceptionStatus.Timeout ||
					Ex.Status == System.Net.WebExceptionStatus.ReceiveFailure ||
					Ex.Status == System.Net.WebExceptionStatus.ServerProtocolViolation||
					Ex.Status == System.Net.WebExceptionStatus.UnknownError)
					iSuccess = Renlera.QP.Update.UpdateCommon.QPErrorDefinition.WebException.ERROR_WEB_RECEIVE;
				else
					iSuccess = Renlera.QP.Update.UpdateCommon.QPErrorDefinition.WebException.ERROR_WEB_SEND;
				ErrString = Ex.Message;
			}
			catch (System.Exception Ex)
			{
				//大多数情况时这个异常,有时可能出来ErrString为null
				//这时候Ex.Message为空
				ErrString = Ex.Message;
				// Any other exception, including one from reading the body, is reported as a send
				// error.
				iSuccess = Renlera.QP.Update.UpdateCommon.QPErrorDefinition.WebException.ERROR_WEB_SEND;
			}
			finally
			{
				// Close errors are swallowed so cleanup never replaces the code already chosen.
				try
				{
					try
					{
						if (stmResp != null)
							stmResp.Close();
					}
					catch
					{
					}


					if (stmReq != null)
						stmReq.Close();
				}
				catch
				{
				}
			}
			return iSuccess;
		}

		#region 用于从发送端收到字符串，作为返回端返回数据用
		/// <summary>
		/// 发送Http响应
		/// </summary>
		/// <param name="resultString">返回的字符串</param>
		/// <param name="Response">HttpResponse</param>
		/// <param name="ErrString">错误信息</param>
		/// <returns>错误码</returns>
		public static int SendResponseToClient(string resultString, ref HttpResponse Response, ref string ErrString)
		{
			int iSuccess = 0;
			// ClearContent drops anything the page already buffered, so the body holds only these
			// bytes.
			Response.ClearContent();

			if(resultString == null)
				resultString = string.Empty;
			
			Response.AddHeader("Content-Encoding", "gb2312");
			Response.ContentType="application/octet-stream";

			// Encoding.Unicode gives two bytes per character: "ab" becomes 4 bytes and
			// Content-Length 4.
			byte[] sendByte = System.Text.Encoding.Unicode.GetBytes(resultString);
			Response.AddHeader("Content-Length",""+sendByte.Length);
			Response.BufferOutput = true;
			Stream output = null;

			try
			{
				output = Response.OutputStream;
				output.Write(sendByte, 0, sendByte.Length);
				output.Flush();
			}
			catch (System.Exception Ex)
			{
				ErrString = "SendResponseToClient" + Ex.ToString();
				// The full exception text, prefixed with the method name, goes to ErrString.
				iSuccess = QPErrorDefinition.GeneralException.Exception;
			}
			finally
			{
				// The output stream is closed whether or not the write failed, which ends the
				// response.
				if (output != null)
					output.Close();
			}
			return iSuccess;
		}
		/// <summary>
		/// 发送Http响应
		/// </summary>
		/// <param name="byteString">返回的数据包</param>
		/// <param name="Response">HttpResponse</param>
		/// <param name="ErrString">错误信息</param>
		/// <returns>错误码</returns>
		public static int SendResponseToClient(byte[] byteString, ref HttpResponse Response, ref string ErrString)
		{
			// Unlike the string overload, byteString is not checked for null, so a null argument
			// throws at the Length access before the try.
			int iSuccess = 0;
			Response.ClearContent();
			Response.AddHeader("Content-Encoding", "gb2312");
			Response.ContentType="application/octet-stream";

			Response.AddHeader("Content-Length",""+byteString.Length);
			Response.BufferOutput = true;
			Stream output = null;
			try
			{
				output = Response.OutputStream;
				output.Write(byteString, 0, byteString.Length);
				output.Flush();
			}
			catch (System.Exception Ex)
			{
				ErrString = "SendResponseToClient" + Ex.ToString();
				iSuccess = QPErrorDefinition.GeneralException.Exception;
			}
			finally
			{
				if (output != null)
					output.Close();
			}
			return iSuccess;
		}

		/// <summary>
		/// 发送文件
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="Response"></param>
		/// <returns></returns>
		public static bool SendResponseByHttp(string fileName, HttpResponse Response)
		{
			//获得文件内容
			FileInfo myFile = new FileInfo(fileName);
			// A missing file throws instead of returning false.
			if (myFile.Exists != true)
				throw new Exception("No file exists:" + fileName);

			//设置文件大小
			long fileLength = myFile.Length;
			// The check guards the Content-Length header so it is never negative.
			if (fileLength < 0)
				fileLength = 0;

			//清楚页面，发送文件
			Response.ClearContent();
			Response.AddHeader("Content-Encoding", "gb2312");
			Response.ContentType="application/octet-stream";
			Response.AddHeader("Content-Length",""+fileLength);
			// With buffering off, each chunk goes to the client as it is written instead of the
			// whole file being held in memory.
			Response.BufferOutput = false;

			Stream output = Response.OutputStream;
			//使用FileStream对象来读取服务器上指定路径的文件
			FileStream localStream = File.OpenRead(fileName);
			BinaryReader reader = new BinaryReader(localStream);
			long readLength = 0;
			long read;
			// The file is copied in 1 MB chunks; a 2.5 MB file takes three reads plus one final
			// read that returns 0.
			int BufferSize = 1024 * 1024;
			//从流中读取一块块的数据，直到读完  
			byte[] bBuffer = new byte[BufferSize];
			try
			{
				while (true) 
				{
					read = reader.Read(bBuffer, 0, bBuffer.Length);
					if ( read == 0) 
					{ 
						break; 
					}
					output.Write(bBuffer, 0, (int)read);
					//统计文件长度
					readLength +=read;
				}
				//对传输的字节进行统计
				output.Flush();
				//关闭输出流网络传送完毕，不关闭waiting，读完数据才跳出while
				output.Close();
			}
			finally
			{
				reader.Close();
			}
			// Bytes sent are compared with the length taken at the start, so a file that changed
			// size during the send throws after its data has already gone out.
			if (fileLength != readLength)
				throw new Exception("file size:" + fileLength + " or readLength:" + readLength);
			return true;
		}


		/// <summary>
		/// 从输入流中读出字节
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="length"></param>
		/// <param name="byteResult"></param>
		/// <returns></returns>
		public static int ReadStream(Stream stream,int length,ref byte[] byteResult)
		{
			//在某一次进程没有完成.接受X个字节
			int readLength = 0;
			int byteRead = 0;
			// A length of 0 or less returns an argument error and leaves byteResult as it was.
			if(length<=0)
				return QPErrorDefinition.GeneralException.ArgumentException;
			
			byteResult = new byte[length];
			while (readLength < length)
			{
				// Read may return fewer bytes than asked. For length 100, reads of 60 and then 40
				// finish the loop; 60 and then 0 stop early, returning ERROR_WEB_RECEIVE with the
				// last 40 bytes left zero.
				byteRead  = stream.Read(byteResult, readLength, length - readLength);
				if (byteRead == 0)
				{
					break;
				}
                readLength += byteRead;
            }
			//数据流提前结束，读到的数据不完整
			if (readLength < length)
				return QPErrorDefinition.WebException.ERROR_WEB_RECEIVE;
			return 0;
		}
		#endregion
	}
	#endregion
}
