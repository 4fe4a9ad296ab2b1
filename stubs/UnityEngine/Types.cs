// Stand-in for the Unity engine: the plain value types, renderers, camera, screen, input and random
// numbers that the game's scripts use. Nothing is drawn.
namespace UnityEngine
{
    /// <summary>
    /// The camera maps world offsets at 108 pixels per unit (1080 / 10) from screen centre, and
    /// random integers come from a reseedable System.Random.
    /// </summary>
    public struct Vector3
    {
        public float x, y, z;
        public static Vector3 zero => new Vector3(0, 0, 0);

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1, 1, 1, 1);
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Behaviour
    {
        public Color color = Color.white;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class AudioSource : Behaviour
    {
    }

    /// <summary>An orthographic camera of size 5: ten world units fill the screen's height.</summary>
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                // Unity needs the MainCamera tag and an enabled camera; this stub takes the first
                // camera on any active object.
                foreach (var gameObject in Engine.Objects)
                    if (gameObject.activeInHierarchy && gameObject.GetComponent<Camera>() is Camera camera)
                        return camera;
                return null;
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float pixelsPerUnit = Screen.height / 10f;
            var offset = position - transform.position;
            return new Vector3(offset.x * pixelsPerUnit + Screen.width / 2f, offset.y * pixelsPerUnit + Screen.height / 2f, offset.z);
        }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Input
    {
        /// <summary>Set by the host, which stands for the mouse.</summary>
        public static Vector3 mousePosition;
    }

    public static class Random
    {
        private static System.Random _random = new System.Random();

        public static void InitState(int seed) => _random = new System.Random(seed);

        public static int Range(int minInclusive, int maxExclusive) => _random.Next(minInclusive, maxExclusive);
    }
}
