/*
 * Draws one icon on the roulette wheel and holds the shared sprite list that icons, badges and the
 * result image index by Types value. LoadSprites must run before any item is built, and slot 0 is
 * null to stand for None.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class RouletteItem : Logic.Instance
{
	public enum Types
	{
		None,
		HalfMovieBonusWaitTime,
		CoinBonus,
		HalfCoolDownTime,
		SkipMovie,
		MovieBonusMultiplyer,
		AutomaticDigFaster
	}

	/// <summary>
	/// Entries follow the Types order, so names[n] gives the sprite path and the text keys for
	/// Types value n.
	/// </summary>
	public static List<string> names = new List<string>() { "none", "sukebo", "coin", "teddy", "magic", "cracker", "rc" };
	public static List<Logic.SpriteResource> sprites = new List<Logic.SpriteResource>();

	public float angle;
	private RouletteWheel wheel;
	private int id;
	
	public RouletteItem(RouletteWheel wheel_, int id_, float x, float y) : base(x, y)
	{
		wheel = wheel_;
		id = id_;
		// An id that the save data already marks active is drawn with the coin icon.
		if (wheel.ItemIsCoinBonus(id))
		{
			id = (int)Types.CoinBonus;
		}
		
		Logic.Image.Set(this, sprites[id]);
		Logic.Position.SetDepth(this, wheel.baseDepth - 2.0f);
		
		angle = 0.0f;
	}
	
	static public void LoadSprites()
	{
		sprites.Add(null);
		sprites.Add(new Logic.SpriteResource("Roulette/r_icon_" + names[1]));
		sprites.Add(new Logic.SpriteResource("Roulette/r_icon_" + names[2]));
		sprites.Add(new Logic.SpriteResource("Roulette/r_icon_" + names[3]));
		sprites.Add(new Logic.SpriteResource("Roulette/r_icon_" + names[4]));
		sprites.Add(new Logic.SpriteResource("Roulette/r_icon_" + names[5]));
		sprites.Add(new Logic.SpriteResource("Roulette/r_icon_" + names[6]));
	}
}
