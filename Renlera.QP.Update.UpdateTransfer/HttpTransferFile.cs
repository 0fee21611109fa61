/*
 * Transfers a file over HTTP POST in blocks of FILE_BLOCK_SIZE bytes. DownloadFile posts the
 * caller's form request plus File_Total_Length and File_Block_Sequence_Number, once per block.
 * Each reply is a fixed FILE_TRANSFER_PROXY_SIZE-byte ASCII header followed by the block data, and
 * the data is appended to the local file. SendFile on the server reads those two form fields,
 * seeks to block number times block size, and writes the space-padded header and then the block.
 * Both sides depend on the field names and sizes in HttpTransferFileToken. The shared
 * UpdateDefinition.stopOperation flag is checked between steps, and when it is set the methods
 * return early with their current code.
 */
using System.Web;
using System;
using System.IO;
using System.Net;
using System.Text;
using Renlera.QP.Update.UpdateCommon;
using System.Threading;

namespace Renlera.QP.Update.UpdateTransfer
{
	/// <summary>
	/// 专门用于传送文件
	/// </summary>
    public class HttpTransferFile
    {
		#region 用于从服务器端下载文件包并写到客户端
		/// <summary>
		/// 分块下载文件并写到本地（包括自动恢复传输位置）
		/// </summary>
		/// <param name="strURL">服务器地址</param>
		/// <param name="strRequest">请求包</param>
		/// <param name="savePath">保存地址</param>
		/// <param name="ErrString">返回信息</param>
		/// <returns>错误码</returns>
		public static int DownloadFile(string strURL, string strRequest, string savePath, ref string ErrString)
		{
			#region 初始变量
			//没有错误
			int iSuccess = 0;
			// The counters start at zero, so the first request asks for block 0 with total 0. The
			// real total comes from the first response header.
			long fileTotalLength = 0;
			long fileBlockSequenceNumber = 0;
			long fileEndToken = 0;
			long readLength = 0;
			long appendLength = 0;
			//第一次传过去的请求中包含头信息
			if(UpdateDefinition.stopOperation)
				return iSuccess;
			// With an empty strRequest this yields
			// "File_Total_Length=0&File_Block_Sequence_Number=0".
			string newRequest = PackageRequestFileProxy(strRequest, fileTotalLength, fileBlockSequenceNumber);
			//打开文件
			FileStream fileStream = null;
			byte[] byteTempResponseContent = null;
			#endregion
			try
			{
				// The stop flag returns iSuccess, which is still 0 here, so a stopped download
				// reports success to the caller.
				if (UpdateDefinition.stopOperation)	return iSuccess;
				HttpTransferFile.CreateDirectory(savePath);
				// FileMode.Create truncates any existing file, so every call writes the file from
				// block 0.
				fileStream = new FileStream(savePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
				//确保此文件是被创建
				if (fileStream == null) throw new IOException("create File:" + savePath);

				//重复获取文件到指定位置
				while (true)
				{
					byteTempResponseContent = null;

					if (UpdateDefinition.stopOperation)	return iSuccess;
					// The three ref counters are overwritten from the response header, so after
					// this call fileBlockSequenceNumber is the number the server actually sent.
					iSuccess = HttpTransferFile.GetRequestFromHttp(strURL, newRequest, out byteTempResponseContent, 
				         ref fileTotalLength, ref fileBlockSequenceNumber,ref fileEndToken,ref ErrString);

					// A non-zero code ends the loop. So does a null body, which GetRequestFromHttp
					// also returns with code 0 when the stop flag is raised during the request.
					if (iSuccess == 0 && byteTempResponseContent != null) 
						fileStream.Write(byteTempResponseContent, 0, byteTempResponseContent.Length); 
					else
						break;
					//byteTempResponseContent是以块的形式返回的，下面这行容易发生误解
					readLength += byteTempResponseContent.Length;
					// Example: with a total of 2,500,000, two full blocks give readLength
					// 2,097,152 and appendLength 402,848. A third block of 402,848 brings
					// appendLength to 0 and the loop ends.
					appendLength = fileTotalLength - readLength;

					//是否已经读取结束
					if (appendLength <=0 || fileEndToken == HttpTransferFileToken.FILE_END_TOKEN_FINISH)
					{
						break;
					}
					//对每一个包进行序列号
					fileBlockSequenceNumber++;
					if (UpdateDefinition.stopOperation)	return iSuccess;
					// The next request carries the total reported by the server and the
					// incremented block number.
					newRequest = PackageRequestFileProxy(strRequest, fileTotalLength, fileBlockSequenceNumber);

				}

			}
			catch (System.ArgumentNullException Ex)
			{
				// The order of these catches matters: the argument exceptions above precede
				// ArgumentException, and the directory, file and path exceptions precede
				// IOException, because each of them derives from the later type.
				ErrString = "path is a null reference (Nothing in Visual Basic)." + Ex.ToString();
				iSuccess = QPErrorDefinition.FileException.ArgumentNullException;
			}
			catch(System.ArgumentOutOfRangeException Ex)
			{
				ErrString = "bufferSize is negative or zero. -or-  mode, access, or share contain an invalid value." + Ex.ToString();
				iSuccess = QPErrorDefinition.FileException.ArgumentOutOfRangeException;
			}
			catch(System.IO.DirectoryNotFoundException  Ex)
			{
				ErrString = "The specified path is invalid, such as being on an unmapped drive. " + Ex.ToString();
				iSuccess = QPErrorDefinition.FileException.DirectoryNotFoundException;
			}
			catch(System.ArgumentException  Ex)
			{
				ErrString = "path is an empty string , contains only white space, or contains one or more invalid characters." + Ex.ToString();
				iSuccess = QPErrorDefinition.FileException.ArgumentException;
			}
			catch(System.IO.FileNotFoundException  Ex)
			{
				ErrString = "The file cannot be found, such as when mode is FileMode.Truncate or FileMode.Open, and the file specified by path does not exist. The file must already exist in these modes. " + Ex.ToString();
				iSuccess = QPErrorDefinition.FileException.FileNotFoundException;
			}
			catch(System.IO.PathTooLongException  Ex)
			{
				ErrString = "The specified path, file name, or both exceed the system-defined maximum length. For example, on Windows-based platforms, paths must be less than 248 characters, and file names must be less than 260 characters. " + Ex.ToString();
				iSuccess = QPErrorDefinition.FileException.PathTooLongException;
			}
			catch(System.IO.IOException  Ex)
			{
				ErrString = "An I/O error occurs, such as specifying FileMode.CreateNew and the file specified by path already exists. " + Ex.ToString();
				iSuccess = QPErrorDefinition.FileException.IOException;
			}
			catch(System.Security.SecurityException Ex)
			{
				ErrString = "The caller does not have the required permission. " + Ex.ToString();
				iSuccess = QPErrorDefinition.FileException.SecurityException;
			}
			catch(System.UnauthorizedAccessException Ex)
			{
				ErrString = "The access requested is not permitted by the operating system for the specified path, such as when access is Write or ReadWrite and the file or directory is set for read-only access. " + Ex.ToString();
				iSuccess = QPErrorDefinition.FileException.UnauthorizedAccessException;
			}
			catch(System.Exception Ex)
			{
				ErrString = Ex.ToString();
				iSuccess = QPErrorDefinition.FileException.Exception;
			}
			finally
			{
				try
				{
					// A failure while closing is swallowed, so the code computed above is returned
					// unchanged.
					if (fileStream != null) fileStream.Close();
				}
				catch
				{
				}
			}
			return iSuccess;
		}    


		/// <summary>
		/// 对请求字符串进行外包装
		/// </summary>
		/// <param name="strRequest"></param>
		/// <param name="totalLength"></param>
		/// <param name="sequenceNumber"></param>
		/// <returns></returns>
		private static string PackageRequestFileProxy(string strRequest, long totalLength, long sequenceNumber)
		{
			string newRequest = string.Empty;

			string strSend = HttpTransferFileToken.FILE_TOTAL_LENGTH + "=" + totalLength;
			strSend += "&";
			strSend += HttpTransferFileToken.FILE_BLOCK_SEQUENCE_NUMBER + "=" + sequenceNumber;
			// Example: strRequest "a=1" for block 2 of a 3,000,000-byte file gives
			// "a=1&File_Total_Length=3000000&File_Block_Sequence_Number=2".
			if (strRequest != null && strRequest.Length != 0)
				newRequest = strRequest + "&" + strSend;
			else
				newRequest = strSend;
			return newRequest;
		}
		/// <summary>
		/// 序列化为数据包，并发送和接收
		/// </summary>
		/// <param name="strURL">strURL</param>
		/// <param name="strRequest">strRequest</param>
		/// <param name="strResponse">byteTempResponseContent</param>
		/// <param name="fileTotalLength"></param>
		/// <param name="fileBlockSequenceNumber"></param>
		/// <param name="fileEndToken"></param>
		/// <param name="ErrString">错误信息</param>
		/// <returns>错误码</returns>
		private static int GetRequestFromHttp(string strURL, string strRequest, out byte[] strResponse, 
			ref long fileTotalLength, ref long fileBlockSequenceNumber,ref long fileEndToken,ref string ErrString)
		{
			int iSuccess = 0;
			strResponse = null;
			Stream stmReq=null;
			Stream stmResp=null;

			try
			{
				// Returning here gives code 0 with strResponse null, which DownloadFile treats as
				// the end of its loop.
				if (UpdateDefinition.stopOperation)	return iSuccess;
				HttpWebRequest aspxRequest=(HttpWebRequest)WebRequest.Create(strURL);
				aspxRequest.ContentType="application/x-www-form-urlencoded";
				aspxRequest.KeepAlive=false;
				// The timeout is 600,000 ms, that is ten minutes, and covers GetRequestStream and
				// GetResponse.
				aspxRequest.Timeout = 600000;

				//			创建代理请求
				WebProxy proxy = null;
				// The proxy comes from the shared config. An empty value leaves the request's
				// default proxy, and the true argument bypasses the proxy for local addresses.
				if (UpdateDefinition.config.EuscInfo.BaseInfo.ProxyServer != "")
				{
					proxy = new WebProxy(UpdateDefinition.config.EuscInfo.BaseInfo.ProxyServer, true);
					aspxRequest.Proxy = proxy;
				}

				Encoding ascii=System.Text.Encoding.GetEncoding("gb2312");

				// The body is encoded as GB2312, so ContentLength is the byte count and not the
				// character count.
				byte[] reqByte = ascii.GetBytes(strRequest);
				long len=reqByte.Length;
				aspxRequest.ContentLength=len;
				aspxRequest.Method="POST";
				if (UpdateDefinition.stopOperation)	return iSuccess;
				stmReq=aspxRequest.GetRequestStream();
				stmReq.Write(reqByte, 0, (int)len);

				stmReq.Flush();
				stmReq.Close();
				stmReq=null;
				//必须释放
				reqByte = null;

				if (UpdateDefinition.stopOperation)	return iSuccess;
				HttpWebResponse aspxResponse=(HttpWebResponse)aspxRequest.GetResponse();
				//HttpWebResponse超时设置对它不起作用
				if (aspxResponse.StatusCode!=System.Net.HttpStatusCode.OK)
				{
					aspxResponse.Close();
					// This WebException has no status of its own, so the WebException catch below
					// decides which code it gets.
					throw new WebException("statusCode is:"+aspxResponse.StatusCode);
				}
				stmResp=aspxResponse.GetResponseStream();
				// ContentLength comes from the response header and is -1 when the server sends
				// none, which the next check rejects.
				len=aspxResponse.ContentLength;
				long start=0;

				//先去读头文件
				if(len - HttpTransferFileToken.FILE_TRANSFER_PROXY_SIZE < 0)
					throw new FormatException("response length is too small!");
				byte[] byteTempProxuByteStream= new byte[HttpTransferFileToken.FILE_TRANSFER_PROXY_SIZE];
				start = HttpTransferFileToken.FILE_TRANSFER_PROXY_SIZE;
				// Exactly the header length is read. A short read throws a WebException.
				HttpTransferFile.ReadDataFromResponseStreamBeforeTimeout(ref stmResp, ref byteTempProxuByteStream, start);
				// The header is parsed as ASCII, and the trailing padding spaces are trimmed by
				// ParseNumber.
				if(!ParseTransferFileProxyHead(Encoding.ASCII.GetString(byteTempProxuByteStream),out fileTotalLength,out fileBlockSequenceNumber,out fileEndToken))
					throw new FormatException("response proxy format error!");
				//再去读实质文件
				start = len - HttpTransferFileToken.FILE_TRANSFER_PROXY_SIZE;
				strResponse = new byte[start];
				HttpTransferFile.ReadDataFromResponseStreamBeforeTimeout(ref stmResp, ref strResponse, start);
			}
			catch (System.Net.WebException Ex)
			{
				if (Ex.Response != null)
					Ex.Response.Close();
				// These statuses count as failures while receiving. Every other status, such as a
				// connect failure, counts as a send failure.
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
			catch (System.FormatException Ex)
			{
				ErrString = Ex.Message;
				// Both a short response and a header that cannot be parsed end up here, and so
				// does a non-numeric value rejected by long.Parse in ParseNumber.
				iSuccess = Renlera.QP.Update.UpdateCommon.QPErrorDefinition.FormatException.ERROR_FILE_PROXY_HEAD_NUMBER;
			}
			catch (System.Exception Ex)
			{
				ErrString = Ex.Message;
				iSuccess = Renlera.QP.Update.UpdateCommon.QPErrorDefinition.WebException.ERROR_WEB_SEND;
			}
			finally
			{
				try
				{
					// Errors while closing the streams are swallowed so they cannot replace the
					// code set above.
					try
					{
						stmResp.Flush();
						if (stmResp != null)
							stmResp.Close();
					}
					catch
					{
						//你千万不能throw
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

		/// <summary>
		/// 创建目录,如果创建了返回true
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public static bool CreateDirectory(string path)
		{
			// Only a backslash counts as a separator. "C:\a\b\f.dat" creates "C:\a\b", and a path
			// without a backslash creates nothing. The method returns true in every case that does
			// not throw.
			int i = path.LastIndexOf("\\");
			string dir = string.Empty;
			if (i != -1)
				dir = path.Substring(0,i);
			else
				return true;
			Directory.CreateDirectory(dir);
			return true;
		}

		/// <summary>
		/// 解析对FileProxy
		/// </summary>
		/// <param name="proxyString"></param>
		/// <param name="fileTotalLength"></param>
		/// <param name="fileBlockSequenceNumber"></param>
		/// <param name="fileEndToken"></param>
		/// <returns></returns>
		private static bool ParseTransferFileProxyHead(string proxyString, out long fileTotalLength, out long fileBlockSequenceNumber, out long fileEndToken)
		{
			fileTotalLength = 0;
			fileBlockSequenceNumber = 0;
			fileEndToken = 0;

			if(proxyString == null)
				return false;
			// The header must split into exactly three parts, in the order total length, block
			// number, end token, for example
			// "File_Total_Length=2500000&File_Block_Sequence_Number=0&File_End_Token=1" followed
			// by padding.
			string[] strSplitArray = proxyString.Split("&".ToCharArray());
			if(strSplitArray.Length != 3)
				return false;
			bool bSuccess = ParseNumber(strSplitArray[0],HttpTransferFileToken.FILE_TOTAL_LENGTH,ref fileTotalLength);
			if(!bSuccess)
				return false;
			bSuccess = ParseNumber(strSplitArray[1],HttpTransferFileToken.FILE_BLOCK_SEQUENCE_NUMBER,ref fileBlockSequenceNumber);
			if(!bSuccess)
				return false;
			bSuccess = ParseNumber(strSplitArray[2],HttpTransferFileToken.FILE_END_TOKEN,ref fileEndToken);
			if(!bSuccess)
				return false;
			return true;	
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="source"></param>
		/// <param name="token"></param>
		/// <param name="Number"></param>
		/// <returns></returns>
		public static bool ParseNumber(string source,string token,ref long Number)
		{
			if (source == null)
				return false;
			// The token only has to occur somewhere in the part, and the value is the text after
			// its first '='.
			int nStart = source.IndexOf(token);
			int nEql = source.IndexOf("=");
			if (nStart == - 1 || nEql == - 1)
				return false;
			string strNumber = source.Substring(nEql + 1);
			// An empty or blank value leaves Number unchanged and still returns true. A
			// non-numeric value makes long.Parse throw FormatException to the caller.
			if (strNumber != null && strNumber.Trim().Length != 0)
			{
				strNumber = strNumber.Trim();
				Number = long.Parse(strNumber);	
			}
			return true;
		}
		/// <summary>
		/// 从指定的流中读取指定长度的数据,如果读取不到则抛出异常
		/// </summary>
		/// <param name="responseStream"></param>
		/// <param name="strResponse"></param>
		/// <param name="length"></param>
		/// <returns></returns>
        public static bool ReadDataFromResponseStreamBeforeTimeout(ref System.IO.Stream responseStream,
            ref byte[] strResponse, long length)
		{
			int NumRead = 0;
			// The length is cast to int, so a single read is limited to int range, which both the
			// header and one block fit within.
			int Num2Read = (int)length;
			try
			{
				while(Num2Read > 0)
				{
					// Read may return fewer bytes than asked for. The loop advances the offset and
					// shrinks the remaining count until length bytes have arrived.
					int bytes = responseStream.Read(strResponse, NumRead, Num2Read);
				    if (bytes == 0)
				    {
				        //如果接收端遇到这种情况
				        break;
				    }
					NumRead+=bytes;
					Num2Read-=bytes;
				}
				// When the stream ends early, the loop leaves with a short count and this check
				// turns that into an exception.
				if (length != NumRead) 
				{
					WebException webEx = new WebException("illegal file length from web server");
					throw webEx;
				}
			}
			catch(Exception ex)
			{
				// Every failure, including the short-length one, is rethrown as a WebException, so
				// GetRequestFromHttp classifies it through its WebException catch.
				throw new WebException("exception while reading from web server:\n" + ex.ToString());
			}
			return true;
		}
		#endregion

		#region 用于向发送端发送文件
		/// <summary>
		/// 发送文件到请求的服务器
		/// </summary>
		/// <param name="fileStream">指定文件流</param>
		/// <param name="Request">请求端请求对象,该对象中包含分块文件与文件位置</param>
		/// <param name="Response">向客户端请求的文件内容</param>
		/// <param name="ErrString">错误信息</param>
		/// <returns>错误码</returns>
		public static int SendFile(Stream fileStream, HttpRequest Request, HttpResponse Response, 
			ref string ErrString)
		{
			int iSuccess = 0;
			//文件总大小
			if (fileStream == null || !fileStream.CanRead || !fileStream.CanSeek)
				throw new IOException("This stream cann't read");

			// A missing field counts as 0. A non-numeric field makes long.Parse throw out of this
			// method, because it is outside the try.
			string strFileTotalLength = Request.Form[HttpTransferFileToken.FILE_TOTAL_LENGTH];
			if (strFileTotalLength == null)
				strFileTotalLength = "0";
			long fileTotalLength = long.Parse(strFileTotalLength);

			string strFileIndex = Request.Form[HttpTransferFileToken.FILE_BLOCK_SEQUENCE_NUMBER];
			if (strFileIndex == null)
				strFileIndex = "0";
			long fileBlockSequenceNumber = long.Parse(strFileIndex);

			long fileLength = fileStream.Length;
			if (fileLength < 0)
				fileLength = 0;
			// A block at or past the end is rejected. Block 0 is always served, so an empty file
			// gets a header with the finish token and no data.
			if(fileBlockSequenceNumber != 0 && fileBlockSequenceNumber*HttpTransferFileToken.FILE_BLOCK_SIZE >= fileLength)
				throw new ArgumentException("file has already transfered ");
			Response.ClearContent();

			//缓存
			Response.BufferOutput = true;

			Response.AddHeader("Content-Encoding", "gb2312");
			Response.ContentType="application/octet-stream";

			Stream resStream=Response.OutputStream;
			string strProxyHead = string.Empty;
			strProxyHead += HttpTransferFileToken.FILE_TOTAL_LENGTH + "=" + fileLength;
			strProxyHead += "&";
			strProxyHead += HttpTransferFileToken.FILE_BLOCK_SEQUENCE_NUMBER + "=" + strFileIndex;
			strProxyHead += "&";
			strProxyHead += HttpTransferFileToken.FILE_END_TOKEN;
			strProxyHead += "=";

			long contentLength = 0;
			contentLength = HttpTransferFileToken.FILE_TRANSFER_PROXY_SIZE;

			// Example with a 2,500,000-byte file: block 1 needs 2,097,152 bytes and so continues
			// with a full block. Block 2 would need 3,145,728, so it finishes with 2,500,000 −
			// 2,097,152 = 402,848 bytes.
			if ((fileBlockSequenceNumber + 1) * HttpTransferFileToken.FILE_BLOCK_SIZE <= fileLength)
			{
				strProxyHead += HttpTransferFileToken.FILE_END_TOKEN_CONTINUE;
				contentLength += HttpTransferFileToken.FILE_BLOCK_SIZE;
			}
			//发送最后的数据流
			else
			{
				strProxyHead += HttpTransferFileToken.FILE_END_TOKEN_FINISH;
				contentLength += fileLength - fileBlockSequenceNumber * HttpTransferFileToken.FILE_BLOCK_SIZE;
			}

			// The header must fit in the fixed size before padding, or the client would misread
			// where the data starts.
			if(strProxyHead.Length > HttpTransferFileToken.FILE_TRANSFER_PROXY_SIZE)
			{
				throw new Exception("FILE_TRANSFER_PROXY_SIZE :"	+ HttpTransferFileToken.FILE_TRANSFER_PROXY_SIZE 
					+ " is less than proxyString.Length:" + strProxyHead.Length );
			}

			Response.AddHeader("Content-Length",""+contentLength);

			//确保固定长度
			strProxyHead = strProxyHead.PadRight(HttpTransferFileToken.FILE_TRANSFER_PROXY_SIZE,' ');
			byte[] byteProxyHead = System.Text.Encoding.ASCII.GetBytes(strProxyHead);
			if(byteProxyHead.Length != HttpTransferFileToken.FILE_TRANSFER_PROXY_SIZE)
				throw new Exception("encoding error,too large length" +  byteProxyHead.Length );
			resStream.Write(byteProxyHead, 0, byteProxyHead.Length);

			// This is the number of data bytes after the header, which is at most one block.
			int contentRead = (int)contentLength - HttpTransferFileToken.FILE_TRANSFER_PROXY_SIZE;
			try
			{
				// The file is positioned at the start of the requested block, block number times
				// FILE_BLOCK_SIZE.
				fileStream.Seek(fileBlockSequenceNumber*HttpTransferFileToken.FILE_BLOCK_SIZE, SeekOrigin.Begin);
			
				byte[] buffer = new byte[HttpTransferFileToken.FILE_BLOCK_SIZE];
				int bytes=0;
				int count = 0;
				while (count<contentRead)
				{
					// Each read lands at offset count in a buffer of one block, so the buffer
					// never overflows. The loop ends after contentRead bytes or at the end of the
					// file.
					bytes = fileStream.Read(buffer, count, buffer.Length-count);
					if(bytes == 0)
					{
						//当到了文件底部时也会有问题
						break;
					}
					resStream.Write(buffer, count, bytes);
				    count+=bytes;
				}
				iSuccess = 0;
			}
			catch(System.Net.WebException Ex)
			{
				//这里出问题客户端又死掉了
				ErrString = Ex.ToString();
				iSuccess = QPErrorDefinition.WebException.Exception;
			}
			catch(System.IO.IOException Ex)
			{
				ErrString = Ex.ToString();
				iSuccess = QPErrorDefinition.FileException.IOException;
			}
			catch(System.Exception Ex)
			{
				ErrString = Ex.ToString();
				iSuccess = QPErrorDefinition.GeneralException.Exception;
			}
			finally
			{
				try
				{
					// Flush and close errors are ignored so they cannot replace the code set
					// above.
					resStream.Flush();
					resStream.Close();
				}
				catch
				{
				}
			}
			return iSuccess;
		}

		/// <summary>
		/// 发送文件
		/// </summary>
		/// <param name="fileName">文件名</param>
		/// <param name="Request">请求</param>
		/// <param name="Response">回应</param>
		/// <param name="ErrString">错误信息</param>
		/// <returns>错误码</returns>
		public static int SendFile(string fileName, HttpRequest Request, HttpResponse Response, 
			ref string ErrString)
		{
			int iSuccess = 0;
			
			FileStream localStream = null;
			try
			{
				// File.OpenRead gives a readable, seekable stream, as SendFile requires, and this
				// method closes it after sending.
				localStream = File.OpenRead(fileName);
				iSuccess = SendFile(localStream, Request, Response, ref ErrString);
			}
			catch(System.Exception Ex)
			{
				ErrString = Ex.ToString();
				iSuccess = QPErrorDefinition.FileException.Exception;
			}
			finally
			{
				if (localStream != null)
					localStream.Close();
			}
			return iSuccess;
		}

		#endregion
	}
	/// <summary>
	/// Holds the names, tokens and sizes shared by DownloadFile and SendFile. Both ends must use
	/// the same values, or the header will not parse and block offsets will not line up.
	/// </summary>
	public class HttpTransferFileToken
	{
		/// <summary>
		/// 段总长度
		/// </summary>
		public static readonly string FILE_TOTAL_LENGTH = "File_Total_Length";
		/// <summary>
		/// 下一段的开始位置
		/// </summary>
		public static readonly string FILE_NEXT_SEQUENCE_POSITION = "File_Next_Sequence_Position";
		/// <summary>
		/// 段数
		/// </summary>
		public static readonly string FILE_BLOCK_SEQUENCE_NUMBER = "File_Block_Sequence_Number";
		/// <summary>
		/// 结束标志
		/// </summary>
		public static readonly string FILE_END_TOKEN = "File_End_Token";
		/// <summary>
		/// 表示文件传送完成
		/// </summary>
		public static readonly int FILE_END_TOKEN_FINISH = 0;
		/// <summary>
		/// 表示文件传送没有完成
		/// </summary>
		public static readonly int FILE_END_TOKEN_CONTINUE = 1;

		/// <summary>
		/// 文件传输时每次传输的实际长度
		/// </summary>
		public static readonly int FILE_BLOCK_SIZE = 1024*1024;
		/// <summary>
		/// 文件传输时头信息的长度
		/// </summary>
		public static readonly int FILE_TRANSFER_PROXY_SIZE = 256;
	}
}
