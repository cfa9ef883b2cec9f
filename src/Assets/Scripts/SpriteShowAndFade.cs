/*
 * Keeps the sprite hidden until Fade is called; each call shows it at full opacity and fades alpha
 * to zero over fadeTime seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpriteShowAndFade : MonoBehaviour
{
    [SerializeField] private float fadeTime = 0.5f;

    private SpriteRenderer spriteRenderer;
    private float alpha;
    private Color newColor;

    // Start is called before the first frame update
    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.enabled = false;

        // Keeps the renderer's original RGB so only alpha changes during fades.
        newColor = spriteRenderer.color;
    }

    public void Fade()
    {
        alpha = 1.0f;
        spriteRenderer.enabled = true;
        newColor.a = alpha;
        spriteRenderer.color = newColor;
        // Calling again mid-fade restarts from full opacity instead of running two fades.
        StopAllCoroutines();
        StartCoroutine(FadeSprite());
    }

    IEnumerator FadeSprite()
    {
        while(alpha > 0)
        {
            // With fadeTime 0.5 at 60 fps, alpha drops about 0.033 per frame, so the fade takes
            // about 30 frames; the renderer stays enabled afterwards.
            alpha -= Time.deltaTime / fadeTime;
            newColor.a = alpha;
            spriteRenderer.color = newColor;
            yield return null;
        }
    }
}
