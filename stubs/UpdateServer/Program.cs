// Stand-in for the update web site that the clients post to (not part of this project): a small
// host that runs the site's ASP.NET pages (site/*.aspx) on HttpListener.
// Usage: mono UpdateServer.exe <site folder> <files folder> <prefix, e.g. http://127.0.0.1:8080/>
using System;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Hosting;

namespace UpdateServer
{
	public class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length != 3)
			{
				Console.WriteLine("用法: UpdateServer.exe <站点目录> <发布文件目录> <监听前缀>");
				return 1;
			}
			ListenerHost host = (ListenerHost)ApplicationHost.CreateApplicationHost(typeof(ListenerHost), "/", Path.GetFullPath(args[0]));
			host.Run(args[2], Path.GetFullPath(args[1]));
			return 0;
		}
	}

	/// <summary>
	/// Lives in the site's application domain: listens and hands each request to ASP.NET.
	/// </summary>
	public class ListenerHost : MarshalByRefObject
	{
		public void Run(string prefix, string filesFolder)
		{
			// download.aspx and query.aspx read the published files from here.
			AppDomain.CurrentDomain.SetData("FilesFolder", filesFolder);
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(prefix);
			listener.Start();
			Console.WriteLine("UpdateServer listening on " + prefix);
			while (true)
				HttpRuntime.ProcessRequest(new ListenerWorkerRequest(listener.GetContext()));
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}

	/// <summary>
	/// Hands the verb, headers and form body of an HttpListener request to ASP.NET, and the
	/// status, headers and body of its answer back.
	/// </summary>
	public class ListenerWorkerRequest : SimpleWorkerRequest
	{
		private HttpListenerContext context;
		private byte[] body;

		public ListenerWorkerRequest(HttpListenerContext context)
			: base(context.Request.Url.AbsolutePath.TrimStart('/'), context.Request.Url.Query.TrimStart('?'), null)
		{
			this.context = context;
			MemoryStream input = new MemoryStream();
			context.Request.InputStream.CopyTo(input);
			body = input.ToArray();
		}

		public override string GetHttpVerbName()
		{
			return context.Request.HttpMethod;
		}

		public override string GetKnownRequestHeader(int index)
		{
			return context.Request.Headers[GetKnownRequestHeaderName(index)];
		}

		public override string GetUnknownRequestHeader(string name)
		{
			return context.Request.Headers[name];
		}

		public override byte[] GetPreloadedEntityBody()
		{
			return body;
		}

		public override bool IsEntireEntityBodyIsPreloaded()
		{
			return true;
		}

		public override void SendStatus(int statusCode, string statusDescription)
		{
			context.Response.StatusCode = statusCode;
			context.Response.StatusDescription = statusDescription;
		}

		public override void SendKnownResponseHeader(int index, string value)
		{
			SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
		}

		public override void SendUnknownResponseHeader(string name, string value)
		{
			if (string.Compare(name, "Content-Length", true) == 0)
				context.Response.ContentLength64 = long.Parse(value);
			else if (string.Compare(name, "Content-Type", true) == 0)
				context.Response.ContentType = value;
			else if (string.Compare(name, "Transfer-Encoding", true) != 0 && string.Compare(name, "Connection", true) != 0)
				context.Response.Headers[name] = value;
		}

		public override void SendResponseFromMemory(byte[] data, int length)
		{
			context.Response.OutputStream.Write(data, 0, length);
		}

		public override void FlushResponse(bool finalFlush)
		{
			context.Response.OutputStream.Flush();
		}

		public override void EndOfRequest()
		{
			context.Response.Close();
		}
	}
}
