/*
 * Shows the teacher's thought bubble on the title screen with a random message whose placeholders
 * are filled from word lists. The bubble eases up into place as it fades in. Hide starts a fade
 * that drifts it upward and destroys it once it is transparent, and Destroy clears the title's
 * reference to it.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;

public class ThoughtBubble : Logic.Instance
{
	static private Logic.SpriteResource sprite = new Logic.SpriteResource("Title/thought_bubble");
	/// <summary>
	/// Each name is both a text list key for GetRandom and a [name] placeholder; [all] draws from a
	/// random one of them.
	/// </summary>
	static private List<string> wordCategories = new List<string>() { "food", "place", "tool", "adjective", "haniwa" };
	
	private Game game;
	private	Title title;
	private UITextPro text;
	private Coroutine fadeInTween;
	private float yPos;
	private float t;
	private bool fade;
	private bool destroy;
	
	public ThoughtBubble(Game game, Title title, float x, float y) : base(x, y)
	{
		this.game = game;
		this.title = title;
		
		yPos = 0.0f;
		t = 0;
		fade = false;
		destroy = false;
		
		// The bubble starts 32 below y, and Update eases it up by that amount.
		Logic.Position.Set(this, x, y - 32.0f);
		Logic.Position.SetDepth(this, -20.0f);
		
		Logic.Image.Set(this, sprite);
		Logic.Image.SetVisible(this, false);
		fadeInTween = Logic.Image.TweenToAlpha(this, 1.0f, 0.2f);
		
		string str = game.textLoader.GetRandom("teacher_msg");
		
		foreach (string category in wordCategories)
		{
			// With no haniwa collected yet, [haniwa] takes a word from the haniwa word list below.
			if (category.Equals("haniwa") && game.saveDataManager.saveData.haniwaCollected.Count > 0)
			{
				int count = game.saveDataManager.saveData.haniwaCollected.Count;

				while (str.Contains("[haniwa]"))
				{
					// Each [haniwa] gets its own random pick from the collected haniwa, so repeats
					// are possible.
					SaveDataManager.HaniwaData h = game.saveDataManager.saveData.haniwaCollected[UnityEngine.Random.Range(0, count)];
					str = Logic.Utils.ReplaceFirst(str, "[haniwa]", game.textLoader.Get("haniwa_name_" + game.haniwaLoader.GetHaniwaName(h.id)));
				}

				continue;
			}
			
			while (str.Contains("[" + category + "]"))
			{
				str = Logic.Utils.ReplaceFirst(str, "[" + category + "]", game.textLoader.GetRandom(category));
			}
		}
		
		while (str.Contains("[all]"))
		{
			// Picks the category afresh for each [all], so a haniwa chosen here comes from the
			// word list, not the collection.
			str = Logic.Utils.ReplaceFirst(str, "[all]", game.textLoader.GetRandom(wordCategories[UnityEngine.Random.Range(0, wordCategories.Count)]));
		}
		
		text = new UITextPro(game.ui, x + 50.0f, y - 18.0f, "thought", str);
		text.SetWrapping(true, 1.2f, TextAlignmentOptions.TopLeft);
		text.AlignMiddle();
		text.SetColor(Logic.Utils.HexToColor("540e1d"));
		text.SetFont("thin");
		text.SetSize(UITextPro.fontSizes.Small);
	}
	
	public void SetThought(string str)
	{
		text.SetText(str);
	}
	
	override public void Update()
	{
		float lastY = yPos;
		// Fading moves the bubble up by 0.5 and drops alpha by 0.1 each frame, so from full alpha
		// it vanishes in about 10 frames; the text was already destroyed by Hide.
		if (fade)
		{
			yPos += 0.5f;
			Logic.Image.SetAlpha(this, imageAlpha - 0.1f);
			
			if (imageAlpha <= 0.0f)
			{
				Logic.Image.SetVisible(this, false);
				destroy = true;
			}
		}
		else
		{
			// The progress steps by 0.2 per frame, and the text moves by the same delta as the
			// bubble.
			yPos = Logic.Utils.Berp(0.0f, 32.0f, t);
			t += 0.2f;
			text.Move(0.0f, yPos - lastY);
		}
		
		Logic.Position.Move(this, 0.0f, yPos - lastY);
		
		if (destroy)
		{
			Destroy();
		}
	}

	public void Hide()
	{
		fade = true;
		text.Destroy();
		text = null;
		
		// Stops the fade-in so it cannot work against the fade-out.
		fadeInTween = Logic.Utils.StopCoroutines(fadeInTween);
	}
	
	override public void Destroy()
	{
		base.Destroy();
		
		if (text != null)
		{
			text.Destroy();
		}
		
		if (fadeInTween != null)
		{
			Logic.Utils.StopCoroutines(fadeInTween);
		}
		
		title.thoughtBubble = null;
	}
}
