/*
 * Logs a message and destroys this object when OnClick is called.
 */
using UnityEngine;

public class BubblePop : MonoBehaviour
{
    public void OnClick()
    {
        Debug.Log("💥 Bubble popped!");
        Destroy(gameObject);
    }
}
