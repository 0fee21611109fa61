using System.Threading;

namespace Renlera.QP.Update.UpdateCommon
{
	/// <summary>
	/// Named mutex used to serialize access to a shared resource across processes.
	/// </summary>
	public class RenleraMutex
	{
		/// <summary>
		/// GetInstance keeps the first instance created; the names passed on later calls are
		/// ignored.
		/// </summary>
		private static RenleraMutex hInstance=null;
		public RenleraMutex(string	mutexName)
		{
			if(mutexName==null||mutexName.Length==0)
				mutexNameString = defaultMutexNameString;
			else
				mutexNameString = mutexName;
		}

		public static RenleraMutex	GetInstance(string 	mutexName)
		{
			if(hInstance==null)
				hInstance = new RenleraMutex(mutexName);
			return hInstance;
		}
		
		public bool	Lock()
		{
			bool ret = true;
			bool waitReturn = true;
			try
			{
				bool mutexCreated;
				// Initial ownership is requested. If the named mutex already existed, ownership is
				// not granted, so WaitOne blocks until another holder releases it. On an error
				// Lock returns false.
				mutex = new Mutex(waitReturn, mutexNameString, out mutexCreated);

				if(waitReturn == true)              // Should I wait for a mutex to be released?
					if(mutexCreated == false)       // Did the mutex already exist?
						mutex.WaitOne();
			}
			catch
			{
				ret = false;
			}
			finally
			{
			}
			return ret;
		} 

		public bool	Unlock()
		{
			if(mutex!=null)
			{
				mutex.ReleaseMutex();
				// The handle is closed once released; the next Lock opens it again.
				mutex.Close();
				mutex=null;
			}
			return true;
		} 

		string defaultMutexNameString	=	"Renlera.Deliver.RenleraMutex.AccessIC_Card";

		string mutexNameString	=	string.Empty;
		Mutex	mutex=null;
	}
}
