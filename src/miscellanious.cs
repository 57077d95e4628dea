/*
 * Collects UI button handlers that open external links or quit the app, and manages an adult mode
 * flag stored in PlayerPrefs as 1 or 0 under a single key. Start copies the stored value into the
 * toggle, and the toggle's change handler writes it back and hides checkAdult. quicktest shows
 * checkAdult only while the flag is off.
 */
using UnityEngine;
using UnityEngine.UI;

public class Miscellanious : MonoBehaviour
{
    public GameObject checkAdult;
    public Toggle adultModeToggle; // Assign in Inspector
    private const string AdultModeKey = "AdultModeEnabled";

    public void OpenDiscord()
    {
        Application.OpenURL("https://discord.gg/INVITE_CODE");
    }

    public void OpenWebsite()
    {
        Application.OpenURL("https://solmera.example");
    }

    public void OpenAndroidDownload()
    {
        Application.OpenURL("https://solmera.example/downloads/android/solmera.apk");
    }

    public void QuitApp()
    {
        Application.Quit();
        Debug.Log("❌ Application.Quit() called - Closing application.");
    }

    void Start()
    {
        if (adultModeToggle != null)
        {
            bool isAdultMode = PlayerPrefs.GetInt(AdultModeKey, 0) == 1;
            // Setting isOn fires the toggle's change event if the value differs, which would write
            // the same value back and hide checkAdult.
            adultModeToggle.isOn = isAdultMode;
            Debug.Log($"Adult Mode Loaded: {isAdultMode}");
        }
    }

    public void OnAdultModeToggleChanged(bool isOn)
    {
        PlayerPrefs.SetInt(AdultModeKey, isOn ? 1 : 0);
        PlayerPrefs.Save();
        Debug.Log($"Adult Mode Changed: {isOn}");
        checkAdult.SetActive(false);
    }

    public static bool IsAdultModeEnabled()
    {
        // Static, so it can be called without an instance; a missing key counts as off.
        return PlayerPrefs.GetInt(AdultModeKey, 0) == 1;
    }

    public void quicktest()
    {
        if (IsAdultModeEnabled())
        {
           checkAdult.SetActive(false);
        }
        else
        {
           checkAdult.SetActive(true);
        }
    }
}
