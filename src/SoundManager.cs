using UnityEngine;

// The sound device is not rebuilt: each clip started is logged.
public static class SoundManager
{
    public static bool enable_sound = true;

    // the clip on the FX channel
    static string m_fx;

    public static void PlayFX(string name, bool loop = false)
    {
        // a looping clip already on the channel goes on
        if (!enable_sound || loop && m_fx == name)
            return;
        m_fx = name;
        Debug.Log("sound: " + name + (loop ? " (loop)" : ""));
    }

    public static void StopFX(string name)
    {
        if (m_fx == name)
            m_fx = null;
    }

    public static void PlayLongFX(string name, float volume, float pitch)
    {
        if (enable_sound)
            Debug.Log("sound: " + name);
    }
}
