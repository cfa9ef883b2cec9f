/*
 * Turns a room's child objects on or off, normally only for the current room id. SetRoomActive can
 * pin the room on regardless of the id; Show and Hide honour that pin until ResetRoomActivated
 * clears it.
 */
using UnityEngine;

public class ActiveRoom : MonoBehaviour
{
	private string roomID;
	/// <summary>
	/// While true, Hide leaves the children on and Show turns them on for any room id.
	/// </summary>
	private bool roomActivated;

	void Awake()
	{
		roomID = GetComponentInParent<Checkpoint>().GetRoomID();
	}

	void Start()
	{
		GameManager.Instance.activeRooms.Add(this);
	}

	public void Show(string currentRoomID)
	{
		if (roomID == currentRoomID || roomActivated)
		{
			SetChildrenActive(true);
		}
	}

	public void Hide(string currentRoomID)
	{
		if (roomID != currentRoomID && !roomActivated)
		{
			SetChildrenActive(false);
		}
	}

	/// <summary>
	/// Clears the pin without changing the children; the next Hide for another room turns them off.
	/// </summary>
	public void ResetRoomActivated()
	{
		roomActivated = false;
	}

	public void SetRoomActive(bool isActive)
	{
		roomActivated = isActive;
		SetChildrenActive(isActive);
	}

	private void SetChildrenActive(bool isActive)
	{
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(isActive);
		}
	}
}
