/*
 * Confirmation panel: on a confirm click it runs the leave listeners set in the Inspector, then
 * hides itself.
 */
using UnityEngine;
using UnityEngine.Events;

public class LeavePanel : BasePanel
{
    public UnityEvent onLeaveGameConfirm;

    public void OnLeaveGameConfirmClick()
    {
        onLeaveGameConfirm.Invoke();
        Hide();
    }
}
