// The start: `dotnet run --project Host -- [SceneName]` plays the game from SceneOpening (or the
// named scene) and reads commands, one a line, from standard input.
using System;

namespace Host
{
	static class Program
	{
		static void Main(string[] args)
		{
			var runner = new GameRunner(Console.Out);
			runner.Start(args.Length > 0 ? args[0] : "SceneOpening");
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				runner.Execute(line);
			}
		}
	}
}
