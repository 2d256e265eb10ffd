// Stand-in for the sign-in server and the configs server, as a program: serves on 127.0.0.1 until
// Ctrl+C or until its standard input closes.
namespace IdServer
{
	static class Program
	{
		static int Main(string[] args)
		{
			int port = 5080;
			string configsPath = null;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out port))
				{
					i++;
				}
				else if (args[i] == "--configs" && i + 1 < args.Length)
				{
					configsPath = Path.GetFullPath(args[++i]);
				}
				else
				{
					Console.Error.WriteLine("usage: IdServer [--port N] [--configs path]");
					return 2;
				}
			}

			using var server = new Server(configsPath);
			port = server.Start(port);
			Console.WriteLine($"IdServer listening on http://127.0.0.1:{port}/");

			var stop = new ManualResetEventSlim();
			Console.CancelKeyPress += (sender, e) =>
			{
				e.Cancel = true;
				stop.Set();
			};
			if (CanStdinClose())
			{
				new Thread(() =>
				{
					while (Console.In.ReadLine() != null)
					{
					}
					stop.Set();
				}) { IsBackground = true }.Start();
			}
			stop.Wait();
			return 0;
		}

		/// <summary>
		/// A terminal or a pipe from a parent program; /dev/null (a job started in the background)
		/// or a file would end at once.
		/// </summary>
		static bool CanStdinClose()
		{
			if (!Console.IsInputRedirected)
			{
				return true;
			}
			try
			{
				return new FileInfo("/proc/self/fd/0").LinkTarget?.StartsWith("pipe:") == true;
			}
			catch (IOException)
			{
				return false;
			}
		}
	}
}
