/*
 * Flies a UI element from this object's screen position to a target UI element. Move places and
 * shows objectToMove, then the coroutine lerps it over a distance-based duration and hides it.
 */
using System.Collections;
using UnityEngine;

public class MoveGameobjectToUI : MonoBehaviour
{
    public float speed = 5f;
    public RectTransform canvasRectT;
    public RectTransform objectToMove;
    public RectTransform targetUIObject;

    public void Move()
    {
        Vector2 screenPosition = RectTransformUtility.WorldToScreenPoint(Camera.main, transform.position);
        objectToMove.gameObject.SetActive(true);
        // Subtracting half the canvas size turns a bottom-left screen point into an offset from
        // the canvas centre.
        objectToMove.anchoredPosition = screenPosition - canvasRectT.sizeDelta / 2f;

        StartCoroutine(MoveToPosition());
    }

    IEnumerator MoveToPosition()
    {
        float elapsedTime = 0;
        // Duration grows with distance: 640 units at speed 5 gives 640 / (5 × 128) = 1 second.
        float duration = Vector3.Distance(objectToMove.anchoredPosition, targetUIObject.anchoredPosition) / (speed * 128f);
        Vector3 startPosition = objectToMove.anchoredPosition;

        // Move from start position to end position
        while (duration >= elapsedTime)
        {
            // The target position is read each frame, so a moving target is followed.
            objectToMove.anchoredPosition = Vector3.Lerp(startPosition, targetUIObject.anchoredPosition, elapsedTime / duration);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        objectToMove.gameObject.SetActive(false);
        yield return null;
    }
}
