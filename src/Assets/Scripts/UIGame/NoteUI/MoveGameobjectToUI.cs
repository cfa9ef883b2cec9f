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
        Vector2 PosObject_ScreenSpace = RectTransformUtility.WorldToScreenPoint(Camera.main, transform.position);
        objectToMove.gameObject.SetActive(true);
        objectToMove.anchoredPosition = PosObject_ScreenSpace - canvasRectT.sizeDelta / 2f;

        StartCoroutine(MoveToPosition());
    }

    IEnumerator MoveToPosition()
    {
        float tempTime = 0;
        float time = Vector3.Distance(objectToMove.anchoredPosition, targetUIObject.anchoredPosition) / (speed * 128f);
        Vector3 startPosition = objectToMove.anchoredPosition;

        // Move from start position to end position
        while (time >= tempTime)
        {
            objectToMove.anchoredPosition = Vector3.Lerp(startPosition, targetUIObject.anchoredPosition, tempTime / time);
            tempTime += Time.deltaTime;
            yield return null;
        }

        objectToMove.gameObject.SetActive(false);
        yield return null;
    }
}
