using UnityEngine;
using System.Collections;

public class SecretClickTrigger : MonoBehaviour
{
    public GameObject imageToSpin;

    public void SpinAssignedImage()
    {
        if (imageToSpin != null)
        {
            StartCoroutine(SpinCoroutine(imageToSpin.transform, 0.5f));
        }
    }

    private IEnumerator SpinCoroutine(Transform target, float duration)
    {
        float elapsed = 0f;
        Quaternion startRotation = target.rotation;
        Quaternion endRotation = startRotation * Quaternion.Euler(0, 0, 360);

        while (elapsed < duration)
        {
            // t is taken before elapsed advances, so the first frame sits at the start rotation.
            // Turned by angle, since a Slerp to the 360-degree end (the start again) never moves.
            target.rotation = startRotation * Quaternion.Euler(0, 0, 360 * elapsed / duration);
            elapsed += Time.deltaTime;
            yield return null;
        }

        // The loop ends with t below 1, so snap to the exact end.
        target.rotation = endRotation;
    }
}
