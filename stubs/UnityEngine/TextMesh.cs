// Stands in for the engine's 3D text (TextMesh, with its Font and TextAlignment): it draws nothing
// and keeps its values. Like the engine's, it brings a MeshRenderer with it, whose bounds are the
// text's extent in a fixed-width font: each character is 0.5 x characterSize wide and a line
// 1 x characterSize high (further lines lineSpacing apart), times the object's scale.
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
        const float c_charWidth = 0.5f;
        const float c_lineHeight = 1f;

        public Font font { get; set; }
        public int fontSize { get; set; }
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public float characterSize { get; set; } = 1f;
        public float lineSpacing { get; set; } = 1f;
        public float offsetZ { get; set; }
        public Color color { get; set; } = Color.white;
        public string text { get; set; } = "";

        /// <summary>The drawn text's box around the object's position.</summary>
        internal Bounds Measure()
        {
            string[] lines = text.Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Mathf.Max(longest, line.Length);
            }
            Vector3 scale = transform.lossyScale;
            float width = longest * c_charWidth * characterSize * Mathf.Abs(scale.x);
            float height = text.Length == 0 ? 0f : c_lineHeight * characterSize * (1f + (lines.Length - 1) * lineSpacing) * Mathf.Abs(scale.y);
            return new Bounds(transform.position, new Vector3(width, height, 0f));
        }
    }
}
