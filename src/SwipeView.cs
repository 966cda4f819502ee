/*
 * Lays out a horizontal paging strip whose items sit at x offsets from the view centre. Each
 * Update shifts every item by scrollInertia. While the mouse is held inside the rect, the inertia
 * follows the pointer's movement each frame; on release, the item that would land nearest the
 * centre becomes the target. The inertia then eases toward a fifth of the target's offset, sliding
 * the strip until that item rests at x 0. ScrollTo must run before the first Update without a
 * drag, since that path reads scrollToItem, and a release needs at least one item.
 */
using Logic;
using System.Collections.Generic;
using UnityEngine;

public class SwipeView {
  public float xLeft;
  public float xRight;
  public float yTop;
  public float yBottom;
  public float yView;
  public float viewHeight;
  public int currentIndex;

  private List<SwipeViewItem> items;
  private SwipeViewItem scrollToItem;
  private float scrollInertia;
  private float prevMouseX;
  private float mousePressX;
  private float lastMouseX;
  private int scrollTime;
  private Rect rect;

  public SwipeView(float xLeft, float xRight, float yTop, float yBottom) {
    this.xLeft = xLeft;
    this.xRight = xRight;
    this.yTop = yTop;
    this.yBottom = yBottom;
    // yTop lies above yBottom, so yTop 200 with yBottom -200 gives a height of 400, with the rect
    // spanning upward from yBottom.
    viewHeight = -(yBottom - yTop);
    rect = new Rect(xLeft, yBottom, xRight - xLeft, viewHeight);

    scrollInertia = 0;
    prevMouseX = -1;
    scrollTime = 0;
    scrollToItem = null;
    mousePressX = 0;
    lastMouseX = 0;
    currentIndex = 0;
    items = new List<SwipeViewItem>();
  }

  public void Update() {
    // Moves items with the inertia left from the previous frame before reading input.
    foreach (SwipeViewItem item in items) {
      item.Move(scrollInertia);
      item.Update();
    }

    if (Input.GetMouseButton(0)) {
      if (MouseInside()) {
        // A prevMouseX of -1 marks that no drag is in progress. The first held frame only records
        // the press point; later frames set the inertia to the pointer's movement in screen
        // pixels.
        if (prevMouseX == -1) {
          mousePressX = Input.mousePosition.x;
        } else {
          scrollInertia = Input.mousePosition.x - prevMouseX;
        }
        prevMouseX = Input.mousePosition.x;
        lastMouseX = Input.mousePosition.x;
        scrollTime++;
      }
    } else {
      prevMouseX = -1;
      if (scrollTime > 0) {
        scrollTime = 0;
        // The pick projects each item five frames of inertia ahead: with inertia -10, an item at x
        // 40 scores 10 and beats an item at x 0, which scores 50.
        float minDistance = float.MaxValue;
        float distance;
        SwipeViewItem itemScrollTo = items[0];
        foreach (SwipeViewItem item in items) {
          distance = Mathf.Abs(item.x + scrollInertia * 5);
          if (distance < minDistance) {
            minDistance = distance;
            itemScrollTo = item;
          }
        }
        ScrollTo(items.IndexOf(itemScrollTo));
      }
    }

    if (scrollTime > 0) {
      // While dragging, the freshly set inertia is damped by a tenth.
      scrollInertia *= 0.9f;
    } else {
      // Otherwise the inertia moves 35% of the way to a fifth of the target's negated offset: with
      // the target at x 100 it goes from 0 to -7.
      scrollInertia = Mathf.Lerp(scrollInertia, -scrollToItem.x * 0.2f, 0.35f);
    }
  }

  public bool DidScroll() {
    // Tells a swipe from a tap: the pointer moved fast enough or was held over 10 frames, and it
    // ended more than 16 pixels from the press.
    return (Mathf.Abs(scrollInertia) > 1 || scrollTime > 10) && Mathf.Abs(mousePressX - lastMouseX) > 16;
  }

  public void AddItem(SwipeViewItem item) {
    items.Add(item);
  }

  public SwipeViewItem GetItem(int index) {
    return items[index];
  }

  public int GetItemCount() {
    return items.Count;
  }

  public void ScrollTo(int index) {
    scrollToItem = items[index];
    currentIndex = index;
  }

  public void Scroll(int amount) {
    // Clamped to the list, so scrolling past either end stays on the edge item.
    int index = Mathf.Clamp(currentIndex + amount, 0, items.Count - 1);
    ScrollTo(index);
  }

  public bool MouseInside() {
    return rect.Contains(new Vector2(GetMouseX(), GetMouseY()));
  }

  public float GetMouseX() {
    // Converts screen pixels to view units with the origin at the screen centre, matching the
    // rect's coordinates.
    float x = Input.mousePosition.x;
    x *= Logic.View.width / Screen.width;
    x -= View.width * 0.5f;
    return x;
  }

  public float GetMouseY() {
    float y = Input.mousePosition.y;
    y *= Logic.View.height / Screen.height;
    y -= View.height * 0.5f;
    return y;
  }

  public void Destroy() {
    // Each item's Destroy runs, last to first, before the list empties.
    for (int i = items.Count - 1; i >= 0; i--) {
      items[i].Destroy();
    }
    items.Clear();
  }
}

/// <summary>
/// Base item: Move shifts x by the strip's inertia, and Update and Destroy are empty hooks for
/// subclasses.
/// </summary>
public class SwipeViewItem {
  public float x;
  public float y;

  public SwipeViewItem(float x, float y) {
    this.x = x;
    this.y = y;
  }

  public virtual void Update() {

  }

  public virtual void Move(float inertia) {
    x += inertia;
  }

  public virtual void Destroy() {

  }
}
