/*
 * Reveals lastString on a label one character at a time from the right, flickering a random digit
 * in front of the revealed tail before each step. prefix and postfix wrap the text, and isFinished
 * turns true once the exact string is shown.
 */
using System;
using System.Collections;
using UnityEngine;

public class GainNumberTextEffect : MonoBehaviour
{
	[SerializeField]
	private UILabel label;
	private int currentCount;
	public string lastString = string.Empty;
	private string fixedString = string.Empty;
	public string prefix = string.Empty;
	public string postfix = string.Empty;
	/// <summary>
	/// With 15 flickers, each revealed character takes at least about 0.11 seconds.
	/// </summary>
	private float shuffleInterval = 0.0075f;
	private int shuffleCount = 15;

	public bool isFinished { get; private set; }

	private void Awake ()
	{
		if (label == null)
			label = GetComponent<UILabel> ();
		label.text = string.Empty;
	}

	public void StartAnimation ()
	{
		StartCoroutine (AnimateInternal ());
	}

	/// <summary>
	/// Example: for lastString "250", the revealed tail grows "0", "50", "250", then the exact text
	/// is written.
	/// </summary>
	private IEnumerator AnimateInternal ()
	{
		this.isFinished = false;
		int max = lastString.Length;
		this.currentCount = 0;
		while (max > this.currentCount) {
			for (int i=0; i<this.shuffleCount; ++i) {
				this.label.text = this.prefix + getShuffleNumber () + this.fixedString + this.postfix;
				yield return new WaitForSeconds (this.shuffleInterval);
			}
			this.currentCount++;
			this.fixedString = this.lastString.Substring (max - this.currentCount, this.currentCount);
		}
		this.label.text = this.prefix + lastString + this.postfix;
		this.isFinished = true;
	}

	private string getShuffleNumber ()
	{
		// Range(int, int) excludes its maximum, so the flicker digit runs from 0 to 8.
		return UnityEngine.Random.Range (0, 9).ToString ();
	}
}
