/*
 * A coroutine that shows the object, bumps its scale from zero to one over 0.2 seconds, and hides
 * it after 0.6 seconds.
 */
using System.Collections;
using UnityEngine;

public class GoldMultiplierFeedback : MonoBehaviour
{
    public IEnumerator PlayAnimation()
    {
        gameObject.SetActive(true);
        TweenScale.AddTween(gameObject, Vector3.zero, Vector3.one, 0.2f, TweenTools.GetBumpFrames());
        yield return new WaitForSeconds(0.6f);
        gameObject.SetActive(false);
    }
}
