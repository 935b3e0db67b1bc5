// Replaces DOTween (a tweening library for Unity): a sequence, tweens placed one after another or side by side.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
	public sealed class Sequence : Tween
	{
		readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
		float lastStart;

		internal Sequence() { }

		internal override float Duration
		{
			get
			{
				float d = 0;
				foreach (var item in items) d = Math.Max(d, item.Key + item.Value.FullDuration);
				return d;
			}
		}

		// Places the tween at the end of the sequence.
		public Sequence Append(Tween t)
		{
			return Insert(Duration, t);
		}

		// Places the tween at the start of the one appended or joined last.
		public Sequence Join(Tween t)
		{
			return Insert(lastStart, t);
		}

		Sequence Insert(float atPosition, Tween t)
		{
			DOTween.active.Remove(t);
			lastStart = atPosition;
			items.Add(new KeyValuePair<float, Tween>(atPosition, t));
			return this;
		}

		internal override void Apply(float time)
		{
			foreach (var item in items) item.Value.Goto(time - item.Key);
		}
	}
}
