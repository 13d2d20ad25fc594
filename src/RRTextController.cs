/*
 * Wraps or trims the text of a TextMesh to fit the width and height limits taken from a sibling
 * SpriteText. It runs again whenever the SpriteText reports an edit, the width limit changes, or
 * the rendered text overflows. Widths are measured by writing trial strings into the TextMesh and
 * reading its renderer bounds, so measuring overwrites the mesh text until the final wrapped
 * string is assigned. In play mode it can add a child RRTextGlow copy, keep gradient colors for
 * tinting, shrink the scale to meet the height limit, and apply a one-time language size and
 * position offset.
 */
using UnityEngine;
using RRPlugin;

[System.Serializable][RequireComponent(typeof(TextMesh))][RequireComponent(typeof(SpriteText))][ExecuteInEditMode]public class RRTextController : MonoBehaviour
{
	public bool m_IgnoreQualitySetting;
	public eWrapMode 		m_wrapMode;
	public bool				m_overwriteLineBreaks;
	public int				m_newLineSpaces;
	
	[SerializeField]
	public Material 		m_glowMaterial;
	[SerializeField]
	public Material 		m_glowMaterialBigScreens;
	
	public string[]			m_cachedLocalizedKeys;						// Denames we want to cache (e.g, "upgrade_3_name"), that is passed to Language.Get before MaxWidth is set
	
	public string			m_cachedCharacters = string.Empty;		                // Characters to add to the font before strting
	/// <summary>
	/// With the 0.01 step in UpdateText, 50 iterations lower the scale by at most 0.5.
	/// </summary>
	private static int 		c_failsafeCount = 50;							// Break after we made 50 iterations
	
	/// <summary>
	/// Captured from the transform in VerifyMembers and restored before each height fit, so earlier
	/// shrinking doesn't accumulate.
	/// </summary>
	private Vector3 		m_initScale = new Vector3(1,1,1); 			// The init scale of the game object
	
	private string			m_wrappedText = string.Empty;
	private TextMesh 		m_textMesh = null;
	private SpriteText		m_spriteText = null;		
	private float			m_lastMaxWidth;
	private float			m_lastUpdateTime;
	private RRTextGlow 		m_textGlow = null;
	private bool			m_hasGradient = false;
	private Color			m_topGradientColor = Color.white;
	private Color			m_bottomGradientColor = Color.white;
	
	/// <summary>
	/// Guards UpdateLanguageSettings so that the size ratio and downward shift are applied only
	/// once per component.
	/// </summary>
	private bool			m_didOffset = false;
	
	public float TextWidth { 
		get { 
			// Doubles the half-size extents to get the full width; it reflects whatever the mesh
			// holds right now, including trial strings written while measuring.
			return m_textMesh.GetComponent<Renderer>().bounds.extents.x * 2f; 
		}
	}
	public float TextHeight { 
		get { 
			// Uses 1.5 times the half-height, which is three quarters of the full bounds height.
			return m_textMesh.GetComponent<Renderer>().bounds.extents.y * 1.5f; 
		}
	}
	public float MaxWidth { 
		get { 
			// Scaled by CONST.WIDTH_RATIO; a value of zero or less turns off width fitting in
			// AdaptTextToMaxWidth.
			return m_spriteText.maxWidth * CONST.WIDTH_RATIO;
		}
	}
	public float MaxHeight {
		get {
			return m_spriteText.maxHeight;
		}
	}
	
	// Used for wrapping text
	private char 			m_curChar = ' ';
	/// <summary>
	/// Scratch state shared by the wrapping helpers; AdaptTextToMaxWidth resets it before every
	/// pass, and CutNewWord reads m_curChar.
	/// </summary>
	private string			m_curWord = string.Empty;
	private float			m_spaceWidth;
	private int				m_spaceCount;
	
	/// <summary>
	/// m_lineWidthSum is the width already committed to the current output line; m_wordWidthSum is
	/// the width of the word still being built.
	/// </summary>
	private float			m_lineWidthSum;
	private float			m_wordWidthSum;
	
	public void Awake()
	{
		// VerifyMembers must run first because UpdateText needs the cached TextMesh and
		// SpriteText.
		VerifyMembers();
		UpdateText();
		
		
		if ( Application.isPlaying )
		{
			// Add glow
			if(!QUALITY_SPECS.HasIngameGlow() && !m_IgnoreQualitySetting)
			{
				// A null material skips glow creation below.
				m_glowMaterial = null;
			}
			if (m_glowMaterial!= null && m_textGlow == null) 
			{
				// Removes any existing glow child, so that only one exists.
				if(gameObject.transform.FindChild("TextGlow")!=null)
					Destroy(gameObject.transform.FindChild("TextGlow").gameObject);
				
				GameObject textGlow = new GameObject("TextGlow");
				textGlow.transform.parent = this.transform;
				textGlow.transform.localPosition = Vector3.zero;
				textGlow.transform.localRotation = Quaternion.identity;
				textGlow.tag = gameObject.tag;
				textGlow.layer = gameObject.layer;
				
				m_textGlow = textGlow.AddComponent<RRTextGlow>();
				if(m_glowMaterialBigScreens!=null && CanUseBigScreenGlow())
					m_textGlow.Init (m_glowMaterialBigScreens);
				else
					m_textGlow.Init (m_glowMaterial);
				
				// Each LanguageFontHandler on this object is cloned onto the glow object by
				// copying its public instance fields through reflection, then refreshed.
				LanguageFontHandler[] lfhScripts = gameObject.GetComponents<LanguageFontHandler>();
				if(lfhScripts != null && lfhScripts.Length > 0)
				{
					foreach(LanguageFontHandler lFScr in lfhScripts)
					{
						LanguageFontHandler newLFH = textGlow.AddComponent<LanguageFontHandler>();
						System.Type type = lFScr.GetType();
						System.Reflection.FieldInfo[] fields = type.GetFields();
						
						foreach (var field in fields)
						{
						    field.SetValue(newLFH, field.GetValue(lFScr));
						}
						newLFH.Refresh();
					}
				}
			}
		} 
		// Set up gradient
		if (GetComponent<Renderer>().sharedMaterial != null) 
		{
			// Gradient support is detected from the shader name; the original top and bottom
			// colors are kept so SetColor can tint them.
			m_hasGradient = GetComponent<Renderer>().sharedMaterial.shader.name.Contains("Gradient");
			if (m_hasGradient) 
			{
				m_topGradientColor = GetComponent<Renderer>().sharedMaterial.GetColor("_TopColor");
				m_bottomGradientColor = GetComponent<Renderer>().sharedMaterial.GetColor("_BottomColor");
			}
			UpdateGradient();
		}
	}
	// Amazon TV and GoogleTV uses a better glow shader...
	private bool CanUseBigScreenGlow()
	{
		return (RREtcetera.IsAmazonFireTV() || RREtcetera.IsGoogleTV());
	}
	
	public void OnDestroy() 
	{
		// Removes the handler that VerifyMembers added.
		m_spriteText.delOnTextEdit -= SpriteTextUpdateText;
	}
	
	public void OnDrawGizmos()
	{
		if (!gameObject.activeInHierarchy)  {
			return;
		}
		Gizmos.color = Color.blue;
		// A blue ray shows the current rendered width, starting just above the text's computed
		// top-left corner.
		Gizmos.DrawRay(GetInitPosition() + transform.up * 0.05f, transform.right * TextWidth);
		
		float bot = 0f;
		float top = 0f;
		float left = 0f;
		float right = 0f;
		
		// Horizontal
		switch(m_textMesh.alignment)
		{
			case TextAlignment.Left:
				left = transform.position.x;
				right = transform.position.x + MaxWidth;
				break;
			case TextAlignment.Right:
				left = transform.position.x - MaxWidth;
				right = transform.position.x;
				break;
			case TextAlignment.Center:
				left = transform.position.x - MaxWidth / 2;
				right = transform.position.x + MaxWidth / 2;
				break;
		}
		// Vertical
		switch(m_textMesh.anchor)
		{
			case TextAnchor.LowerLeft:
			case TextAnchor.LowerCenter:
			case TextAnchor.LowerRight:
				top = transform.position.y + MaxHeight;
				bot = transform.position.y;
				break;
			case TextAnchor.MiddleLeft:
			case TextAnchor.MiddleCenter:
			case TextAnchor.MiddleRight:
				top = transform.position.y + MaxHeight / 2;
				bot = transform.position.y - MaxHeight / 2;
				break;
			case TextAnchor.UpperLeft:
			case TextAnchor.UpperCenter:
			case TextAnchor.UpperRight:
				top = transform.position.y;
				bot = transform.position.y - MaxHeight;
				break;
		}
		
		// The green channel is 1 minus the seconds since UpdateText, clamped to 0 to 1, so the box
		// fades from yellow to red over one second.
		Gizmos.color = new Color(1,1-Mathf.Clamp01(Time.unscaledTime - m_lastUpdateTime),0);
		RRUtils.DrawGizmoBox(left, right, top, bot);
	}
	
	private void UpdateGradient()
	{
		// The _Magic value depends on the anchor; with a TextHeight of 2, middle anchors get 0.05,
		// lower anchors 0.8 and upper anchors -0.8.
		if (Application.isPlaying && m_hasGradient) 
		{
			// Unity draws gradient from top (by default) - negative offset
			switch(m_textMesh.anchor)
			{
				case TextAnchor.MiddleLeft:
				case TextAnchor.MiddleCenter:
				case TextAnchor.MiddleRight:
					GetComponent<Renderer>().material.SetFloat("_Magic",  TextHeight * 0.025f);
					break;
				case TextAnchor.LowerLeft:
				case TextAnchor.LowerCenter:
				case TextAnchor.LowerRight:
					GetComponent<Renderer>().material.SetFloat("_Magic",  TextHeight / 2.5f);
					break;
				default:
					GetComponent<Renderer>().material.SetFloat("_Magic", -TextHeight / 2.5f);
					break;
			}
		}
	}
	
	public void LateUpdate() {
		// The 0.1 threshold ignores small float drift; the overflow test applies only to a
		// positive limit, because zero disables wrapping.
		if ((Mathf.Abs(MaxWidth - m_lastMaxWidth) > 0.1f) || // Width change
		    (TextWidth > MaxWidth && MaxWidth > 0))   // New text; has to overflow 
		{
			UpdateText();
		}
	}
	
	public void SpriteTextUpdateText()
	{
		UpdateText();
	}
	
	public Color GetShaderColor()
	{
		return GetComponent<Renderer>().material.GetColor("_Color");
	}
	
	public void SetColor(Color color) {
		// A gradient tint multiplies the stored original colors, so repeated calls don't compound;
		// otherwise _Color is replaced directly.
		if ( m_hasGradient ) 
		{
			GetComponent<Renderer>().material.SetColor("_TopColor", m_topGradientColor * color);
			GetComponent<Renderer>().material.SetColor("_BottomColor", m_bottomGradientColor * color);
		} else 
		{
			GetComponent<Renderer>().material.SetColor("_Color", color);
		}
		if (m_glowMaterial != null) 
		{
			m_textGlow.SetColor(color);
		}
	}	
	
	private void AddSpaces() // If the current new line has space for spaces, add all the spaces
	{
		// Spaces are only counted while scanning, so spaces that fall at a wrap point are dropped
		// when NewLine resets the count.
		for(int i=0; i < m_spaceCount; i++)
		{
			m_wrappedText+= ' ';
			m_lineWidthSum += m_spaceWidth;
		}
		m_spaceCount = 0;
	}
	
	private void AddNewWord() // Add the current word before creating new word. Add preceding spaces automatically
	{
		// Pending spaces are written only when the line already has width, so a fresh unindented
		// line never starts with them.
		if(m_lineWidthSum > 0)
	    	AddSpaces();
		if(m_curWord.Trim() != string.Empty) // If it is an empty string, ignore it
	    	m_wrappedText += m_curWord;
		
		// Width is added even for a whitespace-only word; it is zero then, because spaces and
		// newlines are never measured.
		m_lineWidthSum += m_wordWidthSum;
		
		m_wordWidthSum = 0;
		m_curWord = string.Empty;
	}
	
	private void CutNewWord() // Dont trust left out or weird text output with a Chinese; cut everything that threatens to overflow to new line!
	{
		// Emits the partial word and a line break, then starts the next word's width from the
		// overflowing character, which UpdateNewLine appends afterwards.
		m_wrappedText = m_wrappedText + m_curWord + '\n';
		m_spaceCount = 0;
		m_lineWidthSum = 0;
		
		m_wordWidthSum = GetWordWidth(m_curChar.ToString());
		
		m_curWord = string.Empty;
	}
	
	private void NewLine() // In any case, add a new line
	{
		// Resets the line state but leaves the current word in place for the caller to add.
		m_wrappedText += '\n';
		m_spaceCount = 0;
		m_lineWidthSum = 0;
	}
	
	private void UpdateNewLine(string baseText) // Wrap text every time it overflows
	{
		// Characters from '<' through '>' are copied unmeasured, and the current word is flushed
		// first so markup is never split inside a word.
		bool tag = false;
		
		for(int i=0; i < baseText.Length; i++)
		{
			m_curChar = baseText[i];
			
			if(m_curChar == '<')
				tag = true;
			
			if (tag)
			{
				AddNewWord();
				m_wrappedText += m_curChar;
			
				if (m_curChar == '>')
				{
					tag = false;
				}	
				continue;
			}
			
			if(m_curChar != ' ' && m_curChar != '\n')
				m_wordWidthSum += GetWordWidth(m_curChar.ToString());
			// Don't trust left out or weird text output with a Chinese; cut everything that threatens to overflow to new line!
			if(m_wordWidthSum > MaxWidth)
				CutNewWord();
			// Regular overflow
			else if(m_wordWidthSum > 0 && m_lineWidthSum + m_wordWidthSum + (m_spaceCount * m_spaceWidth) > MaxWidth)
			{
				NewLine();
				// INDENTATION
				for(int sp=0; sp < m_newLineSpaces; sp++)
				{
					m_wrappedText += ' ';
				}
				m_spaceCount = 0;
				// Indentation counts toward the new line's width; it is measured again here rather
				// than taken from m_spaceWidth.
				m_lineWidthSum = GetSpaceWidth() * m_newLineSpaces;
			}
			
			// Special cases
			if(m_curChar == '\n')
			{
				AddNewWord();
				NewLine();
			}
			else if (m_curChar == ' ')
			{
				AddNewWord();
				m_spaceCount ++;
			}
			else
			{
				AddSpaces();
				m_curWord += m_curChar;
			}
		}
		if (tag)
		{
			Debug.LogError("End of tag not found in text:" + m_spriteText.text, this.gameObject);
		}
		// Flushes the last word, since text usually doesn't end in a space.
		AddNewWord();
	}
		
	private void UpdateCutBeginning(string baseText) // Display as much as possible - throw away what overflows - cut from beginning. Mostly for text fields
	{
		// Prepends characters from the end while the whole suffix still fits, so the tail is kept;
		// for "abcdef" with room for three characters the result is "def".
		for(int i=baseText.Length-1; i >= 0; i--)
		{
			m_curChar = baseText[i];
			// Normal overflow
			if(GetWordWidth(m_curChar + m_wrappedText) > MaxWidth)
				break;
			m_wrappedText = m_curChar + m_wrappedText;
		}
	}
	
	private void UpdateLanguageSettings()
	{
		// Runs only when the language offset is nonzero and the text has non-ASCII characters; the
		// nested UpdateText call cannot recurse, because m_didOffset is already set.
		if(!m_didOffset && GAME_SETTINGS.GetLanguageOffset() != 0 && !GameUtil.ContainsOnlyASCIICharacter(m_textMesh.text) )
		{
			m_textMesh.characterSize *= GAME_SETTINGS.GetLanguageCharacterSizeRatio();
			if(m_textGlow)
				m_textGlow.textMesh.characterSize = m_textMesh.characterSize;
			// The shift is the language offset times the height of the first character.
			transform.position += (Vector3.down) * GAME_SETTINGS.GetLanguageOffset() * GetFirstCharacterHeight();
			m_didOffset = true;
			
			UpdateText();
		}
	}
	
	public void UpdateText()
	{
		m_lastUpdateTime = Time.unscaledTime;
		
		// Height fitting needs a nonzero MaxHeight and play mode.
		if (MaxHeight != 0 && Application.isPlaying)
		{
			transform.localScale = m_initScale;
			AdaptTextToMaxWidth();
		
			int iter = 0;
			while (TextHeight > MaxHeight)
			{
				// From scale 1 it tries 0.99, 0.98 and so on, rewrapping each time because a
				// smaller scale fits more characters on a line; x and y are set equal and z to 1.
				float scale = m_textMesh.transform.localScale.x;
				scale -= 0.01f;
				m_textMesh.transform.localScale = new Vector3(scale, scale, 1);
				AdaptTextToMaxWidth();
				if (++iter >= c_failsafeCount)
				{
					Debug.LogError("Cannot adapt text to max height!", this.gameObject);
					break;
				}
			}
		} else
		{
			AdaptTextToMaxWidth();
		}
		UpdateLanguageSettings();
	}
	
	private void AdaptTextToMaxWidth()
	{	
		if (MaxWidth > 0)
		{
			// Always starts from the SpriteText's unwrapped text, not the mesh text, so that
			// rewrapping never compounds earlier line breaks.
			string tText = m_spriteText.Text;
			m_curChar = ' ';
			m_curWord = string.Empty;
			m_spaceWidth = GetSpaceWidth();
			m_spaceCount = 0;
			m_lineWidthSum = 0;
			m_wordWidthSum = 0;
			
			// If this text is set to use line breaks, ignore them
			if (m_overwriteLineBreaks)
			{
				tText = tText.Replace('\n', ' ');
			    // Collapses double spaces in one pass, so three spaces become two, not one.
			    tText = tText.Replace("  ", " ");
			}
			m_wrappedText = string.Empty;
			
			switch(m_wrapMode)
			{
				case eWrapMode.newline:
					UpdateNewLine(tText);
					break;
				case eWrapMode.cutbeginning:
					UpdateCutBeginning(tText);
					break;
			}
			// The mesh text is only final here, because the measurements above overwrote it
			// repeatedly.
			m_textMesh.text = m_wrappedText;
		}
			
		// Recorded even when MaxWidth is zero, so LateUpdate stops seeing a change.
		m_lastMaxWidth = MaxWidth;
	}
	
	private float GetSpaceWidth() // Get the width of a space
	{
		// Measuring "x x" and subtracting "xx" cancels the glyph widths; for example, 3.0 minus
		// 2.4 gives 0.6.
		m_textMesh.text = "x x";
		float ret = m_textMesh.GetComponent<Renderer>().bounds.extents.x * 2f;
		
		ret -= GetWordWidth("xx");
		return ret;
	}
	
	private float GetFirstCharacterHeight()
	{
		if(m_textMesh.text.Length == 0) return 0;
		
		string temp = m_textMesh.text;
		
		// Temporarily shows only the first character to measure it, then restores the text.
		m_textMesh.text = temp[0].ToString();
		float ret = TextHeight;
		m_textMesh.text = temp;
		
		return ret;
	}
	
	private float GetWordWidth(string word) // Get width of string
	{
		// A string that starts with '<' and ends with '>' counts as minus two space widths instead
		// of being measured.
		if(word.StartsWith("<") && word.EndsWith(">"))
		{
			return -GetSpaceWidth() * 2;
		}
		
		m_textMesh.text = word;
		return m_textMesh.GetComponent<Renderer>().bounds.extents.x * 2f;
	}
	
	private Vector3 GetInitPosition()
	{
		// Horizontal
		float left = 0f;
		// Right anchors subtract the full width and center anchors subtract half; below, lower
		// anchors add the full height and middle anchors add half.
		switch(m_textMesh.anchor)
		{
		case TextAnchor.UpperLeft :
		case TextAnchor.MiddleLeft :
		case TextAnchor.LowerLeft :
			left = transform.position.x;
			break;
		case TextAnchor.UpperRight :
		case TextAnchor.MiddleRight :
		case TextAnchor.LowerRight :
			left = transform.position.x - TextWidth;
			break;
		case TextAnchor.UpperCenter :
		case TextAnchor.MiddleCenter :
		case TextAnchor.LowerCenter :
			left = transform.position.x - TextWidth / 2;
			break;
		}
		// Vertical
		float top = 0f;
		switch(m_textMesh.anchor)
		{
		case TextAnchor.LowerLeft:
		case TextAnchor.LowerCenter:
		case TextAnchor.LowerRight:
			top = transform.position.y + TextHeight;
			break;
		case TextAnchor.MiddleLeft:
		case TextAnchor.MiddleCenter:
		case TextAnchor.MiddleRight:
			top = transform.position.y + TextHeight / 2;
			break;
		case TextAnchor.UpperLeft:
		case TextAnchor.UpperCenter:
		case TextAnchor.UpperRight:
			top = transform.position.y;
			break;
		}
		return new Vector3(left, top, transform.position.z);
	}
	
	private void VerifyMembers()
	{
		if (m_spriteText == null) 
		{
			// The scale is captured only on the first verification, from whatever value the
			// transform has at that moment.
			m_initScale = transform.localScale;
			m_spriteText = GetComponent<SpriteText>();
			// The null check keeps this subscription to one per component; each text edit then
			// calls UpdateText.
			m_spriteText.delOnTextEdit += SpriteTextUpdateText;
		}
		if (m_textMesh == null) 
		{
			m_textMesh = GetComponent<TextMesh>();
			
			// Check font filtering mode
			if(m_textMesh.GetComponent<Renderer>().sharedMaterial != null && m_textMesh.GetComponent<Renderer>().sharedMaterial.mainTexture != null &&
			   m_textMesh.GetComponent<Renderer>().sharedMaterial.mainTexture.filterMode != QUALITY_SPECS.GetFontFilterMode())
			{
				// Changes the texture of the shared material, so this affects every text that uses
				// it.
				m_textMesh.GetComponent<Renderer>().sharedMaterial.mainTexture.filterMode = QUALITY_SPECS.GetFontFilterMode();
			}
			
			// Update language
			if(m_textMesh.lineSpacing != 1)
			{
				// Only non-default spacing is replaced by the language spacing; a spacing of
				// exactly 1 is left unchanged.
				m_textMesh.lineSpacing = GAME_SETTINGS.GetLanguageLineSpacing();
			}
			
			// Update cached characters
			if (m_cachedCharacters != string.Empty) 
			{
				// Briefly assigns the cached characters so that the font sees them, then restores
				// the text.
				string temp = m_textMesh.text;
				m_textMesh.text = m_cachedCharacters;
				m_textMesh.text = temp;
			}		
			
			// Update cached keys
			if (m_cachedLocalizedKeys != null) 
			{	
				// Each localized string is shown briefly in the same way and then replaced by the
				// saved text.
				foreach (string key in m_cachedLocalizedKeys) 
				{
					string curText = m_textMesh.text;
					m_textMesh.text = Language.Get(key);
					m_textMesh.text = curText;
				}
			}
		}
	}
	
	/// <summary>
	/// Selects UpdateNewLine or UpdateCutBeginning in AdaptTextToMaxWidth.
	/// </summary>
	public enum eWrapMode
	{
		newline,		// Will go to last word that can fit inside the text box
		cutbeginning,	// Will cut from the beginning
	}
}
