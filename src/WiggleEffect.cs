/*
 * Sways the object around its starting local position: each frame X and Y get sine offsets, with Y
 * at FreqYRatio times the X frequency.
 */
using System;

using UnityEngine;

public class WiggleEffect : MonoBehaviour
{
	public float Freq;
	public float Amp;
	public float Octaves;
	public float AmpMult;
	public bool IsRandom;

	public float FreqYRatio = 0.2f;

	private float TimeFactor;
	private Vector3 Position;
	private float Timer;

	void Start()
	{
		Position = transform.localPosition;
		TimeFactor = IsRandom ? UnityEngine.Random.Range(0.7f,0.9f) : 1f;
	}

	void Update()
	{
		Timer += Time.deltaTime;

		var X = Wiggle(Freq, Amp, 1f, 0.5f, Timer);
		var Y = Wiggle(Freq * FreqYRatio, Amp, 1f, 0.5f, Timer);

		transform.localPosition = Position + new Vector3(X, Y, 0f);
	}

	private float Wiggle(float freq, float amp, float octaves = 1.0f, float ampMult = 0.5f, float? time = null)
	{
		var actualTime = time.HasValue ? time.Value : Time.time;

		var main = amp * Mathf.Sin(2.0f * Mathf.PI * freq * actualTime * TimeFactor);
		// With Update's arguments this is a 1 Hz, 0.5-unit term unaffected by Amp or TimeFactor;
		// at t = 0.25 it adds 0.5.
		var wobble = ampMult * Mathf.Sin(2.0f * Mathf.PI * octaves * actualTime);

		return main + wobble;
	}
}
