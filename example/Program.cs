// Starts the game and reads the player's commands, one a line: click X Y, drag X1 Y1 X2 Y2, wait SECONDS.
// After each it prints what the screen would show.
using System;
using System.Globalization;
using System.Linq;
using DG.Tweening;
using UnityEngine;

static class Program
{
	static void Main()
	{
		Host.Build();
		// One frame runs every Awake and Start, which sets Game.instance before it is read.
		Host.Wait(1f / 60);
		DeskManager desk = Game.instance.desk;
		// Prints the layout once; slot 4 is the counter, the last slot Host builds.
		Console.WriteLine("cone providers: " + string.Join(", ", desk.coneProviders.Select(p => $"{p.template.capacity} at {p.transform.position}"))
			+ "; pots: " + string.Join(", ", desk.pots.Select(p => $"{p.flavour} at {p.transform.position}"))
			+ $"; desk cone at {desk.conePlace.position}; counter at {Game.instance.waitingLine.GetSlotPosition(4).position}; hand at {GameObject.Find("Hand").transform.position}");
		Print();
		string line;
		while ((line = Console.ReadLine()) != null) {
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			try {
				// Numbers use the invariant culture, so 0.5 parses the same in any locale; a bad
				// number throws FormatException, while an empty line or too few numbers throw
				// IndexOutOfRangeException.
				float[] n = words.Skip(1).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
				if (words[0] == "click")
					Host.Click(n[0], n[1]);
				else if (words[0] == "drag")
					Host.Drag(n[0], n[1], n[2], n[3]);
				else if (words[0] == "wait")
					Host.Wait(n[0]);
				else
					throw new FormatException();
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
				// An unknown or malformed command prints the usage and skips Print.
				Console.WriteLine("commands: click X Y, drag X1 Y1 X2 Y2, wait SECONDS");
				continue;
			}
			Print();
		}
	}

	static void Print()
	{
		Game game = Game.instance;
		Console.WriteLine($"score {game.GetScore()}, monster score {game.monsterScore}, losses {game.losses}, tutorial {game.tutorial}");
		Cone cone = game.desk.activeCone;
		// The scoops are the cone's child transforms, each carrying a Ball.
		Console.WriteLine(cone == null ? "desk cone: none" : $"desk cone: capacity {cone.capacity}, scoops: "
			+ string.Join(" ", cone.transform.Cast<Transform>().Select(t => t.GetComponent<Ball>().flavour)));
		// Only kids in live objects are listed, so the template under the inactive Prefabs root is
		// not.
		foreach (Kid kid in UnityEngine.Object.FindObjectsOfType<Kid>()) {
			string s = "kid at " + kid.transform.position;
			// Each order entry prints as count then flavour, e.g. "wants a cone of 2: 1 Vanilla 1
			// Chocolate".
			if (kid.bubble.activeSelf)
				s += $", wants a cone of {kid.coneDesc.coneTemplate.capacity}: " + string.Join(" ", kid.coneDesc.flavours.Select(kv => kv.Value + " " + kv.Key));
			if (kid.bubbleHappy.activeSelf)
				s += ", happy";
			if (kid.bubbleUnhappy.activeSelf)
				s += ", unhappy";
			Console.WriteLine(s);
		}
		if (GameObject.Find("Hand").GetComponent<SpriteRenderer>().enabled)
			Console.WriteLine("the hand shows");
		// An object counts as pulsing while any tween targets its transform.
		Console.WriteLine("pulsing: " + string.Join(", ", game.desk.coneProviders.Where(p => DOTween.IsTweening(p.transform)).Select(p => "cone provider " + p.template.capacity)
			.Concat(game.desk.pots.Where(p => DOTween.IsTweening(p.transform)).Select(p => "pot " + p.flavour))));
		// Lists the clip names of the sources whose isPlaying is true.
		Console.WriteLine("sounds: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying).Select(a => a.clip.name)));
	}
}
