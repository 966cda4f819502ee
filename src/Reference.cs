/*
 * Builds a screen of item pages: four scaled background images, a horizontal swipe view of
 * HaniwaInfo pages, a two-column scroll list of HaniwaButtons, and a completion-percentage text.
 * Each button is built at the same index as its info page and linked to it, so swipe index i and
 * button i always match. Update keeps that match visible: whenever the swipe view's currentIndex
 * changes, it re-selects the matching button and greys out the arrow at either end. A black
 * overlay fades in or out around the detail popup, and input is ignored while it is shown.
 */
using UnityEngine;
using System.Collections.Generic;
using Logic;

public class Reference : Room {
	private SwipeView swipeView;
	private ScrollView scrollView;
	private List<Instance> instances;
	private int haniwaIndex;
	private bool interactive;
	private UITextPro completionText;
	private Instance black;
	private bool fade;
	private float fadeAlpha;
	private float fadeAlphaTarget;
	private Coroutine waitTween;
	
	public Reference(Game game, bool fadeIn) : base (game) {
		Logic.Cam.SetPosition (0, 0);
		
		interactive = false;
		// Input stays off for the first 0.1 s. Setting haniwaIndex to -1 makes it differ from
		// currentIndex, so the next Update selects the current button and sets the arrow states.
		waitTween = Logic.Utils.WaitUntilAction (0.1f, delegate() {
			interactive = true;
			haniwaIndex = -1;
		});
		
		black = null;
		fade = false;
		fadeAlpha = 0;
		fadeAlphaTarget = 0;
		if (fadeIn) {
			// Starts the screen fully black and fades it out.
			FadeTo (0, 1);
		}
		
		instances = new List<Instance>();
		
		instances.Add(new Instance(0, 339));
		instances.Add(new Instance(0, 339));
		instances.Add(new Instance(0, -295.5f));
		instances.Add(new Instance(0, -634.5f));

		Image.Set(instances[0], game.resourceLoader.GetSprite(ResourceLoader.REFERENCE_BACKGROUND_1));
		Image.Set(instances[1], game.resourceLoader.GetSprite(ResourceLoader.REFERENCE_BACKGROUND_2));
		Image.Set(instances[2], game.resourceLoader.GetSprite(ResourceLoader.REFERENCE_BACKGROUND_3));
		Image.Set(instances[3], game.resourceLoader.GetSprite(ResourceLoader.REFERENCE_BACKGROUND_4));

        Position.SetDepth(instances[0], -20);
        Position.SetDepth(instances[1], -10);
        Position.SetDepth(instances[2], 10);
        Position.SetDepth(instances[3], -10);

        Image.SetScale(instances[0], 1.34f);
        Image.SetScale(instances[1], 1.34f);
        Image.SetScale(instances[2], 1.34f);
        Image.SetScale(instances[3], 1.34f);
		
		List<int> ids = game.haniwaLoader.GetHaniwasOrdered();
		haniwaIndex = 0;
		
		swipeView = new SwipeView(-750f/3f, 750f/3f, 539f, 108f);
		for (int i = 0; i < ids.Count; i++) {
			HaniwaInfo info = new HaniwaInfo(game, this, swipeView, ids[i], i * 550f, 341);
			swipeView.AddItem(info);
		}
		swipeView.ScrollTo(0);
		
		scrollView = new ScrollView(-375, 375, 12, -602, -68f);
		HaniwaButton haniwaButton;
		
		float x = -151;
		float y = -48;
		float ySpacing = 92;
		// Buttons alternate between columns at 347 ± 151 (196 and 498). The row drops only after a
		// right-column button: i=0 (196, -48), i=1 (498, -48), i=2 (196, -140).
		for (int i = 0; i < ids.Count; i++) {
			haniwaButton = new HaniwaButton(game, this, scrollView, ids[i], i + 1, 347 + x, y);
			HaniwaInfo info = (HaniwaInfo)swipeView.GetItem(i);
			
			haniwaButton.LinkToInfo(swipeView, info, i);
			scrollView.AddItem(haniwaButton);
			
			if (x > 0) {
				y -= ySpacing;
			}
			x *= -1;
		}
	
		List<ScrollViewItem> items = scrollView.GetItems();
		// One row per pair of buttons plus a 48 margin, e.g. 5 buttons give ceil(2.5)=3 rows,
		// 3*92+48 = 324.
		scrollView.listHeight = Mathf.Ceil(items.Count / 2.0f) * ySpacing + 48;
		scrollView.Update();
		// All buttons start unselected. Update selects the right one once haniwaIndex is reset.
		DeselectHaniwaButtons();
        
		swipeView.currentIndex = 0;
		Scroll(0);
		
		int numFound = 0;
        foreach (ScrollViewItem item in items) {
            HaniwaButton button = (HaniwaButton)item;
            if (button.state == HaniwaButton.States.Open) {
                numFound++;
            }
        }
        
        // Rounds down, e.g. 7 open of 9 gives 77.7, shown as 77%.
        int amountPercent = Mathf.FloorToInt((float)numFound / items.Count * 100f);
        completionText = new UITextPro(
            game.ui, 
            0, 50,
            string.Empty,
            game.textLoader.Get ("reference_complete").Replace("%1", amountPercent.ToString() + "%")
        );
        completionText.SetFont ("regular");
        completionText.SetSize (UITextPro.fontSizes.Small);
        completionText.SetDepth (-21);
        
		game.ui.Load ("ui_reference", true);
        
        game.ui.GetTextElement ("title").SetFont ("regular");
	}
	
