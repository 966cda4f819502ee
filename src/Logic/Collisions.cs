/*
 * Axis-aligned box collision between instances. Each instance's collisionRect is stored relative
 * to its own position and offset by X and Y at check time, and the Check overloads then test
 * Rect.Overlaps.
 */
using UnityEngine;
using UnityEngine.Sprites;
using System;

namespace Logic {
	public static class Collisions {
		
		public static void SetRect(Instance inst, string filePath) {
			Sprite sprite = Resources.Load<Sprite>("Images/" + filePath);
			// Padding is read as left, bottom, right and top in sprite pixels. For example, a
			// 64x32 sprite with padding (4,2,4,2) gives sizeFromCenter (28,14,28,14) and a rect at
			// (-28,-14) sized 56x28.
			Vector4 padding = DataUtility.GetPadding(sprite);
			float width, height;
			width = sprite.rect.width;
			height = sprite.rect.height;
			inst.sizeFromCenter = new Instance.SizeFromCenter(
				width/2.0f - padding.x, 
				height/2.0f - padding.y, 
				width/2.0f - padding.z, 
				height/2.0f - padding.w
			);
			inst.collisionRect = new Rect(-width/2.0f + padding.x, -height/2.0f + padding.y, 
				width - (padding.x + padding.z), height - (padding.y + padding.w)
			);
		}

		public static bool Check(Instance inst, Instance inst2, float xOffset = 0, float yOffset = 0) {
			Rect r1, r2;
			r1 = inst.collisionRect;
			r2 = inst2.collisionRect;
			// The offsets move only the first rect, so a caller can test a prospective position
			// before moving.
			r1.position += new Vector2(inst.X + xOffset, inst.Y + yOffset);
			r2.position += new Vector2(inst2.X, inst2.Y);
			return r1.Overlaps(r2);
		}

		public static bool Check(Instance inst, params Instance[] instances) {
			return Check(inst, 0, 0, instances);
		}

		public static bool Check(Instance inst, float xOffset, float yOffset, params Instance[] instances) {
			Rect r1, r2;
			r1 = inst.collisionRect;
			r1.position += new Vector2(inst.X + xOffset, inst.Y + yOffset);
			// Returns true at the first overlapping instance, and false for an empty list.
			foreach (Instance inst2 in instances) {
				r2 = inst2.collisionRect;
				r2.position += new Vector2(inst2.X, inst2.Y);
				if (r1.Overlaps(r2))
					return true;
			}
			return false;
		}

		public static bool PointInRect(float x, float y, Instance inst) {
			Rect r1 = inst.collisionRect;
			r1.position += new Vector2(inst.X, inst.Y);
			// The x edges are inclusive but the y edges are exclusive, so a point exactly on the
			// top or bottom edge is outside.
			return x >= r1.x && x <= r1.xMax && y > r1.y && y < r1.yMax;
		}
	}
}
