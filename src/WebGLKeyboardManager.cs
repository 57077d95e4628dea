using UnityEngine;
using TMPro;

public class WebGLKeyboardManager : MonoBehaviour
{
    private TMP_InputField activeInputField;

    // Called from input fields when selected
    public void OpenKeyboardForField(TMP_InputField inputField)
    {
        activeInputField = inputField;
        // No JS keyboard. Just log this event for desktop/editor testing.
        Debug.Log($"Keyboard would open for: {inputField.name} (Editor only)");
    }

    /// <summary>
    /// Copies the given text into activeInputField, and does nothing while that field is null.
    /// </summary>
    public void OnKeyboardDone(string text)
    {
        if (activeInputField != null)
        {
            activeInputField.text = text;
        }
    }

    /// <summary>
    /// Checks the runtime platform only, so it is true just for the iPhone and Android players.
    /// </summary>
    public bool IsMobileBrowser()
    {
        return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
    }
}
