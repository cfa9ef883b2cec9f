using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;

public class MainCameraFollower : MonoBehaviour
{
    private Camera thisCam;

    // Start is called before the first frame update
    void Start()
    {
        thisCam = GetComponent<Camera>();
    }

    // Update is called once per frame
    void Update()
    {
        // Copies ProCamera2D's orthographic size every frame, so this camera zooms in step with
        // it.
        thisCam.orthographicSize = ProCamera2D.Instance.GameCamera.orthographicSize;
    }
}
