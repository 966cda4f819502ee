/*
 * Holds a static catalogue of asset paths for the game's screens and loads or releases those
 * assets through Unity's Resources API. Each catalogue entry is a Resource object that caches its
 * own loaded sprite, font, material or audio clip. That cache is static, so every ResourceLoader
 * instance shares it and it persists between calls. Per-screen Load methods fill the cache before
 * a screen appears, Get methods load lazily on a miss, and matching Unload methods release sprites
 * and audio and clear the cached field so the next request reloads. Which entries a screen touches
 * depends on the Game's current area, language and saved skill levels, read fresh at each call.
 */
using UnityEngine;
using Logic;

/// <summary>
/// Instances hold only the Game they read area, language and save data from; all caching state
/// lives on the static Resource entries below.
/// </summary>
public class ResourceLoader
{
	/// <summary>
	/// Indexed by area number with a null at slot 0, so area 1 maps to the first path; LoadSprite
	/// and UnloadSprite return at once on null, so slot 0 is harmless.
	/// </summary>
	public static Resource[] KINDERGARTEN_BACKGROUND = {
		null,
		new Resource("Title/Kindergarten/bg/m_youchien_1shabby"),
		new Resource("Title/Kindergarten/bg/m_youchien_2usually"),
		new Resource("Title/Kindergarten/bg/m_youchien_3park"),
		new Resource("Title/Kindergarten/bg/m_youchien_4jungle"),
		new Resource("Title/Kindergarten/bg/m_youchien_5sweets"),
		new Resource("Title/Kindergarten/bg/m_youchien_6poison"),
		new Resource("Title/Kindergarten/bg/m_youchien_7space"),
		new Resource("Title/Kindergarten/bg/m_youchien_8gold"),
	};
	/// <summary>
	/// Same area indexing, but several areas hold null here, and for such an area LoadTitle's sky
	/// call does nothing. Example: area 3 reads entry 3, which is null, so no sky sprite loads.
	/// </summary>
	public static Resource[] KINDERGARTEN_SKY = {
		null,
		new Resource("Title/Kindergarten/sky/01"),
		null,
		null,
		null,
		new Resource("Title/Kindergarten/sky/04"),
		new Resource("Title/Kindergarten/sky/05"),
		new Resource("Title/Kindergarten/sky/06"),
		new Resource("Title/Kindergarten/sky/07"),
	};
	/// <summary>
	/// Area-indexed like the sky array; a null entry means that area gets no cloud layer from
	/// LoadTitle.
	/// </summary>
	public static Resource[] TITLE_CLOUDS = {
		null,
		new Resource("Title/Kindergarten/cloud/01"),
		null,
		null,
		null,
		new Resource("Title/Kindergarten/cloud/04"),
		new Resource("Title/Kindergarten/cloud/05"),
		null,
		new Resource("Title/Kindergarten/cloud/07"),
	};
	/// <summary>
	/// Second cloud layer with the same null slots as TITLE_CLOUDS, so both layers are present or
	/// absent for the same areas.
	/// </summary>
	public static Resource[] TITLE_CLOUDS_2 = {
		null,
		new Resource("Title/Kindergarten/cloud2/01"),
		null,
		null,
		null,
		new Resource("Title/Kindergarten/cloud2/04"),
		new Resource("Title/Kindergarten/cloud2/05"),
		null,
		new Resource("Title/Kindergarten/cloud2/07"),
	};
	/// <summary>
	/// Single title-screen sprites that LoadTitle loads regardless of area.
	/// </summary>
	public static Resource TITLE_GROUND_HOLE = new Resource("Title/ground_hole");
	public static Resource TITLE_GROUND_1 = new Resource("Title/ground");
	public static Resource TITLE_GROUND_2 = new Resource("Title/ground2");
	public static Resource TITLE_GROUND_3 = new Resource("Title/ground3");
	public static Resource TITLE_SWINGS = new Resource("Title/swings");
	public static Resource TITLE_SAND_1 = new Resource("Title/sand");
	public static Resource TITLE_SAND_2 = new Resource("Title/sand2");
	public static Resource TITLE_SAND_3 = new Resource("Title/sand3");
	public static Resource TITLE_BADGE_1 = new Resource("Title/m_badge");
	public static Resource TITLE_BADGE_2 = new Resource("Title/m_badge2");
	public static Resource TITLE_SHADOW_BOY = new Resource("Title/m_s_enji");
	public static Resource TITLE_SHADOW_TEACHER = new Resource("Title/m_s_teacher");
	/// <summary>
	/// Rows are areas, with row 0 all null, and there are three columns. Column 0 is loaded by
	/// LoadTitle, and columns 1 and 2 are loaded by LoadStage. Example: a stage in area 4 loads
	/// STAGE_BACKGROUND[4,1] and [4,2].
	/// </summary>
	public static Resource[,] STAGE_BACKGROUND = {
		{ null, null, null },
		{ new Resource("Backgrounds/g_bg_1shabby"), new Resource("Backgrounds/g_bg2_1shabby"), new Resource("Backgrounds/g_bg3_1shabby") },
		{ new Resource("Backgrounds/g_bg_2usually"), new Resource("Backgrounds/g_bg2_2usually"), new Resource("Backgrounds/g_bg3_2usually") },
		{ new Resource("Backgrounds/g_bg_3park"), new Resource("Backgrounds/g_bg2_3park"), new Resource("Backgrounds/g_bg3_3park") },
		{ new Resource("Backgrounds/g_bg_4jungle"), new Resource("Backgrounds/g_bg2_4jungle"), new Resource("Backgrounds/g_bg3_4jungle") },
		{ new Resource("Backgrounds/g_bg_5sweets"), new Resource("Backgrounds/g_bg2_5sweets"), new Resource("Backgrounds/g_bg3_5sweets") },
		{ new Resource("Backgrounds/g_bg_6poison"), new Resource("Backgrounds/g_bg2_6poison"), new Resource("Backgrounds/g_bg3_6poison") },
		{ new Resource("Backgrounds/g_bg_7space"), new Resource("Backgrounds/g_bg2_7space"), new Resource("Backgrounds/g_bg3_7space") },
		{ new Resource("Backgrounds/g_bg_8gold"), new Resource("Backgrounds/g_bg2_8gold"), new Resource("Backgrounds/g_bg3_8gold") },
	};
	/// <summary>
	/// Three layers that are not area-indexed, so index 0 holds a real entry here, unlike
	/// STAGE_BACKGROUND.
	/// </summary>
	public static Resource[] STAGE_BACKGROUND_TIME = {
		new Resource("Backgrounds/g_bg_0time"),
		new Resource("Backgrounds/g_bg2_0time"),
		new Resource("Backgrounds/g_bg3_0time")
	};
	/// <summary>
	/// Rows are areas, with row 0 all null, and each row has nine columns. Columns 0 and 1 share
	/// one path but are separate Resource objects, so loading both builds two SpriteResource
	/// instances for the same asset. LoadStage and UnloadStage walk all nine columns of the current
	/// area's row.
	/// </summary>
	public static Resource[,] BLOCK = {
		{ null, null, null, null, null, null, null, null, null },
		{
			new Resource("Block/block_1"), new Resource("Block/block_1"),
			new Resource("Block/block_2"), new Resource("Block/block_3"), new Resource("Block/block_4"),
			new Resource("Block/block_5"), new Resource("Block/block_6"), new Resource("Block/block_7"),
			new Resource("Block/block_8")
		},
		{
			new Resource("Block/block_orange_1"), new Resource("Block/block_orange_1"),
			new Resource("Block/block_orange_2"), new Resource("Block/block_orange_3"), new Resource("Block/block_orange_4"),
			new Resource("Block/block_orange_5"), new Resource("Block/block_orange_6"), new Resource("Block/block_orange_7"),
			new Resource("Block/block_orange_8")
		},
		{
			new Resource("Block/block_pink_1"), new Resource("Block/block_pink_1"),
			new Resource("Block/block_pink_2"), new Resource("Block/block_pink_3"), new Resource("Block/block_pink_4"),
			new Resource("Block/block_pink_5"), new Resource("Block/block_pink_6"), new Resource("Block/block_pink_7"),
			new Resource("Block/block_pink_8")
		},
		{
			new Resource("Block/block_purple_1"), new Resource("Block/block_purple_1"),
			new Resource("Block/block_purple_2"), new Resource("Block/block_purple_3"), new Resource("Block/block_purple_4"),
			new Resource("Block/block_purple_5"), new Resource("Block/block_purple_6"), new Resource("Block/block_purple_7"),
			new Resource("Block/block_purple_8")
		},
		{
			new Resource("Block/block_sky_1"), new Resource("Block/block_sky_1"),
			new Resource("Block/block_sky_2"), new Resource("Block/block_sky_3"), new Resource("Block/block_sky_4"),
			new Resource("Block/block_sky_5"), new Resource("Block/block_sky_6"), new Resource("Block/block_sky_7"),
			new Resource("Block/block_sky_8")
		},
		{
			new Resource("Block/block_green_1"), new Resource("Block/block_green_1"),
			new Resource("Block/block_green_2"), new Resource("Block/block_green_3"), new Resource("Block/block_green_4"),
			new Resource("Block/block_green_5"), new Resource("Block/block_green_6"), new Resource("Block/block_green_7"),
			new Resource("Block/block_green_8")
		},
		{
			new Resource("Block/block_lgreen_1"), new Resource("Block/block_lgreen_1"),
			new Resource("Block/block_lgreen_2"), new Resource("Block/block_lgreen_3"), new Resource("Block/block_lgreen_4"),
			new Resource("Block/block_lgreen_5"), new Resource("Block/block_lgreen_6"), new Resource("Block/block_lgreen_7"),
			new Resource("Block/block_lgreen_8")
		},
		{
			new Resource("Block/block_rainbow_1"), new Resource("Block/block_rainbow_1"),
			new Resource("Block/block_rainbow_2"), new Resource("Block/block_rainbow_3"), new Resource("Block/block_rainbow_4"),
			new Resource("Block/block_rainbow_5"), new Resource("Block/block_rainbow_6"), new Resource("Block/block_rainbow_7"),
			new Resource("Block/block_rainbow_8")
		},
	};

