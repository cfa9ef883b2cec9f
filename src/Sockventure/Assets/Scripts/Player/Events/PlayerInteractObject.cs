/*
 * Forwards the player's trigger contacts to UnityEvents set in the inspector and resets itself per
 * room. Start reads the room ID from the parent Checkpoint and registers with
 * GameManager.activeObjects. Show replays OnSpawn when its own room is shown, and Hide clears the
 * triggered flag when another room is active, so the enter event can fire again.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayerInteractObject : MonoBehaviour, IActiveObject
{
    [SerializeField] private bool triggerOnce;

    [SerializeField] private UnityEvent OnTriggerEnter;
    [SerializeField] private UnityEvent OnTriggerStay;
    [SerializeField] private UnityEvent OnTriggerExit;
    [SerializeField] private UnityEvent OnSpawn;
    
    private int playerCount = 0;

    /// <summary>
    /// Set after the enter event fires. It blocks repeat enter events in Stay, and in Enter too
    /// when triggerOnce is set, until Spawn or Hide clears it.
    /// </summary>
    private bool triggered;

    private string levelID;


    private void Start()
    {
        levelID = GetComponentInParent<Checkpoint>().GetRoomID();
        GameManager.Instance.activeObjects.Add(this);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // Without triggerOnce the enter event fires on every entry; with it, only until
            // triggered is reset.
            if (!triggerOnce || (triggerOnce && !triggered))
            {
                OnTriggerEnter.Invoke();
                triggered = true;
            }
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // Covers a player already inside when Spawn clears triggered, since Unity sends no new
            // enter callback for an existing overlap.
            if (!triggered)
            {
                OnTriggerEnter.Invoke();
                triggered = true;
            }
            OnTriggerStay.Invoke();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            OnTriggerExit.Invoke();
        }
    }

    public void Spawn()
    {
        triggered = false;
        OnSpawn.Invoke();
    }

    public void Show(string roomID)
    {
        if (levelID == roomID)
        {
            Spawn();
        }
    }
    public void Hide(string roomID)
    {
        if (levelID != roomID)
        {
            triggered = false;
        }
    }

    public void RestartToStartPosition()
    {
    }
}
