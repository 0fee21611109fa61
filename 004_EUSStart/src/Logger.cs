using System;
using System.IO;

namespace EUSStart
{
	public class Logger
	{
		static Logger log=null;
		static StreamWriter sw=null;
		private Logger()
		{
			if(sw==null)
			{
				Directory.CreateDirectory("log");
				string filename=System.DateTime.Now.ToString("yyyyMMdd");
				sw=new StreamWriter("log\\SelfUpdat_"+filename+".log",true);
			}
		}
		public static Logger GetLogger()
		{
			if(log==null)
				log=new Logger();
			return log;
		}
		public void Write(string msg)
		{
			if(log==null)return;
			sw.WriteLine(msg);
			sw.Flush();
		}

		~Logger()
		{
			//
			//关闭Wirter
			//
			if(sw!=null)
				sw.Close();
		}

	}
}
