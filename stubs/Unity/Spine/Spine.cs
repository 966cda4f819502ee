// Stand-in for the Spine runtime (Spine): a blank skeleton (a root bone with one child, both at 0,0)
// and an animation state whose animations are named as asked and last a placeholder second.
using System.Collections.Generic;

namespace Spine {
	public class Animation {
		/// <summary>No skeleton data ships, so every animation lasts this long.</summary>
		public const float PlaceholderDuration = 1f;

		public string Name { get; private set; }
		public float Duration { get; private set; }

		public Animation(string name, float duration) { Name = name; Duration = duration; }
	}

	public class Bone {
		public string Name { get; private set; }
		public Bone Parent { get; private set; }
		public List<Bone> Children { get; private set; }
		public float X { get; set; }
		public float Y { get; set; }

		public Bone(string name, Bone parent) {
			Name = name;
			Parent = parent;
			Children = new List<Bone>();
			if (parent != null) parent.Children.Add(this);
		}
	}

	public class Skeleton {
		/// <summary>All bones, the root first.</summary>
		public List<Bone> Bones { get; private set; }

		public Skeleton() {
			Bone root = new Bone("root", null);
			Bones = new List<Bone> { root, new Bone("child", root) };
		}
	}

	public class TrackEntry {
		public int TrackIndex { get; internal set; }
		public Animation Animation { get; internal set; }
		public bool Loop { get; set; }
		/// <summary>Seconds the entry waits once it is current before its animation plays.</summary>
		public float Delay { get; set; }
		/// <summary>Seconds since the entry became current.</summary>
		public float TrackTime { get; set; }
		/// <summary>The entry queued to follow this one.</summary>
		public TrackEntry Next { get; internal set; }
		public float TimeScale { get; set; } = 1;

		/// <summary>True once the animation has played through once (or at least once, when looping).</summary>
		public bool IsComplete { get { return TrackTime >= Delay + Animation.Duration; } }
	}

	public class AnimationState {
		private readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();
		public float TimeScale { get; set; } = 1;

		/// <summary>Plays the animation on the track at once, dropping what was current or queued there.</summary>
		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) {
			TrackEntry entry = NewEntry(trackIndex, animationName, loop, 0);
			tracks[trackIndex] = entry;
			return entry;
		}

		/// <summary>
		/// Queues the animation after the last entry of the track, to start delay seconds after that
		/// one has played through; on an empty track it becomes current at once and waits delay seconds.
		/// </summary>
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay) {
			TrackEntry entry = NewEntry(trackIndex, animationName, loop, delay);
			TrackEntry last = GetCurrent(trackIndex);
			if (last == null) {
				tracks[trackIndex] = entry;
			} else {
				while (last.Next != null) last = last.Next;
				last.Next = entry;
			}
			return entry;
		}

		public TrackEntry GetCurrent(int trackIndex) {
			TrackEntry entry;
			return tracks.TryGetValue(trackIndex, out entry) ? entry : null;
		}

		public void ClearTracks() { tracks.Clear(); }

		/// <summary>Advances every track; a queued entry takes over when the current one has played through.</summary>
		public void Update(float delta) {
			foreach (int index in new List<int>(tracks.Keys)) {
				TrackEntry entry = tracks[index];
				entry.TrackTime += delta * TimeScale * entry.TimeScale;
				if (entry.Next != null && entry.IsComplete) {
					tracks[index] = entry.Next;
				}
			}
		}

		private static TrackEntry NewEntry(int trackIndex, string animationName, bool loop, float delay) {
			return new TrackEntry {
				TrackIndex = trackIndex,
				Animation = new Animation(animationName, Animation.PlaceholderDuration),
				Loop = loop,
				Delay = delay,
			};
		}
	}
}
