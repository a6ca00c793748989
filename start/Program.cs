// The program's start: does the Unity host's part. It loads the first scene from the scene table, then
// reads commands from standard input, one a line, and runs frames for them.
using System;
using System.IO;
using UnityEngine;

namespace Start
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--development")
				{
					Host.DevelopmentBuild = true;
				}
				else if (args[i] == "--data" && i + 1 < args.Length)
				{
					Host.PersistentDataPath = Path.GetFullPath(args[++i]);
				}
				else
				{
					Console.Error.WriteLine("usage: start [--development] [--data DIR]");
					return 2;
				}
			}

			Boot();

			string line;
			while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
			{
				if (!Commands.Run(line))
				{
					break;
				}
			}
			return 0;
		}

		/// <summary>
		/// Fills the scene table and loads the first scene: one frame builds it, and its Main and
		/// SceneManager start the game in the next ones.
		/// </summary>
		public static void Boot()
		{
			Directory.CreateDirectory(Host.PersistentDataPath);
			SceneTable.Register();
			Application.LoadLevel(SceneTable.First);
			Host.Step();
		}
	}
}
