/*
 * On start, records one-second clip from the first listed microphone for a tenth of a second and
 * then stops; with no devices it does nothing.
 */
using UnityEngine;

public class MicPermissionPriming : MonoBehaviour
{
    private AudioClip tempClip;

    void Start()
    {
        StartCoroutine(PrimeMicrophone());
    }

    System.Collections.IEnumerator PrimeMicrophone()
    {
        string mic = Microphone.devices.Length > 0 ? Microphone.devices[0] : null;

        if (mic != null)
        {
            tempClip = Microphone.Start(mic, false, 1, 44100);
            yield return new WaitForSeconds(0.1f);
            Microphone.End(mic);
        }
    }
}
