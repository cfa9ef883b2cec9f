/*
 * Turns the children holding a room's lights on or off by comparing the given room id with the one
 * read from the parent Checkpoint. Awake sets the id before Start registers the component with
 * GameManager.
 */
using UnityEngine;

public class ActiveLights : MonoBehaviour
{
	private string roomID;

	void Awake()
	{
		roomID = GetComponentInParent<Checkpoint>().GetRoomID();
	}

	void Start()
	{
		GameManager.Instance.activeLights.Add(this);
	}

	/// <summary>
	/// Show only switches on and Hide only switches off, so neither call undoes the other for a
	/// mismatched id.
	/// </summary>
	public void ShowLights(string currentRoomID)
	{
		if (roomID == currentRoomID)
		{
			SetLightsActive(true);
		}
	}

	public void HideLights(string currentRoomID)
	{
		if (roomID != currentRoomID)
		{
			SetLightsActive(false);
		}
	}

	private void SetLightsActive(bool isActive)
	{
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(isActive);
		}
	}
}
