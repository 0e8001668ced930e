using System;
using System.IO;

namespace Host
{
	public static class Program
	{
		/// <summary>Starts the game and reads commands from a file named as the argument, or from standard input.</summary>
		public static int Main(string[] args)
		{
			GameHost.Start();
			var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
			string line;
			while ((line = input.ReadLine()) != null)
			{
				Console.WriteLine("> " + line);
				if (!GameHost.Execute(line)) return 0;
			}
			GameHost.Quit();
			return 0;
		}
	}
}
