/*
 * Turns a child trigger on and off by room and registers itself in GameManager.activeObjects at
 * Start. Show turns the trigger back on after waitTime when its room is entered, and Hide turns it
 * off for any other room; the room comes from the parent Checkpoint.
 */
using System.Collections;
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;

public class ZoomTriggerActiveObject : MonoBehaviour, IActiveObject
{
    [SerializeField]
    private float waitTime = 0.5f;
    private BaseTrigger trigger;
    private string roomID;

    // Start is called before the first frame update
    void Start()
    {
        roomID = GetComponentInParent<Checkpoint>().GetRoomID();
        trigger = GetComponentInChildren<BaseTrigger>();
        GameManager.Instance.activeObjects.Add(this);
    }

    IEnumerator WaitAndActivate(float waitTime) 
    {
        trigger.gameObject.SetActive(false);
        yield return new WaitForSeconds(waitTime);
        trigger.gameObject.SetActive(true);
    }

    /// <summary>
    /// The trigger is turned off at once and only comes back after waitTime, 0.5 s by default.
    /// </summary>
    public void Show(string roomID)
    {
        if (roomID == this.roomID && trigger != null)
        {
            StartCoroutine(WaitAndActivate(waitTime));
        }
    }

    public void Hide(string roomID)
    {
        if(roomID != this.roomID && trigger != null) 
        {
            // Cancels a pending WaitAndActivate so it cannot turn the trigger back on after
            // hiding.
            StopAllCoroutines();
            trigger.gameObject.SetActive(false);
        }
    }

    public void RestartToStartPosition()
    {
        
    }
}
