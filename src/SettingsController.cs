using UnityEngine;

/// <summary>
/// Applies the saved settings: muted sources and each setting's on/off mark.
/// </summary>
public class SettingsController : MonoBehaviour
{
    public static SettingsController Instance;

    public AudioSource music;
    public AudioSource[] sounds;
    // Marks in the order of keys.
    public GameObject[] marks;

    private readonly string[] keys = { "Vibration", "SFX", "Music", "Blood" };

    private void Awake()
    {
        Instance = this;
    }

    public void CheckSettings()
    {
        music.mute = PlayerPrefs.GetInt("Music") == 0;
        foreach (AudioSource sound in sounds)
        {
            sound.mute = PlayerPrefs.GetInt("SFX") == 0;
        }

        for (int i = 0; i < keys.Length; i++)
        {
            marks[i].SetActive(PlayerPrefs.GetInt(keys[i]) == 1);
        }
    }
}
