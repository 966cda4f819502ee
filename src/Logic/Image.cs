/*
 * Static helpers that change an Instance's sprites, scale, alpha and angle, copying each value
 * into the instance's image fields. Set replaces the frame list and shows the first frame, while
 * Add only appends frames for Instance.Update to animate. The tweens run as coroutines on main,
 * which must be assigned before they start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

namespace Logic {
	public static class Image {

		/// <summary>
		/// Loaded once when the class is first used, then shared by every instance passed to
		/// Pixelate.
		/// </summary>
		private static Material pixelateMaterial = Resources.Load<Material>("Materials/PixelatedMaterial");

	    public static Main main { private get; set; }
		
		public static void Set(Instance inst, params SpriteResource[] spriteRes) {
			inst.sprites.Clear();
			Add(inst, spriteRes);
			// Needs at least one sprite, because frame 0 is shown immediately.
			inst.spriteRenderer.sprite = inst.sprites[0];
		}

		public static void Add(Instance inst, params SpriteResource[] spriteRes) {
			for (int i = 0; i < spriteRes.Length; i++){
				inst.sprites.Add(spriteRes[i].sprite);
			}
		}
		
		public static void Set(Instance inst, params string[] filePaths) {
			inst.sprites.Clear();
			Add(inst, filePaths);
			inst.spriteRenderer.sprite = inst.sprites[0];
		}
		
		public static void Add(Instance inst, params string[] filePaths) {
			for (int i = 0; i < filePaths.Length; i++) {
				// Paths are relative to Resources/Images.
				inst.sprites.Add(Resources.Load<Sprite>("Images/" + filePaths[i]));
			}
		}

		public static void SetScale(Instance inst, float scale) {
			SetScale(inst, scale, scale);
		}

		public static void SetScale(Instance inst, float xScale, float yScale) {
			inst.spriteRenderer.transform.localScale = new Vector3(xScale, yScale);
			inst.imageXScale = xScale;
			inst.imageYScale = yScale;
		}

		public static void SetAlpha(Instance inst, float alpha) {
			// The color is rebuilt as white with the given alpha, so any other tint on the
			// renderer is reset.
			inst.spriteRenderer.color = new Color(1f, 1f, 1f, alpha);
			inst.imageAlpha = alpha;
		}

		public static void SetVisible(Instance inst, bool visible) {
			if (visible) {
				// Visibility is expressed only through alpha, so showing an instance restores
				// alpha 1 rather than any earlier partial alpha.
				Image.SetAlpha(inst, 1);
			} else {
				Image.SetAlpha(inst, 0);
			}
		}

		public static void SetAngle(Instance inst, float angle) {
			// Sets an absolute angle around the object's own forward axis; it does not add to the
			// current rotation.
			inst.gameObj.transform.rotation = Quaternion.AngleAxis(angle, inst.gameObj.transform.forward);
			inst.imageAngle = angle;
		}

		public static Coroutine TweenToScale(Instance inst, float xScale, float yScale, float speed) {
			return main.StartCoroutine(TweenToScale_(inst, xScale, yScale, speed));
		}

		public static Coroutine TweenToAlpha(Instance inst, float a, float speed) {
			return main.StartCoroutine(TweenToAlpha_(inst, a, speed));
		}

		private static IEnumerator TweenToScale_(Instance inst, float xScale, float yScale, float speed) {
			Transform tr = inst.spriteRenderer.transform;
			float xSc = tr.localScale.x;
			float ySc = tr.localScale.y;
			// The scale pair is treated as a 2D point. For example, going from (1,1) to (2,1) at
			// speed 5 with fixedDeltaTime 0.02 gives a step of 0.1.
			float step = speed / Position.Distance(xSc, ySc, xScale, yScale) * Time.fixedDeltaTime;
			float t = 0;
			// A non-positive step skips the loop and the final lines set the target scale
			// directly.
			if (step > 0) {
				while (t <= 1) {
					t += step;
					xSc = Mathf.Lerp(xSc, xScale, t);
					ySc = Mathf.Lerp(ySc, yScale, t);
					tr.localScale = new Vector3(xSc, ySc);
					inst.imageXScale = xSc;
					inst.imageYScale = ySc;
					yield return new WaitForFixedUpdate();
				}
			}
			tr.localScale = new Vector3(xScale, yScale);
			inst.imageXScale = xScale;
			inst.imageYScale = yScale;
		}

		private static IEnumerator TweenToAlpha_(Instance inst, float a, float speed) {
			SpriteRenderer renderer = inst.spriteRenderer;
			float a_ = renderer.color.a;
			// For example, going from 0.75 to 0 at speed 1 with a 0.02 tick gives a step of about
			// 0.027. Equal alphas with a positive speed make the step infinite, so the loop ends
			// after one tick.
			float step = speed / Mathf.Abs(a_ - a) * Time.fixedDeltaTime;
			float t = 0;
			if (step > 0) {
				while (t <= 1) {
					t += step;
					a_ = Mathf.Lerp(a_, a, t);
					renderer.color = new Color(1f, 1f, 1f, a_);
					inst.imageAlpha = a_;
					yield return new WaitForFixedUpdate();
				}
			}
			// The final assignment lands exactly on the target, whatever the lerp overshoot or
			// rounding.
			renderer.color = new Color(1f, 1f, 1f, a);
			inst.imageAlpha = a;
		}

		public static void Pixelate(Instance inst) {
			inst.gameObj.GetComponent<Renderer>().material = pixelateMaterial;
		}
	}
}
