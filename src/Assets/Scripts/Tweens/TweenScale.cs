/*
 * Scales an object over time: AddTween attaches a component with its ends, duration and key
 * frames, and each Update maps elapsed time through the curve.
 */
using UnityEngine;

// Moves the object's localScale from -> to over the duration along the key frames, then removes itself.
public class TweenScale : MonoBehaviour
{
    Vector3 m_from;
    Vector3 m_to;
    float m_duration;
    float m_time;
    AnimationCurve m_curve;

    public static void AddTween(GameObject target, Vector3 from, Vector3 to, float duration, Keyframe[] frames)
    {
        TweenScale tween = target.AddComponent<TweenScale>();
        tween.m_from = from;
        tween.m_to = to;
        tween.m_duration = duration;
        tween.m_curve = new AnimationCurve(frames);
    }

    public void Update()
    {
        m_time += Time.deltaTime;
        float progress = Mathf.Clamp01(m_time / m_duration);
        // With GetBumpFrames from zero to one, progress 0.7 evaluates to 1.15, so the scale
        // overshoots to 1.15 before settling at exactly m_to.
        transform.localScale = progress < 1f ? m_from + (m_to - m_from) * m_curve.Evaluate(progress) : m_to;
        if ( progress >= 1f )
        {
            // Removes only this tween, leaving the reached scale in place.
            Destroy(this);
        }
    }
}
