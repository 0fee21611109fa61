/*
 * A file-replacement transaction: open it, queue updates and deletes, then commit to a save path
 * or roll back.
 */
namespace EUSStart
{
	public interface IFileUpdateTransaction
	{
		/// <summary>
		/// Initialize the Transaction
		/// </summary>
		void BeginTrans();
		void UpdateFile(string destFile,string srcFile,string bakFile);
		void DeleteFile(string destFile,string bakFile);
		/// <summary>
		/// All action of the transaction is OK,commit them
		/// </summary>
		void Commit(string savepath);
		/// <summary>
		/// There is error in the tranaction,rolback them
		/// </summary>
		void RollBack();

	}
}
