// Replaces DOTween (a tweening library for Unity): a tween's timeline (delay, loops, ease), kill and wait.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease { Linear, InCubic, OutQuad, InOutQuad }

	public enum LoopType { Restart, Yoyo }

	public abstract class Tween
	{
		internal float delay;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal Ease ease = DOTween.defaultEaseType;
		internal bool isActive = true;
		internal bool isComplete;
		internal float elapsed;

		// One cycle's length.
		internal abstract float Duration { get; }

		// Sets what the tween moves to its point at the given time of one cycle (0 to Duration).
		internal abstract void Apply(float time);

		// The whole length, delay and loops included; infinite when looping forever.
		internal float FullDuration
		{
			get { return loops < 0 ? float.PositiveInfinity : delay + Duration * loops; }
		}

		internal void Advance(float deltaTime)
		{
			elapsed += deltaTime;
			Goto(elapsed);
			if (elapsed >= FullDuration)
			{
				isComplete = true;
				isActive = false;
			}
		}

		// Puts the tween where it is at the given time from its start, delay included.
		internal void Goto(float time)
		{
			float t = time - delay;
			if (t < 0) return;
			float d = Duration;
			int cycle = d > 0 ? (int)(t / d) : 0;
			float local = d > 0 ? t - cycle * d : 0;
			if (loops >= 0 && (cycle >= loops || d <= 0))
			{
				cycle = Math.Max(loops - 1, 0);
				local = d;
			}
			ApplyCycle(cycle, local);
		}

		void ApplyCycle(int cycle, float local)
		{
			// A Yoyo tween plays its odd cycles backwards.
			Apply(loopType == LoopType.Yoyo && cycle % 2 == 1 ? Duration - local : local);
		}

		// With complete, the tween first jumps to its end (a tween looping forever: to the end of its current cycle).
		public void Kill(bool complete = false)
		{
			if (!isActive) return;
			if (complete)
			{
				float d = Duration;
				if (loops < 0) ApplyCycle(d > 0 ? (int)(Math.Max(0, elapsed - delay) / d) : 0, d);
				else Goto(FullDuration);
				isComplete = true;
			}
			isActive = false;
		}

		// Waits in a coroutine until the tween has completed or is killed.
		public CustomYieldInstruction WaitForCompletion()
		{
			return new WaitForTween(this);
		}

		sealed class WaitForTween : CustomYieldInstruction
		{
			Tween tween;
			internal WaitForTween(Tween tween) { this.tween = tween; }
			public override bool keepWaiting { get { return tween.isActive; } }
		}

		internal static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.InCubic: return t * t * t;
				case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
				case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (2 - 2 * t) * (2 - 2 * t) / 2;
				default: return t;
			}
		}
	}

	public class Tweener : Tween
	{
		DG.Tweening.Core.DOSetter<float> setter;
		float from, to, duration;

		internal Tweener(DG.Tweening.Core.DOSetter<float> setter, float from, float to, float duration)
		{
			this.setter = setter;
			this.from = from;
			this.to = to;
			this.duration = duration;
		}

		internal override float Duration { get { return duration; } }

		internal override void Apply(float time)
		{
			float t = duration > 0 ? time / duration : 1;
			setter(from + (to - from) * Evaluate(ease, t));
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			return t;
		}

		// loops -1 repeats forever.
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			t.loops = loops;
			t.loopType = loopType;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.delay = delay;
			return t;
		}
	}
}
