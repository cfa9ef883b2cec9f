// Stand-in for UnityEngine.Camera: an orthographic 16:9 camera of 1920x1080 pixels that converts points for real.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public float aspect = 16f / 9f;
        public int pixelWidth => 1920;
        public int pixelHeight => 1080;

        public static Camera main
        {
            get
            {
                Camera[] all = FindObjectsOfType<Camera>();
                foreach (Camera c in all)
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                // Without an enabled camera tagged MainCamera, this falls back to the first camera
                // found, while Unity's Camera.main returns null then.
                return all.Length > 0 ? all[0] : null;
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = orthographicSize;
            return new Vector3(l.x / (2f * h * aspect) + 0.5f, l.y / (2f * h) + 0.5f, l.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
    }
}
