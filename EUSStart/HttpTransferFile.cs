/*
 * Downloads a file from a web server in numbered blocks over repeated HTTP POSTs and appends the
 * blocks in order to a local file. DownloadFile loops over three steps. PackageRequestFileProxy
 * appends the total length and the block sequence number to the caller's form data.
 * GetRequestFromHttp posts that data and splits each reply into a fixed-size ASCII header and the
 * block bytes, and ParseTransferFileProxyHead reads total length, sequence number and end token
 * from the header. The loop stops when the bytes written reach the reported total, when the end
 * token says the transfer is finished, or when a request fails.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace EUSStart
{
	/// <summary>
	/// 通过Http传送文件
	/// </summary>
	public class HttpTransferFile
	{
		/// <summary>
		/// 从服务器上下载文件到指定目录：程序处理过程(客户端) 需要循环读到长度为零
		/// </summary>
		/// <param name="strURL">Web服务器URL</param>
		/// <param name="strRequest">下载文件的信息</param>
		/// <param name="savePath">保存文件路径</param>
		/// <param name="ErrString">错误信息</param>
		/// <returns>0：SUCCESS 其他：错误码</returns>
		public static int DownloadFile(string strURL,string strRequest,string savePath,ref string ErrString) 
		{
			int iSuccess = 0;
			// The first request sends total length 0 and block 0; after each reply these variables
			// hold the values the server reported in its header.
			long fileTotalLength = 0;
			long fileBlockSequenceNumber=0;
			long fileEndToken=0;
			long fileStreamLength=0;
			long remainLength=0;

			string request = PackageRequestFileProxy(strRequest,fileTotalLength,fileBlockSequenceNumber);
			byte[] strResponse = null;
			FileStream fileStream = null;
			
			try
			{
				// FileMode.Create truncates any existing file at savePath, so every download
				// starts from an empty file.
				fileStream = new FileStream(savePath,FileMode.Create,FileAccess.ReadWrite,FileShare.ReadWrite);
				if(fileStream == null) 
				{
					throw new IOException("create File:" + savePath);
				}

				while(true )
				{
					strResponse = null;

					iSuccess = GetRequestFromHttp(strURL,request,out strResponse,ref fileTotalLength,ref fileBlockSequenceNumber,ref fileEndToken,ref ErrString);
					// A failed request breaks the loop and its error code becomes the method
					// result; blocks already written stay in the file.
					if(iSuccess == 0 && strResponse != null)
						fileStream.Write(strResponse,0,strResponse.Length);
					else 
					{
						break;
					}
					fileStreamLength += strResponse.Length;

					// Example: with a reported total of 2500 and blocks of 1000, 1000 and 500
					// bytes, the remainder goes 1500, 500, then 0 and the loop ends. A server that
					// reports total 0 ends the loop after the first block.
					remainLength = fileTotalLength - fileStreamLength;
					if(remainLength <= 0) 
					{
						//文件已经传送完毕
						break;
					}
					
					if(fileEndToken == HttpTransferFileToken.FILE_END_TOKEN_FINISH) 
					{
						break;
					}

					// The next request carries the total the server reported, which
					// GetRequestFromHttp passed back by ref, together with the next block number.
					fileBlockSequenceNumber++;
					request = PackageRequestFileProxy(strRequest,fileTotalLength,fileBlockSequenceNumber);
				}
			}
			catch (ArgumentNullException exp) 
			{
				// The catches run from specific to general: ArgumentNullException and
				// ArgumentOutOfRangeException derive from ArgumentException, and the directory,
				// file-not-found and path-length exceptions derive from IOException, so the
				// specific catches must stay above the general ones. Most network errors are
				// already turned into codes inside GetRequestFromHttp, so these catches mainly see
				// file creation and write errors.
				ErrString = "path is a null reference (Nothing in Visual Basic)." + exp.ToString();
				iSuccess = QPErrorDefinition.FileException.ArgumentNullException;
			} 
			catch (ArgumentOutOfRangeException exp)
			{
				ErrString = "bufferSize is negative or zero. -or-  mode, access, or share contain an invalid value." + exp.ToString();
				iSuccess = QPErrorDefinition.FileException.ArgumentOutOfRangeException;
			}
			catch (DirectoryNotFoundException exp)
			{
				ErrString = "The specified path is invalid, such as being on an unmapped drive. " + exp.ToString();
				iSuccess = QPErrorDefinition.FileException.DirectoryNotFoundException;
			}
			catch (ArgumentException exp)
			{		
				ErrString = "path is an empty string , contains only white space, or contains one or more invalid characters." + exp.ToString();
				iSuccess = QPErrorDefinition.FileException.ArgumentException;
			}
			catch (FileNotFoundException exp)
			{
				ErrString = "The file cannot be found, such as when mode is FileMode.Truncate or FileMode.Open, and the file specified by path does not exist. The file must already exist in these modes. " + exp.ToString();
				iSuccess = QPErrorDefinition.FileException.FileNotFoundException;
			}
			catch (PathTooLongException exp)
			{
				ErrString = "The specified path, file name, or both exceed the system-defined maximum length. For example, on Windows-based platforms, paths must be less than 248 characters, and file names must be less than 260 characters. " + exp.ToString();
				iSuccess = QPErrorDefinition.FileException.PathTooLongException;
			}
			catch (IOException exp)
			{
				ErrString = "An I/O error occurs, such as specifying FileMode.CreateNew and the file specified by path already exists. " + exp.ToString();
				iSuccess = QPErrorDefinition.FileException.IOException;
			}
			catch (System.Security.SecurityException exp)
			{
				ErrString = "The caller does not have the required permission. " + exp.ToString();
				iSuccess = QPErrorDefinition.FileException.SecurityException;
			}
			catch (UnauthorizedAccessException exp)
			{
				ErrString = "The access requested is not permitted by the operating system for the specified path, such as when access is Write or ReadWrite and the file or directory is set for read-only access. " + exp.ToString();
				iSuccess = QPErrorDefinition.FileException.UnauthorizedAccessException;
			}
			catch(Exception e)
			{
				ErrString = e.ToString();
				iSuccess = QPErrorDefinition.FileException.Exception;
			}
			finally
			{
				// A failure while closing is swallowed so that it cannot replace the code already
				// chosen.
				try
				{
					if(fileStream != null)
						fileStream.Close();
				}
				catch
				{
				}
			}
			return iSuccess;
		}

		/// <summary>
		/// 将信息解构成客户端能够识别的协议
		/// </summary>
		private static string PackageRequestFileProxy(string strRequest,long totalLength,long sequenceNumber) 
		{
			// Example: strRequest "OpType=1" with total 0 and block 3 gives "OpType=1&" followed
			// by FILE_TOTAL_LENGTH=0&FILE_BLOCK_SEQUENCE_NUMBER=3, using the token strings from
			// HttpTransferFileToken. A null or empty strRequest yields only the two pairs.
			string result = string.Empty;

			string proxy = HttpTransferFileToken.FILE_TOTAL_LENGTH + "=" + totalLength;
			proxy += "&";
			proxy += HttpTransferFileToken.FILE_BLOCK_SEQUENCE_NUMBER + "=" + sequenceNumber;

			if (strRequest != null && strRequest.Length != 0)
				result = strRequest + "&" + proxy;
			else
				result = proxy;
			return result;
		}

		/// <summary>
		/// 文件从服务器下载：下载过程
		/// </summary>
		private static int GetRequestFromHttp(string strURL,string strRequest,out byte[] strResponse,ref long fileTotalLength,ref long fileBlockSequenceNumber,ref long fileEndToken,ref string ErrString) 
		{
			int iSuccess = 0;
			strResponse = null;
			Stream requestStream = null;
			Stream responseStream = null;

			try
			{
				// Posts one block request as gb2312-encoded form data, without keep-alive, with a
				// 600000 ms (ten-minute) timeout, and fills the by-ref header values from the
				// reply.
				System.Net.HttpWebRequest httpRequest = (HttpWebRequest)System.Net.WebRequest.Create(strURL);
				httpRequest.ContentType = "application/x-www-form-urlencoded";
				httpRequest.KeepAlive = false;
				httpRequest.Timeout = 600000;


				Encoding encoding = Encoding.GetEncoding("gb2312");
				byte[] buffer = encoding.GetBytes(strRequest);
				// ContentLength must be the encoded byte count, not the string length, because
				// gb2312 can use two bytes for one character.
				long requestLength = buffer.Length;
                    
				httpRequest.ContentLength = requestLength;
				httpRequest.Method = "POST";

				requestStream = httpRequest.GetRequestStream();
				requestStream.Write(buffer,0,(int)requestLength);
				requestStream.Flush();
				requestStream.Close();
				requestStream = null;

				buffer = null;
				//http method
			
				System.Net.HttpWebResponse httpResponse = (System.Net.HttpWebResponse)httpRequest.GetResponse();
				// A status other than OK is raised as a WebException built from a message alone.
				// Such an exception carries Status UnknownError, so the handler below reports it
				// as ERROR_WEB_RECEIVE.
				if(httpResponse.StatusCode != HttpStatusCode.OK)
				{
					httpResponse.Close();
					throw new WebException("statusCode is:" + httpResponse.StatusCode );
				}
				responseStream = httpResponse.GetResponseStream();

				// The reply's Content-Length covers the header plus the block. A reply shorter
				// than FILE_TRANSFER_PROXY_SIZE is a format error; a missing length reports -1 and
				// fails the same check.
				requestLength = httpResponse.ContentLength;
				long remainLength = 0;

				if(requestLength-HttpTransferFileToken.FILE_TRANSFER_PROXY_SIZE < 0) 
				{
					throw new System.FormatException("response length is too small!");
				}
				// The header is read into its own buffer, decoded as ASCII and parsed before the
				// block is read, so a bad header stops the transfer before any block bytes are
				// taken.
				byte[] proxyHead = new byte[HttpTransferFileToken.FILE_TRANSFER_PROXY_SIZE];
				remainLength = HttpTransferFileToken.FILE_TRANSFER_PROXY_SIZE;
				ReadDataFromResponseStreamBeforeTimeout(ref responseStream,ref proxyHead,remainLength);

				if(ParseTransferFileProxyHead(System.Text.Encoding.ASCII.GetString(proxyHead),ref fileTotalLength,ref fileBlockSequenceNumber,ref fileEndToken) == false) 
				{
					throw new System.FormatException("response proxy format error!");
				}

				// Example: a content length of 1100 with a 100-byte header would give a 1000-byte
				// block array.
				remainLength = requestLength-HttpTransferFileToken.FILE_TRANSFER_PROXY_SIZE;
				strResponse = new byte[remainLength];

				ReadDataFromResponseStreamBeforeTimeout(ref responseStream,ref strResponse,remainLength);
			}
			catch(WebException exp)
			{
				// Closing exp.Response releases an error response that came with the exception.
				// Statuses tied to receiving map to ERROR_WEB_RECEIVE; every other status maps to
				// ERROR_WEB_SEND.
				if(exp.Response != null)
					exp.Response.Close();
                if(exp.Status == WebExceptionStatus.KeepAliveFailure ||
                     exp.Status == WebExceptionStatus.Pending ||
                     exp.Status == WebExceptionStatus.Timeout ||
                     exp.Status == WebExceptionStatus.ReceiveFailure ||
                    exp.Status == WebExceptionStatus.ServerProtocolViolation||
                     exp.Status == WebExceptionStatus.UnknownError)
				{
					iSuccess = QPErrorDefinition.WebException.ERROR_WEB_RECEIVE;
				}
				else
					iSuccess = QPErrorDefinition.WebException.ERROR_WEB_SEND;
				
				ErrString = exp.Message;
			}
			catch(System.FormatException exp)
			{
				// FormatException comes from the length and header checks above, and also from
				// long.Parse in ParseNumber when a header value is not numeric.
				ErrString = exp.Message;
				iSuccess = QPErrorDefinition.FormatException.ERROR_FILE_PROXY_HEAD_NUMBER;
			}
			catch(Exception exp)
			{
				// Any other exception is reported as a send error.
				ErrString = exp.Message;
				iSuccess = QPErrorDefinition.WebException.ERROR_WEB_SEND;
			}
			finally
			{
				// Every close is wrapped so that a cleanup failure never replaces the result code.
				try
				{
					try
					{
						responseStream.Flush();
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
		///  优化实现工作路径关键方法
		/// </summary>
		/// <param name="path">需要检验的路径</param>
		public static bool CreateDirectory(string path)
		{
			// Creates the directory part of path, meaning the text before the last backslash.
			// Example: a\b\f.txt creates a\b. A path with no backslash returns true without
			// creating anything. Directory.CreateDirectory also creates missing parents and does
			// nothing if the folder already exists; its exceptions are not caught here.
			int index=path.LastIndexOf("\\");
			string subPath=string.Empty;
			if(index!=-1)
				subPath=path.Substring(0,index);
			else
				return true;
			System.IO.Directory.CreateDirectory(subPath);
			return true;
		}

		/// <summary>
		/// 解析传送文件的头标志
		/// </summary>
		/// <param name="fileTotalLength"></param>
		/// <param name="fileBlockSequenceNumber"></param>
		private static bool ParseTransferFileProxyHead(string proxyString,ref long fileTotalLength,ref long fileBlockSequenceNumber,ref long fileEndToken) 
		{
			// The outputs are zeroed first so that a rejected header never leaves values from an
			// earlier block.
			fileTotalLength = 0;
			fileBlockSequenceNumber = 0;
			fileEndToken = 0;
			if(proxyString == null) return false;

			// The header must be exactly three &-separated fields in fixed order: total length,
			// block sequence number, end token. Any other count is rejected.
			string[] strProxy = proxyString.Split("&".ToCharArray());
			if(strProxy.Length != 3) return false;

			bool bResult = ParseNumber(strProxy[0],HttpTransferFileToken.FILE_TOTAL_LENGTH,ref fileTotalLength);
			if(bResult == false) return false;

			bResult = ParseNumber(strProxy[1],HttpTransferFileToken.FILE_BLOCK_SEQUENCE_NUMBER,ref fileBlockSequenceNumber);
			if(bResult == false) return false;

			bResult = ParseNumber(strProxy[2],HttpTransferFileToken.FILE_END_TOKEN,ref fileEndToken);
			if(bResult == false) return false;

			return true;
		}

		/// <summary>
		/// 解析
		/// </summary>
		/// <param name="source">Split的一小段字符串</param>
		/// <param name="token">需要匹配的标志位</param>
		/// <param name="Number">传出的匹配数字</param>
		public static bool ParseNumber(string source,string token,ref long Number) 
		{
			// Only checks that the token and an "=" appear somewhere in source, then parses
			// everything after the first "=". Example: "X= 42 " gives 42. If nothing follows "=",
			// it returns true and leaves Number unchanged; ParseTransferFileProxyHead zeroes its
			// outputs first, so there the value stays 0. Non-numeric text makes long.Parse throw
			// FormatException.
			if(source == null) return false;
			int iIndex = source.IndexOf(token);
			int iIndex2 = source.IndexOf("=");
			if(iIndex == -1 || iIndex2 == -1) return false;

			string strNum = source.Substring(iIndex2+1);
			if(strNum != null && strNum.Trim().Length != 0)
			{
				strNum = strNum.Trim();
				Number = long.Parse(strNum);
			}
			return true;
		}

		/// <summary>
		/// Read MemoryStream
		/// </summary>
		/// <param name="responseStream"></param>
		/// <param name="strResponse"></param>
		/// <param name="length">all stream length</param>
		public static bool ReadDataFromResponseStreamBeforeTimeout(ref Stream responseStream,ref byte[] strResponse,long length) 
		{
			// Reads exactly length bytes into strResponse from offset 0, looping because
			// Stream.Read may return fewer bytes than asked. strResponse must already hold at
			// least length bytes. A zero-byte read ends the loop early and the length check then
			// throws. Every exception, that one included, is rewrapped as a WebException carrying
			// the inner text, so callers only ever see WebException.
			int iReadTotal = 0;
			int bytesOnce = (int)length;

			try
			{
				while (bytesOnce>0)
				{
					int bytesRead = responseStream.Read (strResponse, iReadTotal, bytesOnce); 
					if(bytesRead == 0) 
					{
						//数据流结束
						break;
					}

					iReadTotal += bytesRead;
					bytesOnce = bytesOnce - bytesRead;
				}	
			
				if(length != iReadTotal) 
				{
					WebException exp = new WebException("illegal file length from web server");
					throw(exp);
				}
			}
			catch(Exception exp) 
			{
				throw new WebException("exception while reading from web server:\n" + exp.ToString());
			}
			return true;
		}
	}
}
