/*
 * Fades a CanvasGroup. AddTween attaches a new component holding the start, end and duration. Each
 * Update adds the frame time and sets the alpha by linear interpolation. The object needs a
 * CanvasGroup, which is fetched on every frame.
 */
using UnityEngine;

// Moves the object's CanvasGroup alpha from -> to over the duration, then removes itself.
public class TweenAlpha : MonoBehaviour
{
    float m_from;
    float m_to;
    float m_duration;
    float m_time;

    public static void AddTween(GameObject target, float from, float to, float duration)
    {
        TweenAlpha tween = target.AddComponent<TweenAlpha>();
        tween.m_from = from;
        tween.m_to = to;
        tween.m_duration = duration;
    }

    public void Update()
    {
        m_time += Time.deltaTime;
        float progress = Mathf.Clamp01(m_time / m_duration);
        // At full progress the alpha is set to m_to itself rather than to the interpolated value.
        GetComponent<CanvasGroup>().alpha = progress < 1f ? m_from + (m_to - m_from) * progress : m_to;
        if ( progress >= 1f )
        {
            // Only this component is destroyed, so other tweens on the object carry on.
            Destroy(this);
        }
    }
}
