// The host's part: builds in code the scene that Unity would load, and turns the player's commands into mouse
// input over frames of 1/60 s. Blank sprites and clips stand for the art.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public static class Host
{
	/// <summary>
	/// One Loop.Step per frame; Wait turns seconds into a whole number of these frames.
	/// </summary>
	const float FrameTime = 1f / 60;

	/// <summary>
	/// Places the new object at x, y relative to parent, or in the world when parent is null; layer
	/// 0 is Default.
	/// </summary>
	static GameObject Make(string name, Transform parent, float x, float y, int layer = 0)
	{
		GameObject go = new GameObject(name) { layer = layer };
		go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y);
		return go;
	}

	static void Circle(GameObject go, float radius, bool trigger = false)
	{
		CircleCollider2D col = go.AddComponent<CircleCollider2D>();
		col.radius = radius;
		col.isTrigger = trigger;
	}

	/// <summary>
	/// A root object whose WayPoint children, in the given order, are the points of a path.
	/// </summary>
	static void Path(string name, params Vector3[] points)
	{
		Transform path = Make(name, null, 0, 0).transform;
		foreach (Vector3 p in points)
			Make("WayPoint", path, p.x, p.y);
	}

	public static void Build()
	{
		// Both names are new to LayerMask here, so Desk gets layer 8 and Outside layer 9.
		int desk = LayerMask.NameToLayer("Desk"), outside = LayerMask.NameToLayer("Outside");
		// Trigger messages are never sent between an Outside and a Desk collider.
		Physics2D.IgnoreLayerCollision(desk, outside);

		// Fields can be filled in after AddComponent because Awake and Start run only at the first
		// Loop.Step.
		GameAudio audio = Make("GameAudio", null, 0, 0).AddComponent<GameAudio>();
		audio.MixerGroupMusic = new AudioMixerGroup { name = "Music" };
		audio.MixerGroupAmbiant = new AudioMixerGroup { name = "Ambiant" };
		audio.MixerGroupScreams = new AudioMixerGroup { name = "Screams" };
		audio.MixerGroupTruck = new AudioMixerGroup { name = "Truck" };
		Make("Scene", null, 0, 0).AddComponent<Scene>();

		// Prefabs live under an inactive root.
		Transform prefabs = Make("Prefabs", null, 0, 0).transform;
		// Objects under this inactive root get no messages and are not listed by
		// FindObjectsOfType; Instantiate copies them as new active roots.
		prefabs.gameObject.SetActive(false);
		GameObject ballGo = Make("Ball", prefabs, 0, 0, desk);
		ballGo.AddComponent<SpriteRenderer>();
		Ball ball = ballGo.AddComponent<Ball>();
		Cone[] cones = new Cone[3];
		for (int i = 0; i < 3; i++) {
			GameObject go = Make("Cone" + (i + 1), prefabs, 0, 0, desk);
			Circle(go, 0.8f);
			// Only colliders on layer 0, where the kids are made, reach the cone's OnDragEnded;
			// Cone1, Cone2 and Cone3 hold 1, 2 and 3 scoops.
			go.AddComponent<DraggableObject>().layerMask = 1 << 0; // the kids' layer
			cones[i] = go.AddComponent<Cone>();
			cones[i].capacity = i + 1;
			cones[i].ballTemplate = ball;
		}
		// x -10 is Slot0's position, and a clone starts where its template stands, so each kid
		// appears at slot 0.
		GameObject kidGo = Make("Kid", prefabs, -10, 0);
		kidGo.AddComponent<SpriteRenderer>();
		Circle(kidGo, 0.5f);
		Kid kid = kidGo.AddComponent<Kid>();
		kid.Speed = 1;
		kid.ExitDuration = 4;
		kid.TimeoutWaitingIceCream = 10;
		kid.TimeoutWaitingIceCream2 = 15;
		kid.TimeoutWaitingIceCream3 = 20;
		kid.Skins.Add(new Sprite());
		kid.AudioScreams.Add(new AudioClip { name = "Scream01" });
		kid.bubble = Make("Bubble", kidGo.transform, 0, 2);
		kid.coneHolder = Make("ConeHolder", kid.bubble.transform, 0, 0);
		kid.bubbleHappy = Make("BubbleHappy", kidGo.transform, 0, 2);
		kid.bubbleUnhappy = Make("BubbleUnhappy", kidGo.transform, 0, 2);
		kid.IceCreamPos = Make("IceCreamPos", kidGo.transform, 0.5f, 0.5f);
		// The bubbles start hidden; Program shows a kid's order, happiness or unhappiness only
		// while the matching bubble is active.
		foreach (GameObject bubble in new[] { kid.bubble, kid.bubbleHappy, kid.bubbleUnhappy })
			bubble.SetActive(false);

		WaitingLine line = Make("WaitingLine", null, 0, 0).AddComponent<WaitingLine>();
		// Slots at x -10, -7.5, -5, -2.5 and 0; slot 4, the last, is the counter.
		for (int i = 0; i < 5; i++)
			line.slots.Add(Make("Slot" + i, line.transform, -10 + 2.5f * i, 0).transform);
		Path("LeavingPathSuccess", new Vector3(3, -2), new Vector3(6, -2), new Vector3(12, -2));
		Path("LeavingPathFailure", new Vector3(-2, -4), new Vector3(-12, -4));

		IceTruck truck = Make("Truck", null, 9, 3).AddComponent<IceTruck>();
		truck.gameObject.AddComponent<Animator>();
		truck.bruitsPorte = new List<AudioClip> { new AudioClip { name = "Door01" } };

		GameObject hand = Make("Hand", null, 6, -2, outside);
		hand.AddComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.5f);
		Circle(hand, 1, true);
		hand.AddComponent<Hand>();

		DeskManager deskManager = Make("Desk", null, 0, 4, desk).AddComponent<DeskManager>();
		deskManager.conePlace = Make("ConePlace", deskManager.transform, 0, 0, desk).transform;
		for (int i = 0; i < 3; i++) {
			// Relative to the desk at (0, 4): providers at x -6, -4 and -2, pots at x 2, 4 and 6.
			GameObject go = Make("ConeProvider" + (i + 1), deskManager.transform, -6 + 2 * i, 0, desk);
			Circle(go, 0.8f);
			ConeProvider provider = go.AddComponent<ConeProvider>();
			provider.template = cones[i];
			deskManager.coneProviders.Add(provider);

			GameObject potGo = Make("Pot" + (i + 1), deskManager.transform, 2 + 2 * i, 0, desk);
			Circle(potGo, 0.8f);
			potGo.AddComponent<DraggableObject>();
			Pot pot = potGo.AddComponent<Pot>();
			pot.fg = Make("Fg", potGo.transform, 0, 0, desk).AddComponent<SpriteRenderer>();
			pot.top = Make("Top", potGo.transform, 0, 0, desk).AddComponent<SpriteRenderer>();
			pot.template = ball;
			// Pots 1 to 3 start as Vanilla, Chocolate and Strawberry.
			pot.startFlavour = (Flavour)i;
			deskManager.pots.Add(pot);
		}

		// Game.instance is set only in Game's Awake, which runs in the first Step before any
		// Start.
		Game game = Make("Game", null, 0, 0).AddComponent<Game>();
		game.waitingLine = line;
		game.truck = truck;
		game.desk = deskManager;
		game.kidTemplate = kid;
	}

	static void Frame(float x, float y, bool held)
	{
		// Loop.Step reads a press or release from the change of mouseHeld since the previous
		// frame.
		Loop.mouse = new Vector3(x, y);
		Loop.mouseHeld = held;
		Loop.Step(FrameTime);
	}

	public static void Wait(float seconds)
	{
		// Rounds to whole frames: 0.5 s gives 30 frames and under 1/120 s none; the mouse keeps
		// its last state meanwhile.
		for (int i = 0; i < Math.Round(seconds / FrameTime); i++)
			Loop.Step(FrameTime);
	}

	public static void Click(float x, float y)
	{
		Frame(x, y, true);
		Frame(x, y, false);
	}

	// Pressed at the first point, moved over ten frames, released at the second.
	public static void Drag(float x1, float y1, float x2, float y2)
	{
		// Eleven held frames for i from 0 to 10; the first carries the press at the start point,
		// and the release comes at the end point.
		for (int i = 0; i <= 10; i++)
			Frame(x1 + (x2 - x1) * i / 10, y1 + (y2 - y1) * i / 10, true);
		Frame(x2, y2, false);
	}
}
