/*
 * Starts a bubble-text dialog every time this component is enabled, handing PopUpHandler a copy of
 * its dialog list, the cinematic flag and itself. IsActive stays true until StopDialog is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class BubbleTextTrigger : MonoBehaviour, IDialog
{
    [SerializeField] private List<DialogComponent> dialogs;
    [SerializeField] private bool isCinematic;

    private bool isActive;

    private void OnEnable() {
        StartDialog();
    }

    public void StartDialog() {
        isActive = true;
        // A new list is passed, so the player can consume it without emptying the serialized one.
        PopUpHandler.Instance.PlayBubbleText(new List<DialogComponent>(dialogs), isCinematic, this);
    }

    public void StopDialog() {
        isActive = false;
    }

    public bool IsActive() {
        return isActive;
    }
}
