// Stands in for the UI toolkit's sprites: SpriteRoot, the base of every sprite-drawn object
// (the controls derive from it, so GetComponent<SpriteRoot>() finds a button), and PackedSprite.
// Nothing is drawn: a sprite keeps what the game sets on it (hidden, color, size, offset, anchor).
// As in the toolkit, a sprite comes with the renderer that would draw it (whose material the game
// may tint).
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class SpriteRoot : MonoBehaviour
{
	// Only the anchor the game names.
	public enum ANCHOR_METHOD
	{
		MIDDLE_CENTER
	}

	public ANCHOR_METHOD anchor;
	public float width;
	public float height;
	public bool useNormalizedUVs2;
	public Color color = Color.white;

	private bool m_hidden;
	private Vector3 m_offset = Vector3.zero;

	public virtual void Hide(bool tf)
	{
		m_hidden = tf;
	}

	public bool IsHidden()
	{
		return m_hidden;
	}

	public void SetColor(Color c)
	{
		color = c;
	}

	public void SetOffset(Vector3 offset)
	{
		m_offset = offset;
	}

	// Local centre of the sprite: its offset (the sprite is centred on it).
	public Vector3 GetCenterPoint()
	{
		return m_offset;
	}

	public Vector2 TopLeft
	{
		get { return new Vector2(m_offset.x - width / 2f, m_offset.y + height / 2f); }
	}

	public Vector2 BottomRight
	{
		get { return new Vector2(m_offset.x + width / 2f, m_offset.y - height / 2f); }
	}

	// Size and UVs come from textures in the toolkit; there are none here, so these keep the
	// values as they are.
	public void CalcSize()
	{
	}

	public void UpdateUVs()
	{
	}

	// The share of the sprite's width that TruncateRight left showing, from its left edge.
	public float TruncatedWidth { get; private set; } = 1f;

	public void TruncateRight(float pct)
	{
		TruncatedWidth = pct;
	}
}

public class PackedSprite : SpriteRoot
{
	public Camera RenderCamera { get; set; }
}
