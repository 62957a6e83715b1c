// Stand-in for UnityEngine's renderers, camera, sprites, textures, materials and text assets (values are kept, nothing is drawn).
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingLayerID;
        public int sortingOrder;
        Material mat;

        public Material material { get { return mat ?? (mat = new Material()); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        internal Color color = Color.white;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Material : Object
    {
        internal Color color = Color.white;

        internal Material() { }
    }

    public class Sprite : Object
    {
        internal Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite(); }
    }

    public class Texture : Object
    {
        internal Texture() { }
    }

    public class Texture2D : Texture
    {
        internal Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }

        public int height { get; }

        // a blank picture: the JPEG start and end markers only
        public byte[] EncodeToJPG() { return new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 }; }
    }

    public class TextAsset : Object
    {
        internal TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    public class Camera : Behaviour
    {
        // host: half the height of the view in world units
        public float orthographicSize = 5;
        // host: width over height of the view (portrait 9:16)
        public float aspect = 0.5625f;

        // the first enabled camera in the scene
        public static Camera main
        {
            get { return Engine.LiveObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Camera>()).FirstOrDefault(c => c.enabled); }
        }

        // a screen of 1080 x 1920 pixels covers the camera's view
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x / 1080 - 0.5f) * 2 * orthographicSize * aspect,
                c.y + (position.y / 1920 - 0.5f) * 2 * orthographicSize, c.z + position.z);
        }
    }
}
