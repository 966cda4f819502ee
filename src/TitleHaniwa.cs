/*
 * Places one haniwa on the title screen, either as an animated Spine cut-in or as a static sprite
 * that hops now and then. Only the static variant hops in Update, and Pause affects only the Spine
 * variant. X and Y report the base position that Move shifts.
 */
using UnityEngine;
using TMPro;

public class TitleHaniwa
{
	private Game game;
	private Logic.Instance inst;
	private SpineInstance spineInst;
	private float x;
	private float y;
	private int t;
	private string name;

	public TitleHaniwa(Game game, float x, float y, int id, float depth, float scale, float angle, bool spine)
	{
		this.game = game;
		
		this.inst = null;
		this.spineInst = null;
		
		this.x = x;
		this.y = y;
		
		// A random start from -30 to 89 staggers the first hop across figures.
		t = Mathf.FloorToInt(Random.Range(-30.0f, 90.0f));
		
		name = string.Empty;

		if (spine)
		{
			name = game.haniwaLoader.GetHaniwaName(id);

			spineInst = new SpineInstance(x + 77.0f, y - 63.0f, 0.0f, 0.0f, "cutin_" + name, "anime2", true, "Haniwa/");
			spineInst.SetDepth(depth);
			spineInst.SetScale(scale * 0.5f);
			// Offsets the figure by its bone position relative to fixed constants, scaled by 46
			// horizontally and 23 vertically.
			spineInst.Move((-spineInst.GetBoneX() - 1.7136f) * 46.0f, (-spineInst.GetBoneY() + 0.6157f) * 23.0f);
		}
		else
		{
			Logic.SpriteResource sprite = Haniwa.sprites[id];
			
			inst = new Logic.Instance(x, y);
			Logic.Image.Set(inst, sprite);
			Logic.Image.SetScale(inst, scale);
			Logic.Image.SetAngle(inst, angle);
			Logic.Position.SetDepth(inst, depth);
		}
	}

	public float X
	{
		get
		{
			return x;
		}
	}
	
	public float Y
	{
		get
		{
			return y;
		}
	}
	
	public void Update()
	{
		if (inst != null)
		{
			t++;
			
			// A hop covers counts 91 to 97 with a sine offset of up to 16 from base y. The counter
			// then restarts between -90 and 0, so the next hop comes 91 to 181 frames later.
			if (t > 90)
			{
				Logic.Position.Set(inst, inst.X, y + Mathf.Sin(t * 0.35f) * 16.0f);
				
				if (t > 97)
				{
					t = Mathf.FloorToInt(Random.Range(-90.0f, 0.0f));
					// Snaps back to the exact base y so no sine offset remains between hops.
					Logic.Position.Set(inst, inst.X, y);
				}
			}
		}
	}
	
	/// <summary>
	/// Moves the base position and the drawn figure of either variant.
	/// </summary>
	public void Move(float x, float y)
	{
		this.x += x;
		this.y += y;
		
		if (inst != null)
		{
			Logic.Position.Move(inst, x, y);
		}
		
		if (spineInst != null)
		{
			spineInst.Move(x, y);
		}
	}
	
	public void Pause(bool paused)
	{
		if (spineInst != null)
		{
			spineInst.Pause(paused);
		}
	}
	
	public void Destroy()
	{
		if (inst != null)
		{
			inst.Destroy();
		}
		
		if (spineInst != null)
		{
			spineInst.Destroy();
		}
	}
}
