/*
 * Base class for UI panels that show and hide by switching their GameObject's active state.
 */
using UnityEngine;

public class BasePanel : MonoBehaviour
{
    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }
}