	public static Resource HANIWA_SILHOUETTE = new Resource("Haniwa/haniwa_silhouette_face");

	public static Resource REFERENCE_BUTTON_LOCKED = new Resource("Reference/z_btn_lock");
	public static Resource REFERENCE_BUTTON_OPEN = new Resource("Reference/z_btn_nomal");
	public static Resource REFERENCE_BUTTON_LOCKED_SELECTED = new Resource("Reference/z_btn_lock2");
	public static Resource REFERENCE_BUTTON_OPEN_SELECTED = new Resource("Reference/z_btn_nomal2");
	public static Resource REFERENCE_LOCK = new Resource("Reference/z_lock");
	public static Resource REFERENCE_LOCK_SELECTED = new Resource("Reference/z_lock2");
	public static Resource HANIWA_INFO_STAR_ON = new Resource("Reference/z_star");
	public static Resource HANIWA_INFO_STAR_OFF = new Resource("Reference/z_star2");
	public static Resource HANIWA_INFO_NAME_BALLOON = new Resource("Reference/z_base_name");
	public static Resource HANIWA_INFO_HINT_SOON = new Resource("Reference/z_hint");
	public static Resource HANIWA_INFO_HINT_LOCKED = new Resource("Reference/z_hint2");
	public static Resource HANIWA_INFO_STARS_BALLOON = new Resource("Reference/z_base_rare");
	public static Resource HANIWA_INFO_UNDERLINE = new Resource("Reference/z_underline");
	public static Resource HANIWA_INFO_BUTTON = new Resource("Reference/z_btn_kwsk");
	public static Resource HANIWA_INFO_BUTTON_PRESSED = new Resource("Reference/z_btn_kwsk2");

