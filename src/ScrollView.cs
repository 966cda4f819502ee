/*
 * Scrolls a vertical list inside a rectangle using mouse or touch drags. Each call to Update first
 * updates every item, then reads the button state. It sets an inertia value from either a content
 * drag or a scroll-bar drag, applies and decays that inertia, and then springs yView back when it
 * goes past either end. yView is kept in 0 to listHeight - viewHeight, apart from overscroll.
 * ScrollBar reads these public fields to place its thumb. DidScroll lets callers tell a tap from a
 * scroll.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScrollView {
    public float xLeft;
    public float xRight;
    public float yTop;
    public float yBottom;
    public float yView;
    public float viewHeight;
    public float listHeight;
    private List<ScrollViewItem> items;
    private ScrollBar scrollBar;
    private float scrollInertia;
    private float prevMouseY;
    private float mousePressY;
    private float lastMouseY;
    private float scrollBarX;
    private int scrollTime;
    private int scrollZone;
    private Rect rect;

    public ScrollView(float xLeft, float xRight, float yTop, float yBottom, float scrollBarX) {
        this.xLeft = xLeft;
        this.xRight = xRight;
        this.yTop = yTop;
        this.yBottom = yBottom;

        // y grows upward here, so the height is yTop - yBottom, and the rect starts at its bottom
        // edge.
        viewHeight = -(yBottom - yTop);
        rect = new Rect(xLeft, yBottom, xRight - xLeft, viewHeight);

        yView = 0;
        scrollInertia = 0;
        prevMouseY = -1;
        listHeight = 0;
        scrollTime = 0;

        this.scrollBarX = scrollBarX;
        // The bar is created off-screen; its own Update places it from yView on the first call.
        scrollBar = new ScrollBar(this, 375 + scrollBarX, -1000);
        scrollZone = 0;

        items = new List<ScrollViewItem>();
    }
    public void Update() {
        foreach(ScrollViewItem item in items) {
            item.Update();
        }

        if (Input.GetMouseButton(0)) {
            if (MouseInside()) {
                float mouseY = GetMouseY();

                if (prevMouseY == -1) {
                    mousePressY = mouseY;
                } else {
                    // The zone chosen on the first moving frame is kept until release: 1 drags the
                    // content and 2 drags the bar. Bar drags are scaled by (listHeight -
                    // viewHeight) / (viewHeight - 2 * halfHeight) and reversed. With listHeight
                    // 1000, viewHeight 400 and halfHeight 140 the factor is 600 / 120 = 5, so a
                    // 2-unit drag moves the view 10.
                    if (((GetMouseX() > xRight + scrollBarX - 20) && scrollZone == 0) || (scrollZone == 2)) {
                        scrollInertia = -(mouseY - prevMouseY) * ((listHeight - viewHeight) / ((viewHeight - (scrollBar.halfHeight * 2))));
                        scrollBar.On();
                        scrollZone = 2;
                    } else {
                        scrollInertia = (mouseY - prevMouseY);
                        scrollBar.Off();
                        scrollZone = 1;
                    }
                }
                
                
                prevMouseY = mouseY;
                lastMouseY = mouseY;
            }

            scrollTime++;
        } else {
            prevMouseY = -1;
            scrollTime = 0;
            scrollBar.Off();
            scrollZone = 0;
        }

        // Inertia keeps moving the view after release and loses 10% each call.
        yView += scrollInertia;
        scrollInertia *= 0.9f;

        // Overscroll is capped at 64 past either end and pulled back by 10% of the overshoot each
        // call. It also shrinks the bar by 0.001 per unit, down to 0.5, so at 64 the scale is
        // 0.936.
        if (yView < 0) {
            if (yView < -64) yView = -64;
            scrollInertia = -yView * 0.1f;
            scrollBar.scale = Mathf.Max(0.5f, 1 - (-yView) * 0.001f);
        } else if (yView > listHeight - viewHeight) {
            if (yView > (listHeight - viewHeight) + 64) yView = (listHeight - viewHeight) + 64;
            scrollInertia = (yView - (listHeight - viewHeight)) * -0.1f;
            scrollBar.scale = Mathf.Max(0.5f, 1 - (yView - (listHeight - viewHeight)) * 0.001f);
        } else {
            scrollBar.scale = 1;
        }

        scrollBar.Update();
    }
    public void AddItem(ScrollViewItem item) {
        items.Add(item);
    }
    public List<ScrollViewItem> GetItems() {
        return items;
    }
    public bool MouseInside() {
        return rect.Contains(new Vector2(GetMouseX(), GetMouseY()));
    }
    /// <summary>
    /// Converts pixels to view units centred on 0. With a 1080-pixel screen and a 750-unit view,
    /// pixel 540 maps to 0.
    /// </summary>
    public float GetMouseX() {
        float mouseX = Input.mousePosition.x;
        mouseX *= Logic.View.width / Screen.width;
        mouseX -= Logic.View.width * 0.5f;

        return mouseX;
    }
    public float GetMouseY() {
        float mouseY = Input.mousePosition.y;
        mouseY *= Logic.View.height / Screen.height;
        mouseY -= Logic.View.height * 0.5f;

        return mouseY;
    }
    /// <summary>
    /// Treats the press as a scroll rather than a tap when the pointer has moved more than 16 units
    /// since the press, and the view is still moving faster than 1 per call or the button has been
    /// held for more than 10 calls.
    /// </summary>
    public bool DidScroll() {
        return ((Mathf.Abs(scrollInertia) > 1 || scrollTime > 10) && (Mathf.Abs(mousePressY - lastMouseY) > 16));
    }
    public ScrollViewItem GetItem(int index) {
        return items[index];
    }
    /// <summary>
    /// Items are destroyed from last to first, then the list is cleared and the bar destroyed.
    /// </summary>
    public void Destroy() {
        for (int i = items.Count - 1; i >= 0; i--) {
            items[i].Destroy();
        }
        items.Clear();

        scrollBar.Destroy();
    }
}
