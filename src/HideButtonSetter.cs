/*
 * Hides the assigned button and stores a flag under the schoolsafe key in PlayerPrefs, saving
 * immediately; with no button assigned it only logs a warning.
 */
using UnityEngine;

public class HideButtonSetter : MonoBehaviour
{
    public GameObject targetButton;

    private const string SchoolSafeKey = "schoolsafe";

    public void SetSchoolSafe()
    {
        if (targetButton != null)
        {
            targetButton.SetActive(false);
            PlayerPrefs.SetInt(SchoolSafeKey, 1);
            PlayerPrefs.Save();
            Debug.Log("✔ SchoolSafe enabled – button hidden!");
        }
        else
        {
            Debug.LogWarning("⚠ No targetButton assigned in Inspector.");
        }
    }
}