	/// <summary>
	/// Area-indexed with null at slot 0. The records screen loads every area up to the current one,
	/// and the carpenter screen loads only the current area, so both screens share these cached
	/// entries.
	/// </summary>
	public static Resource[] KINDERGARTEN_PHOTO = {
		null,
		new Resource("Kindergarten/k_photo_1shabby"),
		new Resource("Kindergarten/k_photo_2usually"),
		new Resource("Kindergarten/k_photo_3park"),
		new Resource("Kindergarten/k_photo_4jungle"),
		new Resource("Kindergarten/k_photo_5sweets"),
		new Resource("Kindergarten/k_photo_6poison"),
		new Resource("Kindergarten/k_photo_7space"),
		new Resource("Kindergarten/k_photo_8gold"),
	};
	public static Resource KINDERGARTEN_PHOTO_BASE = new Resource("Records/k_base_photo");

	/// <summary>
	/// Indexed from 0, unlike the area arrays. No Load method in this class touches these entries,
	/// so they are loaded only through GetSprite or LoadSprite calls made elsewhere.
	/// </summary>
	public static Resource[] COIN = {
		new Resource("Coin/coin_1"),
		new Resource("Coin/coin_2"),
		new Resource("Coin/coin_3"),
		new Resource("Coin/coin_4"),
		new Resource("Coin/coin_5"),
		new Resource("Coin/coin_6"),
		new Resource("Coin/coin_7"),
		new Resource("Coin/coin_8"),
	};

	/// <summary>
	/// Indexed from 0. The last two entries share a path but are distinct Resource objects, each
	/// with its own cache.
	/// </summary>
	public static Resource[] LOGO = {
		new Resource("Logo/logo"),
		new Resource("Logo/logo_e"),
		new Resource("Logo/logo_k"),
		new Resource("Logo/logo_c"),
		new Resource("Logo/logo_c")
	};

	// その他画面
	public static Resource CARPENTER_BACKGROUND = new Resource("Shopping/Carpenter/d2_bg");
	public static Resource CARPENTER_TASK = new Resource("Shopping/Carpenter/d2_jouken");
	public static Resource CARPENTER_TASK_DONE = new Resource("Shopping/Carpenter/d2_jouken2");
	public static Resource CARPENTER_TASK_COVER = new Resource("Shopping/Carpenter/d2_cover");
	public static Resource CARPENTER_TASK_DONE_COVER = new Resource("Shopping/Carpenter/d2_cover2");
	public static Resource CARPENTER_PHOTO_S = new Resource("Shopping/Carpenter/d2_base_sphoto");
	public static Resource CARPENTER_PHOTO_M = new Resource("Shopping/Carpenter/d2_base_photo");
	public static Resource CARPENTER_KIRAKIRA = new Resource("Shopping/Carpenter/d2_kirakria");
	public static Resource CARPENTER_LINE = new Resource("Shopping/Carpenter/d2_line");
	public static Resource CARPENTER_HANIWA_NO_MORE = new Resource("Shopping/Carpenter/d2_hnw");
	public static Resource CARPENTER_PHOTO_NO_MORE = new Resource("Shopping/Carpenter/d2_bphoto");

	public static Resource SHOP_BACKGROUND = new Resource("Shopping/Shop/t_bg");

	public static Resource DOJO_BACKGROUND = new Resource("Shopping/Dojo/d_bg");
	public static Resource DOJO_LEVEL_BASE = new Resource("Shopping/Dojo/d_base_lv");

	public static Resource RECORDS_BACKGROUND_1 = new Resource("Records/k_bg_up");
	public static Resource RECORDS_BACKGROUND_2 = new Resource("Records/k_bg_middle");
	public static Resource RECORDS_BACKGROUND_3 = new Resource("Records/k_bg_under");
	public static Resource RECORDS_BALLOON = new Resource("Records/k_hukidashi");

	public static Resource REFERENCE_BACKGROUND_1 = new Resource("Reference/z_bg_up");
	public static Resource REFERENCE_BACKGROUND_2 = new Resource("Reference/z_bg_w");
	public static Resource REFERENCE_BACKGROUND_3 = new Resource("Reference/z_bg_middle");
	public static Resource REFERENCE_BACKGROUND_4 = new Resource("Reference/z_bg_under");

	// ポップアップ
	public static Resource POPUP_CORNER_TOP = new Resource("Popup/p_base_up");
	public static Resource POPUP_CORNER_BOTTOM = new Resource("Popup/p_base_under");
	public static Resource POPUP_SIDE_TOP = new Resource("Popup/p_base_up2");
	public static Resource POPUP_SIDE_BOTTOM = new Resource("Popup/p_base_under2");
	public static Resource POPUP_SIDE_MIDDLE = new Resource("Popup/p_base_middle");
	public static Resource POPUP_CENTER = new Resource("Popup/p_base_middle2");
	public static Resource POPUP_CLIP = new Resource("Popup/p_kanagu");
	public static Resource POPUP_HANIWA_BALLOON = new Resource("Shopping/po_hukidashi_hnw");
	public static Resource POPUP_HANIWA_COIN_UP = new Resource("Shopping/po_coinup");
	public static Resource POPUP_SKILL_BALLOON = new Resource("Shopping/po_hukidashi_skill");
	public static Resource POPUP_SKILL_LINE = new Resource("Shopping/po_bar_skill");
	public static Resource POPUP_LEVELUP = new Resource("Shopping/ka_lvup");
	public static Resource POPUP_ITEM_HEADER = new Resource("Shopping/ka_midashi");

