// Stand-in for the game (PointBlank.exe): prints the folder it was started in and exits.
using System;
using System.IO;

namespace PointBlank
{
	static class Program
	{
		static void Main()
		{
			Console.WriteLine("game started in " + Directory.GetCurrentDirectory());
		}
	}
}
