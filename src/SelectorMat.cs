/*
 * Drives the material's _WaveOffset each frame with a value that eases between -waveSpeed and
 * +waveSpeed and changes direction each time the whole part of Time.time * timeFreq changes.
 */
using UnityEngine;

public class SelectorMat : MonoBehaviour
{
    private float prevTime = -100000f;
    private const float timeFreq = 0.016666668f;
    public Material material;
    public float prevValue;
    public float nextValue;
    public float waveSpeed;
    private int toggle;

    private void Update()
    {
        if (material != null)
        {
            material.SetFloat("_WaveOffset", GetFloat());
        }
    }

    private float GetFloat()
    {
        float targetTime = Time.time;
        int freqTimeTarget = (int) (targetTime * timeFreq);
        int freqTimePrev = (int) (prevTime * timeFreq);
        // prevTime starts negative, so the first call seeds nextValue with -1, and because its
        // bucket differs from the current one, the first swing runs from -1 to 1.
        if (prevTime < 0)
        {
            nextValue = -1;
        }
        if (freqTimeTarget != freqTimePrev)
        {
            prevValue = nextValue;
            if (toggle == 0)
            {
                nextValue = 1;
                toggle = 1;
            }
            else if (toggle == 1)
            {
                nextValue = -1;
                toggle = 0;
            }
        }
        prevTime = targetTime;
        // x is the fractional progress through the current bucket, from 0 to just below 1, and it
        // drives SmoothStep.
        float x = targetTime * timeFreq - freqTimeTarget;
        return Mathf.SmoothStep(prevValue, nextValue, x) * waveSpeed;
    }
}
