/*
 * Plays one FMOD music event at a time. PlayMusic stops the current instance immediately, creates
 * and starts the new one, then sets its Progression parameter, while StopMusic lets it fade out.
 * Awake publishes the component as the static instance.
 */
using UnityEngine;

public class AudioControler : MonoBehaviour
{
    public static AudioControler instance;
    FMOD.Studio.EventInstance m_music;

    public void Awake()
    {
        instance = this;
    }

    public void PlayMusic(string path, int progression)
    {
        m_music.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        m_music = FMODUnity.RuntimeManager.CreateInstance(path);
        m_music.start();
        SetProgression(progression);
    }

    public void StopMusic()
    {
        m_music.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    public void SetProgression(int progression)
    {
        m_music.setParameterByName("Progression", progression);
    }
}
