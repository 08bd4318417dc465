/*
 * Reads flag and value pairs from the command line, sets up the driver, loads the start scene,
 * then passes each standard input line to the driver until it returns false or input ends.
 */
using System;
using UnityEngine;

namespace GamePlayer
{
	// The host program: starts a scene and plays it from commands typed on standard input.
	static class Program
	{
		static int Main(string[] args)
		{
			string scene = "splash", prefs = "player.prefs", updateUrl = string.Empty;
			// Arguments are taken in pairs, so an odd trailing argument is ignored, and any
			// unknown flag prints the usage and exits with code 2.
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--scene") scene = args[i + 1];
				else if (args[i] == "--prefs") prefs = args[i + 1];
				else if (args[i] == "--update-url") updateUrl = args[i + 1];
				else { Console.Error.WriteLine("usage: Player [--scene NAME] [--prefs FILE] [--update-url URL]"); return 2; }
			}
			Driver.Setup(prefs, updateUrl);
			Driver.Load(scene);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (Console.IsInputRedirected) Player.Print("> " + line);
				if (!Driver.Run(line)) break;
			}
			return 0;
		}
	}
}
