// The host's start: reads the options, then feeds each line of standard input to the Host and prints what it shows.
using System;
using System.IO;

static class Program
{
	static int Main(string[] args)
	{
		string data = "data";
		int seed = 0;
		bool grid = false, serviceDown = false;
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--data": data = args[++i]; break;
				case "--seed": seed = int.Parse(args[++i]); break;
				case "--grid": grid = true; break;
				case "--service-down": serviceDown = true; break;
				default:
					Console.Error.WriteLine("usage: host [--data DIR] [--seed N] [--grid] [--service-down]");
					return 2;
			}
		}
		Directory.CreateDirectory(data);
		var host = new Host(Path.GetFullPath(data), seed, grid, serviceDown);
		string line;
		while (!host.Ended && (line = Console.ReadLine()) != null)
			Console.Write(host.Run(line));
		return 0;
	}
}
