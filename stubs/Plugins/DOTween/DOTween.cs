// Replaces DOTween (a tweening library for Unity): its entry point, written from the game's calls.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	public enum LogBehaviour { Default, Verbose, ErrorsOnly }

	public static class DOTween
	{
		public static Ease defaultEaseType = Ease.OutQuad;
		// Safe mode: a tween whose setter throws is killed instead of stopping every tween.
		public static bool useSafeMode = true;
		public static LogBehaviour logBehaviour = LogBehaviour.Default;

		internal static readonly List<Tween> active = new List<Tween>();
		static DOTweenComponent driver;

		public static void Init(bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour)
		{
			DOTween.useSafeMode = useSafeMode;
			DOTween.logBehaviour = logBehaviour;
			Driver();
		}

		public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
		{
			return Play(new Tweener(setter, startValue, endValue, duration));
		}

		public static Sequence Sequence()
		{
			return Play(new Sequence());
		}

		static T Play<T>(T tween) where T : Tween
		{
			Driver();
			active.Add(tween);
			return tween;
		}

		static void Driver()
		{
			if (driver != null) return;
			var go = new GameObject("[DOTween]");
			UnityEngine.Object.DontDestroyOnLoad(go);
			driver = go.AddComponent<DOTweenComponent>();
		}

		// Moves every playing tween on by deltaTime; the driver calls it once a frame.
		internal static void Update(float deltaTime)
		{
			foreach (Tween t in active.ToArray())
			{
				if (!t.isActive) continue;
				if (!useSafeMode)
				{
					t.Advance(deltaTime);
					continue;
				}
				try { t.Advance(deltaTime); }
				catch (Exception e)
				{
					if (logBehaviour != LogBehaviour.ErrorsOnly) Debug.LogWarning("DOTween: tween killed after an error in its setter: " + e.Message);
					t.Kill(false);
				}
			}
			active.RemoveAll(t => !t.isActive);
		}
	}
}
