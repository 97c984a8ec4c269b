// Stand-in for the FMOD audio engine (FMOD.Studio, FMODUnity): there is no sound device here, so nothing is heard;
// the music's parameter and each start and stop of a created event are logged, so that what would play can be read.
namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    public struct EventInstance
    {
        internal string m_path;

        public void start() => UnityEngine.Debug.Log("FMOD: " + m_path + " playing");

        public void stop(STOP_MODE mode)
        {
            if ( m_path != null )
            {
                UnityEngine.Debug.Log("FMOD: " + m_path + " stopped");
            }
        }

        public void setParameterByName(string name, float value) => UnityEngine.Debug.Log("FMOD: " + m_path + " " + name + " " + value);
    }
}

namespace FMODUnity
{
    public static class RuntimeManager
    {
        /// <summary>
        /// Does nothing here, unlike FMOD, which plays the event once.
        /// </summary>
        public static void PlayOneShot(string path)
        {
        }

        public static FMOD.Studio.EventInstance CreateInstance(string path)
        {
            return new FMOD.Studio.EventInstance { m_path = path };
        }
    }
}
