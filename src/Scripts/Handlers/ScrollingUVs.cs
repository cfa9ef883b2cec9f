/*
 * Scrolls a texture on the renderer's first material each frame, adding speed times
 * uvAnimationDirection to an offset that keeps growing even while the renderer is disabled.
 */
using UnityEngine;

public class ScrollingUVs : MonoBehaviour {

	public Vector2 uvAnimationDirection = new Vector2(1, 0);
	public float speed = 1f;
	public string textureName = "_MainTex";
	Vector2 uvOffset = Vector2.zero;

	Renderer rend;

	void Start() {
		rend = GetComponent<Renderer>();
	}

	void LateUpdate() {
		uvOffset += (uvAnimationDirection * speed * Time.deltaTime);
		if (rend.enabled) {
			rend.materials[0].SetTextureOffset(textureName, uvOffset);
		}
	}
	
}
