/*
 * Holds an Instance position plus a random drift speed between 0.5 and 1.5.
 */
using Logic;
using UnityEngine;

public class Cloud : Instance {
  public float speed;

  public Cloud(float x, float y) : base(x, y) {
    speed = Random.Range(0.5f, 1.5f);
  }
}
