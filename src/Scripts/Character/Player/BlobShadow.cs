/*
 * Shows or hides the whole GameObject it sits on.
 */
using UnityEngine;

public class BlobShadow : MonoBehaviour
{
    public void EnableShadow(bool enable)
    {
        gameObject.SetActive(enable);
    }
}
