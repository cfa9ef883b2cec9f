/*
 * Exposes a Value from 0 to 1 that rises as the player moves from the edge toward the centre of
 * this zone, and resets to 0 on enter and exit.
 */
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;

public class DynamicTriggerZone : MonoBehaviour
{
	public float blendDistance = 2f;
	private float value;
	private bool isActive;
	private Bounds bounds;

	public float Value { get => value; private set { this.value = Mathf.Clamp(value, 0, 1); } }

	private void Start()
	{
		bounds = GetComponent<Collider2D>().bounds;
	}
	public bool IsActive()
    {
		return isActive;
    }

	private void CalculateValue()
	{
		float distance = Vector2.Distance(Player.Instance.GetPlayerPosition(), bounds.center);
		float extent = bounds.extents.x - distance;
		if (extent < blendDistance)
		{
			// extent is the half-width minus the distance to the centre. With extents.x 5 and
			// blendDistance 2, distance 4 gives 0.5, distance 2 gives 1, and distance 6 clamps to
			// 0.
			Value = extent / blendDistance;
		}
		else
		{
			Value = 1;
		}
	}

	private void OnTriggerStay2D(Collider2D collision)
	{
		if (collision.CompareTag("Player"))
		{
			CalculateValue();
		}
	}

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
			Value = 0;
			isActive = true;
		}
    }
    private void OnTriggerExit2D(Collider2D collision)
	{
		if (collision.CompareTag("Player"))
		{
			Value = 0;
			isActive = false;
		}	
	}
}
