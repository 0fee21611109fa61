/*
 * Numbers the FTP transfer types from 1: ASCII is 1, Binary is 2.
 */
namespace EUSStart
{
	public enum FTPFileTransferType
	{
		/// <summary>
		/// ASCII文件
		/// </summary>
		ASCII		=	1,
		/// <summary>
		/// 二进制文件
		/// </summary>
		Binary		=	2
	}
}
