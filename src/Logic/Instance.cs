/*
 * Wraps a GameObject with a SpriteRenderer, parented under Main.objectContainer, which must exist
 * before construction. Every instance joins the static allInstances on creation and leaves it in
 * Destroy, and Position.NearestInstance scans that list. Positions live in world units and are
 * read back in game units through Position.SCALE.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Logic {
	public class Instance {

		/// <summary>
		/// Shared registry of every live instance.
		/// </summary>
		public static List<Instance> allInstances = new List<Instance>();

		public GameObject gameObj {get; private set;}
		public SpriteRenderer spriteRenderer {get; private set;}
		public List<Sprite> sprites = new List<Sprite>();
		public float imageSpeed;
		public float imageIndex;
		public float imageAngle;
		public float imageAlpha = 1;
		public float imageXScale = 1;
		public float imageYScale = 1;
		public Rect collisionRect;
		/// <summary>
		/// Distances from the center to each edge, filled in by Collisions.SetRect; X1, Y1, X2 and
		/// Y2 derive the bounds from it.
		/// </summary>
		public SizeFromCenter sizeFromCenter;
		public float depth;

	    public struct SizeFromCenter {
			public float left, bottom, right, top; 
	      public SizeFromCenter(float left, float bottom, float right, float top) {
	        this.left = left;
	        this.bottom = bottom;
	        this.right = right;
	        this.top = top;
	      }
	    }

		public Instance(float x, float y) {
			gameObj = new GameObject("Instance");
			gameObj.transform.parent = Main.objectContainer.transform;
			spriteRenderer = gameObj.AddComponent<SpriteRenderer>();
			Position.Set(this, x, y);
			Instance.allInstances.Add(this);
		}

		public float X {
			get {
				return gameObj.transform.position.x / Position.SCALE;
			}
		}

		public float Y {
			get {
				return gameObj.transform.position.y / Position.SCALE;
			}
		}

		public float X1 {
			get {
				return this.X - this.sizeFromCenter.left;
			}
		}

		/// <summary>
		/// y points up, so Y1 is the top edge and Y2 the bottom.
		/// </summary>
		public float Y1 {
			get {
				return this.Y + this.sizeFromCenter.top;
			}
		}

		public float X2 {
			get {
				return this.X + this.sizeFromCenter.right;
			}
		}

		public float Y2 {
			get {
				return this.Y - this.sizeFromCenter.bottom;
			}
		}

		// Update and Destroy are the only virtual methods. 
		// When overriding, must call the base versions from the children class.
		public virtual void Update() {
			// imageIndex grows by imageSpeed each update and is truncated and wrapped. For
			// example, with 4 frames and speed 0.25 the frame changes every fourth call, and an
			// index of 5.5 shows frame 1.
			if (sprites.Count > 1) {
				imageIndex += imageSpeed;
				spriteRenderer.sprite = sprites[(int)imageIndex % sprites.Count];
			}
		}

		public virtual void Destroy() {
			GameObject.Destroy(gameObj);
			// Leaving the registry keeps NearestInstance from returning a destroyed instance.
			Instance.allInstances.Remove(this);
		}
	}
}
