/*
 * Names the two game modes and declares an empty level component.
 */
using UnityEngine;

public enum LevelState
{
    Endless,
    DailyChallenge
}

public class LevelControler : MonoBehaviour
{
}
