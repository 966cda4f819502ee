/*
 * Shows a half-scale, randomly tilted icon of a roulette item type at one of five fixed slots, and
 * keeps it hidden until its fifth update.
 */
using UnityEngine;
using TMPro;
using System;

public class RouletteBadge : Logic.Instance
{
	private int t;
	private float[] xPos = { 333.0f, 310.0f, 263.0f, 214.0f, 168.0f };
	private float[] yPos = { -387.0f, -445.0f, -402.0f, -443.0f, -401.0f };
	
	public RouletteBadge(Game game, RouletteItem.Types type, float x, float y, int count) : base(x, y)
	{
		Logic.Image.Set(this, RouletteItem.sprites[(int)type]);
		Logic.Image.SetScale(this, 0.5f);
		Logic.Image.SetAngle(this, UnityEngine.Random.Range(-22.5f, 22.5f));
		
		// count picks the slot and must be 0 to 4; each coordinate gets up to 2 units of random
		// jitter, and Y is raised by 512.
		Logic.Position.Set(this, xPos[count] + UnityEngine.Random.Range(-2.0f, 2.0f), yPos[count] + UnityEngine.Random.Range(-2.0f, 2.0f) + 512.0f);
		Logic.Position.SetDepth(this, game.ui.defaultDepth - 5.0f);
		
		Logic.Image.SetVisible(this, false);
		t = 0;
	}
	
	override public void Update()
	{
		if (t < 5)
		{
			t++;
			if (t == 5)
			{
				Logic.Image.SetVisible(this, true);
			}
		}
	}
}