	// スキル
	public static Resource[] SKILL = {
		new Resource("Skills/g_btn_skill_p"),
		new Resource("Skills/g_btn_skill_t"),
		new Resource("Skills/g_btn_skill_m"),
		new Resource("Skills/g_btn_skill_f")
	};
	/// <summary>
	/// Parallel to SKILL: entry i is the off-state image for SKILL[i]. LoadStage and UnloadStage
	/// handle both arrays for each of the four indexes.
	/// </summary>
	public static Resource[] SKILL_OFF = {
		new Resource("Skills/g_btn_skill_p2"),
		new Resource("Skills/g_btn_skill_t2"),
		new Resource("Skills/g_btn_skill_m2"),
		new Resource("Skills/g_btn_skill_f2")
	};
	public static Resource SKILL_ON = new Resource("Skills/g_skill_orange");
	public static Resource SKILL_LOCKED = new Resource("Skills/g_btn_skill_s");

	// 重ね煎餅演出
	public static Resource COINSTACK_BUTTON = new Resource("Title/movie_hukidashi");
	public static Resource COINSTACK_BUTTON_FLASHING = new Resource("Title/movie_hukidashi_2");
	public static Resource COINSTACK_BUTTON_PRESSING = new Resource("Title/movie_hukidashi2");
	public static Resource COINSTACK_BUBBLE = new Resource("Title/mo_hukidashi");
	public static Resource COINSTACK_KIRAKIRA_1 = new Resource("Title/mo_kira");
	public static Resource COINSTACK_KIRAKIRA_2 = new Resource("Title/mo_kira2");

	// おせんべいルーレット
	public static Resource ROULETTE_WHEEL_BASE = new Resource("Roulette/r_base");
	public static Resource ROULETTE_WHEEL = new Resource("Roulette/r_base_color");
	public static Resource ROULETTE_WHEEL_STOPPER = new Resource("Roulette/r_stopper");
	public static Resource ROULETTE_WHEEL_SHADOW = new Resource("Roulette/r_s");
	public static Resource ROULETTE_WHEEL_RIBBON = new Resource("Roulette/r_ribon");
	public static Resource ROULETTE_WHEEL_RIBBON_TOP = new Resource("Roulette/r_login");

	// チュートリアル
	public static Resource TUTORIAL_BACKGROUND = new Resource("Tutorial/tu_base");
	public static Resource TUTORIAL_TRIANGLE = new Resource("Tutorial/tu_triangle");
	public static Resource TUTORIAL_ARROW = new Resource("Tutorial/tu_yajirushi");

	// ハニワ紹介（はにわカットイン）
	public static Resource HANIWA_CUTIN_BALLOON = new Resource("Share/c_hukidashi");
	public static Resource HANIWA_CUTIN_FRAME_1 = new Resource("Share/c_waku");
	public static Resource HANIWA_CUTIN_FRAME_2 = new Resource("Share/c_waku2");
	public static Resource HANIWA_CUTIN_FRAME_COVER = new Resource("Share/c_w");

	// プッシュ通知アイコン
	public static Resource UI_PUSH_IMAGE = new Resource("UI/pu_img");
	public static Resource UI_REVIEW_REQUEST = new Resource("UI/r_base_title");

	// 使用中スキル
	public static Resource UI_SKILL_IN_USE = new Resource("Skills/btn_skill_base");
	/// <summary>
	/// Four icons. LoadStage and UnloadStage index this array and the three below with the same
	/// loop counter, running from 0 to 3.
	/// </summary>
	public static Resource[] UI_SKILL_EXTRA_STRENGTH = {
		new Resource("Skills/icon_lvup"), new Resource("Skills/icon_lvup2"), new Resource("Skills/icon_lvup3"), new Resource("Skills/icon_lvup4")
	};
	public static Resource[] UI_SKILL_TIME_FREEZE = {
		new Resource("Skills/icon_timestop"), new Resource("Skills/icon_timestop2"), new Resource("Skills/icon_timestop3"), new Resource("Skills/icon_timestop4")
	};
	public static Resource[] UI_SKILL_TELEKINESIS = {
		new Resource("Skills/icon_magnet"), new Resource("Skills/icon_magnet2"), new Resource("Skills/icon_magnet3"), new Resource("Skills/icon_magnet4")
	};
	public static Resource[] UI_SKILL_FEVER = {
		new Resource("Skills/icon_fever"), new Resource("Skills/icon_fever2"), new Resource("Skills/icon_fever3"), new Resource("Skills/icon_fever4")
	};

	public static Resource LOADING_SPINNER = new Resource("load");
	public static Resource MAIN_IMAGE = new Resource("main");

