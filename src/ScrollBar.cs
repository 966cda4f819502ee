using UnityEngine;

/// <summary>
/// Scroll thumb whose position and stretch follow the scroll offset of its ScrollView.
/// </summary>
public class ScrollBar : Logic.Instance {
    static Logic.SpriteResource sprite = new Logic.SpriteResource("Reference/z_btn_scroll");
    static Logic.SpriteResource spriteOn = new Logic.SpriteResource("Reference/z_btn_scroll2");

    public float scale;
    public float halfHeight;

    private ScrollView view;
    private bool _on;

    public ScrollBar(ScrollView view, float x, float y) : base(x, y) {
        this.view = view;
        // 140 is half the unscaled sprite height and is also used by ScrollView to map drag
        // distance.
        this.halfHeight = 140;
        scale = 1;

        Logic.Image.Set(this, sprite, spriteOn);
        _on = false;
    }

    public override void Update() {
        // Maps yView from 0 to listHeight - viewHeight onto the track between yTop and yBottom,
        // clamped so the thumb stays inside, then lowered by 10. If listHeight equals viewHeight
        // there is nothing to scroll and the thumb stays at the top.
        Logic.Position.Set(this, X, Mathf.Clamp(view.yTop - (halfHeight * scale) - (view.viewHeight - (halfHeight * scale * 2)) * (view.listHeight == view.viewHeight ? 0 : view.yView / (view.listHeight - view.viewHeight)), view.yBottom + halfHeight * scale, view.yTop - halfHeight * scale) -10);
        Logic.Image.SetScale(this, 1, scale);
    }

    public void On() {
        if (!_on) {
            _on = true;
            // Frame 1 is the highlighted sprite; base.Update applies it at once.
            imageIndex = 1;
            base.Update();
        }
    }
    public void Off() {
        if (_on) {
            _on = false;
            imageIndex = 0;
            base.Update();
        }
    }
}
