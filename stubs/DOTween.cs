// A small replacement for the DOTween tweening library (DG.Tweening, not served by NuGet), with only the calls
// that the game makes. Tweens really move their targets; the engine stand-in's Loop updates them every frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
	public enum LoopType { Restart, Yoyo }

	public enum Ease { Linear, InOutSine }

	public class Tweener
	{
		internal readonly UnityEngine.Object target;
		readonly float duration;
		readonly Func<Action<float>> begin;
		Action<float> apply;
		float elapsed, delay;
		int loops = 1, loop;
		LoopType loopType;
		/// <summary>
		/// Tweens without SetEase run linearly here, whereas DOTween's default ease is OutQuad.
		/// </summary>
		Ease ease;
		Action onUpdate, onComplete;
		internal Action<int> onWaypointChange;

		// begin is called when the tween starts, after its delay: it reads the start value and gives the setter.
		internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> begin)
		{
			this.target = target;
			this.duration = duration;
			this.begin = begin;
			DOTween.tweens.Add(this);
		}

		public Tweener SetLoops(int count, LoopType type) { loops = count; loopType = type; return this; }
		public Tweener SetEase(Ease e) { ease = e; return this; }
		public Tweener SetDelay(float seconds) { delay = seconds; return this; }
		public Tweener OnUpdate(Action action) { onUpdate = action; return this; }
		public Tweener OnComplete(Action action) { onComplete = action; return this; }
		public Tweener OnWaypointChange(Action<int> action) { onWaypointChange = action; return this; }
		public void Kill() => DOTween.tweens.Remove(this);

		internal void Update(float deltaTime)
		{
			if (target == null) {
				Kill();
				return;
			}
			if ((delay -= deltaTime) > 0)
				return;
			apply = apply ?? begin();
			elapsed += deltaTime;
			bool end = elapsed >= duration;
			float t = end ? 1 : elapsed / duration;
			if (loopType == LoopType.Yoyo && loop % 2 == 1)
				t = 1 - t;
			apply(ease == Ease.InOutSine ? 0.5f - 0.5f * MathF.Cos(MathF.PI * t) : t);
			onUpdate?.Invoke();
			if (!end)
				return;
			elapsed = 0;
			if (++loop == loops) {
				Kill();
				onComplete?.Invoke();
			}
		}
	}

	public static class DOTween
	{
		internal static readonly List<Tweener> tweens = new List<Tweener>();

		public static bool IsTweening(object target) => tweens.Any(t => ReferenceEquals(t.target, target));

		internal static void Update(float deltaTime)
		{
			foreach (Tweener t in tweens.ToList())
				if (tweens.Contains(t))
					t.Update(deltaTime);
		}
	}

	public static class ShortcutExtensions
	{
		static Vector3 Lerp(Vector3 a, Vector3 b, float k) => k >= 1 ? b : a + (b - a) * k;

		public static Tweener DOMove(this Transform t, Vector3 end, float duration) =>
			new Tweener(t, duration, () => { Vector3 from = t.position; return k => t.position = Lerp(from, end, k); });

		public static Tweener DOScale(this Transform t, float end, float duration) =>
			new Tweener(t, duration, () => { Vector3 from = t.localScale; return k => t.localScale = Lerp(from, new Vector3(end, end, end), k); });

		public static Tweener DOFade(this SpriteRenderer s, float end, float duration) =>
			new Tweener(s, duration, () => {
				float from = s.color.a;
				return k => { Color c = s.color; c.a = k >= 1 ? end : from + (end - from) * k; s.color = c; };
			});

		// Goes through the points at an even speed; the start counts as waypoint 0.
		public static Tweener DOPath(this Transform t, Vector3[] path, float duration)
		{
			Tweener tween = null;
			tween = new Tweener(t, duration, () => {
				Vector3[] points = path.Prepend(t.position).ToArray();
				float[] at = new float[points.Length];
				for (int i = 1; i < points.Length; i++)
					at[i] = at[i - 1] + Vector3.Distance(points[i - 1], points[i]);
				int reached = 0;
				return k => {
					float d = k * at[at.Length - 1];
					int i = 1;
					while (i < points.Length - 1 && at[i] < d)
						i++;
					float length = at[i] - at[i - 1];
					t.position = Lerp(points[i - 1], points[i], k >= 1 || length <= 0 ? 1 : (d - at[i - 1]) / length);
					for (; reached + 1 < points.Length && (at[reached + 1] <= d || k >= 1); reached++)
						tween.onWaypointChange?.Invoke(reached + 1);
				};
			});
			return tween;
		}

		// A shake around the local value that ends where it started.
		static Tweener Shake(Transform t, float duration, float strength, int vibrato, bool scale) =>
			new Tweener(t, duration, () => {
				Vector3 from = scale ? t.localScale : t.localPosition;
				Vector3 direction = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
				return k => {
					Vector3 v = from + direction * (strength * (1 - k) * MathF.Sin(2 * MathF.PI * vibrato * duration * k));
					if (scale)
						t.localScale = v;
					else
						t.localPosition = v;
				};
			});

		/// <summary>
		/// The randomness argument is ignored and the shake keeps one random direction for its
		/// whole run, while DOTween's shakes change direction within the randomness angle as they
		/// vibrate.
		/// </summary>
		public static Tweener DOShakeScale(this Transform t, float duration, float strength, int vibrato, float randomness) => Shake(t, duration, strength, vibrato, true);

		public static Tweener DOShakePosition(this Transform t, float duration, float strength) => Shake(t, duration, strength, 10, false);

		public static void DOKill(this Component target)
		{
			foreach (Tweener t in DOTween.tweens.Where(t => ReferenceEquals(t.target, target)).ToList())
				t.Kill();
		}
	}
}
