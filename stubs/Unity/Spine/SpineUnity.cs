// Stand-in for the Spine runtime's Unity part (Spine.Unity): the skeleton data asset placeholder and
// the SkeletonAnimation component, which advances its animation state every frame.
using System.Collections;
using UnityEngine;

namespace Spine.Unity {
	/// <summary>No skeleton data ships, so the asset is a blank placeholder named by its path.</summary>
	public class SkeletonDataAsset : Object {
		public SkeletonDataAsset() { }
		public SkeletonDataAsset(string name) { this.name = name; }
	}

	public class SkeletonAnimation : MonoBehaviour {
		public SkeletonDataAsset skeletonDataAsset;
		public AnimationState state;
		public bool loop;
		public float timeScale = 1;
		private Skeleton skeleton;

		public Skeleton Skeleton { get { return skeleton; } }

		/// <summary>The animation on track 0; setting it plays that animation there (null or empty clears it).</summary>
		public string AnimationName {
			get {
				TrackEntry entry = state.GetCurrent(0);
				return entry == null ? null : entry.Animation.Name;
			}
			set {
				if (value == AnimationName) return;
				if (string.IsNullOrEmpty(value)) state.ClearTracks();
				else state.SetAnimation(0, value, loop);
			}
		}

		public static SkeletonAnimation NewSkeletonAnimationGameObject(SkeletonDataAsset skeletonDataAsset) {
			string name = (object)skeletonDataAsset != null ? skeletonDataAsset.name : "Spine";
			SkeletonAnimation animation = new GameObject(name).AddComponent<SkeletonAnimation>();
			animation.skeletonDataAsset = skeletonDataAsset;
			return animation;
		}

		private void Awake() {
			skeleton = new Skeleton();
			state = new AnimationState();
			// The frame step runs as a coroutine: the name Update belongs to the public Update(float)
			// below, which the game calls itself.
			StartCoroutine(EveryFrame());
		}

		private IEnumerator EveryFrame() {
			while (true) {
				yield return null;
				Update(Time.deltaTime);
			}
		}

		/// <summary>Advances the animation state by deltaTime, scaled by timeScale.</summary>
		public void Update(float deltaTime) {
			state.Update(deltaTime * timeScale);
		}

		/// <summary>Empties every track; the blank skeleton's bones never leave their setup pose.</summary>
		public void ClearState() {
			state.ClearTracks();
		}
	}
}
