/*
 * Lets one button start and stop recording from the first microphone and another button play the
 * result through an AudioSource, reporting each step in statusText. Start picks the device and
 * wires both buttons; ToggleRecording and PlayClip share recordedClip and isRecording.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MicTest_TMP : MonoBehaviour
{
    public Button recordButton;
    public Button playButton;
    public TextMeshProUGUI statusText;

    private AudioClip recordedClip;
    private string selectedDevice;
    private bool isRecording;

    void Start()
    {
        if (Microphone.devices.Length > 0)
        {
            selectedDevice = Microphone.devices[0];
            statusText.text = "Mic found: " + selectedDevice;
        }
        else
        {
            statusText.text = "No microphone detected.";
            recordButton.interactable = false;
            playButton.interactable = false;
        }

        recordButton.onClick.AddListener(ToggleRecording);
        playButton.onClick.AddListener(PlayClip);
    }

    void ToggleRecording()
    {
        if (!isRecording)
        {
            statusText.text = "Recording...";
            // Non-looping 10 second clip at 44100 Hz; recording stops on its own at that length
            // even if the button isn't pressed again.
            recordedClip = Microphone.Start(selectedDevice, false, 10, 44100); // 10 sec max
            isRecording = true;
        }
        else
        {
            Microphone.End(selectedDevice);
            statusText.text = "Recording stopped.";
            isRecording = false;
        }
    }

    void PlayClip()
    {
        if (recordedClip != null)
        {
            statusText.text = "Playing back...";
            AudioSource audio = GetComponent<AudioSource>();
            // Adds an AudioSource on the first playback if the object lacks one; later calls reuse
            // it.
            if (audio == null)
                audio = gameObject.AddComponent<AudioSource>();

            audio.clip = recordedClip;
            audio.Play();
        }
        else
        {
            // Also shown before any recording has started, since recordedClip is only assigned by
            // ToggleRecording.
            statusText.text = "No recording found.";
        }
    }
}
