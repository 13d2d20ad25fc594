/*
 * Mirrors a parent TextMesh in a child object drawn with a glow material. Init copies the font and
 * layout, then subscribes to the parent SpriteText's edit event so that text, anchor and alignment
 * are copied on each edit. Every Update copies the font size and character size again. SetColor
 * tints the glow by multiplying the material's initial _Color.
 */
using UnityEngine;

// Creates a second text mesh to render glow layer
public class RRTextGlow : MonoBehaviour
{
	const float m_sizeRatio = 1f; // Text glow now has the same size as normal texts
	
	private float		m_baseOffset;
	private TextMesh 	m_parentTextMesh;
	private SpriteText 	m_parentSpriteText;
	private TextMesh 	m_textMesh;
	private MeshRenderer m_meshRenderer;
	public Color		m_initColor = Color.white;
	
	public TextMesh textMesh
	{
		get
		{
			return m_textMesh;
		}
	}
	
	public void Init(Material glowMaterial)
	{
		m_parentTextMesh = transform.parent.gameObject.GetComponent<TextMesh>();
		m_parentSpriteText = transform.parent.gameObject.GetComponent<SpriteText>();
		// OnDestroy removes this handler; Init must be called before the glow follows any edits.
		m_parentSpriteText.delOnTextEdit += UpdateText;
		InitTextGlow(glowMaterial);
		transform.localScale = Vector3.one;
	}
	
	private void Update()
	{
		UpdateTextSize();
	}
	
	public void OnDestroy() 
	{
		if(m_parentSpriteText != null)
			m_parentSpriteText.delOnTextEdit -= UpdateText;
	}
	
	private void InitTextGlow(Material glowMaterial)
	{	
		// Set up shader
		gameObject.AddComponent<MeshRenderer>().material = glowMaterial;
		
		// Set up textmesh
		m_textMesh = gameObject.AddComponent<TextMesh>();
		m_textMesh.font = m_parentTextMesh.font;
		m_textMesh.fontSize = m_parentTextMesh.fontSize;
		m_textMesh.characterSize = m_parentTextMesh.characterSize;
		m_textMesh.anchor = m_parentTextMesh.anchor;
		m_textMesh.alignment = m_parentTextMesh.alignment;
		m_textMesh.lineSpacing = m_parentTextMesh.lineSpacing;
		m_textMesh.text = m_parentTextMesh.text;
		// Offsets the glow mesh by 0.5 along z when it is drawn.
		m_textMesh.offsetZ = 0.5f;
		
		if (glowMaterial.HasProperty("_Color"))
		{
			// Kept as the base color for tinting; for example, a base of (1,0.5,0,1) times
			// (0.5,0.5,0.5,1) gives (0.5,0.25,0,1).
			m_initColor = glowMaterial.GetColor("_Color");
		}
		if (glowMaterial.HasProperty("_Offset"))
		{
			m_baseOffset = glowMaterial.GetFloat("_Offset");
		}
		else
		{
			Debug.LogWarning("WARNING: Glow material should have _Offset property!");
		}
	}
	
	private void UpdateTextSize()
	{
		if (m_textMesh != null && m_parentTextMesh != null) 
		{
			if (m_textMesh.fontSize != m_parentTextMesh.fontSize) 
			{
				m_textMesh.fontSize = m_parentTextMesh.fontSize;
			}
			if (m_textMesh.characterSize != m_parentTextMesh.characterSize) 
			{
				m_textMesh.characterSize = m_parentTextMesh.characterSize;
			}
		}
	}
	
	private void UpdateText()
	{
		if (m_textMesh != null && m_parentTextMesh != null) 
		{
			m_textMesh.text = m_parentTextMesh.text;
			m_textMesh.anchor = m_parentTextMesh.anchor;
			m_textMesh.alignment = m_parentTextMesh.alignment;
			UpdateTextSize();
		}
	}
	
	public void Hide(bool isHidden)
	{
		if (m_meshRenderer == null) 
		{
			 // Fetched lazily; this is the renderer that InitTextGlow added.
			 m_meshRenderer = (MeshRenderer) GetComponent(typeof(MeshRenderer));
		}
		m_meshRenderer.enabled = !isHidden;
	}
	
	public void SetColor(Color color)
	{
		if (m_meshRenderer == null) 
		{
			 m_meshRenderer = (MeshRenderer) GetComponent(typeof(MeshRenderer));
		}
		
		m_meshRenderer.material.SetColor("_Color", m_initColor * color);
	}
}
