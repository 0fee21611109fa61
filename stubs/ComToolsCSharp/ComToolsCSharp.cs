// Stand-in for ComToolsCSharp of the maker's library Renlera.Pub.Trans, which is not part of
// this project: only the member that UpdateCommomMethod.CheckFileCrc calls. The CRC-32 itself is
// computed by the System.IO.Hashing package.
using System;
using System.IO.Hashing;

namespace Renlera.Pub.Trans
{
	/// <summary>
	/// 校验工具（替代实现）
	/// </summary>
	public class ComToolsCSharp
	{
		/// <summary>
		/// 计算数据前length个字节的CRC-32，返回8位大写十六进制字符串
		/// </summary>
		public static string CalCrc32(byte[] data, int length)
		{
			return Crc32.HashToUInt32(new ReadOnlySpan<byte>(data, 0, length)).ToString("X8");
		}
	}
}
