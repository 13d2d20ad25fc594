// Stands in for the engine's 3D text (TextMesh, with its Font and TextAlignment): it draws nothing
// and keeps its values. Like the engine's, it brings a MeshRenderer with it.
namespace UnityEngine
{
    public enum TextAlignment
    {
        Left,
        Center,
        Right
    }

    public class Font : Object
    {
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public Font font { get; set; }
        public int fontSize { get; set; }
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public float characterSize { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }
}
