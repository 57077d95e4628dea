/*
 * Sends and shows room chat over a SmartFox client passed in through Init, which must run before
 * sending; incoming public messages are appended to a text log with names and text escaped, and
 * Cleanup removes the message listener.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Requests;

public class ChatManager : MonoBehaviour
{
    [Header("UI References")]
    public TMP_InputField chatInput;
    public TextMeshProUGUI chatOutput;
    public ScrollRect chatScroll;

    private SmartFox sfs;

    public void Init(SmartFox client)
    {
        sfs = client;

        if (sfs != null)
        {
            sfs.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
        }

        // Enable "Enter" key to send chat
        if (chatInput != null)
        {
            // Pressing Enter in the field sends the message; the submitted text argument is
            // ignored because SendChatMessage reads the field itself.
            chatInput.onSubmit.AddListener((string _) => SendChatMessage());
        }
    }

    public void SendChatMessage()
    {
        if (string.IsNullOrEmpty(chatInput.text.Trim()))
        {
            Debug.LogWarning("⚠️ Chat message is empty.");
            return;
        }

        string message = chatInput.text.Trim();
        Debug.Log("📩 Sending message: " + message);

        sfs.Send(new PublicMessageRequest(message));
        chatInput.text = ""; // Clear input field
        // Refocuses the field after clearing so the next message can be typed without clicking.
        chatInput.ActivateInputField();
        chatInput.Select();
    }

    private void OnPublicMessage(BaseEvent evt)
    {
        User sender = (User)evt.Params["sender"];
        string message = (string)evt.Params["message"];

        Debug.Log($"📥 Received message from {sender.Name}: {message}");

        chatOutput.text += $"<color=#ffcc00><b>{EscapeRichText(sender.Name)}:</b></color> {EscapeRichText(message)}\n";
        chatScroll.verticalNormalizedPosition = 0f; // Auto-scroll to bottom
    }

    // Shows player text literally so that tags in it are not parsed as rich text
    private static string EscapeRichText(string text)
    {
        if (string.IsNullOrEmpty(text))
            return text;
        // Wraps each "<" in noparse tags, e.g. "<b>hi" becomes "<noparse><</noparse>b>hi", so
        // TextMeshPro shows the tag as typed.
        return text.Replace("<", "<noparse><</noparse>");
    }

    public void Cleanup()
    {
        if (sfs != null)
        {
            sfs.RemoveEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
        }
    }
}
