/*
 * Runs the roulette popup. The wheel slides up into view, spins with a speed that decays each
 * frame, and settles on one of six slots. It then grants that slot's reward in save data and
 * reveals the result in timed stages before loading the follow-up UI. The start angle and speed
 * are stored in save data and reused while a stored speed is present. Update must run every frame
 * and Destroy releases everything it created; as a VampListener it also shows a video ad on
 * request and reacts when the ad completes or closes.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;

public class RouletteWheel : VampListener
{
	/// <summary>
	/// Static, so a completed video is remembered across wheel instances and selects the second UI
	/// layout.
	/// </summary>
	private static bool watchedVideo = false;

	/// <summary>
	/// Every part of the popup sits at a depth offset from this value, and RouletteItem reads it
	/// for its icons.
	/// </summary>
	public float baseDepth = -60.0f;
	
	private Game game;
	private Popup popup;
	private	List<UITextPro> texts;
	private List<Logic.Instance> instances;
	private Logic.Instance wheel;
	private Logic.Instance stopper;
	private Logic.Instance todaysItem;
	private Logic.Instance shadow;
	private bool canSpin;
	private SpineInstance starAnim;
	private Coroutine starTween;
	private List<RouletteItem> items;
	/// <summary>
	/// Current vertical offset of the whole popup; Update eases it from -750 to 0 as t grows.
	/// </summary>
	private float Y;
	private float t;
	private float angleSpeed;
	/// <summary>
	/// +1 while spinning forward; set to -1 when the slow wheel backs away from a slot edge, and
	/// never reset.
	/// </summary>
	private float rotateDir;
	private bool showVideo;
	private bool loginBonus;
	private LoadingSpinner spinner;
	/// <summary>
	/// Frames spent waiting for an ad to become ready.
	/// </summary>
	private int videoWaitCount;
	
	public RouletteWheel(Game game, bool loginBonus)
	{
		this.game = game;
		this.loginBonus = loginBonus;
		Y = -750.0f;
		t = 0.0f;
		
		// Bounds are relative to Y: top at Y+560 and bottom at Y-370, since 180*2+10 is 370.
		popup = new Popup(game, -330.0f, Y + 560.0f, 330.0f, Y - (180 * 2 + 10), baseDepth + 1);
		
		instances = new List<Logic.Instance>();
		items = new List<RouletteItem>();
		texts = new List<UITextPro>();

		Logic.Instance inst;
		// The subtitle stays empty unless this is the login bonus roulette, which also adds the
		// ribbon top.
		string str = string.Empty;
		
		if (loginBonus)
		{
			str = game.textLoader.Get("roulette_ribbon_sub");
			
			inst = new Logic.Instance(0.0f, Y + 425.0f);
			Logic.Image.Set(inst, game.resourceLoader.GetSprite(ResourceLoader.ROULETTE_WHEEL_RIBBON_TOP));
			Logic.Position.SetDepth(inst, baseDepth - 2.0f);
			instances.Add(inst);
		}
		
		UITextPro txt;
		
		txt = new UITextPro(game.ui, 0.0f, Y + 362.0f, string.Empty, game.textLoader.Get("roulette_ribbon"));
		txt.SetDepth(baseDepth - 3.0f);
		txt.SetSize(UITextPro.fontSizes.Large);
		texts.Add(txt);
		
		txt = new UITextPro(game.ui, 0.0f, Y + 427.0f, string.Empty, str);
		txt.SetFont("regular");
		txt.SetDepth(baseDepth - 3.0f);
		txt.SetColor(Color.black);
		texts.Add(txt);
		
		todaysItem = null;
		
		starAnim = null;
		
		inst = new Logic.Instance(0.0f, Y - 8.0f);
		Logic.Image.Set(inst, game.resourceLoader.GetSprite(ResourceLoader.ROULETTE_WHEEL_BASE));
		Logic.Position.SetDepth(inst, baseDepth);
		instances.Add(inst);
		
		wheel = new Logic.Instance(0.0f, Y);
		Logic.Image.Set(wheel, game.resourceLoader.GetSprite(ResourceLoader.ROULETTE_WHEEL));
		Logic.Position.SetDepth(wheel, baseDepth - 1.0f);
		instances.Add(wheel);
		
		inst = new Logic.Instance(0.0f, Y + 340.0f);
		Logic.Image.Set(inst, game.resourceLoader.GetSprite(ResourceLoader.ROULETTE_WHEEL_RIBBON));
		Logic.Position.SetDepth(inst, baseDepth - 2.0f);
		instances.Add(inst);
		
		stopper = new Logic.Instance(0.0f, Y + 285.0f);
		Logic.Image.Set(stopper, game.resourceLoader.GetSprite(ResourceLoader.ROULETTE_WHEEL_STOPPER));
		Logic.Position.SetDepth(stopper, baseDepth - 2.0f);
		instances.Add(stopper);
		
		float angle;
		RouletteItem item;
		// Six slots 60 degrees apart on a radius of 156, each placed at 90 plus its angle; slot i
		// holds item id i+1, so ids 1 to 6 cover every type except None.
		for (int i = 0; i < 6; i++)
		{
			angle = i * 60.0f;
			item = new RouletteItem(this, i + 1, Logic.Position.LengthDirX(156.0f, 90.0f + angle), Y + Logic.Position.LengthDirY(156.0f, 90.0f + angle));
			Logic.Image.SetAngle(item, angle);
			item.angle = angle;
			items.Add(item);
		}
		
		float pos;
		float speed;
		
		// A stored speed below 0.1 counts as none: a random start angle from 0 to 360 and a speed
		// from 10 to 15 are chosen and saved, so a reopened wheel spins the same way.
		if (game.saveDataManager.saveData.rouletteSpeed < 0.1f)
		{
			pos = UnityEngine.Random.Range(0.0f, 360.0f);
			speed = UnityEngine.Random.Range(10.0f, 15.0f);
			
			game.saveDataManager.saveData.rouletteAngle = pos;
			game.saveDataManager.saveData.rouletteSpeed = speed;
			game.saveDataManager.Save();
			
			UnityEngine.Debug.Log("new random angle! " + pos);
		}
		else
		{
			pos = game.saveDataManager.saveData.rouletteAngle;
			speed = game.saveDataManager.saveData.rouletteSpeed;
		}
		
		rotateDir = 1.0f;
		// Turns the wheel from zero to the start angle before the first frame, carrying the items
		// along.
		Spin(pos * rotateDir);
		
		angleSpeed = speed;
		starTween = null;
		
		canSpin = false;
		// Spinning and its sound begin one second after opening.
		Logic.Utils.WaitUntilAction(1.0f, () => { canSpin = true; game.audioPlayer.Play(AudioPlayer.SE.RouletteSpin); });

		showVideo = false;
		spinner = null;
		videoWaitCount = 0;
	}
	
	public void Update()
	{
		float lastY = Y;
		// Y follows Berp from -750 to 0 as t advances by 0.05 per frame, and Move shifts every
		// part by the change so the layout stays intact.
		Y = Logic.Utils.Berp(-750.0f, 0.0f, t);
		t += 0.05f;
		
		Move(Y - lastY);
		
		if (angleSpeed > 0.0f && canSpin)
		{
			float speed = angleSpeed;
			
			// (angle+30) mod 60 is the position within a slot; between 55 and 58 the wheel is just
			// before a slot boundary, so speed drops to 75% but not below 0.3.
			if ((wheel.imageAngle + 30.0f) % 60.0f > 55.0f && (wheel.imageAngle + 30.0f) % 60.0f < 58.0f)
			{
				speed = Mathf.Max(speed * 0.75f, 0.3f);
			}
			
			Spin(speed * rotateDir);
			// Each frame removes 2.5% of the speed, e.g. 12 becomes 11.7.
			angleSpeed = Mathf.Lerp(angleSpeed, 0.0f, 0.025f);
			
			// Once the speed is below 0.3, the wheel may not stop on a boundary. Just before one
			// it reverses at 0.3, and just past one it keeps creeping forward at 0.3. Only
			// elsewhere can the speed fall below 0.1 and stop.
			if (angleSpeed < 0.3f && (wheel.imageAngle + 30.0f) % 60.0f > 55.0f)
			{
				angleSpeed = 0.3f;
				rotateDir = -1.0f;
			}
			else if (angleSpeed < 0.3f && (wheel.imageAngle + 30.0f) % 60.0f < 5.0f)
			{
				angleSpeed = 0.3f;
			}
			else if (angleSpeed < 0.1f)
			{
				angleSpeed = 0.0f;
				
				shadow = new Logic.Instance(0.0f, Y + 8.0f);
				Logic.Image.Set(shadow, game.resourceLoader.GetSprite(ResourceLoader.ROULETTE_WHEEL_SHADOW));
				Logic.Image.SetAlpha(shadow, 0.1f);
				Logic.Position.SetDepth(shadow, baseDepth - 3.0f);
				instances.Add(shadow);
				
				// Slot from the final angle: e.g. angle 100 gives (70 mod 360) / 60 = 1.17,
				// ceiling 2, id 5.
				int id = 7 - Mathf.CeilToInt(((wheel.imageAngle - 30.0f) % 360.0f) / 60.0f);

				int reward = 0;
				
				// The coin slot and any already active item both pay coins, using the configured
				// roulette coin setting.
				if (ItemIsCoinBonus(id))
				{
					id = (int)RouletteItem.Types.CoinBonus;
					reward = game.GetCoinReward(game.overallSettingsLoader.settings.coinRewardRoulette);
					game.saveDataManager.IncreaseCoins(reward);
					
					UnityEngine.Debug.Log("Coin reward: " + reward);
				}
				else
				{
					if (id == (int)RouletteItem.Types.HalfCoolDownTime)
					{
						// Each skill still cooling down has its remaining seconds halved by
						// integer division, e.g. 601 seconds left becomes 300.
						for (int i = 0; i < game.saveDataManager.saveData.skillReadyDateTimes.Count; i++)
						{
							DateTime time = game.saveDataManager.saveData.skillReadyDateTimes[i];
							int seconds = game.timeKeeper.SecondsUntil(time);
							if (seconds > 0)
							{
								int newSeconds = seconds / 2;
								game.saveDataManager.saveData.skillReadyDateTimes[i] = game.timeKeeper.Now.AddSeconds(newSeconds);
							}
						}
					}
					
					game.saveDataManager.AddRouletteItem((RouletteItem.Types)id);
				}
				
				// The result is recorded and saved before the reveal, so the reward stands even if
				// the popup is destroyed during the animations.
				game.saveDataManager.RouletteFinished();
				
				game.saveDataManager.Save();
				
				// Three nested delays follow. After 0.5 s the result icon and texts appear, 0.5 s
				// later the star animation and applause start, and 1 s after that the star loops
				// and the follow-up UI loads. starTween is replaced at each stage, so Destroy
				// stops whichever delay is pending.
				starTween = Logic.Utils.WaitUntilAction(0.5f, () =>
				{
				todaysItem = new Logic.Instance(0.0f, Y);
				Logic.Image.Set(todaysItem, RouletteItem.sprites[id]);
				Logic.Position.SetDepth(todaysItem, baseDepth - 4.0f);
				Logic.Image.SetScale(todaysItem, 0.1f);
				instances.Add(todaysItem);
				
				UITextPro txt;
				// id has already been remapped to CoinBonus for coin wins, so names[id] picks the
				// coin text keys.
				txt = new UITextPro(game.ui, 0.0f, Y + 112.0f, string.Empty, game.textLoader.Get("roulette_item_name_" + RouletteItem.names[id]));
				txt.SetFont("regular");
				txt.SetDepth(baseDepth - 4.0f);
				txt.SetSize(UITextPro.fontSizes.Large);
				texts.Add(txt);
				string desc = game.textLoader.Get("roulette_item_description_" + RouletteItem.names[id]);
				
				txt = new UITextPro(game.ui, 50.0f, Y - 144.0f, string.Empty, desc);
				txt.SetFont("regular");
				txt.SetDepth(baseDepth - 4.0f);
				txt.SetWrapping(true, 1.25f, TextAlignmentOptions.Left);
				texts.Add(txt);
				
				if (ItemIsCoinBonus(id))
				{
					// %1 in the description becomes the coin amount with group separators, e.g.
					// 12000 shows as 12,000.
					txt.SetText(desc.Replace("%1", string.Format("{0:n0}", reward)));
				}
				
				starTween = Logic.Utils.WaitUntilAction(0.5f, () =>
				{
				starAnim = new SpineInstance(0.0f, Y, 0.0f, 0.0f, "star_roulette", "star_roulette", false);
				starAnim.SetDepth(baseDepth - 4.0f);
				
				game.audioPlayer.Play(AudioPlayer.SE.Applause);
				
				starTween = Logic.Utils.WaitUntilAction(1.0f, () =>
				{
				starAnim.Play("star_roulette2", true, 0.0f);
				
				// The second layout is used once the video has been watched, or whenever this is
				// not the login bonus.
				if (watchedVideo || !loginBonus)
				{
					game.ui.Load("ui_roulette_2nd", true);
				}
				else
				{
					game.ui.Load("ui_roulette", true);
				}
				
				game.ui.ForceElementsDepth(-70.0f);
				});
				});
				});
			}
		}
		
		// The shadow exists only after the wheel stops; each frame it and the result icon close
		// 25% of the gap to full alpha and full scale.
		if (shadow != null)
		{
			Logic.Image.SetAlpha(shadow, Mathf.Lerp(shadow.imageAlpha, 1.0f, 0.25f));
			
			if (todaysItem != null)
			{
				Logic.Image.SetScale(todaysItem, Mathf.Lerp(todaysItem.imageXScale, 1.0f, 0.25f));
			}
		}
		
		if (spinner != null)
		{
			spinner.Update();
		}
		
		// Polls every frame after PlayVideo; once the ad shows, the view is tracked and polling
		// and the spinner end.
		if (showVideo)
		{
			if (game.main.vamp.Ready())
			{
				if (game.main.vamp.Show(this))
				{
					game.tapjoyAgent.TrackEvent("広告マネタイズ","動画広告","ルーレット", null, 1);
					game.tapjoyAgent.SetCohortVideoViews();
					game.tapjoyAgent.SetCohortTodaysVideoViews();
					showVideo = false;
					spinner.Destroy();
					spinner = null;
				}
			}
			else
			{
				videoWaitCount++;

				// Gives up after 900 frames without an ad, about 30 s at 30 fps, and shows an
				// error popup unless one is already open.
				if (videoWaitCount > 900)
				{
					spinner.Destroy();
					spinner = null;
					showVideo = false;

					if (game.ui.sub == null)
					{
						game.ui.CreateSubUI("error");
						game.ui.sub.Load("ui_popup", true);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Shifts every part by y for the slide-in; Spin places items from Y directly, so both stay
	/// consistent.
	/// </summary>
	private void Move(float y)
	{
		foreach (Logic.Instance inst in instances)
		{
			Logic.Position.Move(inst, 0.0f, y);
		}
		
		foreach (RouletteItem item in items)
		{
			Logic.Position.Move(item, 0.0f, y);
		}
		
		foreach (UITextPro txt in texts)
		{
			txt.Move(0.0f, y);
		}
		
		popup.Move(0.0f, y);
	}
	
	/// <summary>
	/// Turns the wheel by degrees and recomputes each item's place on the 156 radius from its
	/// accumulated angle. The stopper kicks while (angle+42) mod 60 is under 20, e.g. a remainder
	/// of 5 tilts it by -20 degrees. Otherwise it eases back toward 0 by 10% per frame.
	/// </summary>
	private void Spin(float degrees)
	{
		Logic.Image.SetAngle(wheel, wheel.imageAngle + degrees);
		
		if ((wheel.imageAngle + 42.0f) % 60.0f < 20.0f)
		{
			Logic.Image.SetAngle(stopper, ((wheel.imageAngle + 42.0f) % 60.0f) * -4.0f);
		}
		else
		{
			Logic.Image.SetAngle(stopper, Mathf.Lerp(stopper.imageAngle, 0.0f, 0.1f));
		}
		
		foreach (RouletteItem item in items)
		{
			item.angle += degrees;
			Logic.Position.Set(item, Logic.Position.LengthDirX(156.0f, 90.0f + item.angle), Y + Logic.Position.LengthDirY(156.0f, 90.0f + item.angle));
			Logic.Image.SetAngle(item, item.angle);
		}
	}
	
	/// <summary>
	/// True for the coin slot and for any item the save data already has active, so such slots pay
	/// coins and show the coin icon.
	/// </summary>
	public bool ItemIsCoinBonus(int id)
	{
		return id == (int)RouletteItem.Types.CoinBonus || game.saveDataManager.RouletteItemIsActive((RouletteItem.Types)id);
	}
	
	/// <summary>
	/// Starts loading an ad if none is ready, then lets Update poll for it with a spinner shown
	/// meanwhile.
	/// </summary>
	public void PlayVideo()
	{
		if (!game.main.vamp.Ready())
		{
			game.main.vamp.Load();
		}

		showVideo = true;
		videoWaitCount = 0;
		spinner = new LoadingSpinner(game);
	}
	
	/// <summary>
	/// After a full view the roulette is marked ready again in save data.
	/// </summary>
	public override void DidComplete()
	{
		watchedVideo = true;
		game.saveDataManager.saveData.rouletteReady = true;
		game.saveDataManager.Save();
	}
	
	/// <summary>
	/// Returns to the title; a Loading room is set as the previous room and destroyed at once.
	/// </summary>
	public override void DidClose()
	{
		game.GoToRoom(new Title(game, true));
		Loading loadingRoom = new Loading(game);
		game.previousRoom = loadingRoom;
		loadingRoom.Destroy();
	}
	
	/// <summary>
	/// Also stops a pending reveal delay, so its callbacks cannot recreate objects after teardown.
	/// </summary>
	public void Destroy()
	{
		foreach (Logic.Instance inst in instances)
		{
			inst.Destroy();
		}
		instances.Clear();
		
		foreach (RouletteItem item in items)
		{
			item.Destroy();
		}
		items.Clear();
		
		foreach (UITextPro txt in texts)
		{
			txt.Destroy();
		}
		texts.Clear();
		
		popup.Destroy();
		
		if (starAnim != null)
		{
			starAnim.Destroy();
		}
		
		if (starTween != null)
		{
			Logic.Utils.StopCoroutines(starTween);
		}
		
		if (spinner != null)
		{
			spinner.Destroy();
		}
	}
}
