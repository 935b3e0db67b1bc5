/*
 * Drives the UV offset of a MeshEditable on the same object each frame. For each axis, it adds a
 * value sampled from a random curve at a pseudo-random time to a value from an animation curve
 * evaluated at elapsed time, then multiplies by scale. The random sample is redrawn whenever its
 * interval elapses, and never after the first draw when the interval is negative. Elapsed time
 * restarts on the first Update after OnEnable or Start. Every instance shares one static generator
 * state.
 */
using UnityEngine;

public class MeshUvOffsetAnimationable : MonoBehaviour
{
    public const uint RANDOM_MAX_VALUE = 32767;
    private static uint randomSeed = 108169;
    /// <summary>
    /// Takes 15 bits (16 to 30) of the current seed as rand, then advances the seed with a linear
    /// congruential step that wraps modulo 2^32. A rand of 0 gives min and a rand of 32767 gives
    /// max.
    /// </summary>
    private static float randomRange(float min, float max)
    {
        uint rand = (randomSeed >> 16) & MeshUvOffsetAnimationable.RANDOM_MAX_VALUE;
        randomSeed = randomSeed * 1103515245 + 12345;
        return min + (max - min) * ((float)rand / MeshUvOffsetAnimationable.RANDOM_MAX_VALUE);
    }

    public AnimationCurve uOffsetRandom;
    public AnimationCurve vOffsetRandom;
    public Vector2 scale = Vector2.one;
    /// <summary>
    /// A negative interval disables periodic redraws. Zero redraws on every frame with a positive
    /// deltaTime.
    /// </summary>
    public float uOffsetRandomInterval = -1f;
    public float vOffsetRandomInterval = -1f;
    public AnimationCurve uOffsetAnimationCurve;
    public bool uOffsetAnimationLoop = false;
    public AnimationCurve vOffsetAnimationCurve;
    public bool vOffsetAnimationLoop = false;

    private float timeCount = 0f;
    private Vector2 uvOffsetRandom = Vector2.zero;
    private Vector2 uvOffsetRandomCount = Vector2.zero;
    /// <summary>
    /// Starts true so the first Update draws a sample.
    /// </summary>
    private bool uOffsetRandomDirty = true;
    private bool vOffsetRandomDirty = true;
    private bool dirty = false;

    MeshEditable meshEditable = null;

    void OnEnable()
    {
        dirty = true;
    }

    void Start()
    {
        this.meshEditable = this.GetComponent<MeshEditable>();
        dirty = true;
    }

    public void Update()
    {
        // Only timeCount restarts here; the random counters and stored random values carry over
        // when the component is re-enabled.
        if (dirty)
		{
			dirty = false;
            timeCount = 0f;
		}

        timeCount += Time.deltaTime;

        if (null != uOffsetRandom && 0 < uOffsetRandom.length)
        {
            if (0f <= uOffsetRandomInterval)
            {
                uvOffsetRandomCount.x += Time.deltaTime;
                if (uOffsetRandomInterval < uvOffsetRandomCount.x)
                {
                    if (0f < uOffsetRandomInterval)
                    {
                        // The modulo keeps the overshoot. With interval 0.5 and count 0.6, count
                        // becomes 0.1, so the next redraw comes after 0.4 more seconds.
                        uvOffsetRandomCount.x = uvOffsetRandomCount.x % uOffsetRandomInterval;
                    }
                    else
                    {
                        uvOffsetRandomCount.x = 0f;
                    }
                    uOffsetRandomDirty = true;
                }
            }

            if (uOffsetRandomDirty)
            {
                uOffsetRandomDirty = false;

                // The random time spans zero to the last key's time.
                var uMaxRandom = uOffsetRandom.keys[uOffsetRandom.length - 1].time;
                var randomU = randomRange(0f, uMaxRandom);
                uvOffsetRandom.x = uOffsetRandom.Evaluate(randomU);
            }
        }

        // Holds the last drawn value between redraws, and stays zero while the random curve is
        // null or empty.
        float uOffset = uvOffsetRandom.x;
        if (null != uOffsetAnimationCurve && 0 < uOffsetAnimationCurve.length)
        {
            float time = timeCount;
            if (uOffsetAnimationLoop)
            {
                var max = uOffsetAnimationCurve.keys[uOffsetAnimationCurve.length - 1].time;
                // Wrapping applies only when the last key time is positive, which avoids a modulo
                // by zero. With max 2 and timeCount 5.3, the curve is evaluated at 1.3.
                if (0f < max)
                {
                    time = timeCount % max;
                }
            }
            uOffset += uOffsetAnimationCurve.Evaluate(time);
        }

        // Without a MeshEditable, the offset is computed but never written.
        if (null != meshEditable)
        {
            meshEditable.uvOffset.x = uOffset * scale.x;
        }

        // The V axis repeats the U logic using the y components of the counters and stored values.
        if (null != vOffsetRandom && 0 < vOffsetRandom.length)
        {
            if (0f <= vOffsetRandomInterval)
            {
                uvOffsetRandomCount.y += Time.deltaTime;
                if (vOffsetRandomInterval < uvOffsetRandomCount.y)
                {
                    if (0f < vOffsetRandomInterval)
                    {
                        uvOffsetRandomCount.y = uvOffsetRandomCount.y % vOffsetRandomInterval;
                    }
                    else
                    {
                        uvOffsetRandomCount.y = 0f;
                    }
                    vOffsetRandomDirty = true;
                }
            }

            if (vOffsetRandomDirty)
            {
                vOffsetRandomDirty = false;

                var vMaxRandom = vOffsetRandom.keys[vOffsetRandom.length - 1].time;
                var randomV = randomRange(0f, vMaxRandom);
                uvOffsetRandom.y = vOffsetRandom.Evaluate(randomV);
            }
        }

        float vOffset = uvOffsetRandom.y;
        if (null != vOffsetAnimationCurve && 0 < vOffsetAnimationCurve.length)
        {
            float time = timeCount;
            if (vOffsetAnimationLoop)
            {
                var max = vOffsetAnimationCurve.keys[vOffsetAnimationCurve.length - 1].time;
                if (0f < max)
                {
                    time = timeCount % max;
                }
            }
            vOffset += vOffsetAnimationCurve.Evaluate(time);
        }

        if (null != meshEditable)
        {
            meshEditable.uvOffset.y = vOffset * scale.y;
        }
    }
}
