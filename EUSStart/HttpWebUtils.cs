/*
 * Holds HTTP helpers shared by the transfer classes, for both the client and the server side. On
 * the client, GetRequestFromASPNet and GetRequestFromHttp encode a string as gb2312 form data and
 * go through GetRequestFromHttpBasic, which POSTs it and reads the whole body by its
 * Content-Length. On the server, the SendResponseToClient overloads and SendResponseByHttp write a
 * string, a byte array or a file to an ASP.NET HttpResponse as octet-stream, and ReadStream reads
 * a request body of known length. SendResponseByHttp signals failure by throwing; the others
 * return 0 or a QPErrorDefinition code for the failures they handle.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;


namespace EUSStart
{
	/// <summary>
	/// Http方式进行通信
	/// </summary>
	public class HttpWebUtils
	{
		/// <summary>
		/// 向服务器端发送POST数据，并返回字符串
		/// </summary>
		/// <param name="strRequest">客户端请求字符串</param>
		/// <param name="strResponse">返回字符串</param>
		public static int GetRequestFromASPNet(string strURL,string strRequest,ref string strResponse,ref string ErrString) 
		{
			// The request goes out as gb2312, but the reply is decoded as UTF-16
			// (Encoding.Unicode), matching the string overload of SendResponseToClient. Lines are
			// joined with their breaks dropped: a reply of "a\r\nb" becomes "ab".
			byte[] byteResult = null; 
			strResponse = "";

			int iSuccess = GetRequestFromHttp(strURL,strRequest,out byteResult,ref ErrString);
			// On failure or a null body, strResponse stays the empty string set above.
			if(iSuccess != 0 || byteResult == null) 
				return iSuccess;

			string getString = Encoding.Unicode.GetString(byteResult, 0, byteResult.Length);
			StringReader sr = new StringReader(getString);
			for(string strLine = sr.ReadLine();strLine != null ;strLine = sr.ReadLine() ) 
			{
				strResponse = strResponse + strLine ;
			}
			
			sr.Close();
			return iSuccess;
		}
		/// <summary>
		/// 用Http方式请求服务器端传送数据并返回
		/// </summary>
		/// <param name="strURL"></param>
		/// <param name="strRequest"></param>
		/// <param name="strResponse"></param>
		public static int GetRequestFromHttp(string strURL,string strRequest,out byte[] strResponse,ref string ErrString) 
		{
			// A null request is sent as an empty body rather than failing in GetBytes.
			if(strRequest == null) strRequest = string.Empty;
			Encoding encoding = Encoding.GetEncoding("gb2312");
			byte[] byteRequest = encoding.GetBytes(strRequest);
			string contentType = "application/x-www-form-urlencoded";
			int iResult = GetRequestFromHttpBasic(strURL,byteRequest,contentType,out strResponse,ref ErrString);
			return iResult;
		}

		/// <summary>
		/// 向服务器端发送POST数据
		/// </summary>
		/// <param name="strURL">请求服务的URL</param>
		/// <param name="byteRequest">请求字节流</param>
		/// <param name="contentType">HTTP请求时的属性：right now:"application/x-www-form-urlencoded"</param>
		/// <param name="strResponse">返回字节阵列</param>
		/// <returns>0:操作成功 其他：错误码</returns>
		private static int GetRequestFromHttpBasic(string strURL,byte[] byteRequest,string contentType,out byte[] strResponse,ref string ErrString) 
		{
			int iSuccess = 0;
			strResponse = null;
			Stream requestStream = null;
			Stream responseStream = null;
			
			if(byteRequest == null) byteRequest = new byte[0];
			try
			{
				// The timeout here is 60000 ms (one minute), shorter than the per-block timeout
				// used by HttpTransferFile.
				System.Net.HttpWebRequest httpRequest = (HttpWebRequest)System.Net.WebRequest.Create(strURL);
				httpRequest.ContentType = contentType;
				httpRequest.KeepAlive = false;
				httpRequest.Timeout = 60000;
				
				long requestLength = byteRequest.Length;
                    
				httpRequest.ContentLength = requestLength;
				httpRequest.Method = "POST";

				requestStream = httpRequest.GetRequestStream();
				requestStream.Write(byteRequest,0,(int)requestLength);
				requestStream.Flush();
				requestStream.Close();
				requestStream = null;

				byteRequest = null;
				//http method
			
				System.Net.HttpWebResponse httpResponse = (System.Net.HttpWebResponse)httpRequest.GetResponse();
				if(httpResponse.StatusCode != HttpStatusCode.OK)
				{
					httpResponse.Close();
					throw new WebException("statusCode is:" + httpResponse.StatusCode );
				}
				responseStream = httpResponse.GetResponseStream();

				// The body is read in full by its declared length. A zero length gives an empty
				// array and success. A missing length (-1) makes the array allocation throw, which
				// the general catch reports as ERROR_WEB_SEND.
				requestLength = httpResponse.ContentLength;
				strResponse = new byte[requestLength];
			
				HttpTransferFile.ReadDataFromResponseStreamBeforeTimeout(ref responseStream,ref strResponse,requestLength);
			}
			catch(WebException exp)
			{
				// Uses the same status-to-code mapping as HttpTransferFile.GetRequestFromHttp; a
				// WebException thrown by ReadDataFromResponseStreamBeforeTimeout carries
				// UnknownError and so counts as a receive error.
				if(exp.Response != null)
					exp.Response.Close();
				if(exp.Status == WebExceptionStatus.KeepAliveFailure ||
                    exp.Status == WebExceptionStatus.Pending ||
                    exp.Status == WebExceptionStatus.Timeout ||
                    exp.Status == WebExceptionStatus.ReceiveFailure ||
                    exp.Status == WebExceptionStatus.ServerProtocolViolation||
                    exp.Status == WebExceptionStatus.UnknownError)
					iSuccess = QPErrorDefinition.WebException.ERROR_WEB_RECEIVE;
				else
					iSuccess = QPErrorDefinition.WebException.ERROR_WEB_SEND;
				
				ErrString = exp.Message;
			}
			catch(Exception exp)
			{
				ErrString = exp.Message;
				iSuccess = QPErrorDefinition.WebException.ERROR_WEB_SEND;
			}
			finally
			{
				try
				{
					try
					{
						if(responseStream != null)
							responseStream.Close();
					}
					catch
					{
					}
					try
					{
						if(requestStream != null)
							requestStream.Close();
					}
					catch
					{
					}
				}
				catch
				{
				}
			}
			return iSuccess;
		}

		/// <summary>
		/// 服务器端返回字节流服务方法
		/// </summary>
		/// <param name="resultString"></param>
		/// <param name="ErrString"></param>
		public static int SendResponseToClient(string resultString,ref HttpResponse Response,ref string ErrString) 
		{
			// Clears any buffered body, then writes the string as UTF-16 bytes with Content-Length
			// set to that byte count. Example: "ab" is sent as 4 bytes. A null string is sent as
			// an empty body.
			int iSuccess = 0;
				
			Response.ClearContent();
			if(resultString == null) resultString = string.Empty;
			Response.AddHeader("Content-Encoding","gb2312");
			Response.ContentType = "application/octet-stream";
			byte[] byteResult = Encoding.Unicode.GetBytes(resultString);

			Response.AddHeader("Content-Length",""+byteResult.Length);
			
			Response.BufferOutput=true;//加这条指令，解决缓冲问题
			Stream outputStream = null;
			try
			{
				outputStream = Response.OutputStream;
				outputStream.Write(byteResult,0,byteResult.Length);		//使用于传送字符串的方法
				outputStream.Flush();
			}
			catch(Exception e)
			{
				ErrString = "SendResponseToClient" + e.ToString();
				iSuccess = QPErrorDefinition.GeneralException.Exception;
			}
			finally
			{
				// The output stream is closed after writing, so nothing more can be added to this
				// response.
				if(outputStream != null)
					outputStream.Close();
			}
			return iSuccess;
		}

		/// <summary>
		/// 服务器端返回字节流服务方法
		/// </summary>
		public static int SendResponseToClient(byte[] byteString,ref HttpResponse Response,ref string ErrString) 
		{
			// A null byteString throws before the try block, because its Length is read for the
			// header first.
			int iSuccess = 0;

			Response.ClearContent();
			Response.AddHeader("Content-Encoding","gb2312");
			Response.ContentType = "application/octet-stream";

			Response.AddHeader("Content-Length",""+byteString.Length);
			
			Response.BufferOutput=true;//加这条指令，解决缓冲问题
			Stream outputStream = null;
			try
			{
				outputStream = Response.OutputStream;
				outputStream.Write(byteString,0,byteString.Length);		//使用于传送字符串的方法
				outputStream.Flush();
			}
			catch(Exception e)
			{
				ErrString = "SendResponseToClient" + e.ToString();
				iSuccess = QPErrorDefinition.GeneralException.Exception;
			}
			finally
			{
				if(outputStream != null)
					outputStream.Close();
			}
			return iSuccess;
		}

		/// <summary>
		/// 采用Http传送文件，根据文件名字
		/// </summary>
		/// <param name="fileName">文件名字</param>
		/// <param name="Response"></param>
		public static bool SendResponseByHttp(string fileName,HttpResponse Response) 
		{
			// Streams the file in chunks of 1048576 bytes with BufferOutput off, so each chunk
			// goes out as it is written instead of the whole file being held in memory.
			// Content-Length comes from FileInfo before sending. If the bytes actually read differ
			// from it, for example because the file changed during the send, the exception is
			// thrown after the body has already gone out.
			System.IO.FileInfo fileInfo = new FileInfo(fileName);
			if(fileInfo.Exists == false) throw new Exception("No file exists:" + fileName);

			long fileLength = fileInfo.Length;
			if(fileLength < 0) fileLength = 0;

			Response.ClearContent();
			Response.AddHeader("Content-Encoding","gb2312");
			Response.ContentType = "application/octet-stream";
			Response.AddHeader("Content-Length",""+fileLength);
			
			Response.BufferOutput=false;//加这条指令，解决缓冲问题
			Stream outputStream = Response.OutputStream;
			FileStream inputStream = System.IO.File.OpenRead(fileName);

			BinaryReader br = new BinaryReader(inputStream);
			long readLength = 0;
			long onceLength;
			int size = 1048576;
			byte[] byteResult = new byte[size];

			try
			{
				while(true) 
				{
					onceLength = br.Read(byteResult,0,byteResult.Length);
					if(onceLength == 0) break;
					outputStream.Write(byteResult,0,(int)onceLength);		//使用于传送字符串的方法
					readLength += onceLength;
				}
				outputStream.Flush();
				outputStream.Close();
			}
			finally
			{
				// Closing the BinaryReader also closes the underlying FileStream.
				br.Close();
			}

			if(fileLength != readLength) 
			{
				throw new Exception("file size:" + fileLength + " or readLength:" + readLength);
			}

			return true;
		}

		/// <summary>
		/// 读取流指定个数字节到缓冲区
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="length"></param>
		/// <param name="byteResult"></param>
		public static int ReadStream(Stream stream,int length,ref byte[] byteResult) 
		{
			// Allocates byteResult at exactly length bytes and loops until it is full, since one
			// Read may return fewer. A length of zero or less returns the ArgumentException code
			// and leaves byteResult untouched. A stream that ends early returns ERROR_WEB_RECEIVE
			// with a partly filled buffer; for example, length 10 with reads of 6 and then 0
			// bytes.
			int iReadTotal = 0;
			int onceLength = 0;
			if(length <=0) return QPErrorDefinition.GeneralException.ArgumentException;
			byteResult = new byte[length];

			while(iReadTotal < length)
			{
				onceLength = stream.Read(byteResult,iReadTotal,length - iReadTotal);  
				if(onceLength == 0) 
				{
					//数据流结束
					break;
				}
				iReadTotal += onceLength;
			}	
			//数据流提前结束，读到的数据不完整
			if(iReadTotal < length)
				return QPErrorDefinition.WebException.ERROR_WEB_RECEIVE;
			return 0;
		}
	}
}
