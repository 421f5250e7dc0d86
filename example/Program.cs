// The start: registers the scene builders with the engine stand-in's player, loads scene 0 (or the
// scene named by the first argument) and plays the commands read from standard input.
using System;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Scenes.Register();
		Player.Load(args.Length > 0 ? int.Parse(args[0]) : 0);
		Player.Run(Console.In);
	}
}