	/// <summary>
	/// Indexed by (int)game.language, with entries in folder order ja, en, ko, t_ch, s_ch. A
	/// language value of 5 or more would make LoadFonts throw IndexOutOfRangeException. Some
	/// languages use the same file in more than one weight array, and each use has its own Resource
	/// object and cache.
	/// </summary>
	public static Resource[] FONT_THICK = {
		new Resource("Fonts/ja/FOT-RODINHAPPYPRO-UB SDF"),
		new Resource("Fonts/en/FOT-RODINHAPPYPRO-B SDF"),
		new Resource("Fonts/ko/FOTK-YDHEADROUNDB SDF"),
		new Resource("Fonts/t_ch/FOTC-ARYUANB5EXTRABOLD SDF"),
		new Resource("Fonts/s_ch/FOTC-ARCUHEIGBBOLD SDF"),
	};
	public static Resource[] FONT_REGULAR = {
		new Resource("Fonts/ja/FOT-RODINHAPPYPRO-EB SDF"),
		new Resource("Fonts/en/FOT-RODINHAPPYPRO-B SDF"),
		new Resource("Fonts/ko/FOTK-YDHEADROUNDM SDF"),
		new Resource("Fonts/t_ch/FOTC-ARYUANB5EXTRABOLD SDF"),
		new Resource("Fonts/s_ch/FOTC-ARCUHEIGBBOLD SDF"),
	};
	public static Resource[] FONT_THIN = {
		new Resource("Fonts/ja/FOT-RODINHAPPYPRO-B SDF"),
		new Resource("Fonts/en/FOT-RODINHAPPYPRO-M SDF"),
		new Resource("Fonts/ko/FOTK-YDHEADROUNDM SDF"),
		new Resource("Fonts/t_ch/FOTC-ARYUANB5EXTRABOLD SDF"),
		new Resource("Fonts/s_ch/FOTC-ARCUHEIGBBOLD SDF"),
	};
	/// <summary>
	/// Outline materials indexed by language in the same order as the font arrays, so a language's
	/// fonts and materials share one index.
	/// </summary>
	public static Resource[] MATERIAL_OUTLINE_S = {
		new Resource("Fonts/ja/Materials/FontOutlineS"),
		new Resource("Fonts/en/Materials/FontOutlineS"),
		new Resource("Fonts/ko/Materials/FontOutlineS"),
		new Resource("Fonts/t_ch/Materials/FontOutlineS"),
		new Resource("Fonts/s_ch/Materials/FontOutlineS"),
	};
	public static Resource[] MATERIAL_OUTLINE_M = {
		new Resource("Fonts/ja/Materials/FontOutlineM"),
		new Resource("Fonts/en/Materials/FontOutlineM"),
		new Resource("Fonts/ko/Materials/FontOutlineM"),
		new Resource("Fonts/t_ch/Materials/FontOutlineM"),
		new Resource("Fonts/s_ch/Materials/FontOutlineM"),
	};
	public static Resource[] MATERIAL_OUTLINE_L = {
		new Resource("Fonts/ja/Materials/FontOutlineL"),
		new Resource("Fonts/en/Materials/FontOutlineL"),
		new Resource("Fonts/ko/Materials/FontOutlineL"),
		new Resource("Fonts/t_ch/Materials/FontOutlineL"),
		new Resource("Fonts/s_ch/Materials/FontOutlineL"),
	};

	/// <summary>
	/// Music clips are handled by LoadAudio and UnloadAudio. The fever clip loads only when
	/// skillLevels[3] is above zero.
	/// </summary>
	public static Resource MUSIC_TITLE = new Resource("Audio/BGM/24_bpm120");
	public static Resource MUSIC_INGAME = new Resource("Audio/BGM/25_bpm130");
	public static Resource MUSIC_FEVER = new Resource("Audio/BGM/19_bpm156");

	/// <summary>
	/// Read at each screen load for the current area, language and save data; the loader never
	/// copies those values, so changes made on Game show up at the next call.
	/// </summary>
	private Game game;

	/// <summary>
	/// Stores only the Game reference; nothing is loaded until a Load or Get method runs.
	/// </summary>
	public ResourceLoader(Game game)
	{
		this.game = game;
	}

	/// <summary>
	/// Builds the sprite holder at most once per Resource. A null entry, or one already holding a
	/// sprite, returns early, so repeated calls cost nothing and never replace an existing
	/// SpriteResource.
	/// </summary>
	public void LoadSprite(Resource res)
	{
		if ((res == null) || (res.sprite != null))
		{
			return;
		}
		res.sprite = new SpriteResource(res.path);
	}
	/// <summary>
	/// Releases the asset through Resources.UnloadAsset and clears the field, so a later GetSprite
	/// or LoadSprite builds a new SpriteResource. Null and never-loaded entries are skipped, which
	/// lets the Unload methods pass resources that may not have been loaded.
	/// </summary>
	public void UnloadSprite(Resource res)
	{
		if ((res == null) || (res.sprite == null))
		{
			return;
		}
		Resources.UnloadAsset(res.sprite.GetAsset());
		res.sprite = null;
	}
	/// <summary>
	/// Lazy accessor: on a cache miss it calls LoadSprite, so callers can use resources that no
	/// Load method preloaded. Null input returns null instead of throwing, which lets the null
	/// slots of the area arrays pass through.
	/// </summary>
	public SpriteResource GetSprite(Resource res)
	{
		if (res == null)
		{
			return null;
		}
		else if (res.sprite == null)
		{
			LoadSprite(res);
		}
		return res.sprite;
	}

	/// <summary>
	/// Resources.Load returns null when no asset of that type exists at the path. A missing font
	/// therefore leaves the field null, and every later LoadFont or GetFont tries again.
	/// </summary>
	public void LoadFont(Resource res)
	{
		if ((res == null) || (res.font != null))
		{
			return;
		}
		res.font = Resources.Load<TMPro.TMP_FontAsset>(res.path);
	}
	/// <summary>
	/// Same lazy pattern as GetSprite. Nothing in this class unloads fonts, so a loaded font stays
	/// referenced by its Resource.
	/// </summary>
	public TMPro.TMP_FontAsset GetFont(Resource res)
	{
		if (res == null)
		{
			return null;
		}
		else if (res.font == null)
		{
			LoadFont(res);
		}
		return res.font;
	}

