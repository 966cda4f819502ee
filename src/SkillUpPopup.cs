/*
 * Shows a slide-in popup announcing that a skill was unlocked or levelled up. It has a balloon, a
 * divider line, the skill icon, three texts and a dimming overlay. The unlock or level-up wording
 * is chosen from saveData.skillLevels at construction, so the new level must already be stored.
 * Update waits 30 calls, then eases every piece from one design height below to its resting y by
 * the same per-call delta. Hide reverses the slide and flags the popup for destruction near the
 * start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SkillUpPopup : Popup {
    private Game game;
    private int skillNum;

    // Popup position
    private float x;
    private float y;
    private float startY;
    private float endY;
    private float t;
    private bool hide;
    private int wait;

    private Logic.Instance black;

    private Logic.Instance bubble;
    private Logic.Instance line;
    private Logic.Instance skillIcon;

    private List<UITextPro> texts;

    public SkillUpPopup(Game game, int skillNum, float x_, float y_, float x1, float y1, float x2, float y2, float depth) : base(game, x_ + x1, y_ + y1, x_ + x2, y_ + y2, depth){
        this.game = game;
        this.skillNum = skillNum;
        x = x_;
        startY = y_ - Main.DESIGN_HEIGHT;
        endY = y_;
        y = startY;
        Move(0, -Main.DESIGN_HEIGHT);
        t = 0;

        texts = new List<UITextPro>();

        bubble = new Logic.Instance(x, y + 173);
        Logic.Image.Set(bubble, game.resourceLoader.GetSprite(ResourceLoader.POPUP_SKILL_BALLOON));
        Logic.Position.SetDepth(bubble, depth - 1);

        line = new Logic.Instance(x + 56, y + 85);
        Logic.Image.Set(line, game.resourceLoader.GetSprite(ResourceLoader.POPUP_SKILL_LINE));
        Logic.Position.SetDepth(line, depth - 1);

        skillIcon = new Logic.Instance(x - 166, y + 60);
        Logic.Image.Set(skillIcon, game.resourceLoader.GetSprite(ResourceLoader.SKILL[skillNum]));
        Logic.Position.SetDepth(skillIcon, depth - 2);

        string title_key = "skill_unlocked_popup";
        string desc_key = "skill_description_" + skillNum.ToString();
        // For example, skill 2 at level 3 uses skill_leveled_up_popup and skill_up_description_2,
        // while level 1 or below keeps the unlock title and skill_description_2.
        if (game.saveDataManager.saveData.skillLevels[skillNum] > 1) { //already unlocked, show level up message
            title_key = "skill_leveled_up_popup";
            desc_key = "skill_up_description_" + skillNum.ToString();
        }

        UITextPro title = new UITextPro(game.ui, x, y + 184, string.Empty, game.textLoader.Get(title_key));
        title.SetSize(UITextPro.fontSizes.Large);
        texts.Add(title);

        title = new UITextPro(game.ui, x - 35, y + 85, string.Empty, game.textLoader.Get("skill_name_" + skillNum.ToString()));
        title.SetFont("regular");
        title.Align("left");
        texts.Add(title);

        // The description sits 128 to the right of the name and 118 below the line row, and wraps
        // from its top-left corner.
        title = new UITextPro(game.ui, x - 35 + 128, y + 42 -118, string.Empty, game.textLoader.Get(desc_key));
        title.SetFont("regular");
        title.Align("left");
        title.SetColor(Color.black);
        title.SetWrapping(true, 1.0f, TMPro.TextAlignmentOptions.TopLeft);
        texts.Add(title);

        foreach (UITextPro txt in texts) {
            txt.SetDepth(depth - 2);
        }

        black = new Logic.Instance(0, 0);
        Logic.Image.Set(black, "black");
        Logic.Image.SetScale(black, 12);
        Logic.Image.SetAlpha(black, 0);
        Logic.Position.SetDepth(black, depth + 10);

        game.ui.CreateSubUI("popup");
        game.ui.sub.Load("ui_popup_wait");

        hide = false;
        wait = 30;
    }

    public override void Update() {
        if (wait > 0) {
            wait--;
            return;
        }

        // t grows by 0.05 per call, reaching 1 after 20 calls past the wait.
        t += 0.05f;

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
        foreach (UITextPro txt in texts) {
            txt.Move(0, y - lastY);
        }
        Logic.Position.Move(bubble, 0, y - lastY);
        Logic.Position.Move(line, 0, y - lastY);
        Logic.Position.Move(skillIcon, 0, y - lastY);
    }

    /// <summary>
    /// Restarts t so the reverse slide begins from the resting position, with no new wait.
    /// </summary>
    public override void Hide() {
        hide = true;
        t = 0;
    }

    /// <summary>
    /// Releases the base popup, then every text, the images and the overlay.
    /// </summary>
    public void Destroy() {
        base.Destroy();
        foreach (UITextPro txt in texts) {
            txt.Destroy();
        }
        texts.Clear();
        bubble.Destroy();
        line.Destroy();
        skillIcon.Destroy();
        black.Destroy();
    }
}
