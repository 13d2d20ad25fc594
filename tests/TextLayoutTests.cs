/*
 * Builds labels from RRTextController on top of SpriteText and TextMesh, sets their text and
 * checks the result. The logical text stays in SpriteText, while the TextMesh draws the wrapped,
 * cut or indented form, and the label is scaled down when it is too high. Other cases cover the
 * glow child following its label, per-language sizing, and AlignAfterLabel placing one label
 * against another.
 */
using UnityEngine;
using Xunit;

public class TextLayoutTests
{
	const string ROW = "OPTIONS_1280(Clone)/PROFILE_MANAGER/UIGameProgressLayer/UITextLayer/1_CAREER_TOTAL/";

	// A label as the game's prefabs hold one: drawn by a TextMesh and laid out by the text
	// controller, with its limits (and glow) set before it wakes.
	static RRTextController NewLabel(float maxWidth, float maxHeight, Material glow = null)
	{
		GameObject go = new GameObject("LABEL");
		// The object stays inactive while its fields are set, so they are in place when Awake runs
		// at SetActive(true); AddComponent also brings the SpriteText read below.
		go.SetActive(false);
		RRTextController label = go.AddComponent<RRTextController>();
		label.m_glowMaterial = glow;
		go.GetComponent<SpriteText>().maxWidth = maxWidth;
		go.GetComponent<SpriteText>().maxHeight = maxHeight;
		go.SetActive(true);
		return label;
	}

	static string Drawn(Component label)
	{
		return label.GetComponent<TextMesh>().text;
	}

	[Fact]
	public void OnTheProfileANameWrapsAndShrinksItsValueFollowsAndTheEmailFieldShowsItsEnd()
	{
		GameSettingsTests.Open();
		Fresh.Tap("UIGameProfilesBtn");
		RRTextController name = GameObject.Find(ROW + "ATTRIB").GetComponent<RRTextController>();
		Assert.Equal("PROFILE_CAREER_TOTAL", name.GetComponent<SpriteText>().Text);
		Assert.Equal("PROFILE_CAREER_\nTOTAL", Drawn(name));
		// The name is drawn on two lines and scaled to between 0.6 and 0.7 so it fits its maximum
		// height.
		Assert.InRange(name.transform.localScale.x, 0.6f, 0.7f);
		Assert.True(name.TextHeight <= name.MaxHeight);

		GameObject value = GameObject.Find(ROW + "VALUE");
		// The value starts at the name's right edge: its x is the name's x plus the text width.
		Assert.Equal(name.transform.position.x + name.TextWidth, value.transform.position.x, 3);

		Fresh.Tap("UIEmailBtn");
		Fresh.Type("drift@example.com");
		GameObject field = GameObject.Find("PROFILE_INPUT_1280(Clone)/UITextLayer/UITextInput");
		Assert.Equal("DRIFT@EXAMPLE.COM", field.GetComponent<SpriteText>().Text);
		// The field keeps the whole text, uppercased, but draws only its last ten characters.
		Assert.Equal("XAMPLE.COM", Drawn(field.GetComponent<TextMesh>()));
	}

	[Fact]
	public void WordsWrapAtTheWidthAWordWiderThanALineIsCutAndATooHighTextShrinks()
	{
		Fresh.Launch();
		RRTextController label = NewLabel(5f, 0f);
		label.GetComponent<SpriteText>().Text = "DRIFT KING OF THE HILL";
		// The space before a word goes in as the word starts, so it stays at the end of a full line.
		Assert.Equal("DRIFT KING\nOF THE \nHILL", Drawn(label));
		label.GetComponent<SpriteText>().Text = "SIDEWAYSFOREVERMORE";
		// At width 5 a line holds ten characters here, so the single long word is cut after ten.
		Assert.Equal("SIDEWAYSFO\nREVERMORE", Drawn(label));

		RRTextController low = NewLabel(5f, 2f);
		low.GetComponent<SpriteText>().Text = "DRIFT KING OF THE HILL";
		Assert.Equal("DRIFT KING\nOF THE HILL", Drawn(low));
		// With a height limit of 2, the label is scaled down and laid out again, so the second
		// line now holds eleven characters.
		Assert.InRange(low.transform.localScale.x, 0.85f, 0.91f);
		Assert.True(low.TextHeight <= 2f);
	}

