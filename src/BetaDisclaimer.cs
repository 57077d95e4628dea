using UnityEngine;

public class BetaDisclaimer : MonoBehaviour
{
    public GameObject panel;
    private const string PREF_KEY = "SkipBetaDisclaimer";

    void Start()
    {
        // If the skip flag is not set, show the panel (PlayerPrefs returns 0 if not set)
        if (PlayerPrefs.GetInt(PREF_KEY, 0) == 0)
        {
            panel.SetActive(true);
        }
        else
        {
            panel.SetActive(false);
        }
    }

    public void OnDismissClicked()
    {
        // Set flag so the panel won’t show again
        PlayerPrefs.SetInt(PREF_KEY, 1);
        panel.SetActive(false);
    }

    // Call this to reset the disclaimer
    public void ResetDisclaimer()
    {
        // Only clears the flag, so the panel appears again at the next Start, not now.
        PlayerPrefs.DeleteKey(PREF_KEY);
    }
}
