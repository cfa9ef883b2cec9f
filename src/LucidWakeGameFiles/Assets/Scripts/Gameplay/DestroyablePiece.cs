/*
 * Drives one debris fragment of a breakable object. Awake records its starting pose and colour and
 * then hides it. Explode turns it into a non-kinematic physics body with a randomised push and
 * spin, and FadeOut later fades it to transparent and hides it again. Reset stops any fade and
 * restores the recorded pose and colour. Hide is the shared resting state: sprite off, velocity
 * zeroed, body kinematic and object inactive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestroyablePiece : MonoBehaviour
{
    private Rigidbody2D rb2D;
    private SpriteRenderer spriteRenderer;
    private Vector3 startingPosition;
    private Quaternion startingRotation;
    private Color startingColor;

    private void Awake()
    {
        rb2D = GetComponent<Rigidbody2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        // Captured before the first Hide so that Reset can restore these values after each
        // explosion.
        startingPosition = transform.position;
        startingRotation = transform.rotation;
        startingColor = spriteRenderer.color;
        Hide();
    }

    public void Reset()
    {
        // Stops a running FadeOut so that it cannot recolour or hide the piece after the reset.
        StopAllCoroutines();
        transform.position = startingPosition;
        transform.rotation = startingRotation;
        if (!spriteRenderer)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }
        spriteRenderer.color = startingColor;
        Hide();
    }

    public void Explode(Vector3 hitPosition, float force)
    {
        Vector3 direction = transform.position - hitPosition;
        // Dividing by the length gives a unit vector, so the size of the push depends only on
        // force and the random factor.
        Vector3 normalizedDir = direction / direction.magnitude;

        // For example, (0.7, -0.7) becomes (0.7, 0.7), so pieces are pushed sideways or upward but
        // never downward.
        if (normalizedDir.y < 0)
        {
            // The vectors were opposite of each other on Y axis - invert the normalised version
            normalizedDir.y *= -1f;
        }
        gameObject.SetActive(true);
        spriteRenderer.enabled = true;
        rb2D.isKinematic = false;
        // The push is scaled by 0.5 to 1.5, so force 100 gives 50 to 150 and the pieces spread
        // unevenly.
        float randomMultiplier = Random.Range(0.5f, 1.5f);
        rb2D.AddForce(normalizedDir * force * randomMultiplier);
        rb2D.AddTorque(Random.Range(-60f, 60f));
        // Pieces fly for 2 seconds, then fade over 2 seconds before hiding.
        StartCoroutine(FadeOut(2f, 2f));
    }

    public IEnumerator FadeOut(float delayTime, float fadeTime)
    {
        yield return new WaitForSeconds(delayTime);
        float elapsedTime = 0;
        while (elapsedTime < fadeTime)
        {
            elapsedTime += Time.deltaTime;
            // The Lerp factor runs from 0 to 1 over fadeTime. With fadeTime 2, one second in, the
            // colour is halfway to transparent black. Color.Lerp clamps factors above 1 on the
            // last frame.
            spriteRenderer.color = Color.Lerp(startingColor, new Color(0,0,0,0), elapsedTime / fadeTime);
            yield return null;
        }
        Hide();
    }

    public void Hide()
    {
        
        spriteRenderer.enabled = false;
        // Fetches the body if it is not yet cached, the same way Reset does for the sprite
        // renderer.
        if(rb2D == null)
        {
            rb2D = GetComponent<Rigidbody2D>();
        }
        rb2D.velocity = Vector2.zero;
        rb2D.isKinematic = true;
        gameObject.SetActive(false);
    }
}
