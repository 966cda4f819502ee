/*
 * A TextMeshPro label on its own GameObject under Main.objectContainer, kept in step with its base
 * element: Move shifts both, converting UI units to world units with Logic.Position.SCALE. Font
 * asset, outline material and line spacing are chosen by a language index, taken from ui.language
 * unless a forced language is given. The font weight, outline flag and size are stored so
 * ReloadFont can reapply them. Visibility is done through the alpha of the text colour.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// TextMeshPro text on its own GameObject, textObject. The base element tracks position and hit rect,
/// and the text object moves with it.
/// </summary>
public class UITextPro : UIElement {
	/// <summary>
	/// The enum values are ten times the TextMeshPro font size; SetSize divides them by 10.
	/// </summary>
	public enum fontSizes { Small=20, Medium=25, Large=36 }
	public string tag, textId;
	private GameObject textObject;
	private TextMeshPro textMesh;
	private string fontWeight = "thick";
	private bool outline = false;
	private int languageOverride;
	private fontSizes fontSize;

	/// <summary>
	/// Every text sits at depth -9 relative to the UI default.
	/// </summary>
	public UITextPro(UI ui, float x, float y, string tag, string text, int forceLanguage=-1) : base(ui, x, y, -9) {
		this.tag = tag;
		textId = string.Empty;
		languageOverride = forceLanguage;

		textObject = new GameObject("Text");
		textObject.transform.parent = Main.objectContainer.transform;
		textObject.transform.position = new Vector3(x*Logic.Position.SCALE, y*Logic.Position.SCALE, ui.defaultDepth-9);
		textMesh = textObject.AddComponent<TextMeshPro>();
		RectTransform rt = textObject.GetComponent<RectTransform>();
		// The 1 by 1 box, with wrapping off and overflow allowed, lets the text spread freely
		// around its centre.
		rt.sizeDelta = new Vector2(1, 1);

		int lang = (int)ui.language;
		if (languageOverride != -1) lang = languageOverride;
		textMesh.font = ui.game.resourceLoader.GetFont(ResourceLoader.FONT_THICK[lang]);
		SetSize(fontSizes.Medium);
		textMesh.alignment = TextAlignmentOptions.Center;
		textMesh.autoSizeTextContainer = false;
		textMesh.color = Color.white;
		textMesh.enableWordWrapping = false;
		textMesh.overflowMode = TMPro.TextOverflowModes.Overflow;

		// Most languages use tight negative line spacing; Korean and both Chinese scripts get
		// positive spacing.
		textMesh.lineSpacing = -14;
		switch ((Game.LanguageCodes)lang) {
			case Game.LanguageCodes.Korean: textMesh.lineSpacing = 10; break;
			case Game.LanguageCodes.TraditionalChinese:
			case Game.LanguageCodes.SimplifiedChinese: textMesh.lineSpacing = 7; break;
		}

		SetText(text);
	}

	public override void Update() {
		// The text object takes the x and y of the sprite renderer after a tween and keeps its own
		// z.
		textObject.transform.position = new Vector3(spriteRenderer.transform.position.x, spriteRenderer.transform.position.y, textObject.transform.position.z);
	}

	public void SetText(string text) {
		textMesh.text = text;
	}

	public void SetSize(fontSizes size) {
		fontSize = size;
		// For example, Medium (25) gives a font size of 2.5.
		textMesh.fontSize = (int)size*0.1f;
	}

	// thick, regular, thin
	public void SetFont(string font) {
		fontWeight = font;
		int lang = (int)ui.language;
		if (languageOverride != -1) lang = languageOverride;
		switch (font) {
			case "thick": textMesh.font = ui.game.resourceLoader.GetFont(ResourceLoader.FONT_THICK[lang]); break;
			case "thin": textMesh.font = ui.game.resourceLoader.GetFont(ResourceLoader.FONT_THIN[lang]); break;
			default : textMesh.font = ui.game.resourceLoader.GetFont(ResourceLoader.FONT_REGULAR[lang]); break;
		}
	}

	public void SetColor(Color col) {
		textMesh.color = col;
	}

	// Text wrapping
	public void SetWrapping(bool wrap, float size, TextAlignmentOptions align = TextAlignmentOptions.TopLeft) {
		textMesh.enableWordWrapping = wrap;
		if (wrap) {
			// Move shifts the base element and the text 50 units left, so the wrapped box starts
			// from there.
			Move(-50, 0);
			RectTransform rt = textObject.GetComponent<RectTransform>();
			// The box is the hit rect scaled by size/25. For example, the default 64-unit rect
			// with size 25 gives a 64 by 64 box.
			rt.sizeDelta = new Vector2(rect.size.x / 25 * size, rect.size.y / 25 * size);
			textMesh.alignment = align;
		}
	}

	public void SetOutline(bool outline) {
		this.outline = outline;
		int lang = (int)ui.language;
		if (languageOverride != -1) lang = languageOverride;
		// Turning the outline off leaves the current material in place. The material depends on
		// the current fontSize, so SetSize must come before SetOutline.
		if (outline) {
			switch (fontSize) {
				case UITextPro.fontSizes.Small: textMesh.fontMaterial = ui.game.resourceLoader.GetMaterial(ResourceLoader.MATERIAL_OUTLINE_S[lang]); break;
				case UITextPro.fontSizes.Medium: textMesh.fontMaterial = ui.game.resourceLoader.GetMaterial(ResourceLoader.MATERIAL_OUTLINE_M[lang]); break;
				case UITextPro.fontSizes.Large: textMesh.fontMaterial = ui.game.resourceLoader.GetMaterial(ResourceLoader.MATERIAL_OUTLINE_L[lang]); break;
			}
		}
	}

	public void Align(string alignment) {
		switch (alignment) {
			case "center": textMesh.alignment = TextAlignmentOptions.Center; break;
			case "left": textMesh.alignment = TextAlignmentOptions.Left; break;
			case "right": textMesh.alignment = TextAlignmentOptions.Right; break;
		}
	}

	public void AlignMiddle() {
		textMesh.alignment = TextAlignmentOptions.MidlineLeft;
	}

	public void SetVisible(bool visible) {
		// Only the alpha changes, so the colour set by SetColor survives hiding.
		if (visible) SetAlpha(1);
		else SetAlpha(0);
	}

	public void SetAlpha(float alpha) {
		textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, alpha);
	}

	public override void Move(float x, float y) {
		base.Move(x, y);
		// z is set to depth on every move, so SetDepth's Move(0, 0) applies a new depth without
		// moving the text.
		textObject.transform.position = new Vector3(textObject.transform.position.x + x*Logic.Position.SCALE, textObject.transform.position.y + y*Logic.Position.SCALE, depth);
	}

	public void SetDepth(float depth) {
		this.depth = depth;
		Move(0, 0);
	}

	public void SetPosition(float x, float y) {
		// Coordinates here are world units, and only the text object moves; the base element and
		// hit rect stay put.
		textObject.transform.position = new Vector3(x, y, depth);
	}

	public void SetScale(float scaleX, float scaleY) {
		textObject.transform.localScale = new Vector3(scaleX, scaleY);
	}

	// Size this text object to fit a width
	public float ScaleToWidth(float width) {
		float addedPosition = 0;
		float textWidth = GetWidth();
		if (textWidth > width) {
			// Only the width is squeezed, and only when the text is too wide.
			SetScale(width / textWidth, 1);
			if (textMesh.alignment == TextAlignmentOptions.Left) {
				// For example, width 80 and text width 100 give scale 0.8 and a shift of (100 -
				// 80) * -0.5 = -10. The value returned is the shift, or 0 when no shift was made.
				addedPosition = (100-((100*(width / textWidth)))) * -0.5f;
				Move(addedPosition, 0);
			}
		}
		return addedPosition;
	}

	public void SetAngle(float angle) {
		// The text rotates about its own forward axis.
		textObject.transform.rotation = Quaternion.AngleAxis(angle, textObject.transform.forward);
	}

	public float GetWidth() {
		// Forcing a mesh update makes the bounds match the current text before they are measured.
		textMesh.ForceMeshUpdate();
		// The width is converted back from world units to UI units.
		return textMesh.bounds.size.x / Logic.Position.SCALE;
	}

	// For restarting the game since the elements need to be recreated
	public void ReloadFont() {
		SetFont(fontWeight);
		SetOutline(outline);
	}

	public override void Destroy() {
		base.Destroy();
		// The text GameObject is separate from the base element's object, so it is destroyed here
		// as well.
		Object.Destroy(textObject);
		ui.RemoveUpdateElement(this);
	}
}
