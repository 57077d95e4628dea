/*
 * Shows one cat image at a random spot in spawnArea and steps it through a randomly chosen sprite
 * sequence each time it is clicked. StartGame alternates between spawning a cat and calling
 * StopGame. When a click goes past the last sprite, the cat hides and SpawnNewCat is invoked again
 * after three seconds; StopGame cancels that pending call. Each click also runs a short squish
 * coroutine that keeps the cat's random horizontal flip.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CatPettingGame : MonoBehaviour
{
    public Image catImage;
    public RectTransform spawnArea;
    public List<Sprite> spriteSet1;
    public List<Sprite> spriteSet2;
    public List<Sprite> spriteSet3;
    public List<Sprite> spriteSet4;

    private List<Sprite> currentSpriteSet;
    private int petCount = 0;
    private bool isRunning = false;

    public void StartGame()
    {
        if (!isRunning)
        {
            isRunning = true;
            SpawnNewCat();
        }
        else
        {
            StopGame();
        }
    }

    private void SpawnNewCat()
    {
        // Returns without showing a cat when a required reference or sprite list is missing,
        // leaving isRunning true.
        if (spriteSet1.Count == 0 || spriteSet2.Count == 0 || catImage == null || spawnArea == null)
        {
            return;
        }

        // Randomly choose among four sprite sets
        int choice = Random.Range(0, 4);
        // choice is 0 to 3 because the integer Random.Range excludes its upper bound.
        currentSpriteSet = choice == 0 ? spriteSet1 : (choice == 1 ? spriteSet2 : (choice == 2 ? spriteSet3 : spriteSet4));
        petCount = 0;

        catImage.sprite = currentSpriteSet[0];
        catImage.gameObject.SetActive(true);

        // Randomize position within spawnArea bounds, slightly smaller to avoid edges
        float areaWidth = spawnArea.rect.width;
        float areaHeight = spawnArea.rect.height;
        float paddingX = areaWidth * 0.2f;
        float paddingY = areaHeight * 0.2f;

        // Example: a 1000-wide area gives x from -300 to 300, measured from the area's centre,
        // which keeps the cat 20 percent of the width away from each side.
        float x = Random.Range(-areaWidth / 2f + paddingX, areaWidth / 2f - paddingX);
        float y = Random.Range(-areaHeight / 2f + paddingY, areaHeight / 2f - paddingY);
        catImage.rectTransform.anchoredPosition = new Vector2(x, y);

        // --- RANDOM HORIZONTAL FLIP ---
        bool flip = Random.value > 0.5f;
        Vector3 scale = catImage.rectTransform.localScale;
        // The sign is applied to the absolute value, so repeated spawns never cancel an earlier
        // flip.
        scale.x = flip ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
        catImage.rectTransform.localScale = scale;
        // --- END FLIP ---

        // Assign click listener for petting
        AssignClickListener();
    }

    private void AssignClickListener()
    {
        Button catButton = catImage.GetComponent<Button>();
        // Cleared first because this runs on every spawn; without it each spawn would add another
        // listener, and one click would count as several pets.
        catButton.onClick.RemoveAllListeners();
        catButton.onClick.AddListener(() =>
        {
            petCount++;

            StartCoroutine(Squish());

            // petCount also indexes the sprite list: with three sprites, clicks one and two show
            // sprites 1 and 2, and the third click hides the cat.
            if (petCount < currentSpriteSet.Count)
            {
                catImage.sprite = currentSpriteSet[petCount];
            }

            if (petCount >= currentSpriteSet.Count)
            {
                // Hide current cat and spawn another after delay
                catImage.gameObject.SetActive(false);
                // Respawns after three seconds unless StopGame cancels the pending call first.
                Invoke(nameof(SpawnNewCat), 3f);
            }
        });
    }

    private System.Collections.IEnumerator Squish()
    {
        // Squish and restore set absolute scales, so the image's scale magnitude becomes 0.9 and
        // then 1, whatever it was before.
        catImage.rectTransform.localScale = new Vector3(
            Mathf.Sign(catImage.rectTransform.localScale.x) * 0.9f, // slightly squish width, keep flip sign
            0.9f, // squish height
            1f
        );
        yield return new WaitForSeconds(0.1f);
        catImage.rectTransform.localScale = new Vector3(
            Mathf.Sign(catImage.rectTransform.localScale.x), // restore width & flip sign
            1f, // restore height
            1f
        );
    }

    public void StopGame()
    {
        CancelInvoke(nameof(SpawnNewCat));
        if (catImage != null)
            catImage.gameObject.SetActive(false);
        petCount = 0;
        isRunning = false;
    }
}
