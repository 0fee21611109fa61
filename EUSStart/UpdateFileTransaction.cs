/*
 * Replaces a file and keeps a backup. Commit first moves the existing file (second argument) to
 * the backup path, then moves the first argument's file into its place.
 */
using System;

namespace EUSStart
{
	[Serializable]
	public class UpdateFileTransaction : ITransaction
	{
		private MoveFileTransaction src2bak=null;
		private MoveFileTransaction new2src=null;

		public UpdateFileTransaction(string dest,string src,string backup)
		{
			src2bak=new MoveFileTransaction(src,backup);
			new2src=new MoveFileTransaction(dest,src);
		}
		public void Commit()
		{
			src2bak.Commit();
			try
			{
				new2src.Commit();
			}
			catch
			{
				//新文件没能放到位，把已移走的原文件移回来
				src2bak.Rollback();
				throw;
			}
		}

		public void Rollback()
		{
			// Undoes the two moves in reverse order: the new file leaves first, then the backup
			// comes back.
			new2src.Rollback();
			src2bak.Rollback();

		}
	}
}
