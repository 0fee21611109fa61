/*
 * One undoable step: Commit carries it out, Rollback reverses it.
 */
namespace EUSStart
{
	public interface ITransaction
	{
		void Commit();
		void Rollback();

	}
}
