/*
 * Shows the build's version in a label, then downloads a plain-text latest version in a coroutine
 * and switches the label to an update notice when that number is higher; failures only log
 * warnings.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Networking;
using System.Collections;

public class AppVersionDisplay : MonoBehaviour
{
    public TMP_Text versionText;
    private string versionURL = "https://game-server.example/game/version.txt";

    private void Start()
    {
        if (versionText != null)
        {
            versionText.text = "Beta Version " + Application.version;
        }
        StartCoroutine(CheckVersion());
    }

    private IEnumerator CheckVersion()
    {
        using UnityWebRequest request = UnityWebRequest.Get(versionURL);
        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            string latestVersion = request.downloadHandler.text.Trim();
            string currentVersion = Application.version;

            float latestNum, currentNum;
            // Both strings must parse as a single float, e.g. "1.5" on the server versus "1.4"
            // locally shows the notice, while a value like "1.2.3" fails parsing and logs the
            // warning instead.
            if (float.TryParse(latestVersion, out latestNum) && float.TryParse(currentVersion, out currentNum))
            {
                if (latestNum > currentNum)
                {
                    versionText.text = "UPDATE AVAILABLE";
                }
            }
            else
            {
                Debug.LogWarning("Version comparison failed. Check version format.");
            }
        }
        else
        {
            Debug.LogWarning("Could not reach version check server: " + request.error);
        }
    }
}
