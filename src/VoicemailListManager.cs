/*
 * Polls the server for the current room's voicemail list and starts the next request 4 seconds
 * after each one finishes. The JSON reply is parsed into VoicemailList and VoicemailData, and the
 * items under contentParent are rebuilt from the prefab. Each item gets an opacity based on its
 * position, its username label, and a play button that asks GlobalManager to play that file.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Serializable so that JsonUtility fills these fields from JSON keys of the same names.
/// </summary>
[System.Serializable]
public class VoicemailData
{
    public string username;
    public string filename;
    public string url;
}

[System.Serializable]
public class VoicemailList
{
    public List<VoicemailData> voicemails;
}






public class VoicemailListManager : MonoBehaviour
{
    public GameObject voicemailItemPrefab;
    public Transform contentParent;

    void Start()
    {
        StartCoroutine(RefreshVoicemailListRoutine());
    }

    IEnumerator RefreshVoicemailListRoutine()
    {
        while (true)
        {
            // Yielding the nested routine runs it to completion first, so requests never overlap
            // and the gap is the request time plus 4 s.
            yield return FetchVoicemails();
            yield return new WaitForSeconds(4f); // wait 4 seconds
        }
    }

    IEnumerator FetchVoicemails()
    {
        // CLEAN the room name
        string roomName = GlobalManager.Instance.currentRoomName.Replace(" ", "").Replace("(", "").Replace(")", "").Replace("'", "");

        // The room name has spaces, parentheses and apostrophes removed before escaping; "Room
        // (2)'s" becomes "Room2s".
        string listUrl = "https://game-server.example/auth/voicemail/list.php?room=" + UnityWebRequest.EscapeURL(roomName);

        Debug.Log("🔎 Fetching voicemail list from: " + listUrl);

        using UnityWebRequest www = UnityWebRequest.Get(listUrl);
        yield return www.SendWebRequest();

        if (www.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError("❌ Failed to fetch voicemail list: " + www.error);
            // On failure the current items are left in place and the next poll tries again.
            yield break;
        }

        string json = www.downloadHandler.text;
        Debug.Log("📥 Received voicemail JSON: " + json);

        VoicemailList voicemailList = JsonUtility.FromJson<VoicemailList>(json);

        // Clear previous items
        foreach (Transform child in contentParent)
        {
            // Destroy takes effect at the end of the frame, so looping over the children while
            // destroying them is fine.
            Destroy(child.gameObject);
        }

        int totalCount = voicemailList.voicemails.Count;

        for (int i = 0; i < totalCount; i++)
        {
            VoicemailData data = voicemailList.voicemails[i];
            GameObject item = Instantiate(voicemailItemPrefab, contentParent);

            // Opacity calculation
            float targetOpacity = Mathf.Max(0.4f, 1f - (i * 0.2f));

            // Apply alpha to the whole VoicemailItem
            CanvasGroup groupAlpha = item.AddComponent<CanvasGroup>();
            // Opacity falls 0.2 per position with a floor of 0.4: items 0, 1, 2 get 1, 0.8, 0.6,
            // and item 3 and after get 0.4.
            groupAlpha.alpha = targetOpacity;

            // Set username text
            Transform firstChild = item.transform.Find("PlayButton/UsernameText");
            // The label is found by path, so it relies on the prefab's child names PlayButton and
            // UsernameText.
            if (firstChild != null)
            {
                TMPro.TextMeshProUGUI usernameText = firstChild.GetComponent<TMPro.TextMeshProUGUI>();
                if (usernameText != null)
                {
                    usernameText.text = data.username;
                }
            }
            else
            {
                Debug.LogWarning("⚠️ UsernameText not found in PlayButton.");
            }

            // Set button click
            Transform secondChild = item.transform.Find("PlayButton");
            if (secondChild != null)
            {
                Button button = secondChild.GetComponent<Button>();
                if (button != null)
                {
                    // Declared inside the loop, so each listener captures its own item's URL.
                    string url = "https://game-server.example/auth/voicemail/" + data.filename;
                    button.onClick.AddListener(() =>
                    {
                        GlobalManager.Instance.PlayVoicemail(url);
                    });
                }
                else
                {
                    Debug.LogWarning("⚠️ PlayButton object has no Button component.");
                }
            }
            else
            {
                Debug.LogWarning("⚠️ PlayButton child not found on prefab.");
            }
        }
    }

    
}
