/*
 * Records a fixed-length clip from the first detected microphone when the button is pressed,
 * silences the shared music source meanwhile, then posts the clip as WAV data with the room and
 * player names taken from GlobalManager. Start wires the button and picks the device.
 * StartRecording checks its guards, mutes the music and starts the microphone. WaitForMicThenStop
 * waits for the first samples and then the recording length before calling StopRecording.
 * StopRecording restores the music volume and starts the upload coroutine, which reports the
 * result in statusText.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class VoiceUploader : MonoBehaviour
{
    public Button recordButton;
    /// <summary>
    /// Used both as the clip length given to Microphone.Start and as the wait before stopping.
    /// </summary>
    public int recordingDurationInSeconds = 5;
    public Text statusText;

    private AudioClip recordedClip;
    private bool isRecording = false;
    private string microphoneName;
	
	/// <summary>
	/// Music volume saved just before muting and restored when recording stops.
	/// </summary>
	private float originalMusicVolume = 1f;
	
	
    void Start()
    {
        if (recordButton == null)
        {
            Debug.LogError("🎤 Record button is not assigned!");
            return;
        }
        recordButton.onClick.AddListener(StartRecording);

        if (Microphone.devices.Length > 0)
        {
            microphoneName = Microphone.devices[0];
            Debug.Log("🎙️ Detected Microphone: " + microphoneName);
        }
        else
        {
            Debug.LogError("❌ No microphone detected.");
            if (statusText != null) statusText.text = "No microphone found.";
        }
    }

    void StartRecording()
    {
        if (isRecording)
        {
            Debug.Log("🔁 Already recording.");
            return;
        }

        if (GlobalManager.Instance == null || string.IsNullOrEmpty(GlobalManager.Instance.currentRoomName) || string.IsNullOrEmpty(GlobalManager.Instance.playerName))
        {
            Debug.LogError("❌ Missing GlobalManager info.");
            return;
        }

        // Still null when Start found no device, so recording is refused.
        if (microphoneName == null)
        {
            Debug.LogError("❌ No microphone available.");
            return;
        }
		
		if (MusicManager.Instance != null)
{
    originalMusicVolume = MusicManager.Instance.audioSource.volume;
    MusicManager.Instance.audioSource.volume = 0f;
}

        Debug.Log("🎙️ Starting recording...");
        // Non-looping clip at 44100 Hz; a 5 s length holds 220,500 samples per channel.
        recordedClip = Microphone.Start(microphoneName, false, recordingDurationInSeconds, 44100);
        isRecording = true;

        if (statusText != null)
            statusText.text = "Recording...";

        StartCoroutine(WaitForMicThenStop());
    }

    IEnumerator WaitForMicThenStop()
    {
        // GetPosition stays 0 until the device delivers samples, so the timer below starts only
        // once audio is flowing.
        while (Microphone.GetPosition(microphoneName) <= 0)
        {
            yield return null;
        }

        Debug.Log("✅ Microphone is recording.");
        yield return new WaitForSeconds(recordingDurationInSeconds);

        StopRecording();
    }

    void StopRecording()
    {
        if (!isRecording)
            return;

        Microphone.End(microphoneName);
        Debug.Log("🛑 Recording stopped.");
		
		// Restore music volume
if (MusicManager.Instance != null)
{
    // Puts back the volume saved in StartRecording, undoing any change made to the source while
    // recording.
    MusicManager.Instance.audioSource.volume = originalMusicVolume;
}

        byte[] wavData = WavUtility.FromAudioClip(recordedClip);
        StartCoroutine(UploadVoicemail(wavData));

        if (statusText != null)
            statusText.text = "Processing...";

        // Cleared after the upload coroutine has started, so a new recording can begin while the
        // last upload is still pending.
        isRecording = false;
    }

    IEnumerator UploadVoicemail(byte[] audioData)
    {
        string player = GlobalManager.Instance.playerName;
        string room = GlobalManager.Instance.currentRoomName;
        // UTC time to the second. Two uploads by the same player in the same room within one
        // second get the same filename.
        string timestamp = DateTime.UtcNow.ToString("yyyyMMdd_HHmmss");
        string filename = $"{room}_{player}_{timestamp}.wav";

        WWWForm form = new WWWForm();
        form.AddField("player", player);
        form.AddField("room", room);
        form.AddField("filename", filename);
        form.AddBinaryData("file", audioData, filename, "audio/wav");

        // The using block disposes the request once the coroutine resumes and the result has been
        // read.
        using (UnityWebRequest www = UnityWebRequest.Post("https://game-server.example/auth/voicemail/upload.php", form))
        {
            yield return www.SendWebRequest();

            // Any result other than Success, whether connection, protocol or data processing, is
            // reported as a failure.
            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("❌ Upload failed: " + www.error);
                if (statusText != null) statusText.text = "Upload failed.";
            }
            else
            {
                Debug.Log("✅ Upload successful: " + filename);
                if (statusText != null) statusText.text = "VOICE\n(10s)";
            }
        }
    }
}
