/*
 * Builds one scene, then passes each non-blank line from standard input to Run and prints the
 * reply until input ends.
 */
using System;

public static class Program {
	public static void Main() {
		var scene = GameScene.Build();
		Console.WriteLine("Type: <frames> [key ...] [mouse X Y] [touch X Y]   (50 frames = 1 s; keys A D LeftArrow RightArrow T Space Backspace Greater Less)");
		string line;
		while ((line = Console.ReadLine()) != null) {
			if (line.Trim().Length > 0) {
				Console.WriteLine(scene.Run(line));
			}
		}
	}
}
