/*
 * Runs a bubble-popping mini game on a UI panel. StartGame toggles it on and off. While it runs,
 * Update spawns a bubble every spawnInterval seconds and moves each tracked bubble upward until it
 * passes the top of spawnArea. Each bubble's Button listener destroys that bubble and increments a
 * shared click counter. At certain counts the listener shows a message in congratsText, and Update
 * fades it out by lowering its alpha as a timer runs down. Entries for bubbles destroyed by a
 * click stay in the shared list until Update prunes them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

public class BubbleWarriorMiniGame : MonoBehaviour
{
    public GameObject bubblePrefab;
    public RectTransform spawnArea;
    public float spawnInterval = 0.5f;
    public float floatSpeed = 100f;
    public float horizontalDrift = 30f;

    public TextMeshProUGUI congratsText;
    /// <summary>
    /// Starting timer and fade denominator for most messages, in seconds; alpha is the remaining
    /// time divided by this value.
    /// </summary>
    private float congratsFadeDuration = 5f;

    private bool isRunning = false;
    /// <summary>
    /// Countdown to the next spawn; it is set to zero on start, so the first running Update spawns
    /// a bubble at once.
    /// </summary>
    private float timer;
    /// <summary>
    /// Each bubble's rect paired with its fixed velocity in anchored units per second; entries may
    /// point to destroyed objects until Update removes them.
    /// </summary>
    private List<(RectTransform rect, Vector2 direction)> bubbles = new List<(RectTransform, Vector2)>();

    /// <summary>
    /// Pops since the last start; milestones compare it for exact equality, so each message fires
    /// at most once per run.
    /// </summary>
    private int clickCount = 0;

    private float congratsTimer = 0f;
    private bool congratsVisible = false;
    /// <summary>
    /// Read on each start so every message can restore the text's color from that moment; if
    /// congratsText is null it stays at its default.
    /// </summary>
    private Color originalTextColor;

    public void StartGame()
    {
        // Calling this again while running stops the game, so one button can serve as both start
        // and stop.
        if (!isRunning)
        {
            isRunning = true;
            timer = 0f;
            clickCount = 0;

            if (congratsText != null)
            {
                congratsText.gameObject.SetActive(false);
                originalTextColor = congratsText.color;
            }

            congratsVisible = false;
            congratsTimer = 0f;
        }
        else
        {
            // Stopping destroys every live bubble and hides any message; clickCount is kept until
            // the next start resets it.
            isRunning = false;
            CleanupBubbles();
            if (congratsText != null)
            {
                congratsText.gameObject.SetActive(false);
            }
            congratsVisible = false;
            congratsTimer = 0f;
        }
    }

    /// <summary>
    /// Destroys every tracked bubble object, skipping entries already destroyed, then empties the
    /// list.
    /// </summary>
    private void CleanupBubbles()
    {
        foreach (var bubble in bubbles)
        {
            // Unity's overloaded null check is true for objects already destroyed by a bubble
            // click.
            if (bubble.rect != null)
                Destroy(bubble.rect.gameObject);
        }
        bubbles.Clear();
    }

    void Update()
    {
        // Nothing spawns, moves or fades while stopped or while either reference is missing, so
        // any message fade also pauses.
        if (!isRunning || bubblePrefab == null || spawnArea == null) return;

        timer -= Time.deltaTime;
        if (timer <= 0)
        {
            SpawnBubble();
            // The timer resets to the full interval and drops the overshoot, so with 0.5 the
            // spawns are at least half a second apart, a little more at low frame rates.
            timer = spawnInterval;
        }

        // Iterates backwards so RemoveAt doesn't shift entries not yet visited.
        for (int i = bubbles.Count - 1; i >= 0; i--)
        {
            var (rect, direction) = bubbles[i];
            if (rect == null)
            {
                bubbles.RemoveAt(i);
                continue;
            }

            // With the defaults a bubble rises 100 units per second and drifts up to 30 sideways,
            // so it crosses a 500-unit-tall area in five seconds.
            rect.anchoredPosition += direction * Time.deltaTime;

            // Bubbles start at y 0 and are removed once y exceeds the area's height.
            if (rect.anchoredPosition.y > spawnArea.rect.height)
            {
                Destroy(rect.gameObject);
                bubbles.RemoveAt(i);
            }
        }

        // Manage congrats fade out
        if (congratsVisible && congratsText != null)
        {
            congratsTimer -= Time.deltaTime;
            // Example: with a 5 second duration and 2 seconds left, alpha is 0.4; the 25-pop
            // message starts at 15, so the clamp keeps it fully opaque for its first 10 seconds.
            float t = Mathf.Clamp01(congratsTimer / congratsFadeDuration);
            Color c = originalTextColor;
            c.a = t;
            congratsText.color = c;

            // When time runs out the text is hidden and the fade stops until another milestone
            // sets it again.
            if (congratsTimer <= 0f)
            {
                congratsText.gameObject.SetActive(false);
                congratsVisible = false;
            }
        }
    }

    void SpawnBubble()
    {
        // Parented under spawnArea so its anchored position is relative to that rect.
        GameObject bubble = Instantiate(bubblePrefab, spawnArea);
        RectTransform bubbleRect = bubble.GetComponent<RectTransform>();

        // Float overload of Random.Range, so x can be anywhere from 0 to the area's width.
        float xPos = Random.Range(0, spawnArea.rect.width);
        bubbleRect.anchoredPosition = new Vector2(xPos, 0);

        // A bubble without a Button still floats but can't be popped through this listener.
        Button btn = bubble.GetComponent<Button>();
        if (btn != null)
        {
            // The closure captures this bubble's GameObject, so each listener destroys only its
            // own bubble; Update removes the list entry later.
            btn.onClick.AddListener(() =>
            {
                Destroy(bubble);
                clickCount++;

                // Every milestone repeats the same steps: show the text, restore full color, set
                // the message and restart the fade timer, replacing any message still fading.
                if (clickCount == 2 && congratsText != null)
                {
                    congratsText.gameObject.SetActive(true);
                    congratsText.color = originalTextColor;
                    congratsText.text = "Pop!";
                    congratsVisible = true;
                    congratsTimer = congratsFadeDuration;
                }

                if (clickCount == 8 && congratsText != null)
                {
                    congratsText.gameObject.SetActive(true);
                    congratsText.color = originalTextColor;
                    congratsText.text = "You missed one";
                    congratsVisible = true;
                    congratsTimer = congratsFadeDuration;
                }

                if (clickCount == 12 && congratsText != null)
                {
                    congratsText.gameObject.SetActive(true);
                    congratsText.color = originalTextColor;
                    congratsText.text = "Nevermind, you got it";
                    congratsVisible = true;
                    congratsTimer = congratsFadeDuration;
                }

                if (clickCount == 25 && congratsText != null)
                {
                    congratsText.gameObject.SetActive(true);
                    congratsText.color = originalTextColor;
                    congratsText.text = "You are a true\nBubble Warrior!\nMay your strength rise\nlike these bubbles";
                    congratsVisible = true;
                    // This longer message gets 15 seconds instead of the usual duration.
                    congratsTimer = 15f;
                }

                if (clickCount == 100 && congratsText != null)
                {
                    congratsText.gameObject.SetActive(true);
                    congratsText.color = originalTextColor;
                    congratsText.text = "Okay. Respect.";
                    congratsVisible = true;
                    congratsTimer = congratsFadeDuration;
                }

                if (clickCount == 500 && congratsText != null)
                {
                    congratsText.gameObject.SetActive(true);
                    congratsText.color = originalTextColor;
                    congratsText.text = "wow!";
                    congratsVisible = true;
                    congratsTimer = congratsFadeDuration;
                }

                if (clickCount == 1000 && congratsText != null)
                {
                    congratsText.gameObject.SetActive(true);
                    congratsText.color = originalTextColor;
                    congratsText.text = "That's officially 1000\nI know you were counting";
                    congratsVisible = true;
                    congratsTimer = congratsFadeDuration;
                }

                if (clickCount == 5000 && congratsText != null)
                {
                    congratsText.gameObject.SetActive(true);
                    congratsText.color = originalTextColor;
                    congratsText.text = "There is no\nsecret reward for\n continuing, but\nthat's 5k now";
                    congratsVisible = true;
                    congratsTimer = congratsFadeDuration;
                }

                if (clickCount == 10000 && congratsText != null)
                {
                    congratsText.gameObject.SetActive(true);
                    congratsText.color = originalTextColor;
                    congratsText.text = "10,000 POPS!!\nSeriously, nothing\nhappens after this\n but mad respect.\n\n You popped my mind";
                    congratsVisible = true;
                    congratsTimer = congratsFadeDuration;
                }

                if (clickCount == 20000 && congratsText != null)
                {
                    congratsText.gameObject.SetActive(true);
                    congratsText.color = originalTextColor;
                    congratsText.text = "20,000 POPS!!\nSeriously, nothing\nhappens after this\n but mad respect.\n\n You popped my mind";
                    congratsVisible = true;
                    congratsTimer = congratsFadeDuration;
                }

                if (clickCount == 100000 && congratsText != null)
                {
                    congratsText.gameObject.SetActive(true);
                    congratsText.color = originalTextColor;
                    congratsText.text = "100,000 POPS!!\nYou are a glutton for punishment. ";
                    congratsVisible = true;
                    congratsTimer = congratsFadeDuration;
                }
            });
        }

        // Velocity is picked once per bubble: a random sideways drift within plus or minus
        // horizontalDrift and a constant upward floatSpeed.
        Vector2 direction = new Vector2(Random.Range(-horizontalDrift, horizontalDrift), floatSpeed);
        bubbles.Add((bubbleRect, direction));
    }
}