	override public void Update () {
		// Alpha eases 15% of the way to the target each frame. Once it is within 0.05 the fade
		// stops, and an overlay fading toward zero is destroyed rather than kept at a tiny alpha.
		if (fade) {
			Image.SetAlpha (black, fadeAlpha);
			fadeAlpha = Mathf.Lerp (fadeAlpha, fadeAlphaTarget, 0.15f);
			if (Mathf.Abs (fadeAlpha - fadeAlphaTarget) < 0.05f) {
				if (fadeAlpha < 0.1f) {
					black.Destroy();
					black = null;
				}
				fade = false;
			}
		}
		
		if (interactive) {
			swipeView.Update();
			scrollView.Update();
		}
		
		// With a single item only the left arrow is disabled, because the end checks use else-if.
		// The old index's arrow is re-enabled after the new one is set.
		if (swipeView.currentIndex != haniwaIndex) {
			int oldIndex = haniwaIndex;
			haniwaIndex = swipeView.currentIndex;
			DeselectHaniwaButtons();
			HaniwaButton button = (HaniwaButton)scrollView.GetItem(haniwaIndex);
			button.Select (true);
			
			int itemCount = swipeView.GetItemCount ();
			if (haniwaIndex == 0) {
				game.ui.EnableButton ("swipe_reference", -1, false, "Reference/o_triangle_l3");
			} else if (haniwaIndex == itemCount - 1) {
				game.ui.EnableButton ("swipe_reference", 1, false, "Reference/o_triangle_r3");
			}
			
			if (oldIndex == 0) {
				game.ui.EnableButton ("swipe_reference", -1, true, string.Empty);
			} else if (oldIndex == itemCount - 1) {
				game.ui.EnableButton ("swipe_reference", 1, true, string.Empty);
			}
		}
	}
	
	public void DeselectHaniwaButtons() {
		List<ScrollViewItem> items = scrollView.GetItems();
		foreach (ScrollViewItem item in items) {
			HaniwaButton button = (HaniwaButton)item;
			button.Select(false);
		}
	}
	
	public void Scroll(int amount) {
		swipeView.Scroll(amount);
	}
	
	public void ShowHaniwaDetail(int id) {
		game.ui.CreateSubUI("haniwa_cut_in", id);
		game.ui.sub.Load ("ui_haniwa_cut_in_fast", true);
		interactive = false;
		// Dims the screen to 0.6 behind the detail popup and stops swipe and scroll input until
		// HaniwaDetailViewingEnded runs.
		FadeTo(0.6f, 0f);
	}
	
	public void HaniwaDetailViewingEnded () {
		interactive = true;
		// Fading to 0 makes Update destroy the overlay when the fade finishes.
		FadeTo(0, 0);
	}
	
	/// <summary>
	/// A new overlay is made only when none exists. If one is already showing, alphaStart is
	/// ignored and the fade continues from its current alpha.
	/// </summary>
	private void FadeTo(float alphaTarget, float alphaStart = 0) {
		fade = true;
		fadeAlphaTarget = alphaTarget;
		
		if (black == null) {
			// Placed at the camera's current height, scaled 12 and at depth -50 so it covers the
			// other sprites.
			black = new Instance (0, Logic.Cam.Y);
			Image.Set (black, "black");
            Image.SetScale(black, 12);
            Image.SetAlpha(black, alphaStart);
            Position.SetDepth(black, -50);
			fadeAlpha = alphaStart;
		}
	}
	
	override public void Destroy() {
		swipeView.Destroy();
		scrollView.Destroy();
		for (int i = instances.Count - 1; i >= 0; i--) {
			instances[i].Destroy();
		}
		instances.Clear();
		if (black != null) {
			black.Destroy();
		}
		completionText.Destroy();
		// Stops the delayed input-enable if the room is left within 0.1 s.
		Logic.Utils.StopCoroutines (waitTween);
	}
}
