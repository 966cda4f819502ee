/*
 * Base scroll list entry: a position plus empty Update and Destroy hooks.
 */
using UnityEngine;

public class ScrollViewItem {
    protected float x;
    protected float y;

    public ScrollViewItem(float x, float y) {
        this.x = x;
        this.y = y;
    }

    public virtual void Update() {
    }

    public virtual void Destroy() { }
}
