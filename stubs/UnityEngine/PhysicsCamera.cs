// Stand-in for Unity (UnityEngine): a perspective Camera (Camera.main, ScreenPointToRay) and the Screen
// size, which the host may set.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        const float NearClipPlane = 0.3f;

        public float fieldOfView = 60f;

        // The first enabled Camera on an active GameObject tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineHost.SceneObjects())
                {
                    if (!go.activeInHierarchy || !go.CompareTag("MainCamera"))
                    {
                        continue;
                    }
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        // The ray starts on the near plane and looks along the camera's forward (+z) through the pixel.
        public Ray ScreenPointToRay(Vector3 position)
        {
            float tanHalf = System.MathF.Tan(fieldOfView * 0.5f * System.MathF.PI / 180f);
            float aspect = (float)Screen.width / Screen.height;
            Vector3 local = new Vector3((2f * position.x / Screen.width - 1f) * tanHalf * aspect, (2f * position.y / Screen.height - 1f) * tanHalf, 1f);
            Vector3 through = transform.TransformDirection(local);
            return new Ray(transform.position + through * NearClipPlane, through.normalized);
        }
    }

    public static class Screen
    {
        static Screen()
        {
            EngineHost.Resetting += () =>
            {
                width = 1280;
                height = 720;
            };
        }

        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }
}
