// Stand-in for the Albetia CMS web API: command-line entry (--port, --content) for CmsServer.Server.
using System;
using System.IO;
using System.Threading;

namespace CmsServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 8080;
			string content = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "content");

			for (int i = 0; i < args.Length; ++i)
			{
				if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out port))
				{
					++i;
				}
				else if (args[i] == "--content" && i + 1 < args.Length)
				{
					content = args[++i];
				}
				else
				{
					Console.Error.WriteLine("usage: CmsServer [--port <n>] [--content <dir>]");
					return 2;
				}
			}

			if (!Directory.Exists(content))
			{
				Console.Error.WriteLine("CmsServer: no content folder at " + content);
				return 1;
			}

			using (Server server = new Server(content, port))
			{
				server.Start();
				Console.WriteLine(server.BaseUrl);
				Console.Out.Flush();

				ManualResetEvent quit = new ManualResetEvent(false);
				Console.CancelKeyPress += (sender, e) =>
				{
					e.Cancel = true;
					quit.Set();
				};

				Thread stdin = new Thread(() =>
				{
					while (Console.In.ReadLine() != null)
					{
					}

					quit.Set();
				});
				stdin.IsBackground = true;
				stdin.Start();

				quit.WaitOne();
			}

			return 0;
		}
	}
}
