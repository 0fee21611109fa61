/*
 * Holds the shared names and sizes for moving a file over HTTP in blocks: four header key strings,
 * the two end-token values, a block size of 1,048,576 bytes and a protocol size of 256.
 */
namespace EUSStart
{
	/// <summary>
	/// Http传送文件类标志
	/// </summary>
	public class HttpTransferFileToken
	{
		/// <summary>
		/// 传送文件信息
		/// </summary>
		public static readonly string FILE_TOTAL_LENGTH = "File_Total_Length";

		public static readonly string FILE_NEXT_SEQUENCE_POSITION = "File_Next_Sequence_Position";

		public static readonly string FILE_BLOCK_SEQUENCE_NUMBER = "File_Block_Sequence_Number";

		public static readonly string FILE_END_TOKEN = "File_End_Token";

		/// <summary>
		/// These are the values for the end-token key: 0 marks finish and 1 marks continue.
		/// </summary>
		public static readonly int FILE_END_TOKEN_FINISH = 0;
		public static readonly int FILE_END_TOKEN_CONTINUE = 1;
		/// <summary>
		/// 块大小：1Mb
		/// </summary>
		public static readonly int FILE_BLOCK_SIZE = 1048576; 
		/// <summary>
		/// 传送文件协议
		/// </summary>
		public static readonly int FILE_TRANSFER_PROXY_SIZE = 256;
	}
}
