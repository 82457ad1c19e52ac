using System;
using System.IO;
using System.Linq;
using Xunit;

// The engine stand-in is one static world: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the host as the README's start command does and types commands into it.</summary>
static class Play
{
	/// <summary>A fresh data folder.</summary>
	public static string NewData()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>A data folder whose levels.xml (read by the editor's Load) is the game's levels with the given change.</summary>
	public static string LevelsData(Func<string, string> change)
	{
		var data = NewData();
		var xml = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "levels.xml"));
		File.WriteAllText(Path.Combine(data, "levels.xml"), change(xml));
		return data;
	}

	/// <summary>The host on data (a fresh folder when null), taken from the Title scene to the main menu.</summary>
	public static Host Start(string data = null, bool grid = false, bool serviceDown = false)
	{
		var host = new Host(data ?? NewData(), 1, grid, serviceDown);
		host.Do("tap Start", "wait 3");
		return host;
	}

	/// <summary>Types the lines and returns all that the host printed.</summary>
	public static string Do(this Host host, params string[] lines)
	{
		return string.Concat(lines.Select(host.Run));
	}

	/// <summary>What show prints.</summary>
	public static string Show(this Host host)
	{
		return host.Run("show");
	}
}
