/*
 * Spawns a coin that flies upward at a random speed, falls under gravity and cycles eight frames,
 * slowing while the stage is frozen. LoadSprites must fill the shared static list before any Coin
 * is built.
 */
using UnityEngine;
using System.Collections.Generic;


public class Coin : StageObject
{
	public Coin(Stage stage, float x, float y) : base(stage, x, y)
	{
		Logic.Image.Set(this, new Logic.SpriteResource[]{sprites[0], sprites[1], sprites[2], sprites[3], sprites[4], sprites[5], sprites[6], sprites[7]});
		
		Logic.Position.SetDepth(this, -6);
		
		imageIndex = Random.Range(0f, sprites.Count);

		imageSpeed = Random.Range(0.25f, 1);

		vx = Random.Range(-10f, 10f);

		vy = Random.Range(20f, 40f);

		gravity = -2;

		timeScale = 1;
	}

	public static void LoadSprites (Game game)
	{
		//Don't load what we already have
		if (sprites.Count > 0)
		{
			return;
		}

		for (int i = 0; i < 8; i++)
		{
			sprites.Add(game.resourceLoader.GetSprite (ResourceLoader.COIN[i]));
		}
	}

	public override void Update ()
	{
		imageIndex += imageSpeed * timeScale;
		
		// Truncating and taking the modulo wraps the ever-growing index: 9.6 gives frame 1 of 8.
		spriteRenderer.sprite = base.sprites[(int)imageIndex % base.sprites.Count];
		
		Logic.Position.Move(this, vx * timeScale, vy * timeScale);
		
		vy += gravity * timeScale;
		
		if (stage.timeFrozen)
		{
			// Eases towards 0.1 each frame: 1 becomes 0.91, then about 0.83.
			timeScale = Mathf.Lerp (timeScale, 0.1f, 0.1f);
		}
		
		else
		{
			timeScale = 1;
		}
		
		// Marked for removal once 64 units below the view's bottom edge.
		if (Y < Logic.Cam.Y - Logic.View.height * 0.5f - 64)
		{
			destroy = true;
		}
	}

	private static List <Logic.SpriteResource> sprites = new List<Logic.SpriteResource>();
	private float vx;
	private float vy;
	private float gravity;
	private float timeScale;
}
