/*
 * Runs one executable at the given path in a new process without the shell, and blocks the calling
 * thread until that process exits.
 */
using System.Diagnostics;
namespace Renlera.QP.Update.EUSOperation
{
	/// <summary>
	/// 执行文件类（可执行文件如exe）
	/// </summary>
	internal class ExecFileProcess
	{
		private string execfile=string.Empty;
		
		public ExecFileProcess(string file)
		{
			execfile=file;
		
		}
		public void Exec()
		{
			Process process=new Process();
			process.StartInfo.FileName=execfile;
			process.StartInfo.UseShellExecute=false;
			process.Start();
			process.WaitForExit();
			process.Close();
		}
	}
}
