/*
 * Plays a screen-space shockwave on this object's material. Shock sets its center in viewport
 * coordinates and enables the component. Update then raises _Progress from 0 to 1 over the
 * preset's duration and disables itself when done.
 */
using UnityEngine;

public class Shockwave : MonoBehaviour {

	[SerializeField] private float[] presetDurations = { 0.5f, 0.75f, 1f };

	private Material material;
	private float duration;
	private float timer;

	private void Awake() {
		material = GetComponent<Renderer>().material;
		enabled = false;
	}

	public void Shock(Vector3 worldPosition, int preset) {
		Vector3 center = Camera.main.WorldToViewportPoint(worldPosition);
		material.SetVector("_Center", new Vector4(center.x, center.y, 0f, 0f));
		duration = presetDurations[preset];
		timer = 0f;
		enabled = true;
	}

	private void Update() {
		timer += Time.deltaTime;
		material.SetFloat("_Progress", Mathf.Clamp01(timer / duration));
		if (timer >= duration) {
			enabled = false;
		}
	}
}
