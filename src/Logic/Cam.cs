/*
 * Static controller for Camera.main that converts between game units and world units through
 * Position.SCALE. Set chooses an instance and offsets to follow, and Update then tracks only that
 * instance's vertical position. MoveTo tweens the camera in a coroutine started on main, so main
 * must be assigned first, and starting a new tween stops the previous one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

namespace Logic {
	public static class Cam {
		
		private static Camera cam = Camera.main;
		private static Coroutine movementTween = null;

	    public static Main main { private get; set; }

		private static Instance targetInstance;
		private static float xOffset;
		private static float yOffset;

		public static float X {
			get {
				return cam.transform.position.x / Position.SCALE;
			}
		}

		public static float Y {
			get {
				return cam.transform.position.y / Position.SCALE;
			}
		}

		public static void Set(Instance inst, float _xOffset, float _yOffset) {
			targetInstance = inst;
			xOffset = _xOffset;
			yOffset = _yOffset;
		}

		public static void Update() {
			// Only y follows the target, plus the scaled offset, while x and z stay unchanged; Set
			// must have run first.
			cam.transform.position = new Vector3(cam.transform.position.x, targetInstance.gameObj.transform.position.y + yOffset * Position.SCALE, cam.transform.position.z);
		}

		public static void MoveTo(float x, float y, float speed) {
			// Stopping the old tween keeps two coroutines from writing the camera position at the
			// same time.
			if (movementTween != null) {
				Utils.StopCoroutines(movementTween);
			}
			movementTween = main.StartCoroutine(MoveTo_(x, y, speed));
		}

		private static IEnumerator MoveTo_(float x, float y, float speed) {
			Transform tr = cam.transform;
			float posX = tr.position.x / Position.SCALE;
			float posY = tr.position.y / Position.SCALE;
			// step is the fraction of t added per fixed tick; for example, a 200-unit distance at
			// speed 100 with fixedDeltaTime 0.02 gives 0.01. Lerping from the already-moved
			// position as t grows gives an ease-out.
			float step = speed / Position.Distance(posX, posY, x, y) * Time.fixedDeltaTime;
			float t = 0;
			// A non-positive step skips the tween, and the camera snaps straight to the target.
			if (step > 0) {
				while (t <= 1) {
					t += step;
					posX = Mathf.Lerp(posX, x, t);
					posY = Mathf.Lerp(posY, y, t);
					tr.position = new Vector3(posX * Position.SCALE, posY * Position.SCALE, tr.position.z);
					yield return new WaitForFixedUpdate();
				}
			}
			tr.position = new Vector3(x * Position.SCALE, y * Position.SCALE, tr.position.z);
		}

		public static void SetPosition(float x, float y) {
			Transform tr = cam.transform;
			tr.position = new Vector3(x * Position.SCALE, y * Position.SCALE, tr.position.z);
		}

		public static void SetColor(Color col) {
			cam.backgroundColor = col;
		}
	}
}
