using UnityEngine;

public static class TweenTools
{
    // Overshoots, then settles at 1.
    public static Keyframe[] GetBumpFrames()
    {
        return new Keyframe[] { new Keyframe(0f, 0f, 0f, 0f), new Keyframe(0.7f, 1.15f, 0f, 0f), new Keyframe(1f, 1f, 0f, 0f) };
    }

    // Going out: first back past the start, then on to 1.
    public static Keyframe[] GetBumpOutFrames()
    {
        return new Keyframe[] { new Keyframe(0f, 0f, 0f, 0f), new Keyframe(0.3f, -0.15f, 0f, 0f), new Keyframe(1f, 1f, 0f, 0f) };
    }
}
