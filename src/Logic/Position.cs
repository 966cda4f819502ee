/*
 * Maps game units to Unity world units with SCALE, so 100 game units make one world unit, and
 * keeps each instance's z equal to its depth. It provides direct placement, relative moves, a
 * coroutine tween started on main and degree-based geometry helpers. NearestInstance searches the
 * Instance registry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Logic {
	public static class Position {

		public const float SCALE = 0.01f;
		private const float deg2Rad = Mathf.Deg2Rad;
		private const float rad2Deg = Mathf.Rad2Deg;

	    public static Main main { private get; set; }

		public static void Set(Instance inst, float x, float y) {
			// z comes from inst.depth, so repositioning keeps the depth set earlier.
			inst.gameObj.transform.position = new Vector3(x * SCALE, y * SCALE, inst.depth);
		}

		public static void SetDepth(Instance inst, float depth) {
			inst.depth = depth;
			inst.gameObj.transform.position = new Vector3(inst.gameObj.transform.position.x, inst.gameObj.transform.position.y, inst.depth);
		}

		public static void Move(Instance inst, float vx, float vy) {
			// vx and vy are in game units and apply once per call.
			inst.gameObj.transform.position += new Vector3(vx * SCALE, vy * SCALE, 0);
		}

		public static Coroutine MoveTo(Instance inst, float x, float y, float speed) {
			return main.StartCoroutine(MoveTo_(inst, x, y, speed));
		}

		private static IEnumerator MoveTo_(Instance inst, float x, float y, float speed) {
			Transform tr = inst.gameObj.transform;
			float posX = tr.position.x;
			float posY = tr.position.y;
			// The target and the current position are both in world units here, so the distance
			// and speed are measured in world units. For example, a 100-game-unit move is distance
			// 1, and speed 1 with a 0.02 tick gives a step of 0.02.
			x *= SCALE;
			y *= SCALE;
			float step = speed / Distance(posX, posY, x, y) * Time.fixedDeltaTime;
			float t = 0;
			if (step > 0) {
				while (t <= 1) {
					t += step;
					posX = Mathf.Lerp(posX, x, t);
					posY = Mathf.Lerp(posY, y, t);
					tr.position = new Vector3(posX, posY, inst.depth);
					yield return new WaitForFixedUpdate();
				}
			}
			// The final snap lands on the exact target and keeps the depth.
			tr.position = new Vector3(x, y, inst.depth);
		}
		
		public static float Distance(float x1, float y1, float x2, float y2) {
			return Mathf.Sqrt((x1-x2)*(x1-x2) + (y1-y2)*(y1-y2));
		}

		public static float Distance(int x1, int y1, int x2, int y2) {
			return Mathf.Sqrt((x1-x2)*(x1-x2) + (y1-y2)*(y1-y2));
		}

		/// <summary>
		/// dir is in degrees, with 0 pointing toward +x and 90 toward +y; for example, length 10 at
		/// 90 gives x ≈ 0 and y = 10.
		/// </summary>
		public static float LengthDirX(float len, float dir) {
			return Mathf.Cos(deg2Rad * dir) * len;
		}

		public static float LengthDirY(float len, float dir) {
			return Mathf.Sin(deg2Rad * dir) * len;
		}

		public static float Angle(float x1, float y1, float x2, float y2) {
			float angle = rad2Deg * Mathf.Atan2(y2 - y1, x2 - x1);
			// Folds negative atan2 results into [0, 360); for example, (0,0) to (0,-1) gives -90,
			// which becomes 270.
			if (angle < 0) 
				angle += 360;
			return angle;
		}

		public static Instance NearestInstance<T>(Instance inst, float xOffset = 0, float yOffset = 0) {
		  // -1 means no candidate yet. Squared distances order the same as real ones, so no square
		  // root is needed, and the result is null when no other instance of type T exists.
		  float distance = -1;
		  Instance nearestInstance = null;
		  foreach(Instance inst2 in Instance.allInstances) {
			if (inst2 is T && inst2 != inst) {
		      float tempDistance;
		      float x = inst.X + xOffset;
		      float y = inst.Y + yOffset;
		      tempDistance = (x - inst2.X) * (x - inst2.X) + (y - inst2.Y) * (y - inst2.Y);
		      if (tempDistance < distance || distance < 0) {
				distance = tempDistance;
		        nearestInstance = inst2;
		      }
		    }
		  }
		  return nearestInstance;
		}
	}
}
