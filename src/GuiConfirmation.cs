/*
 * Shows a modal yes/no prompt and locks game input while it is up. The answer is reported by
 * sending a stored message name to a receiver object through bbMessageUtility. ShowConfirmation
 * stores the receiver and both message names. ConfirmationYes or ConfirmationNo then sends one of
 * them and calls HideConfirmation, which unlocks input and clears that state. The timed overload
 * runs a coroutine that rewrites the text every second and answers No when the time runs out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("GUI/Confirmation")]
public class GuiConfirmation : MonoBehaviour
{
    public delegate void ConfirmationResult();

    public GameObject confirmation;
    public TextMesh message;

    public GameObject _receiver;
    public string _yesMessage;
    public string _noMessage;
    private bool useTimeout = false; 

    private Widget[] widgets;

    private void ConfirmationNo()
    {
        confirmation.SetActiveRecursively(false);
        // An empty message name means nothing is sent, but the prompt still closes.
        if (this._receiver != null && this._noMessage != string.Empty)
        {
            bbMessageUtility.Send(this._receiver, this._noMessage);
        }
        this.HideConfirmation();
    }

    private void ConfirmationYes()
    {
        confirmation.SetActiveRecursively(false);
        if (this._receiver != null && this._yesMessage != string.Empty)
        {
            bbMessageUtility.Send(this._receiver, this._yesMessage);
        }
        this.HideConfirmation();
    }

    public void HideConfirmation()
    {
        foreach (Widget widget in this.widgets)
        {
            widget.enabled = false;
        }
        this.confirmation.SetActiveRecursively(false);
        GameSession.instance.InputUnlock();
        // Stops any running countdown so it cannot answer No after the prompt is gone.
        StopAllCoroutines();

        useTimeout = false;
        this._receiver = null;
        this._yesMessage = string.Empty;
        this._noMessage = string.Empty;
    }

    /// <summary>
    /// This version has no countdown: a timed prompt's countdown is stopped and useTimeout cleared.
    /// </summary>
    public void ShowConfirmation(string messageString, GameObject receiver, string yesMessage, string noMessage)
    {
        GameSession.instance.InputLock();
        this.confirmation.SetActiveRecursively(true);
        foreach (Widget widget in this.widgets)
        {
            widget.enabled = true;
        }
        this.message.text = messageString;
        useTimeout = false;
        StopAllCoroutines();
        
        this._receiver = receiver;
        this._yesMessage = yesMessage;
        this._noMessage = noMessage;
    }

    public void ShowConfirmation(string messageString, float timeout, GameObject receiver, string yesMessage, string noMessage)
    {
        GameSession.instance.InputLock();
        this.confirmation.SetActiveRecursively(true);
        foreach (Widget widget in this.widgets)
        {
            widget.enabled = true;
        }
        this.message.text = messageString;
        this._receiver = receiver;
        this._yesMessage = yesMessage;
        this._noMessage = noMessage;

        useTimeout = true;
        StopAllCoroutines();
        // messageString is used as a format string, with {0} replaced by the seconds left.
        StartCoroutine(StartTimeout(timeout, messageString));
    }

    void Start()
    {
        widgets = this.confirmation.GetComponentsInChildren<Widget>();
    }

    /// <summary>
    /// Counts down one unit per second. With timeout 3 the text shows 3, 2 and 1 a second apart and
    /// then No is answered, while 2.5 shows 2.5, 1.5 and 0.5. A zero or negative timeout answers No
    /// straight away.
    /// </summary>
    IEnumerator StartTimeout(float timeout, string messageString)
    {
        while (timeout > 0)
        {
            message.text = string.Format(messageString ,timeout);
            yield return new WaitForSeconds(1f);
            timeout--;
        }

        // useTimeout is cleared when the prompt is hidden or reshown untimed, so an expiry that
        // still got this far does not answer an untimed prompt.
        if (useTimeout)
        {
            ConfirmationNo();
        }
    }
}