	[Fact]
	public void AWrappedLineStartsWithItsIndentationOnce()
	{
		Fresh.Launch();
		RRTextController label = NewLabel(5f, 0f);
		label.m_newLineSpaces = 2;
		label.GetComponent<SpriteText>().Text = "DRIFT KING OF THE HILL";
		// Two spaces begin each wrapped line, counted once in its width.
		Assert.Equal("DRIFT KING\n  OF THE \n  HILL", Drawn(label));
	}

	[Fact]
	public void TheGlowFollowsTheTextItsColourAndItsHiding()
	{
		Fresh.Launch();
		Material glow = new Material(Shader.Find("Text Glow"));
		glow.SetColor("_Color", new Color(1f, 1f, 0f, 1f));
		glow.SetFloat("_Offset", 0.1f);
		RRTextController label = NewLabel(5f, 0f, glow);
		RRTextGlow textGlow = label.transform.Find("TextGlow").GetComponent<RRTextGlow>();

		label.GetComponent<SpriteText>().Text = "DRIFT KING OF THE HILL";
		Assert.Equal(Drawn(label), textGlow.textMesh.text);
		label.SetColor(new Color(0.5f, 0.5f, 0.5f, 0.5f));
		// The glow's colour is the label's colour times its own, channel by channel: (0.5, 0.5,
		// 0.5, 0.5) times (1, 1, 0, 1) gives (0.5, 0.5, 0, 0.5).
		Assert.Equal(new Color(0.5f, 0.5f, 0f, 0.5f), textGlow.GetComponent<Renderer>().material.GetColor("_Color"));
		// BroadcastMessage reaches the glow child as well, which turns its renderer off.
		label.gameObject.BroadcastMessage("Hide", true);
		Assert.False(textGlow.GetComponent<Renderer>().enabled);
	}

	[Fact]
	public void ANonLatinTextIsSizedAndMovedForItsLanguageOnce()
	{
		Fresh.Launch();
		GAME_SETTINGS.Language = LanguageCode.ru;
		RRTextController label = NewLabel(5f, 0f);
		label.GetComponent<SpriteText>().Text = "ABC";
		Assert.Equal(1f, label.GetComponent<TextMesh>().characterSize);

		label.GetComponent<SpriteText>().Text = "ДРИФТ";
		// Latin text keeps character size 1, while Cyrillic text gets 0.9 and is moved down; a
		// second Cyrillic text does not move it again.
		Assert.Equal(0.9f, label.GetComponent<TextMesh>().characterSize, 3);
		float y = label.transform.position.y;
		Assert.True(y < 0f);
		label.GetComponent<SpriteText>().Text = "ДРИФТ КОРОЛЬ";
		Assert.Equal(y, label.transform.position.y);
	}

	[Fact]
	public void ALabelBeforeAnotherEndsWhereTheOtherStarts()
	{
		Fresh.Launch();
		GameObject name = new GameObject("NAME", typeof(SpriteText));
		name.transform.position = new Vector3(3f, 0f, 0f);
		GameObject sign = new GameObject("SIGN", typeof(SpriteText));
		sign.SetActive(false);
		AlignAfterLabel align = sign.AddComponent<AlignAfterLabel>();
		align.m_refLabelGO = name;
		align.m_align = AlignAfterLabel.eDM2Align.Before;
		align.m_forcedOffset = 0.5f;
		sign.SetActive(true);

		name.GetComponent<SpriteText>().Text = "1234";
		// The sign ends 0.5 before the name: the name is at x 3, and four characters are 2 wide,
		// so 3 - 2 - 0.5 = 0.5.
		Assert.Equal(3f - 2f - 0.5f, sign.transform.position.x);
		Assert.Equal(SpriteText.Anchor_Pos.Upper_Right, sign.GetComponent<SpriteText>().anchor);
		align.m_isActive = false;
		name.GetComponent<SpriteText>().Text = "";
		// With m_isActive false the sign no longer follows the name, and stays at 0.5 though the
		// text is emptied.
		Assert.Equal(0.5f, sign.transform.position.x);
	}
}