	/// <summary>
	/// Loads a Material by path. As with fonts, nothing here unloads it, and a missing asset leaves
	/// the field null, so the load is retried on each request.
	/// </summary>
	public void LoadMaterial(Resource res)
	{
		if ((res == null) || (res.material != null))
		{
			return;
		}
		res.material = Resources.Load<Material>(res.path);
	}
	/// <summary>
	/// Lazy accessor matching GetFont: null in gives null out, and a miss triggers LoadMaterial.
	/// </summary>
	public Material GetMaterial(Resource res)
	{
		if (res == null)
		{
			return null;
		}
		else if (res.material == null)
		{
			LoadMaterial(res);
		}
		return res.material;
	}

	/// <summary>
	/// Loads an AudioClip once per Resource; the early return keeps a clip that is already cached.
	/// </summary>
	public void LoadAudio(Resource res)
	{
		if ((res == null) || (res.audio != null))
		{
			return;
		}
		res.audio = Resources.Load<AudioClip>(res.path);
	}
	/// <summary>
	/// Unloads the clip and clears the field. The null check lets UnloadStage release the fever
	/// clip whether or not LoadStage loaded it.
	/// </summary>
	public void UnloadAudio(Resource res)
	{
		if ((res == null) || (res.audio == null))
		{
			return;
		}
		Resources.UnloadAsset(res.audio);
		res.audio = null;
	}
	/// <summary>
	/// Lazy accessor for clips: a miss calls LoadAudio, and null input returns null.
	/// </summary>
	public AudioClip GetAudio(Resource res)
	{
		if (res == null)
		{
			return null;
		}
		else if (res.audio == null)
		{
			LoadAudio(res);
		}
		return res.audio;
	}

	// 典型的なリソースをメモリにロードする
	public void LoadFonts()
	{
		// One language index drives all six lookups, so fonts and outline materials always come
		// from the same language folder. Calling again after game.language changes loads the new
		// language's set, and the earlier set stays cached because fonts and materials are never
		// unloaded here.
		int index = (int)game.language;
		LoadFont(FONT_THICK[index]);
		LoadFont(FONT_THIN[index]);
		LoadFont(FONT_REGULAR[index]);
		LoadMaterial(MATERIAL_OUTLINE_S[index]);
		LoadMaterial(MATERIAL_OUTLINE_M[index]);
		LoadMaterial(MATERIAL_OUTLINE_L[index]);
	}
	/// <summary>
	/// Preloads only the popup frame pieces. The balloon, coin, skill-line, level-up and header
	/// popup sprites are not included and load on first GetSprite.
	/// </summary>
	public void LoadPopup()
	{
		LoadSprite(POPUP_CORNER_TOP);
		LoadSprite(POPUP_CORNER_BOTTOM);
		LoadSprite(POPUP_SIDE_TOP);
		LoadSprite(POPUP_SIDE_MIDDLE);
		LoadSprite(POPUP_SIDE_BOTTOM);
		LoadSprite(POPUP_CENTER);
		LoadSprite(POPUP_CLIP);
	}
	/// <summary>
	/// Reads game.CurrentArea for each area-indexed entry, so the area must be set before this
	/// call. Entries that are null for the area, such as sky or clouds in some areas, are skipped.
	/// </summary>
	public void LoadTitle()
	{
		LoadAudio(MUSIC_TITLE);
		LoadSprite(KINDERGARTEN_BACKGROUND[game.CurrentArea]);
		LoadSprite(KINDERGARTEN_SKY[game.CurrentArea]);
		LoadSprite(TITLE_CLOUDS[game.CurrentArea]);
		LoadSprite(TITLE_CLOUDS_2[game.CurrentArea]);
		LoadSprite(TITLE_GROUND_1);
		LoadSprite(TITLE_GROUND_2);
		LoadSprite(TITLE_GROUND_3);
		LoadSprite(TITLE_SAND_1);
		LoadSprite(TITLE_SAND_2);
		LoadSprite(TITLE_SAND_3);
		LoadSprite(TITLE_SWINGS);
		LoadSprite(TITLE_SHADOW_BOY);
		LoadSprite(TITLE_SHADOW_TEACHER);
		LoadSprite(TITLE_GROUND_HOLE);
		LoadSprite(STAGE_BACKGROUND[game.CurrentArea, 0]);
	}
	/// <summary>
	/// Looks up the area-indexed entries with the current game.CurrentArea, so it must run before
	/// the area changes. Otherwise it targets the new area's slots, and the sprites loaded for the
	/// old area stay cached.
	/// </summary>
	public void UnloadTitle()
	{
		UnloadAudio(MUSIC_TITLE);
		UnloadSprite(KINDERGARTEN_BACKGROUND[game.CurrentArea]);
		UnloadSprite(KINDERGARTEN_SKY[game.CurrentArea]);
		UnloadSprite(TITLE_CLOUDS[game.CurrentArea]);
		UnloadSprite(TITLE_CLOUDS_2[game.CurrentArea]);
		UnloadSprite(TITLE_GROUND_1);
		UnloadSprite(TITLE_GROUND_2);
		UnloadSprite(TITLE_GROUND_3);
		UnloadSprite(TITLE_SAND_1);
		UnloadSprite(TITLE_SAND_2);
		UnloadSprite(TITLE_SAND_3);
		UnloadSprite(TITLE_SWINGS);
		UnloadSprite(TITLE_SHADOW_BOY);
		UnloadSprite(TITLE_SHADOW_TEACHER);
	}
	/// <summary>
	/// Loads the in-game track, two stage layers and all nine block sprites for game.CurrentArea,
	/// then the skill UI. Skill handling reads saveData.skillLevels at indexes 0 to 3, so that
	/// array needs at least four entries. Example: levels {2, 0, 0, 1} load the fever music and,
	/// from each of the four icon arrays, entries 0 and 3.
	/// </summary>
	public void LoadStage()
	{
		LoadAudio(MUSIC_INGAME);
		if (game.saveDataManager.saveData.skillLevels[3] > 0)
		{
			LoadAudio(MUSIC_FEVER);
		}
		LoadSprite(STAGE_BACKGROUND[game.CurrentArea, 1]);
		LoadSprite(STAGE_BACKGROUND[game.CurrentArea, 2]);
		for (int i = 0; i < 9; i++)
		{
			LoadSprite(BLOCK[game.CurrentArea, i]);
		}
		LoadSprite(HANIWA_SILHOUETTE);
		for (int i = 0; i < 4; i++)
		{
			if (game.saveDataManager.saveData.skillLevels[i] > 0)
			{
				LoadSprite(UI_SKILL_EXTRA_STRENGTH[i]);
				LoadSprite(UI_SKILL_TIME_FREEZE[i]);
				LoadSprite(UI_SKILL_TELEKINESIS[i]);
				LoadSprite(UI_SKILL_FEVER[i]);
			}
			// ステージ中に購入して解放する（ネット壊して購入したような万一の場合）ことも念頭に、起動時にロードしておく
			LoadSprite(SKILL[i]);
			LoadSprite(SKILL_OFF[i]);
		}
		LoadSprite(SKILL_ON);
		LoadSprite(SKILL_LOCKED);
	}
	/// <summary>
	/// Unloads every skill icon and both music tracks without checking skill levels. Unloading
	/// skips anything not loaded, so this releases whatever LoadStage loaded, as long as
	/// CurrentArea has not changed in between.
	/// </summary>
	public void UnloadStage()
	{
		UnloadAudio(MUSIC_INGAME);
		UnloadAudio(MUSIC_FEVER);
		UnloadSprite(STAGE_BACKGROUND[game.CurrentArea, 1]);
		UnloadSprite(STAGE_BACKGROUND[game.CurrentArea, 2]);
		for (int i = 0; i < 9; i++)
		{
			UnloadSprite(BLOCK[game.CurrentArea, i]);
		}
		UnloadSprite(HANIWA_SILHOUETTE);
		for (int i = 0; i < 4; i++)
		{
			UnloadSprite(UI_SKILL_EXTRA_STRENGTH[i]);
			UnloadSprite(UI_SKILL_TIME_FREEZE[i]);
			UnloadSprite(UI_SKILL_TELEKINESIS[i]);
			UnloadSprite(UI_SKILL_FEVER[i]);
			UnloadSprite(SKILL[i]);
			UnloadSprite(SKILL_OFF[i]);
		}
		UnloadSprite(SKILL_ON);
		UnloadSprite(SKILL_LOCKED);
	}

