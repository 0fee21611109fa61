/*
 * Numbers the FTP connection modes from 1: Passive is 1, Active is 2.
 */
namespace EUSStart
{
	public enum FTPMode
	{
		/// <summary>
		/// 被动式传输模式
		/// </summary>
		Passive		=	1,
		/// <summary>
		/// 主动式传输模式
		/// </summary>
		Active		=	2
	}
}
