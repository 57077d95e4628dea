/*
 * Fades an Image through the color list in an endless loop, one adjacent pair at a time, in a
 * coroutine started by Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackgroundColorCycler : MonoBehaviour
{
    [SerializeField] private Image backgroundImage;

    [SerializeField] private Color[] colors = new Color[6];
    [SerializeField] private float transitionSpeed = 2f; // Higher = faster

    private int currentIndex = 0;
    private int nextIndex = 1;

    void Start()
    {
        if (backgroundImage == null)
        {
            backgroundImage = GetComponent<Image>();
        }

        if (colors.Length < 2)
        {
            Debug.LogError("Please assign at least 2 colors for the effect to work.");
            return;
        }

        StartCoroutine(CycleColors());
    }

    System.Collections.IEnumerator CycleColors()
    {
        while (true)
        {
            float t = 0;
            Color startColor = colors[currentIndex];
            Color endColor = colors[nextIndex];

            while (t < 1f)
            {
                // At speed 2 each fade takes about half a second; Color.Lerp clamps t, so the
                // final frame lands on endColor.
                t += Time.deltaTime * transitionSpeed;
                backgroundImage.color = Color.Lerp(startColor, endColor, t);
                yield return null;
            }

            currentIndex = nextIndex;
            // Wraps to the first color, e.g. with 6 colors index 5 is followed by 0.
            nextIndex = (nextIndex + 1) % colors.Length;
        }
    }
}
