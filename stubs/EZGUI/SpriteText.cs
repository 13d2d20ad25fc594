// Stands in for the UI toolkit's text label, SpriteText. It keeps its text, anchor, limits and
// hidden flag, and tells its listeners (delOnTextEdit) each time the text is set. No font here;
// its mesh is drawn by the MeshRenderer it requires (whose material the game tints). In the
// studio's version of the toolkit a label may be drawn by a TextMesh beside it: the text set goes
// to that TextMesh first.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class SpriteText : MonoBehaviour
{
	public enum Anchor_Pos
	{
		Upper_Left,
		Upper_Center,
		Upper_Right,
		Middle_Left,
		Middle_Center,
		Middle_Right,
		Lower_Left,
		Lower_Center,
		Lower_Right
	}

	// Width of one character in world units, in place of a font's metrics.
	private const float c_charWidth = 0.5f;

	public string text = "";
	public Anchor_Pos anchor = Anchor_Pos.Upper_Left;
	public float maxWidth;
	public float maxHeight;
	public System.Action delOnTextEdit;

	private bool m_hidden;

	public string Text
	{
		get { return text; }
		set
		{
			text = value ?? "";
			TextMesh mesh = GetComponent<TextMesh>();
			if (mesh != null)
			{
				mesh.text = text;
			}
			if (delOnTextEdit != null)
			{
				delOnTextEdit();
			}
		}
	}

	// The width of what is drawn: by the TextMesh when there is one.
	public float TotalWidth
	{
		get
		{
			TextMesh mesh = GetComponent<TextMesh>();
			return mesh != null ? mesh.GetComponent<Renderer>().bounds.size.x : text.Length * c_charWidth;
		}
	}

	public void SetAnchor(Anchor_Pos a)
	{
		anchor = a;
	}

	public void Hide(bool tf)
	{
		m_hidden = tf;
	}

	public bool IsHidden()
	{
		return m_hidden;
	}
}
