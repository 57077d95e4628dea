/*
 * Panel whose Show overload sets the warning message before activating the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class WarningPanel : BasePanel
{
    public Text warningText;

    public void Show(string warningMsg)
    {
        warningText.text = warningMsg;
        gameObject.SetActive(true);
    }
}
