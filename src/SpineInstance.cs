/*
 * Wraps a Spine SkeletonAnimation object so game code can place and drive it in logic units.
 * Positions are scaled by Logic.Position.SCALE with fixed offsets, and depth is the transform's z.
 * Skeleton data is loaded from Resources once per path and cached in a static dictionary that
 * every instance shares until Unload empties it. The destroy flag is only set here, never acted
 * on; the GameObject goes away only through Destroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpineInstance {
  public bool destroy;
  public bool pausable;
  public float imageAngle;
  private Spine.Unity.SkeletonAnimation animation;
  private float xOffset;
  private float yOffset;
  private float depth;
  /// <summary>
  /// The depth that SetVisible(true) restores; temporary depths don't overwrite it.
  /// </summary>
  private float baseDepth;
  /// <summary>
  /// Ticks left before the instance flags itself; 0 means no timer.
  /// </summary>
  private int timer;
  private int t;

  private System.Action destroyAction;

  private static Dictionary<string, Spine.Unity.SkeletonDataAsset> assets = new Dictionary<string, Spine.Unity.SkeletonDataAsset>();

  public SpineInstance(float x, float y, float xOffset, float yOffset, string name, string animationName, bool loop = false, string folder = "") {
    this.xOffset = xOffset;
    this.yOffset = yOffset;
    depth = 0;
    baseDepth = 0;
    imageAngle = 0;
    destroy = false;
    pausable = true;
    timer = 0;
    t = 0;
    destroyAction = null;

    Spine.Unity.SkeletonDataAsset asset;
    // With an empty folder, the name movie gives Spine/movie/movie_SkeletonData; a non-empty
    // folder needs its own trailing slash.
    string path = "Spine/" + folder + name + "/" + name + "_SkeletonData";
    if (assets.ContainsKey(path)) {
      assets.TryGetValue(path, out asset);
    } else {
      asset = Resources.Load<Spine.Unity.SkeletonDataAsset>(path);
      assets.Add(path, asset);
    }
    animation = Spine.Unity.SkeletonAnimation.NewSkeletonAnimationGameObject(asset);
    animation.transform.parent = Main.objectContainer.transform;
    animation.loop = loop;
    animation.AnimationName = animationName;
    SetPosition(x, y);
    // Applies the first animation pose now rather than waiting for the next frame.
    animation.Update(0);
  }

  public float X {
    // Inverse of SetPosition: converts the world position back to logic units and removes the
    // offset.
    get { return animation.transform.position.x / Logic.Position.SCALE - xOffset; }
  }

  public float Y {
    get { return animation.transform.position.y / Logic.Position.SCALE - yOffset; }
  }

  /// <summary>
  /// Releases every cached asset and clears the cache; later constructors load from Resources
  /// again.
  /// </summary>
  public static void Unload() {
    foreach (KeyValuePair<string, Spine.Unity.SkeletonDataAsset> item in assets) {
      Resources.UnloadAsset(item.Value);
    }
    assets.Clear();
  }

  public float GetBoneX() {
    // Reads the local X of the first child of the skeleton's root bone; this throws if the root
    // has no children.
    Spine.Bone bone = animation.Skeleton.Bones.ToArray()[0].Children.ToArray()[0];
    return bone.X;
  }

  public float GetBoneY() {
    Spine.Bone bone = animation.Skeleton.Bones.ToArray()[0].Children.ToArray()[0];
    return bone.Y;
  }

  public void Update() {
    // Each tick lasts 31 frames because t must exceed 30, so SetTimer(2) flags the instance after
    // 62 updates and then runs the destroy action once.
    if (timer > 0) {
      t++;
      if (t > 30) {
        t = 0;
        timer--;
        if (timer == 0) {
          destroy = true;
          if (destroyAction != null) {
            destroyAction();
          }
        }
      }
    }
  }

  public void SetTimer(int time) {
    timer = time;
  }

  public void SetDestroyAction(System.Action action) {
    destroyAction = action;
  }

  public void SetPosition(float x, float y) {
    // Keeps the current depth as z.
    animation.transform.position = new Vector3((x + xOffset) * Logic.Position.SCALE, (y + yOffset) * Logic.Position.SCALE, depth);
  }

  public void SetDepth(float depth, bool temp = false) {
    // A temporary depth, as used by SetVisible(false), leaves baseDepth alone so visibility can be
    // restored.
    if (!temp) {
      baseDepth = depth;
    }
    this.depth = depth;
    animation.transform.position = new Vector3(animation.transform.position.x, animation.transform.position.y, depth);
  }

  public void SetScale(float scale) {
    animation.transform.localScale = new Vector3(scale, scale);
  }

  public void SetScale(float xscale, float yscale) {
    animation.transform.localScale = new Vector3(xscale, yscale);
  }

  public void SetVisible(bool visible) {
    if (visible) {
      SetDepth(baseDepth);
    } else {
      // Hides by pushing z to 101 rather than disabling the object.
      SetDepth(101, true);
    }
  }

  public void Move(float x, float y) {
    animation.transform.position = new Vector3(animation.transform.position.x + x * Logic.Position.SCALE, animation.transform.position.y + y * Logic.Position.SCALE, depth);
  }

  public void Rotate(float angle) {
    animation.transform.rotation = Quaternion.AngleAxis(angle, animation.transform.forward);
    imageAngle = angle;
  }

  public void Play(string animationName, bool loop = false, float delay = 0f) {
    // Clearing first makes the animation queued on track 0 the one that starts, after delay
    // seconds, replacing whatever was playing.
    animation.ClearState();
    animation.state.AddAnimation(0, animationName, loop, delay);
    animation.Update(0);
  }

  public void SetTimeScale(float timeScale) {
    animation.timeScale = timeScale;
  }

  public float GetCurrentAnimationDuration() {
    // Returns 0 when nothing is playing on track 0.
    if (animation.state.GetCurrent(0) == null) {
      return 0f;
    }
    return animation.state.GetCurrent(0).Animation.Duration;
  }

  public void Pause(bool paused) {
    // Non-pausable instances, such as skill effects, ignore pauses. Resuming sets timeScale to 1,
    // replacing any value set by SetTimeScale.
    if (!pausable) {
      return;
    }
    if (paused) {
      animation.timeScale = 0;
    }
    else {
      animation.timeScale = 1;
    }
  }

  public void Destroy() {
    // Destroys only the GameObject; the cached skeleton data stays until Unload.
    GameObject.Destroy(animation.gameObject);
  }
}
