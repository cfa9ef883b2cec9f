/*
 * Tints a MeshRenderer through a MaterialPropertyBlock. The Blink coroutines change the _color and
 * alpha fields over time. Update copies those fields into the _Color and _FillPhase shader
 * properties, reapplying the block only when a value differs from what the block holds. Starting a
 * blink does not stop one already running, while StopBlink stops every coroutine on this
 * component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkeletonAnimationColor : MonoBehaviour
{
    [Range(0, 1)] public float alpha;

    Color _color;

    MeshRenderer meshRenderer;
    MaterialPropertyBlock block;



    // Start is called before the first frame update
    void Start()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        block = new MaterialPropertyBlock();
        meshRenderer.SetPropertyBlock(block);
    }

    public void Blink(float seconds, Color color)
    {
        _color = color;
        StartCoroutine(BlinkForSeconds(seconds));
    }

    public void Blink(float seconds, int amount, Color color)
    {
        StartCoroutine(BlinkForTimes(seconds, amount, color));
    }

    public void StopBlink(Color color)
    {
        StopAllCoroutines();
        _color = color;
        // Alpha 0 removes the fill on the next Update, while the given color stays as the tint.
        alpha = 0;
        
    }

    IEnumerator BlinkForSeconds(float seconds)
    {
        alpha = 0.5f;
        yield return new WaitForSeconds(seconds);
        alpha = 0;
        // The tint always ends as white, whatever color Blink was given.
        _color = Color.white;

    }

    IEnumerator BlinkForTimes(float seconds, int amount, Color color)
    {
        for (int i = 0; i < amount; i++)
        {
            _color = color;
            alpha = 0.5f;
            // Each pass spends half of its share of the time tinted and half white. For example, 1
            // second with amount 4 gives 0.125 seconds for each half. With amount 0 the loop is
            // skipped and the tint resets at once.
            yield return new WaitForSeconds(seconds / amount / 2);
            _color = Color.white;
            alpha = 0f;
            yield return new WaitForSeconds(seconds / amount / 2);
        }
        alpha = 0;
        _color = Color.white;
    }

    void Update()
    {
        var fillPhaseID = Shader.PropertyToID("_FillPhase");
        var colorID = Shader.PropertyToID("_Color");

        // Comparing first means the block is reapplied only on frames where a value actually
        // changed.
        if (_color != block.GetColor(colorID))
        {
            block.SetColor(colorID, _color);
            meshRenderer.SetPropertyBlock(block);
        }

        if (alpha != block.GetFloat(fillPhaseID))
        {
            block.SetFloat(fillPhaseID, alpha);
            meshRenderer.SetPropertyBlock(block);
        }
    }


}
