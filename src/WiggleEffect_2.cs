/*
 * Moves the object around its starting local position each frame by summing two sine waves per
 * axis, with Y running at FreqYRatio of the X frequency.
 */
using UnityEngine;

public class WiggleEffect_2 : MonoBehaviour
{
    // -------------- INSPECTOR ---------
    [SerializeField]
    private float Freq;              // Hz equivalent (not really)
    [SerializeField]
    private float Amp;               // Same as unity units
    [SerializeField]
    private float Octaves = 1;       // Optional extra bonus for nice movement
    [SerializeField]
    private float AmpMult = 0.5f;
    [SerializeField]
    private float FreqYRatio = 0.2f;
    [SerializeField]
    private bool IsRandom;

    private float TimeFactor;
    private Vector3 Position;
    private float Timer;
    
    void Start()
    {
        // Cached once; Update then overwrites localPosition every frame, so other movers must
        // disable this component first.
        Position = transform.localPosition;
        // With IsRandom, each object runs at 0.7–0.9 of normal speed, so several copies drift out
        // of step.
        TimeFactor = IsRandom ? Random.Range(0.7f, 0.9f) : 1; // randomise speed for multiple objects
    }

    void Update()
    {
        Timer += Time.deltaTime;
        float xOffset = Wiggle(Freq, Amp, Octaves, AmpMult, Timer);
        float yOffset = Wiggle(Freq * FreqYRatio, Amp, Octaves, AmpMult, Timer);
        transform.localPosition = Position + new Vector3(xOffset, yOffset, 0);
    }
    
    /// <summary>
    /// Example: amp 2, ampMult 0.5 and octaves 1 add a second wave of amplitude 1 at the same
    /// frequency, so the offset reaches ±3. Time.time is used when no time is given.
    /// </summary>
    float Wiggle(float freq, float amp, float octaves, float ampMult, float? time = null)
    {
        float currentTime = time == null ? Time.time : (float)time;
        float baseValue = amp * Mathf.Sin(2 * Mathf.PI * freq * currentTime * TimeFactor);
        float xValue = amp * ampMult * Mathf.Sin(2 * Mathf.PI * octaves * freq * currentTime * TimeFactor);
        return baseValue + xValue;
    }
}