	/// <summary>
	/// Preloads the dojo and shop sprites. UnloadDojoEtc releases these together with the carpenter
	/// set, so one unload covers both screens.
	/// </summary>
	public void LoadDojo()
	{
		// 道場、カスタムショップ共通
		LoadSprite(DOJO_BACKGROUND);
		LoadSprite(DOJO_LEVEL_BASE);
		LoadSprite(SHOP_BACKGROUND);
	}
	/// <summary>
	/// Loads the carpenter screen's frame, line, photo bases, task cards and sparkle, plus the
	/// current area's photo. The two no-more sprites are not preloaded here and come from GetSprite
	/// when needed.
	/// </summary>
	public void LoadCarpenter()
	{
		LoadSprite(CARPENTER_BACKGROUND);
		LoadSprite(CARPENTER_LINE);
		LoadSprite(CARPENTER_PHOTO_M);
		LoadSprite(CARPENTER_PHOTO_S);
		LoadSprite(CARPENTER_TASK);
		LoadSprite(CARPENTER_TASK_COVER);
		LoadSprite(CARPENTER_TASK_DONE);
		LoadSprite(CARPENTER_TASK_DONE_COVER);
		LoadSprite(CARPENTER_KIRAKIRA);
		// Mathf.Min caps the area index at Game.MAX_AREAS, so an area past that reuses the photo
		// at index Game.MAX_AREAS. The identical call on the next line finds the sprite already
		// set and returns without work.
		LoadSprite(KINDERGARTEN_PHOTO[Mathf.Min(game.CurrentArea, Game.MAX_AREAS)]);
		LoadSprite(KINDERGARTEN_PHOTO[Mathf.Min(game.CurrentArea, Game.MAX_AREAS)]);
	}
	/// <summary>
	/// Releases the dojo/shop set and the carpenter set in one pass. This includes the two no-more
	/// sprites, which no Load method here preloads; unloading a resource that was never loaded does
	/// nothing.
	/// </summary>
	public void UnloadDojoEtc()
	{
		// 道場、カスタムショップ共通
		UnloadSprite(DOJO_BACKGROUND);
		UnloadSprite(DOJO_LEVEL_BASE);
		UnloadSprite(SHOP_BACKGROUND);
		UnloadSprite(CARPENTER_BACKGROUND);
		UnloadSprite(CARPENTER_LINE);
		UnloadSprite(CARPENTER_PHOTO_M);
		UnloadSprite(CARPENTER_PHOTO_S);
		UnloadSprite(CARPENTER_TASK);
		UnloadSprite(CARPENTER_TASK_COVER);
		UnloadSprite(CARPENTER_TASK_DONE);
		UnloadSprite(CARPENTER_TASK_DONE_COVER);
		UnloadSprite(CARPENTER_KIRAKIRA);
		// Uses the same capped index as LoadCarpenter. Photo entries are shared with the records
		// screen, so this also clears a photo that LoadRecords loaded, and a later GetSprite
		// reloads it.
		UnloadSprite(KINDERGARTEN_PHOTO[Mathf.Min(game.CurrentArea, Game.MAX_AREAS)]);
		UnloadSprite(CARPENTER_PHOTO_NO_MORE);
		UnloadSprite(CARPENTER_HANIWA_NO_MORE);
	}
	/// <summary>
	/// Preloads the reference screen's background strips, button states and info-panel pieces. The
	/// two star sprites are not in this list and load on demand.
	/// </summary>
	public void LoadReference()
	{
		LoadSprite(REFERENCE_BACKGROUND_1);
		LoadSprite(REFERENCE_BACKGROUND_2);
		LoadSprite(REFERENCE_BACKGROUND_3);
		LoadSprite(REFERENCE_BACKGROUND_4);
		LoadSprite(REFERENCE_BUTTON_LOCKED);
		LoadSprite(REFERENCE_BUTTON_LOCKED_SELECTED);
		LoadSprite(REFERENCE_BUTTON_OPEN);
		LoadSprite(REFERENCE_BUTTON_OPEN_SELECTED);
		LoadSprite(REFERENCE_LOCK);
		LoadSprite(REFERENCE_LOCK_SELECTED);
		LoadSprite(HANIWA_INFO_BUTTON);
		LoadSprite(HANIWA_INFO_BUTTON_PRESSED);
		LoadSprite(HANIWA_INFO_HINT_LOCKED);
		LoadSprite(HANIWA_INFO_HINT_SOON);
		LoadSprite(HANIWA_INFO_NAME_BALLOON);
		LoadSprite(HANIWA_INFO_STARS_BALLOON);
		LoadSprite(HANIWA_INFO_UNDERLINE);
	}
	/// <summary>
	/// Releases exactly the list LoadReference loads, so sprites fetched later through GetSprite,
	/// such as the stars, stay cached after this runs.
	/// </summary>
	public void UnloadReference()
	{
		UnloadSprite(REFERENCE_BACKGROUND_1);
		UnloadSprite(REFERENCE_BACKGROUND_2);
		UnloadSprite(REFERENCE_BACKGROUND_3);
		UnloadSprite(REFERENCE_BACKGROUND_4);
		UnloadSprite(REFERENCE_BUTTON_LOCKED);
		UnloadSprite(REFERENCE_BUTTON_LOCKED_SELECTED);
		UnloadSprite(REFERENCE_BUTTON_OPEN);
		UnloadSprite(REFERENCE_BUTTON_OPEN_SELECTED);
		UnloadSprite(REFERENCE_LOCK);
		UnloadSprite(REFERENCE_LOCK_SELECTED);
		UnloadSprite(HANIWA_INFO_BUTTON);
		UnloadSprite(HANIWA_INFO_BUTTON_PRESSED);
		UnloadSprite(HANIWA_INFO_HINT_LOCKED);
		UnloadSprite(HANIWA_INFO_HINT_SOON);
		UnloadSprite(HANIWA_INFO_NAME_BALLOON);
		UnloadSprite(HANIWA_INFO_STARS_BALLOON);
		UnloadSprite(HANIWA_INFO_UNDERLINE);
	}
	/// <summary>
	/// Loads the photo of each area from 1 up to the current area, skipping the null slot 0.
	/// Example: CurrentArea 3 loads photos 1, 2 and 3. CurrentArea must not exceed 8, the last
	/// index of the photo array.
	/// </summary>
	public void LoadRecords()
	{
		LoadSprite(RECORDS_BACKGROUND_1);
		LoadSprite(RECORDS_BACKGROUND_2);
		LoadSprite(RECORDS_BACKGROUND_3);
		LoadSprite(RECORDS_BALLOON);
		for (int i = 1; i <= game.CurrentArea; i++)
		{
			LoadSprite(KINDERGARTEN_PHOTO[i]);
		}
		LoadSprite(KINDERGARTEN_PHOTO_BASE);
	}
	/// <summary>
	/// Walks every area up to Game.MAX_AREAS rather than only up to the current area. This releases
	/// photos loaded under an earlier CurrentArea or by LoadCarpenter, and slots never loaded are
	/// skipped.
	/// </summary>
	public void UnloadRecords()
	{
		UnloadSprite(RECORDS_BACKGROUND_1);
		UnloadSprite(RECORDS_BACKGROUND_2);
		UnloadSprite(RECORDS_BACKGROUND_3);
		UnloadSprite(RECORDS_BALLOON);
		for (int i = 1; i <= Game.MAX_AREAS; i++)
		{
			UnloadSprite(KINDERGARTEN_PHOTO[i]);
		}
		UnloadSprite(KINDERGARTEN_PHOTO_BASE);
	}
	/// <summary>
	/// Releases the six roulette sprites. No Load method in this class preloads them, so they can
	/// only have been loaded through GetSprite or LoadSprite, and any never requested are skipped.
	/// </summary>
	public void UnloadRoulette()
	{
		UnloadSprite(ROULETTE_WHEEL);
		UnloadSprite(ROULETTE_WHEEL_BASE);
		UnloadSprite(ROULETTE_WHEEL_RIBBON);
		UnloadSprite(ROULETTE_WHEEL_RIBBON_TOP);
		UnloadSprite(ROULETTE_WHEEL_SHADOW);
		UnloadSprite(ROULETTE_WHEEL_STOPPER);
	}
}
