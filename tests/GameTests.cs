/*
 * Plays the ice-cream game end to end through simulated clicks, drags and waits, then asserts on
 * scene objects, tweens, playing audio and score. The constructor rebuilds the scene for every
 * test, so each one starts from the same state. The helpers turn components into world x and y for
 * Host input, and MakeCone and ServeRight combine provider clicks and pot drags into a whole
 * order. Assertions read Game and DeskManager fields, the waiting line, and GameAudio's sources.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Xunit;

// One class: the engine is static. Each test starts from the example's scene, half a second in.
public class GameTests
{
	readonly Game game;
	readonly DeskManager desk;

	public GameTests()
	{
		// Loop is emptied before Host.Build, so each test's scene is built on a cleared Loop.
		Loop.Clear();
		Host.Build();
		Host.Wait(0.5f);
		game = Game.instance;
		desk = game.desk;
	}

	/// <summary>
	/// Only x and y of the transform are passed, so z plays no part in where the click or drag
	/// lands.
	/// </summary>
	static void Click(Component c) => Host.Click(c.transform.position.x, c.transform.position.y);
	static void Drag(Component from, float x, float y) => Host.Drag(from.transform.position.x, from.transform.position.y, x, y);
	static void Drag(Component from, Component to) => Drag(from, to.transform.position.x, to.transform.position.y);
	/// <summary>
	/// Returns clip names in the order FindObjectsOfType yields them, and the Start test compares
	/// that order exactly.
	/// </summary>
	static string[] Playing() => Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying).Select(a => a.clip.name).ToArray();
	static AudioSource Source(string name) => GameObject.Find(name).GetComponent<AudioSource>();
	/// <summary>
	/// Enumerating a Transform visits direct children only, so balls parented to a cone are not
	/// counted as on the desk.
	/// </summary>
	int OnDesk<T>() where T : Component => desk.transform.Cast<Transform>().Count(t => t.GetComponent<T>() != null);
	/// <summary>
	/// The kid at the counter is the one in the waiting line's last slot index.
	/// </summary>
	Kid CounterKid() => game.waitingLine.GetKid(game.waitingLine.GetLastSlotIndex());

	void MakeCone(int capacity, Dictionary<Flavour, int> flavours)
	{
		// Providers are indexed by capacity minus one, so capacity 2 clicks coneProviders[1]. Each
		// flavour count becomes that many drags from the pot at the flavour's enum value.
		Click(desk.coneProviders[capacity - 1]);
		foreach (KeyValuePair<Flavour, int> kv in flavours)
			for (int i = 0; i < kv.Value; i++)
				Drag(desk.pots[(int)kv.Key], desk.conePlace);
	}

	Cone ServeRight(Kid kid)
	{
		// Builds exactly the requested cone and captures activeCone before the drag, because
		// serving leaves activeCone null.
		MakeCone(kid.coneDesc.coneTemplate.capacity, kid.coneDesc.flavours);
		Cone cone = desk.activeCone;
		Drag(desk.conePlace, kid);
		return cone;
	}

	[Fact]
	public void Start_PlaysMusicAndAmbience_AndSpawnsAKid()
	{
		Assert.Same(Object.FindObjectOfType(typeof(GameAudio)), GameAudio.SingletonComponent);
		Assert.Equal(new[] { "Audio/Track02", "Audio/Garden01" }, Playing());
		Assert.True(Source("Ambient").loop);
		Assert.Single(Object.FindObjectsOfType<Kid>());
	}

	[Fact]
	public void Queue_KidsWalkToTheCounterAndWaitBehind_BubbleHidesOutOfTheTutorial()
	{
		// With the tutorial off, the bubble is expected to hide once the kid has waited.
		game.tutorial = false;
		Kid first = Object.FindObjectsOfType<Kid>().Single();
		Assert.Same(first, CounterKid());
		// After 3.1 s the bubble shows. After 8 s more the kid stands at the origin with the
		// bubble hidden, and slot 3 holds the next kid at x = -2.5.
		Host.Wait(3.1f);
		Assert.True(first.bubble.activeSelf);
		Host.Wait(8);
		Assert.Same(first, CounterKid());
		Assert.Equal(new Vector3(0, 0), first.transform.position);
		Assert.False(first.bubble.activeSelf);
		Kid second = game.waitingLine.GetKid(3);
		Assert.Equal(new Vector3(-2.5f, 0), second.transform.position);
		Assert.False(second.bubble.activeSelf);
	}

	[Fact]
	public void Tutorial_HintsTheProviderThenThePots_AndTheKidWaits()
	{
		Host.Wait(3.7f);
		Kid kid = CounterKid();
		// The first provider tweens as a hint. Clicking any provider, here the third, stops it,
		// and then exactly the pots whose flavour is in the order tween.
		Assert.True(DOTween.IsTweening(desk.coneProviders[0].transform));
		Click(desk.coneProviders[2]);
		Assert.False(DOTween.IsTweening(desk.coneProviders[0].transform));
		foreach (Pot pot in desk.pots)
			Assert.Equal(kid.coneDesc.flavours.ContainsKey(pot.flavour), DOTween.IsTweening(pot.transform));
		Pot hinted = desk.pots.First(p => DOTween.IsTweening(p.transform));
		Drag(hinted, desk.conePlace);
		Assert.False(DOTween.IsTweening(hinted.transform));
		// During the tutorial the kid is still at the counter 40 s later. Serving even a one-scoop
		// partial cone ends the tutorial.
		Host.Wait(40);
		Assert.Same(kid, CounterKid());
		Assert.True(kid.bubble.activeSelf);
		Drag(desk.conePlace, kid);
		Assert.False(game.tutorial);
	}

	[Fact]
	public void MakeCone_ProviderGivesOneCone_ScoopsGoOnItOrBackToThePot()
	{
		// A pot dragged while no cone exists yields no ball.
		Drag(desk.pots[0], desk.conePlace);
		Assert.Equal(0, OnDesk<Ball>());
		Click(desk.coneProviders[1]);
		Cone cone = desk.activeCone;
		Assert.Equal(2, cone.capacity);
		// A provider click while a cone is active keeps that cone and adds none.
		Click(desk.coneProviders[2]);
		Assert.Same(cone, desk.activeCone);
		Assert.Equal(1, OnDesk<Cone>());
		// A scoop dropped at (0, -6) stays on the desk briefly and is gone after 0.6 s.
		Drag(desk.pots[1], 0, -6);
		Assert.Equal(1, OnDesk<Ball>());
		Host.Wait(0.6f);
		Assert.Equal(0, OnDesk<Ball>());
		MakeCone(2, new Dictionary<Flavour, int> { [Flavour.Vanilla] = 1, [Flavour.Strawberry] = 1 });
		Assert.Same(cone, desk.activeCone);
		Assert.True(cone.isFull);
		// A full cone takes no more scoops, and its children keep pour order: vanilla, then
		// strawberry.
		Drag(desk.pots[1], desk.conePlace);
		Host.Wait(0.6f);
		Assert.Equal(0, OnDesk<Ball>());
		Assert.Equal(new[] { Flavour.Vanilla, Flavour.Strawberry }, cone.transform.Cast<Transform>().Select(t => t.GetComponent<Ball>().flavour));
	}

	[Fact]
	public void Serve_RightConeScores_WrongConeLooses_ElsewhereGoesBack()
	{
		Host.Wait(3.7f);
		Kid kid = CounterKid();
		Cone served = ServeRight(kid);
		Assert.Null(desk.activeCone);
		Assert.Same(kid.IceCreamPos.transform, served.transform.parent);
		Assert.True(kid.bubbleHappy.activeSelf);
		// The score is IcePoints per scoop; for example, a three-scoop cone gives 3 * IcePoints.
		int score = game.IcePoints * kid.coneDesc.coneTemplate.capacity;
		Assert.Equal(score, game.GetScore());

		MakeCone(1, new Dictionary<Flavour, int>());
		Cone cone = desk.activeCone;
		Drag(desk.conePlace, kid);
		// Unity's == reports a destroyed object as null, so this checks the extra cone was
		// destroyed with no score change.
		Assert.True(cone == null);
		Assert.Equal(score, game.GetScore());

		Host.Wait(8);
		Kid next = CounterKid();
		// capacity % 3 + 1 maps 1→2, 2→3 and 3→1, so the cone is always the wrong size.
		MakeCone(next.coneDesc.coneTemplate.capacity % 3 + 1, new Dictionary<Flavour, int>());
		cone = desk.activeCone;
		// A cone dropped on empty space returns to the cone place.
		Drag(desk.conePlace, 0, -6);
		Assert.Equal(desk.conePlace.position, cone.transform.position);
		Drag(desk.conePlace, next);
		Assert.True(cone == null);
		Assert.True(next.bubbleUnhappy.activeSelf);
		Assert.Equal(1, game.losses);
		Assert.Equal(score, game.GetScore());
	}

	[Fact]
	public void TimeOut_KidLeavesUnhappy_AndTheNextMovesUp()
	{
		game.tutorial = false;
		Host.Wait(3.7f);
		Kid kid = CounterKid();
		// Indexed by flavour count, with slot 0 unused; for example, two flavours give
		// TimeoutWaitingIceCream2 + 2. The waits then probe 0.3 s before and 0.1 s after that
		// point.
		float timeout = new[] { 0, kid.TimeoutWaitingIceCream, kid.TimeoutWaitingIceCream2, kid.TimeoutWaitingIceCream3 }[kid.coneDesc.flavours.Count] + 2;
		Host.Wait(timeout - 0.3f);
		Assert.Same(kid, CounterKid());
		Assert.Equal(0, game.losses);
		Kid next = game.waitingLine.GetKid(3);
		Host.Wait(0.4f);
		Assert.True(kid.bubbleUnhappy.activeSelf);
		Assert.Equal(1, game.losses);
		// 1.1 s later the next kid has moved up and stands at the origin.
		Host.Wait(1.1f);
		Assert.Same(next, CounterKid());
		Assert.Equal(new Vector3(0, 0), next.transform.position);
	}

	[Fact]
	public void Catch_ClickOnTheHandSendsTheKidToTheTruck()
	{
		Host.Wait(3.7f);
		Kid kid = CounterKid();
		ServeRight(kid);
		SpriteRenderer hand = GameObject.Find("Hand").GetComponent<SpriteRenderer>();
		// Polls in 0.1 s steps, for up to 10 s in total, until the hand sprite is enabled.
		for (int i = 0; i < 100 && !hand.enabled; i++)
			Host.Wait(0.1f);
		Assert.True(DOTween.IsTweening(hand));
		int capacity = kid.coneDesc.coneTemplate.capacity;
		Click(hand);
		Host.Wait(0.6f);
		Assert.True(kid == null);
		Assert.False(hand.enabled);
		// A catch adds CatchPoints per scoop on top of the serve, for example (IcePoints +
		// CatchPoints) * 2 for two scoops.
		Assert.Equal((game.IcePoints + game.CatchPoints) * capacity, game.GetScore());
		Assert.Equal(1, game.monsterScore);
		Assert.Contains("Door01", Playing());
		Assert.Contains("Scream01", Playing());

		// The hand is now disabled, so another click does not raise monsterScore.
		Click(hand);
		Assert.Equal(1, game.monsterScore);
	}

	[Fact]
	public void Audio_CrossFadesTheMusic_AndTurnsThePools()
	{
		GameAudio audio = GameAudio.GetGameAudio();
		AudioSource a = Source("TrackA"), b = Source("TrackB");
		// From the call, A is fading at 0.15 s, both are silent at 0.35 s, B is rising at 0.7 s,
		// and B is at full volume on Track02 at 1 s.
		audio.PlayNextMusic();
		Host.Wait(0.15f);
		Assert.True(a.isPlaying);
		Assert.InRange(a.volume, 0.3f, 0.7f);
		Host.Wait(0.2f);
		Assert.False(a.isPlaying || b.isPlaying);
		Host.Wait(0.35f);
		Assert.True(b.isPlaying);
		Assert.InRange(b.volume, 0.1f, 0.7f);
		Host.Wait(0.3f);
		Assert.Equal(1, b.volume);
		Assert.Equal("Audio/Track02", b.clip.name);

		AudioClip scream = new AudioClip { name = "scream" }, door = new AudioClip { name = "door" };
		// Null arguments are accepted without an exception.
		audio.PlaySFx(null, null);
		// The 32nd scream lands on Sfx_31. The truck door then goes to Sfx_0 while Sfx_1 keeps its
		// scream, so the pool wraps around.
		for (int i = 0; i < 32; i++)
			audio.PlayScream(scream);
		Assert.Equal(audio.MixerGroupScreams, Source("Sfx_31").outputAudioMixerGroup);
		audio.PlayTruck(door);
		Assert.Equal(door, Source("Sfx_0").clip);
		Assert.Equal(audio.MixerGroupTruck, Source("Sfx_0").outputAudioMixerGroup);
		Assert.Equal(scream, Source("Sfx_1").clip);

		// A null clip yields no loop source. Stopping one loop leaves the others playing until
		// StopAllSFxLoops.
		Assert.Null(audio.PlaySFxLoop(null, null));
		AudioSource first = audio.PlaySFxLoop(scream, null), second = audio.PlaySFxLoop(door, null);
		Assert.Same(Source("SfxLoop_0"), first);
		Assert.True(first.loop && first.isPlaying && second.isPlaying);
		audio.StopSFxLoop(first);
		Assert.False(first.isPlaying);
		Assert.True(second.isPlaying);
		audio.StopAllSFxLoops();
		Assert.False(second.isPlaying);
	}
}
