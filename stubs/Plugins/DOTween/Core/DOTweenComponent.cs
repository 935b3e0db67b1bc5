// Replaces DOTween (a tweening library for Unity): the hidden object that moves all tweens on each frame, and the setter type.
using UnityEngine;

namespace DG.Tweening.Core
{
	public delegate void DOSetter<T>(T pNewValue);

	public class DOTweenComponent : MonoBehaviour
	{
		void Update()
		{
			DOTween.Update(Time.deltaTime);
		}
	}
}
