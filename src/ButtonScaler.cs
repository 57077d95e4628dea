/*
 * Every frame, counts the container's active children not listed as exceptions, picks one shared
 * height for that count from a table, and applies it to each such child's RectTransform and
 * LayoutElement so the vertical layout stacks them at that height.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(VerticalLayoutGroup))]
public class ButtonScaler : MonoBehaviour
{
    public RectTransform container;
    public List<GameObject> exceptions = new List<GameObject>();

    void Update()
    {
        if (container == null)
            return;

        int activeCount = 0;
        foreach (Transform child in container)
        {
            if (child.gameObject.activeSelf && !exceptions.Contains(child.gameObject))
                activeCount++;
        }

        // Height from the lookup table, capped at 80
        float targetHeight = Mathf.Min(GetCustomHeight(activeCount), 80f);

        foreach (Transform child in container)
        {
            GameObject go = child.gameObject;
            if (!go.activeSelf || exceptions.Contains(go))
                continue;

            RectTransform rt = go.GetComponent<RectTransform>();
            if (rt != null)
            {
                rt.sizeDelta = new Vector2(rt.sizeDelta.x, targetHeight);
            }

            // The layout group reads LayoutElement sizes, so one is added when missing and given
            // equal min and preferred heights with no flexible height, which stops the layout
            // stretching or shrinking the child.
            LayoutElement le = go.GetComponent<LayoutElement>();
            if (le == null)
            {
                le = go.AddComponent<LayoutElement>();
            }

            le.ignoreLayout = false;
            le.minHeight = targetHeight;
            le.preferredHeight = targetHeight;
            le.flexibleHeight = 0;
        }
    }

    /// <summary>
    /// Maps button count to height: zero or one gives 95 and more than 20 gives 14. With the cap of
    /// 80 in Update, counts 1 to 7 all end at 80, while e.g. 9 buttons give 70.
    /// </summary>
    float GetCustomHeight(int count)
    {
        if (count <= 1) return 95f;
        if (count == 2) return 95f;
        if (count == 3) return 90f;
        if (count == 4) return 90f;
        if (count == 5) return 85f;
        if (count == 6) return 85f;
        if (count == 7) return 80f;
        if (count == 8) return 75f;
        if (count == 9) return 70f;
        if (count == 10) return 62f;
        if (count == 11) return 55f;
        if (count == 12) return 51f;
        if (count == 13) return 47f;
        if (count == 14) return 45f;
        if (count == 15) return 41f;
        if (count == 16) return 38f;
        if (count == 17) return 37f;
        if (count == 18) return 35f;
        if (count == 19) return 33f;
        if (count == 20) return 32f;
        return 14f; // fallback for >20 buttons
    }
}
