/*
 * Base for scene controllers that caches the global manager in Awake, hides modals on Escape and
 * removes server listeners on destroy; overrides should call base to keep each step.
 */
using UnityEngine;

public abstract class BaseSceneController : MonoBehaviour
{
    protected GlobalManager gm;

    protected virtual void Awake()
    {
        gm = GlobalManager.Instance; // Now available to all scenes
    }

    protected virtual void Update()
    {
        if (Input.GetKeyDown("escape"))
        {
            HideModals();
        }
    }

    protected virtual void OnDestroy()
    {
        RemoveSmartFoxListeners();
    }

    protected abstract void RemoveSmartFoxListeners();
    protected abstract void HideModals();
}
