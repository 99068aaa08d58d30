/*
 * Inspector-serializable data: a time, a duration limited to 0.5–30, and words that each carry
 * their own colorize time.
 */
using System;
using UnityEngine;

[Serializable]
public struct KaraokeText
{
	public float Time;

	[Range(0.5f, 30f)]
	public float Duration;

	public TextAndTime[] Words;
}

[Serializable]
public struct TextAndTime
{
	public string Word;
	public float ColorizeTime;
}
