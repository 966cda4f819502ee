/*
 * Models one diggable block in the stage grid. Each dig lowers its life, and hardness falls as
 * life passes per-area thresholds. At hardness zero the block clears its cell, releases any hidden
 * haniwa as a collected Haniwa and explodes after a short delay. Visual feedback is queued through
 * delayed actions and a shake coroutine, and digHappened lets only one feedback run at a time.
 * SetHaniwa hides a weighted-random haniwa silhouette in the block, and the fever methods make
 * that silhouette hop on top until fever ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Logic;

public class Block : GridObject {

	public const int HARDNESS_MAX = 8;

	Game game;

	/// <summary>
	/// Per-area tables indexed by hardness: baseLife holds the life thresholds between hardness
	/// levels, and defense holds each level's damage reduction.
	/// </summary>
	float[] baseLife;
	float[] defense;

	int hardness;
	float life;

	float origX;
	float origY;

	Instance haniwa;

    public SpineInstance shovel;

	Coroutine digTween;
	Coroutine explodeTween;
	Coroutine shakeTween;

	int haniwaID;
	/// <summary>
	/// True when no dig feedback is pending; Dig sets it false and the queued action sets it back.
	/// </summary>
	bool digHappened;

	SpineInstance rareEffect;

	bool hasFever;
	bool feverEnding;
	/// <summary>
	/// Hop height of the silhouette during fever. Values below -12 are drawn at -12, so the fall
	/// from -12 to -200 acts as an unseen wait between hops.
	/// </summary>
	float haniwaY;
	float haniwaVY;
	float haniwaGravity;

	public Block(Game game, Stage stage, GridCell cell, int hardness) : base(stage, cell) {
		this.game = game;

		baseLife = game.stageLoader.GetAreaBlockBaseLife(stage.area).ToArray();
		defense = game.stageLoader.GetAreaBlockDefense(stage.area).ToArray();

		this.hardness = hardness;
		// Life starts just below the next level's threshold. With baseLife [0, 10, 30, 60] and
		// hardness 2, life is 59. Damage of 50 then leaves 9, which is at or below baseLife[1] =
		// 10, so Dig lowers hardness to 1.
		this.life = baseLife[this.hardness + 1] - 1;
		this.haniwa = null;
		this.haniwaID = 1;
		this.rareEffect = null;

		this.explodeTween = null;
		this.digTween = null;
		this.shakeTween = null;
		digHappened = true;

		instance = new Instance(stage.GetX(cell.col), stage.GetY(cell.row));
		Image.Set(instance, game.resourceLoader.GetSprite(ResourceLoader.BLOCK[game.CurrentArea, hardness]));
		Position.SetDepth(instance, 0.1f * cell.row);
		// Resting position that Shake restores before starting a new shake.
		origX = instance.X;
		origY = instance.Y;

		haniwaY = -12;
		haniwaVY = 0;
		haniwaGravity = UnityEngine.Random.Range(3f, 4f);

		shovel = null;
	}

	public void Dig(int playerLevel, int x, int y) {
		// Once the block is exploding, further digs do nothing.
		if (explodeTween != null) {
			return;
		}
		// Damage is the player's attack minus this hardness's defense, both scaled by the stage.
		// It is at least 1, even when defense exceeds attack.
		life -= Mathf.Max(1, playerLevel * stage.attackCoefficient - defense[hardness] * stage.defenseCoefficient);
		int hardnessBeforeDig = hardness;
		// One strong dig can drop several hardness levels at once.
		while (hardness > 0 && life <= baseLife[hardness - 1]) {
			hardness--;
		}
		
		if (hardness == 0) {
			life = 0;
			// The cell is released now, and FreeHaniwa may put the collected Haniwa into it before
			// the explosion runs 0.1 seconds later.
			currentCell.gridObject = null;
			FreeHaniwa();
			explodeTween = Utils.WaitUntilAction(0.1f, () => {
				Explode(x, y);
				Destroy();
			});
		}else if (digHappened) {
			digHappened = false;
			if (digTween != null) {
				digTween = Utils.StopCoroutines(digTween);
			}
			// A drop in hardness swaps the sprite and throws more debris than a plain hit.
			if(hardnessBeforeDig != hardness) {
				digTween = Utils.WaitUntilAction(0.1f, () => {
					Image.Set(instance, game.resourceLoader.GetSprite(ResourceLoader.BLOCK[game.CurrentArea, hardness]));
					Hit(x, y, "block1", UnityEngine.Random.Range(4, 7));
					Shake(x, y);
					digHappened = true;
					// Pan follows the column: column 0 gives -1, column 2 gives 0 and column 4
					// gives 1.
					game.audioPlayer.PlayPanned(AudioPlayer.SE.DigBreak, (currentCell.col-2)*0.5f);
				});
			} else {
				digTween = Utils.WaitUntilAction(0.1f, () => {
					Hit(x, y, "block3", UnityEngine.Random.Range(1, 3));
					Shake(x, y);
					digHappened = true;
					game.audioPlayer.PlayPanned(AudioPlayer.SE.Dig, (currentCell.col-2)*0.5f);
				});
			}
		}
	}

	/// <summary>
	/// Swaps the silhouette for a real Haniwa of the chosen id, placed in this cell and collected
	/// at once.
	/// </summary>
	public void FreeHaniwa() {
		if (haniwa != null) {
			Haniwa haniwa = (Haniwa)currentCell.PlaceHaniwa(stage, this.haniwaID);
			haniwa.Collect();
			this.haniwa.Destroy();
			this.haniwa = null;
		}
	}

	public bool HoldsHaniwa() {
		return haniwa != null;
	}

	/// <summary>
	/// Shows a crack effect and a debris-free hit at the block, and adds one to the saved crush
	/// total.
	/// </summary>
	public void Explode(int x, int y) {
		game.audioPlayer.PlayPanned(AudioPlayer.SE.DigDemolish, (currentCell.col-2)*0.5f);

		SpineInstance crack = new SpineInstance(instance.X, instance.Y, 0, 0, "block", "block2");
		crack.SetDepth(-4f);
		crack.SetTimer(3);
		stage.spineInstances.Add(crack);
		// Effects made while time is frozen play at half speed.
		if (stage.timeFrozen) {
			crack.SetTimeScale(0.5f);
		}

		Hit(x, y, "block1", 0);

		game.saveDataManager.saveData.blockCrushedCount++;
	}

	void Hit(int x, int y, string animation, int debrisAmount) {
		// x and y give the dig direction. The effect is offset 75 units per x step against X and
		// 100 per y step along Y, then 16 lower. For x = 1, y = 0 it sits at X - 75, 16 below the
		// centre, turned 90 degrees.
		float wx = instance.X + 75 * -x;
		float wy = instance.Y + 100 * y - 16;
		SpineInstance hit = new SpineInstance(wx, wy, 0, 0, "block", animation);
		hit.SetDepth(-3f);
		hit.Rotate(90 * x);
		if (y < 0) {
			hit.Rotate(180);
		}
		hit.SetTimer(3);
		stage.spineInstances.Add(hit);
		if (debrisAmount > 0) {
			stage.SpawnDebris(wx, wy, debrisAmount);
		}
	}

	void Shake(int x, int y) {
		if (shakeTween != null) {
			// A new shake restarts from the resting position, so offsets from earlier shakes don't
			// pile up.
			shakeTween = Utils.StopCoroutines(shakeTween);
			Position.Set(instance, origX, origY);
		}

		// The block jumps 10 units along the dig direction, with Y inverted, and eases back to
		// where it was.
		shakeTween = stage.GetMain().StartCoroutine(Shake(instance, instance.X + x * 10, instance.Y - y * 10, instance.X, instance.Y, 1));
	}

	IEnumerator Shake(Instance inst, float x0, float y0, float x, float y, float speed) {
		Transform tr = inst.gameObj.transform;
		x0 *= Position.SCALE;
		y0 *= Position.SCALE;
		x *= Position.SCALE;
		y *= Position.SCALE;
		float posX = x0;
		float posY = y0;

		// step is the share of the path covered per physics tick, so the return takes about
		// distance / speed seconds.
		float step = speed / Position.Distance(posX, posY, x, y) * Time.fixedDeltaTime;
		float t = 0;
		if (step > 0) {
			while(t <= 1) {
				t += step;
				posX = Utils.Berp(x0, x, t);
				posY = Utils.Berp(y0, y, t);
				tr.position = new Vector3(posX, posY, inst.depth);
				if (haniwa != null) {
					// The silhouette follows the block, 0.08 world units lower.
					haniwa.gameObj.transform.position = new Vector3(posX, posY  - 0.08f, haniwa.depth);
				}
				yield return new WaitForFixedUpdate();
			}
		}
		tr.position = new Vector3(x, y, inst.depth);
		if (haniwa != null) {
			haniwa.gameObj.transform.position = new Vector3(posX, posY - 0.08f, haniwa.depth);
		}
	}

	public void SetHaniwa(bool forceRare = false) {
		if (haniwa != null) {
			return;
		}

		List<int> haniwas = game.haniwaAppearanceLoader.GetHaniwas(stage.area, currentCell.stratum, false, true);
		bool isRare = false;

		// Nothing is hidden where no haniwa can appear for this area and stratum.
		if(haniwas.Count > 0) {
			haniwa = new Instance(instance.X, instance.Y - 8);
			Image.Set(haniwa, game.resourceLoader.GetSprite(ResourceLoader.HANIWA_SILHOUETTE));
			Position.SetDepth(haniwa, instance.depth - 1f);

			if(forceRare) {
				haniwaID = game.haniwaAppearanceLoader.GetRareHaniwa(stage.area, currentCell.stratum);
			} else {
				//Special haniwa
				List<int> specialHaniwas = game.haniwaLoader.GetSpecialHaniwas(stage.area, currentCell.stratum, false);
				// Only the first special haniwa is tried, and its weight is used as a percent
				// chance.
				if(specialHaniwas.Count > 0) {
					int specialHaniwaID = specialHaniwas[0];
					if(UnityEngine.Random.Range(0.0f, 100f) < game.haniwaLoader.GetSpecialHaniwaWeight(specialHaniwaID)) {
						Debug.Log("Special Haniwa!!!");
						haniwaID = specialHaniwaID;
						isRare = true;
					}
				}
				if(!isRare) {
					List<float> haniwaWeights = game.haniwaAppearanceLoader.GetHaniwaWeights(stage.area, currentCell.stratum, true);
					float totalWeight = 0;
					for(int h = 0; h < haniwaWeights.Count; h++) {
						totalWeight += haniwaWeights[h];
					}

					// Roulette pick over cumulative weights, which must line up with the haniwas
					// list. With weights [5, 3, 2] and rand 6.5, the running sum 5 is below rand
					// and 8 is not, so k is 1.
					float rand = UnityEngine.Random.Range(0.0f, totalWeight);
					int k = 0;
					float l = haniwaWeights[0];
					while(l < rand) {
						k++;
						l += haniwaWeights[k];
					}

					haniwaID = haniwas[k];
				}
			}

			if(isRare) {
				rareEffect = new SpineInstance(instance.X, instance.Y, 0, 0, "ef_block", "ef_block3", true);
				rareEffect.SetDepth(haniwa.depth - 1f);
			} else if(stage.area > 0 && game.haniwaAppearanceLoader.GetRareHaniwa(stage.area, 6) == haniwaID) {
				rareEffect = new SpineInstance(instance.X, instance.Y, 0, 0, "ef_block", "ef_block2", true);
				rareEffect.SetDepth(haniwa.depth - 1f);
			}
		}
	}

	public void FeverUpdate() {
		if (haniwa == null) {
			return;
		}

		// When fever ends, each fevered silhouette shrinks toward -0.1 so its scale crosses zero
		// in a finite number of steps, and is then removed.
		if (feverEnding) {
			if (hasFever) {
				float imageYScale = haniwa.imageYScale;
				imageYScale = Mathf.Lerp(imageYScale, -0.1f, 0.25f);
				if (imageYScale <= 0) {
					RemoveHaniwa();
				} else {
					Image.SetScale(haniwa, imageYScale);
				}
			}
		} else if (haniwa.imageYScale < 1) {
			float imageYScale = haniwa.imageYScale;
			// Aiming at 1.1 and capping at 1 lets the growth reach exactly 1 rather than only
			// nearing it.
			imageYScale = Mathf.Min(1, Mathf.Lerp(imageYScale, 1.1f, 0.25f));
			Image.SetScale(haniwa, imageYScale);
		} else {
			haniwaY += haniwaVY;
			haniwaVY -= haniwaGravity;
			// After a fall past -200 the silhouette hops again at speed 8 while feverMode is below
			// 3. Otherwise it stops and the fever ending begins.
			if (haniwaY < -200) {
				haniwaY = -12;
				if (stage.feverMode < 3) {
					haniwaVY = 8;
				} else {
					haniwaY = -8;
					haniwaVY = 0;
					feverEnding = true;
				}
			}
			Position.Set(haniwa, instance.X, instance.Y + Mathf.Max(haniwaY, -12));
		}
	}

	public void StartFever() {
		hasFever = true;
		SetHaniwa();
		// SetHaniwa produces no haniwa where none can appear here; FeverUpdate then skips this block.
		if (haniwa != null) {
			Image.SetScale(haniwa, 0.1f);
		}
	}

	public void EndFever() {
		// Puts the silhouette back at its resting spot, 8 units below the block centre.
		Position.Set(haniwa, instance.X, instance.Y - 8);
		feverEnding = false;
		haniwaY = -12;
	}

	public void RemoveHaniwa() {
		if (haniwa != null) {
			haniwa.Destroy();
			haniwa = null;
		}
		if (rareEffect != null) {
			rareEffect.Destroy();
			rareEffect = null;
		}
	}

	public override void Destroy() {
		base.Destroy();

		// Queued actions are stopped so that none of them touches the block after its instance is
		// gone.
		if (digTween != null) {
			digTween = Utils.StopCoroutines(digTween);
		}
		if (explodeTween != null) {
			explodeTween = Utils.StopCoroutines(explodeTween);
		}
		if (shakeTween != null) {
			shakeTween = Utils.StopCoroutines(shakeTween);
		}
		if (haniwa != null) {
			haniwa.Destroy();
			haniwa = null;
		}
		if (rareEffect != null) {
			rareEffect.Destroy();
			rareEffect = null;
		}
	}
}
