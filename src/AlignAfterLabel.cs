/*
 * Keeps this object's SpriteText lined up beside another object's label. Awake subscribes
 * Reposition to text edits on both labels and re-anchors this label, so its text grows away from
 * the reference label. OnEnable and every later edit then move this object along x only. If both
 * labels exist when Awake runs, OnDestroy removes the two subscriptions.
 */
using UnityEngine;

// This 'attaches' one gameobject to the end of
// the label of another gameobject (such as a name
// followed by its score)
public class AlignAfterLabel : MonoBehaviour
{
	/// <summary>
	/// Side of the reference label this object sits on; qty is not handled by either switch, so it
	/// leaves the anchor and position untouched.
	/// </summary>
	public enum eDM2Align
	{
		Before,
		After,
		qty
	}

	public GameObject m_refLabelGO; // label that this object will be positioned to the end of
	/// <summary>
	/// Extra world-space gap added to the reference label's width, on whichever side is chosen.
	/// </summary>
	public float m_forcedOffset;
	public eDM2Align m_align = eDM2Align.After;
	/// <summary>
	/// When false, Reposition returns at once and the object keeps its last position.
	/// </summary>
	public bool m_isActive = true;

	private SpriteText m_refLabel;
	private SpriteText m_myLabel;

	protected void Awake()
	{
		if (m_refLabelGO == null || m_myLabel)
		{
			Debug.LogError("m_refLabelGO or m_myLabel is null. GameObject name: " + gameObject.name + " Parent name: " + transform.parent.name);
			return;
		}

		m_refLabel = m_refLabelGO.GetComponent<SpriteText>();
		m_refLabel.delOnTextEdit += Reposition;

		m_myLabel = GetComponent<SpriteText>();
		m_myLabel.delOnTextEdit += Reposition;

		// After switches to a left anchor so the text starts at the computed x and extends right;
		// Before switches to a right anchor so the text ends there. The row (upper, middle or
		// lower) is kept.
		switch (m_align)
		{
			case eDM2Align.After:
				if (m_myLabel.anchor == SpriteText.Anchor_Pos.Lower_Left
					|| m_myLabel.anchor == SpriteText.Anchor_Pos.Lower_Center
					|| m_myLabel.anchor == SpriteText.Anchor_Pos.Lower_Right)
				{
					m_myLabel.SetAnchor(SpriteText.Anchor_Pos.Lower_Left);
				}
				else if (m_myLabel.anchor == SpriteText.Anchor_Pos.Upper_Left
					|| m_myLabel.anchor == SpriteText.Anchor_Pos.Upper_Center
					|| m_myLabel.anchor == SpriteText.Anchor_Pos.Upper_Right)
				{
					m_myLabel.SetAnchor(SpriteText.Anchor_Pos.Upper_Left);
				}
				else
				{
					m_myLabel.SetAnchor(SpriteText.Anchor_Pos.Middle_Left);
				}
				break;

			case eDM2Align.Before:
				if (m_myLabel.anchor == SpriteText.Anchor_Pos.Lower_Left
					|| m_myLabel.anchor == SpriteText.Anchor_Pos.Lower_Center
					|| m_myLabel.anchor == SpriteText.Anchor_Pos.Lower_Right)
				{
					m_myLabel.SetAnchor(SpriteText.Anchor_Pos.Lower_Right);
				}
				else if (m_myLabel.anchor == SpriteText.Anchor_Pos.Upper_Left
					|| m_myLabel.anchor == SpriteText.Anchor_Pos.Upper_Center
					|| m_myLabel.anchor == SpriteText.Anchor_Pos.Upper_Right)
				{
					m_myLabel.SetAnchor(SpriteText.Anchor_Pos.Upper_Right);
				}
				else
				{
					m_myLabel.SetAnchor(SpriteText.Anchor_Pos.Middle_Right);
				}
				break;
		}
	}

	protected void OnEnable()
	{
		Reposition();
	}

	protected void OnDestroy()
	{
		m_refLabel.delOnTextEdit -= Reposition;
		m_myLabel.delOnTextEdit -= Reposition;
	}

	public void Reposition()
	{
		if (m_isActive == false)
		{
			return;
		}

		// Empty reference text counts as zero width, so the object sits at the label's x plus or
		// minus the offset.
		float nameWidth = 0.0f;

		if (m_refLabel.Text != string.Empty)
		{
			nameWidth = m_refLabel.TotalWidth;
		}

		// Example: reference x 2, width 3, offset 0.5 gives x 5.5 for After and -1.5 for Before; y
		// and z stay unchanged.
		switch (m_align)
		{
			case eDM2Align.After:
				gameObject.transform.position = new Vector3(m_refLabel.transform.position.x + nameWidth + m_forcedOffset,
					transform.position.y,
					transform.position.z);
				break;

			case eDM2Align.Before:
				gameObject.transform.position = new Vector3(m_refLabel.transform.position.x - nameWidth - m_forcedOffset,
					transform.position.y,
					transform.position.z);
				break;
		}
	}
}
