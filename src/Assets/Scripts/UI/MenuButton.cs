/*
 * Base for menu buttons. It tracks whether the EventSystem currently has this button selected, and
 * on Start it caches its Animator and Rewired player 0 for derived classes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class MenuButton : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    public UnityEvent OnPress;

    protected Animator animator;
    protected Rewired.Player playerInput;
    protected bool keyDown;
    protected bool isSelected;

    /// <summary>
    /// Virtual so subclasses can extend setup; overrides should call base.Start or the cached
    /// fields stay null.
    /// </summary>
    protected virtual void Start()
    {
        animator = GetComponent<Animator>();
        playerInput = Rewired.ReInput.players.GetPlayer(0);
    }

    public void OnSelect(BaseEventData eventData)
    {
        isSelected = true;
    }

    public void OnDeselect(BaseEventData eventData)
    {
        isSelected = false;
    }
}
