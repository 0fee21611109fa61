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
			new2src.Commit();
		}

		public void Rollback()
		{
			new2src.Rollback();
			src2bak.Rollback();

		}
	}
}
