// Engine stand-in: a plain replacement for UnityEngine.Camera (it renders nothing). No part of the game.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;

        // The first enabled camera tagged "MainCamera", as in Unity.
        public static Camera main => Engine.FindObjectsOfType<Camera>().FirstOrDefault(c => c && c.enabled && c.tag == "MainCamera");

        // Draws nothing: the stand-in has no renderer.
        public void Render() { }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float aspect = (float)Screen.width / Screen.height;
            float x = position.x / Screen.width * 2f - 1f, y = position.y / Screen.height * 2f - 1f;
            Transform t = transform;
            if (orthographic)
            {
                Vector3 local = new Vector3(x * orthographicSize * aspect, y * orthographicSize, nearClipPlane);
                return new Ray(t.position + t.rotation * local, t.rotation * Vector3.forward);
            }
            float h = (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 direction = t.rotation * new Vector3(x * h * aspect, y * h, 1f);
            return new Ray(t.position + direction * nearClipPlane, direction);
        }
    }
}
