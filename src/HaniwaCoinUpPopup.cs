/*
 * Builds a popup that shows one haniwa's coin bonus. It has a balloon, a coin-up image, the haniwa
 * sprite, its name, two number fields, three level stars and a dimming overlay. Every piece is
 * created one design height below its resting place. Update holds still for 30 calls, then slides
 * all pieces up together by the same per-call y delta while the overlay fades in. Hide restarts
 * the timer and reverses the slide, and the popup flags itself for destruction once it is back
 * near the start. SetCoinValues fills the two number fields at any time after construction.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class HaniwaCoinUpPopup : Popup {
    private Game game;
    private int haniwaID;

    // Popup position
    private float x;
    private float y;
    private float startY;
    private float endY;
    private float t;
    private bool hide;
    private int wait;

    /// <summary>
    /// Dimming overlay at the origin, scaled by 12; Update only changes its alpha and never moves
    /// it, so it stays put while the rest slides.
    /// </summary>
    private Logic.Instance black;

    private Logic.Instance bubble;
    private Logic.Instance coinUp;
    private Logic.Instance haniwa;

    private List<Logic.Instance> stars;
    /// <summary>
    /// Insertion order is relied on: index 0 is the name, 1 the caption, and 2 and 3 the coin
    /// fields that SetCoinValues writes.
    /// </summary>
    private List<UITextPro> texts;

    public HaniwaCoinUpPopup(Game game, int haniwaID, float x_, float y_, float x1, float y1, float x2, float y2, float depth) : base(game, x_ + x1, y_ + y1, x_ + x2, y_ + y2, depth){
        this.game = game;
        x = x_;
        // One full design height below, so the popup starts completely off-screen.
        startY = y_ - Main.DESIGN_HEIGHT;
        endY = y_;
        y = startY;
        // Shifts the base popup's own area by the same offset, so its bounds match the off-screen
        // starting y of the visuals.
        Move(0, -Main.DESIGN_HEIGHT);
        t = 0;

        texts = new List<UITextPro>();

        bubble = new Logic.Instance(x, y + 215);
        Logic.Image.Set(bubble, game.resourceLoader.GetSprite(ResourceLoader.POPUP_HANIWA_BALLOON));
        Logic.Position.SetDepth(bubble, depth - 1);

        coinUp = new Logic.Instance(x + 65, y + 80);
        Logic.Image.Set(coinUp, game.resourceLoader.GetSprite(ResourceLoader.POPUP_HANIWA_COIN_UP));
        Logic.Position.SetDepth(coinUp, depth - 1);

        this.haniwaID = haniwaID;
        haniwa = new Logic.Instance(x -152, y + 72);
        Logic.Image.Set(haniwa, Haniwa.sprites[haniwaID]);
        Logic.Image.SetScale(haniwa, 1.2f);
        Logic.Position.SetDepth(haniwa, depth - 3);
        // An uncollected haniwa (count 0) is drawn pixelated, and the title below falls back to
        // the reference_unknown text instead of its real name.
        if (game.saveDataManager.HaniwaCollected(haniwaID) == 0) {
            Logic.Image.Pixelate(haniwa);
        }

        string haniwaName = game.textLoader.Get("reference_unknown");
        if (game.saveDataManager.HaniwaCollected(haniwaID) > 0) {
            haniwaName = game.textLoader.Get("haniwa_name_" + game.haniwaLoader.GetHaniwaName(haniwaID));
        }
        UITextPro title = new UITextPro(game.ui, x, y + 228, string.Empty, haniwaName);
        title.SetSize(UITextPro.fontSizes.Large);
        texts.Add(title);

        title = new UITextPro(game.ui, x + 100, y + 120, string.Empty, game.textLoader.Get("haniwa_coin_up"));
        title.SetFont("regular");
        title.SetColor(Color.black);
        title.Align("left");
        texts.Add(title);

        title = new UITextPro(game.ui, x + 65, y + 71, string.Empty, string.Empty);
        texts.Add(title);//bar1
        title = new UITextPro(game.ui, x + 65, y + 6, string.Empty, string.Empty);
        texts.Add(title);//bar2

        // Texts and stars share depth - 2, which sits between the balloon and coin images at depth
        // - 1 and the haniwa at depth - 3; the overlay uses depth + 10.
        foreach(UITextPro txt in texts) {
            txt.SetDepth(depth - 2);
        }

        stars = new List<Logic.Instance>();
        // Star 0 is always lit. Star i (1 or 2) is lit when the coin-up level list has at least i
        // entries and PlayerLevel reaches levels[i - 1]. For example, levels {5, 10} with
        // PlayerLevel 7 give on, on, off.
        for(int i = 0; i < 3; i++) {
            Logic.Instance star = new Logic.Instance(x + 148 + 17 * i, y + 165);
            Logic.SpriteResource starRes = game.resourceLoader.GetSprite(ResourceLoader.HANIWA_INFO_STAR_OFF);
            if(i == 0) {
                starRes = game.resourceLoader.GetSprite(ResourceLoader.HANIWA_INFO_STAR_ON);
            } else {
                List<int> levels = game.haniwaLoader.GetHaniwaCoinUpLevels(haniwaID);
                if(levels.Count >= i) {
                    if(game.PlayerLevel >= levels[i - 1])
                        starRes = game.resourceLoader.GetSprite(ResourceLoader.HANIWA_INFO_STAR_ON);
                }
            }
            Logic.Image.Set(star, starRes);
            Logic.Position.SetDepth(star, depth - 2);
            stars.Add(star);
        }

        black = new Logic.Instance(0, 0);
        Logic.Image.Set(black, "black");
        Logic.Image.SetScale(black, 12);
        Logic.Image.SetAlpha(black, 0);
        Logic.Position.SetDepth(black, depth + 10);

        game.ui.CreateSubUI("popup");
        game.ui.sub.Load("ui_popup_wait");

        hide = false;
        // Number of Update calls to sit still before the slide begins.
        wait = 30;
    }

    /// <summary>
    /// The n0 pattern adds digit grouping, so 12345 becomes 12,345 under a culture that groups with
    /// commas.
    /// </summary>
    public void SetCoinValues(int value1, int value2) {
        texts[2].SetText(string.Format("{0:n0}", value1));
        texts[3].SetText(string.Format("{0:n0}", value2));
    }

    public override void Update() {
        if (wait > 0) {
            wait--;
            return;
        }

        // t grows by 0.05 per call, so it reaches 1 after 20 calls past the wait.
        t += 0.05f;

        // Children are moved by the change in y rather than set, so each one keeps its own offset
        // from the popup.
        float lastY = y;

        if (hide == false) {
            y = Logic.Utils.Berp(startY, endY, t);
            Logic.Image.SetAlpha(black, Mathf.Lerp(black.imageAlpha, 0.75f, 0.2f));
        } else {
            y = Logic.Utils.Berp(endY, startY, t);
            Logic.Image.SetAlpha(black, Mathf.Lerp(black.imageAlpha, 0, 0.2f));

            // The slide-out counts as finished once y is within 10 of the off-screen start.
            if (y < startY + 10) {
                destroy = true;
            }
        }

        Move(0, y - lastY);
        foreach(UITextPro txt in texts) {
            txt.Move(0, y - lastY);
        }
        Logic.Position.Move(bubble, 0, y - lastY);
        Logic.Position.Move(coinUp, 0, y - lastY);
        Logic.Position.Move(haniwa, 0, y - lastY);
        foreach(Logic.Instance star in stars) {
            Logic.Position.Move(star, 0, y - lastY);
        }
    }

    /// <summary>
    /// Restarts t so the reverse slide begins from the resting position; wait is not reset, so
    /// there is no pause before it.
    /// </summary>
    public override void Hide() {
        hide = true;
        t = 0;
    }

    /// <summary>
    /// Releases the base popup first, then every text, star, image and the overlay.
    /// </summary>
    public void Destroy() {
        base.Destroy();
        foreach(UITextPro txt in texts) {
            txt.Destroy();
        }
        texts.Clear();
        foreach (Logic.Instance star in stars) {
            star.Destroy();
        }
        stars.Clear();
        bubble.Destroy();
        coinUp.Destroy();
        haniwa.Destroy();
        black.Destroy();
    }
}
