// The engine's part of the game: there are no scene files, so this builds each level's objects
// (cameras, colliders, text meshes, prefabs as inactive templates, inspector values) when
// Application.LoadLevel asks for it, and gives a player's hands (swipe, tap, throw) to the start
// program and the tests.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Levels
{
	public const float Frame = 1f / 60f;

	// The field: the shelf (or target, or the cannons' line) stands at z ShelfZ = 0, where the
	// game's own code puts its flying bonus cans; the player throws from Launcher, 11.1 before it
	// (the distance at which the swipe's sideways turn of 0.09 per unit aims straight at the
	// can above the finger's mirror point), and the camera looks on from behind.
	public const float ShelfZ = 0f;
	public static readonly Vector3 Launcher = new Vector3(0f, 0f, ShelfZ - 11.1f);
	static readonly Vector3 CameraPos = Launcher + new Vector3(0f, 1.5f, -4f);
	static readonly Vector3 DisplayBallPos = Launcher + new Vector3(-2.3f, 0.26f, -1.1f);
	const float BallRadius = 0.2f;

	public static int Frames;
	public static Action OnFrame;

	static GameObject prefabs;
	static bool building;
	static readonly List<GameObject> pending = new List<GameObject>();

	public static void Register()
	{
		Runtime.LevelLoader = Load;
	}

	public static readonly string[] Names = { "boot", "menu", "practice", "classic", "ninja", "minigame" };

	// Builds the level's objects inactive, with every field set, then wakes them all at once (Awake,
	// OnEnable; Start on the next frame), as a scene load does. Templates for Instantiate stay
	// under the inactive "Prefabs" object, which goes with the level.
	public static void Load(int level)
	{
		Console.WriteLine("[level] " + level + " " + (level >= 0 && level < Names.Length ? Names[level] : "unknown"));
		pending.Clear();
		building = true;
		try
		{
			prefabs = Obj("Prefabs", null, Vector3.zero);
			switch (level)
			{
				case 0: Boot(); break;
				case 1: Menu(); break;
				case 2: Practice(); break;
				case 3: Classic(); break;
				case 4: Ninja(); break;
				case 5: MiniGame(); break;
			}
		}
		finally { building = false; }
		List<GameObject> wake = new List<GameObject>(pending);
		pending.Clear();
		foreach (GameObject go in wake)
			if (go != prefabs) go.SetActive(true);
	}

	// ---------------------------------------------------------------- helpers to build

	public static GameObject Obj(string name, GameObject parent, Vector3 pos, params Type[] comps)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		else if (building) { go.SetActive(false); pending.Add(go); }
		go.transform.position = pos;
		foreach (Type t in comps) go.AddComponent(t);
		return go;
	}

	// A template for Instantiate: kept under the inactive holder, so it never runs itself, while
	// its copies come out active.
	public static GameObject Prefab(string name, Vector3 pos, params Type[] comps)
	{
		if (!prefabs) { prefabs = new GameObject("Prefabs"); prefabs.SetActive(false); }
		return Obj(name, prefabs, pos, comps);
	}

	static T C<T>(GameObject go) where T : Component { return go.GetComponent<T>(); }

	static GameObject Box(string name, GameObject parent, Vector3 pos, Vector3 size, params Type[] comps)
	{
		GameObject go = Obj(name, parent, pos, comps);
		go.AddComponent<MeshRenderer>();
		go.AddComponent<BoxCollider>().size = size;
		return go;
	}

	static TextMesh Text(string name, GameObject parent, Vector3 pos, string text)
	{
		TextMesh t = Obj(name, parent, pos, typeof(MeshRenderer), typeof(TextMesh)).GetComponent<TextMesh>();
		t.text = text;
		return t;
	}

	// A pressable button: a box with the pop animation of the game's buttons.
	static GameObject Button(string name, GameObject parent, Vector3 pos, bool hidden)
	{
		GameObject go = Box(name, parent, pos, new Vector3(1f, 0.6f, 0.2f), typeof(ButtonPop));
		C<ButtonPop>(go).BeginHidden = hidden;
		return go;
	}

	static AnimationCurve Curve(params float[] tv)
	{
		Keyframe[] keys = new Keyframe[tv.Length / 2];
		for (int i = 0; i < keys.Length; i++) keys[i] = new Keyframe(tv[2 * i], tv[2 * i + 1]);
		return new AnimationCurve(keys);
	}

	// Angle (degrees up) a throw gets at a speed: fast throws fly flat, slow ones lob.
	public static AnimationCurve Converter() { return Curve(16f, 24f, 50f, 1f); }

	static Texture2D Tex() { return new Texture2D(1, 1); }
	static AudioClip Clip(string name) { return new AudioClip(name, 1f); }

	static Animation Anim(GameObject go, string clip, float length)
	{
		Animation a = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
		a.playAutomatically = false;
		AnimationClip c = new AnimationClip(clip, length);
		a.AddClip(c, clip);
		if (a.clip == null) a.clip = c;
		return a;
	}

	static Camera MainCamera(Vector3 pos)
	{
		GameObject go = Obj("Main Camera", null, pos, typeof(Camera), typeof(AudioListener));
		go.tag = "MainCamera";
		return C<Camera>(go);
	}

	// GUI lives far to the side, seen by its own camera, as the game's GUI layer.
	static readonly Vector3 GuiOrigin = new Vector3(100f, 0f, 0f);
	static Vector3 Gui(float x, float y) { return GuiOrigin + new Vector3(x, y, 0f); }

	static Camera GuiCamera()
	{
		return C<Camera>(Obj("GUI Camera", null, GuiOrigin + new Vector3(0f, 0f, -10f), typeof(Camera)));
	}

	static GameObject Fader()
	{
		return Box("Fader", null, GuiOrigin + new Vector3(0f, 0f, -9f), new Vector3(20f, 20f, 0.01f));
	}

	static GameObject Common()
	{
		GameObject go = Obj("CommonStatus", null, Vector3.zero, typeof(CommonStatus), typeof(Achievements));
		CommonStatus cs = C<CommonStatus>(go);
		cs.PopAnim = Curve(0f, 0f, 0.7f, 1.15f, 1f, 1f);
		cs.PushAnim = Curve(0f, 1f, 0.5f, 0.85f, 1f, 1f);
		return go;
	}

	// The thrown ball (a template).
	static GameObject BallPrefab(params Type[] extra)
	{
		GameObject b = Prefab("Ball", Launcher, typeof(MeshRenderer), typeof(SphereCollider), typeof(Rigidbody), typeof(AudioSource), typeof(Ball));
		foreach (Type t in extra) b.AddComponent(t);
		b.tag = "ball";
		C<SphereCollider>(b).radius = BallRadius;
		return b;
	}

	// The ball waiting on the counter, with its shadow and the counter under it. It starts at the
	// view's left edge and its script pushes it in: heavy enough that the push (one frame's force
	// at the modes' time scale) rolls it to near the middle, where it stops; wherever the push's
	// random sideways part takes it, it stays on the counter and in view.
	static GameObject DisplayBall(Type script)
	{
		Box("Blat", null, new Vector3(0f, 0f, DisplayBallPos.z), new Vector3(16f, 0.1f, 1.2f));
		GameObject cien = Obj("Cien", null, new Vector3(DisplayBallPos.x, 0.06f, DisplayBallPos.z), typeof(MeshRenderer));
		GameObject b = Obj("PilkaNaBlacie", null, DisplayBallPos, typeof(MeshRenderer), typeof(SphereCollider), typeof(Rigidbody), script);
		C<SphereCollider>(b).radius = BallRadius;
		C<Rigidbody>(b).mass = 2f;
		C<Renderer>(b).material.SetTexture("_MainTex", Tex());
		if (script == typeof(PilkaNaBlacie)) C<PilkaNaBlacie>(b).Cien = cien;
		else
		{
			C<PilkaNaBlacieMiniGame>(b).Cien = cien;
			C<PilkaNaBlacieMiniGame>(b)._Collider = C<SphereCollider>(b);
		}
		return b;
	}

	// The swipe area in front of the player: a flat trigger the finger's ray lands on. Its script
	// moves it to the finger's x (up to about 4.5 either way), so it is wide enough to span the
	// bottom of the screen from wherever the last swipe left it.
	static GameObject SwipeArea(Type script)
	{
		GameObject go = Obj("SwipeControl", null, Launcher, typeof(BoxCollider), script);
		BoxCollider bc = C<BoxCollider>(go);
		bc.size = new Vector3(20f, 0.1f, 3.6f);
		bc.isTrigger = true;
		return go;
	}

	static GameObject Shelf(GameObject parent, float width)
	{
		GameObject s = Box("Polka", parent, new Vector3(0f, -0.25f, ShelfZ), new Vector3(width, 0.5f, 1.2f));
		s.tag = "shelf";
		return s;
	}

	// A can: deep collider so that a fast ball cannot pass between two physics steps unseen.
	static GameObject Can(string name, GameObject parent, Vector3 pos, params Type[] comps)
	{
		GameObject c = Box(name, parent, pos, new Vector3(0.4f, 0.6f, 0.8f), comps);
		c.AddComponent<Rigidbody>();
		return c;
	}

	// A can of the modes, with its script: BallHitSound (with its AudioSource) sounds when a ball hits it.
	static GameObject ModeCan(string name, GameObject parent, Vector3 pos, Type script)
	{
		return Can(name, parent, pos, script, typeof(AudioSource), typeof(BallHitSound));
	}

	// HUD parts shared by the modes: to-beat panel, bonus badge, new record, balls blocker.
	static GameObject ToBeatPanel(out TextMesh text, out Renderer avatar)
	{
		GameObject panel = Obj("ToBeat", null, Gui(4.5f, 4.5f), typeof(DialogScaleInOut));
		text = Text("ToBeatText", panel, Gui(4.5f, 4.5f), "{0} {1}");
		avatar = C<Renderer>(Obj("ToBeatAvatar", panel, Gui(6.5f, 4.5f), typeof(MeshRenderer), typeof(Animation)));
		return panel;
	}

	static GameObject Badge(string name, Vector3 pos, out TextMesh text)
	{
		GameObject go = Obj(name, null, pos, typeof(MeshRenderer));
		Anim(go, name + "Pop", 0.5f);
		text = Text(name + "Text", go, pos, "");
		return go;
	}

	static GameObject BallsBlocker()
	{
		GameObject go = Obj("BallsBlocker", null, Gui(-6f, -4.8f));
		for (int i = 0; i < 3; i++) Obj("Blocker", go, Gui(-6f + i, -4.8f), typeof(MeshRenderer));
		return go;
	}

	// The game-over screen (a template), tapped through the main camera.
	static GameObject GameOverPrefab()
	{
		Vector3 p = CameraPos + new Vector3(0f, 0f, 5f);
		GameObject g = Prefab("GameOver", p, typeof(AudioSource), typeof(GameOver));
		GameObject item = Box("GameOverTitle", g, p + new Vector3(0f, 1f, 0f), new Vector3(3f, 0.8f, 0.2f));
		item.AddComponent<Rigidbody>();
		GameObject exit = Box("Exit", g, p + new Vector3(-1.2f, -0.3f, 0f), new Vector3(1f, 0.5f, 0.2f));
		GameObject restart = Box("Restart", g, p + new Vector3(1.2f, -0.3f, 0f), new Vector3(1f, 0.5f, 0.2f));
		GameObject holder = Obj("ChallengeHolder", g, p + new Vector3(0f, -1.1f, 0f), typeof(Rigidbody));
		GameObject challenge = Box("ChallengeFriends", holder, p + new Vector3(0f, -1.1f, 0f), new Vector3(1.6f, 0.5f, 0.2f));
		GameOver over = C<GameOver>(g);
		over.SpadajacyItem = item;
		over.Exit = exit;
		over.Restart = restart;
		over.ChallengeFriends = challenge;
		return g;
	}

	// The in-game buttons: restart, exit, mute, and the are-you-sure and pause dialogs.
	static GameObject GameGui(Camera guiCam)
	{
		GameObject g = Obj("GameGUI", null, GuiOrigin, typeof(AudioSource), typeof(GameGUI));
		GameGUI gui = C<GameGUI>(g);
		gui.GUICamera = guiCam;
		gui.RestartButton = Button("RestartButton", g, Gui(-6.5f, 4.8f), true);
		gui.ExitButton = Button("ExitButton", g, Gui(-5.2f, 4.8f), true);
		gui.Mute = Button("Mute", g, Gui(-3.9f, 4.8f), true);
		gui.UnMute = Button("UnMute", g, Gui(-3.9f, 4.8f), true);
		gui.YesNoDialog = Obj("AreYouSure", g, Gui(0f, 0f), typeof(MeshRenderer));
		Anim(gui.YesNoDialog, "AreYouSurePop", 0.5f);
		gui.YesButton = Box("Yes", gui.YesNoDialog, Gui(-1f, -1f), new Vector3(1.2f, 0.6f, 0.2f));
		gui.NoButton = Box("No", gui.YesNoDialog, Gui(1f, -1f), new Vector3(1.2f, 0.6f, 0.2f));
		gui.PauseDialog = Obj("Pause", g, Gui(0f, 0f), typeof(MeshRenderer));
		Anim(gui.PauseDialog, "AreYouSurePop", 0.5f);
		gui.UnPause = Box("UnPause", gui.PauseDialog, Gui(0f, -1f), new Vector3(1.2f, 0.6f, 0.2f));
		return g;
	}

	// ---------------------------------------------------------------- 0: boot

	static void Boot()
	{
		MainCamera(new Vector3(0f, 2f, -6f));

		GameObject lookat = Obj("Lookat", null, new Vector3(0f, 1f, 10f));
		GameObject ball = Obj("TitleBall", null, new Vector3(0f, 1f, 0f), typeof(MeshRenderer), typeof(SphereCollider), typeof(Rigidbody));
		C<SphereCollider>(ball).radius = 0.3f;
		GameObject puszki = Prefab("Puszki", new Vector3(0f, 1f, 10f));
		for (int i = 0; i < 6; i++)
		{
			int row = i < 3 ? 0 : (i < 5 ? 1 : 2);
			float x = (i < 3 ? i - 1 : (i < 5 ? i - 3.5f : 0f)) * 0.5f;
			Can("Puszka", puszki, new Vector3(x, 0.7f + row * 0.61f, 10f));
		}
		TitleScreen ts = C<TitleScreen>(Obj("TitleScreen", null, Vector3.zero, typeof(TitleScreen)));
		ts.Puszki = puszki;
		ts.Ball = ball;
		ts.Lookat = lookat;

		// The services the game keeps from the start on.
		Obj("Loader", null, Vector3.zero, typeof(Loader));
		Obj("TGameCenterWrapper", null, Vector3.zero, typeof(TGameCenterWrapper));
		Obj("EtceteraWrapper", null, Vector3.zero, typeof(EtceteraWrapper));
		Obj("FlurryLauncher", null, Vector3.zero, typeof(FlurryLauncher));
		Obj("GameCenterWrapper", null, Vector3.zero, typeof(GameCenterWrapper));
		GameObject title = Obj("TitleTexture", null, new Vector3(0.5f, 0.5f, 0f), typeof(GUITexture), typeof(TitleTexture));
		C<TitleTexture>(title).splashTexture = Tex();
	}

	// ---------------------------------------------------------------- 1: menu

	public static readonly Dictionary<MenuButton.eButtons, float> MenuCans = new Dictionary<MenuButton.eButtons, float>
	{
		{ MenuButton.eButtons.AdsRandom, -3.5f }, { MenuButton.eButtons.Practice, -2.1f },
		{ MenuButton.eButtons.Normal, -0.7f }, { MenuButton.eButtons.NinjaMode, 0.7f },
		{ MenuButton.eButtons.AdsCK3, 2.1f }, { MenuButton.eButtons.AdsIDPage, 3.5f },
	};

	static void Menu()
	{
		MainCamera(CameraPos);
		Camera guiCam = GuiCamera();
		guiCam.orthographic = true;	// the tutorial arrow is put at the ball's screen point at any depth
		Common();

		GameObject world = Obj("Menu", null, Vector3.zero);
		Shelf(world, 8.5f);
		// The mode and ad boxes (Achievements.BoxHit counts them) sound at any hit (BoxHitSound).
		foreach (KeyValuePair<MenuButton.eButtons, float> kv in MenuCans)
		{
			GameObject can = Can("Can " + kv.Key, world, new Vector3(kv.Value, 0.31f, ShelfZ), typeof(AudioSource), typeof(MenuButton), typeof(BoxHitSound));
			C<MenuButton>(can).Button = kv.Key;
			// Ad cans leave the throws free (the menu stays); mode cans block them until the load.
			C<MenuButton>(can).block_balls = kv.Key != MenuButton.eButtons.AdsRandom && kv.Key != MenuButton.eButtons.AdsIDPage;
		}

		GameStatusMENU m = C<GameStatusMENU>(Obj("GameStatusMENU", null, Vector3.zero, typeof(AudioSource), typeof(GameStatusMENU)));
		m.Fader = Fader();
		Vector3 row = new Vector3(0f, 3.2f, ShelfZ - 5f);
		m.ButtonHighscores = Button("ButtonHighscores", world, row + new Vector3(-3f, 0f, 0f), false);
		m.ButtonAchievements = Button("ButtonAchievements", world, row + new Vector3(-1.8f, 0f, 0f), false);
		m.ButtonGooglePlus = Button("ButtonGooglePlus", world, row + new Vector3(-0.6f, 0f, 0f), false);
		m.ButtonHelp = Button("ButtonHelp", world, row + new Vector3(0.6f, 0f, 0f), false);
		m.ButtonNews = Button("ButtonNews", world, row + new Vector3(1.8f, 0f, 0f), false);
		m.ButtonExit = Button("ButtonExit", world, row + new Vector3(3f, 0f, 0f), false);
		m.ButtonExitNews = Button("ButtonExitNews", world, new Vector3(5.5f, 4.2f, ShelfZ + 1f), false);
		m.IconNewsNew = Obj("IconNewsNew", world, row + new Vector3(2.3f, 0.4f, 0f), typeof(MeshRenderer));
		m.Title = C<GUITexture>(Obj("Title", null, new Vector3(0.5f, 0.5f, 0f), typeof(GUITexture)));
		m.NewsCameraHandler = Obj("NewsCameraHandler", null, Vector3.zero);
		Anim(m.NewsCameraHandler, "MenuNews", 1f);
		m.OpoznieniePrzyciskow = 0.3f;

		GameObject news = Box("News", world, new Vector3(4.5f, 3.2f, ShelfZ + 1f), new Vector3(2f, 1.5f, 0.1f), typeof(IMG_serwer));
		NewsAddresses(C<IMG_serwer>(news));

		GameObject ball = BallPrefab();
		GameObject tut = Prefab("Tutorial", Vector3.zero, typeof(TutorialArrow));
		GameObject head = Obj("ArrowHead", tut, new Vector3(0f, 2f, 0f), typeof(MeshRenderer));
		TutorialArrow ta = C<TutorialArrow>(tut);
		ta.ArrowHead = head;
		ta.Line = Obj("Line", tut, Vector3.zero, typeof(LineRenderer)).GetComponent<LineRenderer>();

		// The ball on the counter first: it notes its place before the swipe script respawns it.
		PilkaNaBlacie kulka = C<PilkaNaBlacie>(DisplayBall(typeof(PilkaNaBlacie)));
		SwipeControlMENU sw = C<SwipeControlMENU>(SwipeArea(typeof(SwipeControlMENU)));
		sw.KulkaNaBlacie = kulka;
		sw.Bullet = ball;
		sw.Converter = Converter();
		sw.GUICamera = guiCam;
		sw.Tutorial = tut;
	}

	// News board sources: small local files (a picture, a version and a link) read through WWW.
	static void NewsAddresses(IMG_serwer s)
	{
		string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ck2-news-" + Environment.ProcessId); // one per run: runs side by side do not rewrite each other's files
		System.IO.Directory.CreateDirectory(dir);
		string pic = System.IO.Path.Combine(dir, "news.png"), ver = System.IO.Path.Combine(dir, "version.txt"), lnk = System.IO.Path.Combine(dir, "link.txt");
		System.IO.File.WriteAllBytes(pic, new Texture2D(4, 2).EncodeToPNG());
		System.IO.File.WriteAllText(ver, "2");
		System.IO.File.WriteAllText(lnk, "http://www.example-studio.example/CanKnockdown2/news.html");
		s.PicAdress = new Uri(pic).AbsoluteUri;
		s.VerAdress = new Uri(ver).AbsoluteUri;
		s.LnkAdress = new Uri(lnk).AbsoluteUri;
	}

	// ---------------------------------------------------------------- 3: classic

	public const int ClassicLevels = 3;

	static void Classic()
	{
		MainCamera(CameraPos);
		Camera guiCam = GuiCamera();
		Common();
		GameGui(guiCam);
		Obj("Oklaski", null, Vector3.zero, typeof(AudioSource));

		// Level prefabs: a shelf with a row of cans, one more can each level: the first holds one can
		// (one ball clears it: a perfect level) and, beside it, an extra-ball bonus.
		for (int n = 1; n <= ClassicLevels; n++)
		{
			GameObject lvl = Prefab("Level" + n, Vector3.zero);
			Shelf(lvl, 8f);
			int cans = n;
			for (int i = 0; i < cans; i++)
				ModeCan("Puszka", lvl, new Vector3((i - (cans - 1) * 0.5f) * 1.1f, 0.31f, ShelfZ), typeof(Puszka));
			if (n == 1) C<Bonus>(ModeCan("ExtraBall", lvl, new Vector3(2.5f, 0.31f, ShelfZ), typeof(Bonus))).ExtraBall = true;
			Resources.Register("Levels/Level" + n, lvl);
		}
		LevelSpawner ls = C<LevelSpawner>(Obj("LevelSpawner", null, Vector3.zero, typeof(LevelSpawner)));
		ls.LevelsNo = ClassicLevels;
		ls.LevelsFolder = "Levels";
		ls.wKtoryGramy = -1;

		GameStatusNormal g = C<GameStatusNormal>(Obj("GameStatusNormal", null, Vector3.zero, typeof(GameStatusNormal)));
		g.BallsText = Icons("BallsIcon", Gui(-6f, -4.8f), 6);
		g.PointsText = Text("Points", null, Gui(5f, -4.8f), "0");
		g.HighScoreText = Text("HighScore", null, Gui(5f, -4.2f), "{0}");
		TextMesh tb; Renderer av;
		g._ScaleInOut = C<DialogScaleInOut>(ToBeatPanel(out tb, out av));
		g.ToBeatText = tb; g.ToBeatAvatar = av; g.ToBeatDefaultTexture = Tex();
		g.BonusZnaczek = Badge("Bonus", Gui(6f, 2f), out g.BonusText);
		g.ExtraBallZnaczek = Badge("ExtraBall", Gui(-6f, -3.8f), out g.ExtraBallText);
		g.GameOver = GameOverPrefab();
		g.BallsBlocker = BallsBlocker();
		g.PerfectSounds = new AudioClip[] { Clip("Perfect1"), Clip("Perfect2") };
		g.NotPerfectSound = Clip("NotPerfect");
		g.BuuSound = Clip("Buu");
		g.NewRecord = Obj("NewRecord", null, Gui(0f, 4f), typeof(MeshRenderer));
		g.LastBallTexture = Tex();
		g.KreskiLeveli = new GUIIconSwitcher[] { Icons("LevelBar1", Gui(-2f, 5f), 5), Icons("LevelBar2", Gui(0f, 5f), 5) };
		g.Fader = Fader();

		// The ball on the counter first: it notes its place before the swipe script respawns it.
		PilkaNaBlacie kulka = C<PilkaNaBlacie>(DisplayBall(typeof(PilkaNaBlacie)));
		SwipeControl sw = C<SwipeControl>(SwipeArea(typeof(SwipeControl)));
		sw.KulkaNaBlacie = kulka;
		sw.Bullet = BallPrefab();
		sw.Converter = Converter();
	}

	static GUIIconSwitcher Icons(string name, Vector3 pos, int count)
	{
		GUIIconSwitcher s = C<GUIIconSwitcher>(Obj(name, null, pos, typeof(MeshRenderer), typeof(GUIIconSwitcher)));
		s.Icons = new Texture2D[count];
		for (int i = 0; i < count; i++) { s.Icons[i] = Tex(); s.Icons[i].name = name + i; }
		return s;
	}

	// ---------------------------------------------------------------- 2: practice

	static void Practice()
	{
		MainCamera(CameraPos);
		Camera guiCam = GuiCamera();
		// The aim line reads the finger through the GUI camera: orthographic, as a GUI layer is.
		guiCam.orthographic = true;
		Common();
		GameGui(guiCam);

		// Made before the status object, whose Awake hides it: objects wake in the order made.
		GameObject record = Obj("NewRecord", null, Gui(0f, 4f), typeof(MeshRenderer));
		GameStatusPractice g = C<GameStatusPractice>(Obj("GameStatusPractice", null, Vector3.zero, typeof(AudioSource), typeof(GameStatusPractice)));
		g.GameTime = 60;
		g.TimeText = Text("Time", null, Gui(0f, 5f), "{0}:{1:00}");
		g.PointsText = Text("Points", null, Gui(5f, -4.8f), "0");
		g.HighScoreText = Text("HighScore", null, Gui(5f, -4.2f), "{0}");
		TextMesh tb; Renderer av;
		g._ScaleInOut = C<DialogScaleInOut>(ToBeatPanel(out tb, out av));
		g.ToBeatText = tb; g.ToBeatAvatar = av; g.ToBeatDefaultTexture = Tex();
		g.BonusZnaczek = Badge("Bonus", Gui(6f, 2f), out g.BonusText);
		g.GameOver = GameOverPrefab();
		g.BallsBlocker = BallsBlocker();
		g.NewRecord = record;
		g.Fader = Fader();
		g.ZegarPitch = Curve(0f, 1f, 1f, 1.5f);
		g.TargetPrefab = TargetPrefab();
		g.BonusCan = ModeCan("BonusCan", prefabs, new Vector3(0f, -8f, ShelfZ), typeof(Bonus));

		// The ball on the counter first: it notes its place before the swipe script respawns it.
		PilkaNaBlacie kulka = C<PilkaNaBlacie>(DisplayBall(typeof(PilkaNaBlacie)));
		SwipeControlPractice sw = C<SwipeControlPractice>(SwipeArea(typeof(SwipeControlPractice)));
		sw.KulkaNaBlacie = kulka;
		sw.Bullet = BallPrefab();
		sw.Converter = Converter();
		GameObject line = Obj("Strzalka", null, Gui(0f, 0f), typeof(LineRenderer), typeof(Strzalka));
		Strzalka s = C<Strzalka>(line);
		s.linia = C<LineRenderer>(line);
		s.GUICamera = guiCam;
		sw.linia = s;
	}

	// The target: rings on a board; a ball reports the zone it lands in. Its own place (where it
	// stays at bonus 8) is above the launcher, within a throw's reach.
	static GameObject TargetPrefab()
	{
		Vector3 p = new Vector3(0f, 0.5f, ShelfZ);
		GameObject t = Prefab("Tarcza", p);
		// Rings and board share their face, each inside the next, so a ball touches every zone it
		// lands in and the best counts, with no step between them for a ball to stop on; deep enough
		// that no ball passes them between two physics steps. Behind them, past a gap a stopped
		// ball falls through, the miss area catches a ball passing beside or over them.
		float[] size = { 0.5f, 1.1f, 1.8f, 2.6f, 40f };
		int[] zone = { 1, 2, 3, 102, 102 };
		for (int i = 0; i < 5; i++)
			C<Tarcza>(Box(i < 3 ? "Zone" + zone[i] : i == 3 ? "Board" : "Miss", t, p + new Vector3(0f, 0f, i < 4 ? 0.6f : 2.75f), new Vector3(size[i], size[i], 1.5f), typeof(Tarcza))).Zone = zone[i];
		return t;
	}

	// ---------------------------------------------------------------- 4: ninja

	static void Ninja()
	{
		MainCamera(CameraPos);
		Camera guiCam = GuiCamera();
		Common();
		GameGui(guiCam);

		GameStatusNinja g = C<GameStatusNinja>(Obj("GameStatusNinja", null, Vector3.zero, typeof(AudioSource), typeof(GameStatusNinja)));
		g.Armaty = new GameObject[5];
		for (int i = 0; i < 5; i++) g.Armaty[i] = Obj("Armata" + i, null, new Vector3((i - 2) * 1.5f, -7f, ShelfZ));
		g.CanZwykly = NinjaCan("CanZwykly", 1);
		g.Can5Points = NinjaCan("Can5Points", 5);
		g.Can10Points = NinjaCan("Can10Points", 10);
		GameObject plus5 = NinjaCan("BonusPlus5", 1, typeof(Bonus)); C<Bonus>(plus5).Plus5 = true;
		GameObject minus5 = NinjaCan("BonusMinus5", 1, typeof(Bonus)); C<Bonus>(minus5).Minus5 = true;
		GameObject triple = NinjaCan("BonusTriple", 1, typeof(Bonus)); C<Bonus>(triple).TripleShoot = true;
		GameObject fast = NinjaCan("BonusFast", 1, typeof(Bonus)); C<Bonus>(fast).FastShoot = true;
		GameObject matrix = NinjaCan("BonusMatrix", 1, typeof(Bonus)); C<Bonus>(matrix).Matrix = true;
		// The slow-motion can's trigger runs the slow motion at this mode's base scale (1.8).
		GameObject slow = Obj("SlowMotion", matrix, matrix.transform.position, typeof(BoxCollider), typeof(BulletTime));
		C<BoxCollider>(slow).size = new Vector3(1.2f, 1.4f, 1.6f);
		C<BoxCollider>(slow).isTrigger = true;
		BulletTime bt = C<BulletTime>(slow);
		bt.NormalMode = false;
		bt.TheTime = Curve(0f, 1f, 0.3f, 0.25f, 2.5f, 0.25f, 3f, 1f);
		bt.CzasTrwania = 3f;
		GameObject end = NinjaCan("BonusEnd", 1, typeof(Bonus)); C<Bonus>(end).InstantEnd = true;
		g.BonusCans = new GameObject[] { plus5, minus5, triple, fast, matrix, end };
		g.ArmataEmitter = Prefab("ArmataEmitter", Vector3.zero, typeof(ParticleEmitter));
		g.GameTime = 60;
		g.TimeText = Text("Time", null, Gui(0f, 5f), "{0}:{1:00}");
		g.PointsText = Text("Points", null, Gui(5f, -4.8f), "0");
		g.HighScoreText = Text("HighScore", null, Gui(5f, -4.2f), "{0}");
		TextMesh tb; Renderer av;
		g._ScaleInOut = C<DialogScaleInOut>(ToBeatPanel(out tb, out av));
		g.ToBeatText = tb; g.ToBeatAvatar = av; g.ToBeatDefaultTexture = Tex();
		g.BonusZnaczek = Badge("Bonus", Gui(6f, 2f), out g.BonusText);
		g.GameOver = GameOverPrefab();
		g.BallsBlocker = BallsBlocker();
		g.NewRecord = Obj("NewRecord", null, Gui(0f, 4f), typeof(MeshRenderer));
		g.MinStrzalTimer = 0.8f;
		g.MaxStrzalTimer = 1.6f;
		g.MinVelocity = 12f;
		g.MaxVelocity = 13.5f;
		g.delay_weight = 0f;
		g.ZegarPitch = Curve(0f, 1f, 1f, 1.5f);
		g.Fader = Fader();

		// The ball on the counter first: it notes its place before the swipe script respawns it.
		PilkaNaBlacie kulka = C<PilkaNaBlacie>(DisplayBall(typeof(PilkaNaBlacie)));
		SwipeControlNinja sw = C<SwipeControlNinja>(SwipeArea(typeof(SwipeControlNinja)));
		sw.KulkaNaBlacie = kulka;
		sw.Bullet = BallPrefab();
		sw.Converter = Converter();
	}

	static GameObject NinjaCan(string name, int points, params Type[] extra)
	{
		GameObject c = ModeCan(name, prefabs, new Vector3(0f, -7f, ShelfZ), typeof(Puszka));
		foreach (Type t in extra) c.AddComponent(t);
		C<Puszka>(c).Points = points;
		return c;
	}

	// ---------------------------------------------------------------- 5: minigame

	public static readonly string[] MiniLetters = { "C", "H", "A", "", "N", "I", "T" };

	static void MiniGame()
	{
		Obj("GameInput", null, Vector3.zero, typeof(GameInput));
		Obj("DialogManager", null, Vector3.zero, typeof(DialogManager));
		MainCamera(CameraPos);
		GameObject cam = GuiCamera().gameObject;
		Common();

		// The shelf of letter cans (and one time can), with a wall behind that goes at game over: it
		// spans the view above the shelf and is deep enough that a thrown ball (up to 1.7 a physics
		// step) always meets its front and is pushed back out of it there.
		// Drawn only: the cans rest asleep and come back to their places by themselves, while a
		// ball stopped by a can (it hands its speed over) falls away instead of lying where the
		// can comes back.
		GameObject world = Obj("Stage", null, Vector3.zero);
		Obj("Polka", world, new Vector3(0f, -0.25f, ShelfZ), typeof(MeshRenderer));
		for (int i = 0; i < MiniLetters.Length; i++)
		{
			Vector3 p = new Vector3((i - 3) * 1.1f, 0.31f, ShelfZ);
			if (MiniLetters[i] == "") C<TimeCan>(ModeCan("TimeCan", world, p, typeof(TimeCan)))._ExtraSeconds = 5;
			else C<CharCan>(ModeCan("Can " + MiniLetters[i], world, p, typeof(CharCan)))._Letter = MiniLetters[i];
		}
		GameObject wall = Box("Sciana", null, new Vector3(0f, 6f, ShelfZ + 4.25f), new Vector3(30f, 16f, 4f));
		wall.tag = "wall";
		Obj("CanHitManager", null, Vector3.zero, typeof(SlowMotion), typeof(CanHitManager));

		// The stage panel: score, multiplier, clock, best, the menu / mute / restart buttons and
		// the button that brings the teaser back.
		GameObject panel = Obj("StagePanel", cam, Gui(0f, 0f), typeof(DialogStagePanel));
		DialogStagePanel sp = C<DialogStagePanel>(panel);
		GameObject iap = Button("IAP", panel, Gui(-6.5f, 4.8f), true);
		GameObject mute = Button("Mute", panel, Gui(-5.2f, 4.8f), true);
		Button("Restart", panel, Gui(-3.9f, 4.8f), true);
		sp._IconMute = C<MeshRenderer>(mute);
		sp._TextureSoundOn = Tex();
		sp._TextureSoundOff = Tex();
		sp._Points = Text("Points", panel, Gui(5f, -4.8f), "0");
		sp._Time = Text("Time", panel, Gui(0f, 5f), "01:00");
		sp._MyBest = Text("MyBest", panel, Gui(5f, -4.2f), "0");
		GameObject multi = Obj("MultiplierPanel", panel, Gui(6f, 2f), typeof(DialogAnimInOutNormalized));
		DialogAnimInOutNormalized mio = C<DialogAnimInOutNormalized>(multi);
		mio._Animation = Anim(multi, "MultiplierFade", 0.4f);
		mio._HideOnAwake = true;
		sp._MultiplierInOut = mio;
		GameObject multiText = Obj("Multiplier", multi, Gui(6f, 2f), typeof(MeshRenderer), typeof(TextMesh));
		sp._Multiplier = C<TextMesh>(multiText);
		sp._Multiplier.text = "1";
		sp._AnimBounceMultiplie = Anim(multiText, "MultiplierBounce", 0.3f);
		sp._NewHiScore = Obj("NewHiScore", panel, Gui(0f, 4f), typeof(LocalizationTexture));
		Text("NewHiScoreText", sp._NewHiScore, Gui(0f, 4f), "NEW HISCORE");
		GameObject move = Obj("ZajawkaMove", panel, Gui(6.5f, -2f), typeof(DialogAnimatedInOut));
		DialogAnimatedInOut aio = C<DialogAnimatedInOut>(move);
		aio._Animation = Anim(move, "ZajawkaShow", 0.4f);
		Anim(move, "ZajawkaHide", 0.4f);
		aio._ClipShow = aio._Animation.GetClip("ZajawkaShow");
		aio._ClipHide = aio._Animation.GetClip("ZajawkaHide");
		aio._ClipShow.AddEvent(new AnimationEvent { time = 0.4f, functionName = "AnimEndShowing" });
		aio._ClipHide.AddEvent(new AnimationEvent { time = 0.4f, functionName = "AnimEndHiding" });
		aio._HideOnAwake = true;
		sp._BtnZajawkaMove = aio;
		Box("ZajawkaButton", move, Gui(6.5f, -2f), new Vector3(1.2f, 1.2f, 0.2f));
		sp._SfxBtnClick = C<AudioSource>(Obj("SfxBtnClick", panel, Gui(0f, 0f), typeof(AudioSource)));
		sp._SfxTickTak = C<AudioSource>(Obj("SfxTickTak", panel, Gui(0f, 0f), typeof(AudioSource)));
		sp._SfxNakrecanie = C<AudioSource>(Obj("SfxNakrecanie", panel, Gui(0f, 0f), typeof(AudioSource)));
		sp._PichTickTak = Curve(0f, 1f, 1f, 1.5f);

		// The popups, in front of the panel: the teaser (open at the start), are-you-sure, pause
		// and game over.
		GameObject teaser = Obj("CK3Zajawka", cam, Gui(0f, 0f) + new Vector3(0f, 0f, -1f), typeof(AudioSource), typeof(DialogAnimInOutNormalized), typeof(DialogGameAdvertise));
		C<DialogAnimInOutNormalized>(teaser)._Animation = Anim(teaser, "ZajawkaFade", 0.5f);
		Box("Play", teaser, Gui(0f, -2f) + new Vector3(0f, 0f, -1f), new Vector3(2f, 0.8f, 0.2f));
		Text("TeaserText", teaser, Gui(0f, 1f) + new Vector3(0f, 0f, -1f), "Can Knockdown 3 - hit the letters of the words!");
		Popup("Are You Sure", typeof(DialogConfirm), cam, "Yes", "No");
		Popup("Pause", typeof(DialogPause), cam, "Resume");
		Popup("GameOver", typeof(DialogGameOver), cam, "Continue");

		// The player's side: the ball on the counter and the swipe area.
		// The ball on the counter first: it notes its place before the swipe script respawns it.
		PilkaNaBlacieMiniGame kulka = C<PilkaNaBlacieMiniGame>(DisplayBall(typeof(PilkaNaBlacieMiniGame)));
		SwipeControlMiniGame sw = C<SwipeControlMiniGame>(SwipeArea(typeof(SwipeControlMiniGame)));
		sw.KulkaNaBlacie = kulka;
		sw.Bullet = BallPrefab(typeof(DestroyOnInvisible));
		sw.Converter = Converter();
		sw._Colliders = new GameObject[] { wall };
	}

	static GameObject Popup(string name, Type dialog, GameObject cam, params string[] buttons)
	{
		Vector3 p = Gui(0f, 0f) + new Vector3(0f, 0f, -2f);
		GameObject d = Obj(name, cam, p, typeof(AudioSource), typeof(DialogScaleInOut), dialog);
		C<DialogScaleInOut>(d)._HideOnAwake = true;
		for (int i = 0; i < buttons.Length; i++)
			Box(buttons[i], d, p + new Vector3((i - (buttons.Length - 1) * 0.5f) * 2f, -1.5f, 0f), new Vector3(1.6f, 0.8f, 0.2f));
		return d;
	}

	// ---------------------------------------------------------------- a player's hands

	public static void Step()
	{
		Runtime.Step(Frame);
		Frames++;
		if (OnFrame != null) OnFrame();
	}

	public static void Run(float seconds)
	{
		int n = Mathf.Max(1, Mathf.RoundToInt(seconds / Frame));
		for (int i = 0; i < n; i++) Step();
	}

	// The finger: down, moved or up at a screen point (seen by the next frame).
	static void Mouse(Vector2 pos, bool down)
	{
		Vector3 p = new Vector3(pos.x, pos.y, 0f);
		bool held = Input.GetMouseButton(0);
		if (down && !held) Input.MouseDown(p);
		else if (!down && held) Input.MouseUp(p);
		else Input.MouseMove(p);
	}

	// Presses at from, moves to to over a few frames and lets go there.
	public static void Swipe(Vector2 from, Vector2 to, int moveFrames = 3)
	{
		Mouse(from, true);
		Step();
		for (int i = 1; i <= moveFrames; i++)
		{
			Mouse(Vector2.Lerp(from, to, (float)i / (moveFrames + 1)), true);
			Step();
		}
		Mouse(to, true);
		Step();
		Mouse(to, false);
		Step();
	}

	public static void Tap(Vector2 screen)
	{
		Mouse(screen, true);
		Step();
		Mouse(screen, false);
		Step();
	}

	// Taps an object at its place on the screen, seen by whichever camera sees its collider.
	public static bool Tap(GameObject target)
	{
		Vector2 p;
		if (!ScreenPoint(target, out p)) return false;
		Tap(p);
		return true;
	}

	public static bool ScreenPoint(GameObject target, out Vector2 screen)
	{
		screen = Vector2.zero;
		Collider col = target.GetComponent<Collider>();
		List<Camera> cams = new List<Camera>();
		if (Camera.main != null) cams.Add(Camera.main);
		foreach (Camera c in Camera.allCameras) if (!cams.Contains(c)) cams.Add(c);
		foreach (Camera c in cams)
		{
			Vector3 s = c.WorldToScreenPoint(col != null ? col.bounds.center : target.transform.position);
			if (s.z <= 0f || s.x < 0f || s.y < 0f || s.x > Screen.width || s.y > Screen.height) continue;
			RaycastHit hit;
			if (col == null || col.Raycast(c.ScreenPointToRay(s), out hit, 1000f))
			{
				screen = new Vector2(s.x, s.y);
				return true;
			}
		}
		return false;
	}

	// ---------------------------------------------------------------- aiming a throw

	// The throw the swipe scripts make: the ball leaves from the swipe point's x, turned sideways
	// by 0.09 per unit off the launcher, at a speed set by how long the finger took after leaving
	// the swipe area, lifted by Converter(speed) and by how high the finger let go.
	public struct Plan { public Vector2 From, To; public int HoldFrames; public bool Hits; }

	static float SpeedAfter(float t) { return Mathf.Clamp((1f - (Mathf.Clamp(t, 0.2f, 1.2f) - 0.2f)) * 34f + 16f, 16f, 200f); }

	// Plans a throw at a target (its collider's box, moving with its rigidbody if it has one).
	public static Plan Aim(GameObject target)
	{
		Collider col = target.GetComponent<Collider>();
		Bounds b = col != null ? col.bounds : new Bounds(target.transform.position, Vector3.one * 0.5f);
		Rigidbody rb = col != null ? col.attachedRigidbody : null;
		Vector3 tv = rb != null && !rb.IsSleeping() ? rb.velocity : Vector3.zero;
		return Aim(b, tv, target.transform);
	}

	// Tries the throws a finger can make (hold time, height of release) and keeps the one whose
	// ball, stepped as the physics steps it, meets the target deepest without touching anything
	// standing still on the way (a ball touching the shelf first is pushed off its line).
	public static Plan Aim(Bounds target, Vector3 targetVelocity, Transform ignore = null)
	{
		Plan best = new Plan();
		Camera cam = Camera.main;
		if (cam == null) return best;
		List<Bounds> still = new List<Bounds>();
		foreach (Collider c in Object.FindObjectsOfType<Collider>())
		{
			if (c.isTrigger || !c.enabled || Under(c.transform, ignore)) continue;
			Rigidbody r = c.attachedRigidbody;
			if (r != null && !r.IsSleeping()) continue;
			still.Add(c.bounds);
		}
		AnimationCurve conv = Converter();
		float dt = Frame * Time.timeScale;
		Vector3 g = Physics.gravity;
		bool moving = targetVelocity.sqrMagnitude > 0f;
		float distance = target.center.z - Launcher.z;
		float bestScore = float.MaxValue;
		for (int n = 1; n <= 24; n++)
		{
			float v = SpeedAfter(n * dt);
			float baseAngle = conv.Evaluate(v);
			for (int k = 0; k <= 35; k++)
			{
				float f = 0.3f + k * 0.02f;
				float theta = (baseAngle + Mathf.Clamp(f - 0.3f, 0f, 0.8f) / 0.8f * 13.5f) * Mathf.Deg2Rad;
				// Where the target is when the ball gets there, roughly: for the sideways aim.
				float tAt = (n + 1) * dt + distance / Mathf.Max(1f, v * Mathf.Cos(theta));
				Vector3 tc = target.center + targetVelocity * tAt + (moving ? 0.5f * g * tAt * tAt : Vector3.zero);
				float kx = 0.09f * distance / Mathf.Cos(theta);
				float tx = (tc.x + kx * Launcher.x) / (1f + kx);
				Vector3 dir = new Vector3(0.09f * (tx - Launcher.x), 0f, 1f).normalized;
				dir = Quaternion.AngleAxis(-theta * Mathf.Rad2Deg, Vector3.right) * dir * v;
				float m = Simulate(new Vector3(tx, Launcher.y, Launcher.z), dir, target, targetVelocity, n, dt, still);
				float score = m + n * 0.002f;
				if (score < bestScore)
				{
					bestScore = score;
					Vector3 start = cam.WorldToScreenPoint(new Vector3(tx, Launcher.y + 0.05f, Launcher.z - 0.5f));
					best.From = new Vector2(start.x, start.y);
					best.To = new Vector2(start.x, f * Screen.height);
					best.HoldFrames = n;
					best.Hits = m < 0f;
				}
			}
		}
		return best;
	}

	static bool Under(Transform t, Transform root)
	{
		for (; root != null && t != null; t = t.parent) if (t == root) return true;
		return false;
	}

	// Steps the ball and the target as the physics does: below 0 (how deep) when the ball meets
	// the target first, else how far it stays off (or 1 when something else is in the way).
	static float Simulate(Vector3 p, Vector3 v, Bounds target, Vector3 tv, int holdFrames, float dt, List<Bounds> still)
	{
		Vector3 g = Physics.gravity;
		bool moving = tv.sqrMagnitude > 0f;
		Vector3 tc = target.center;
		Vector3 e = target.extents + Vector3.one * BallRadius;
		for (int i = 0; i <= holdFrames; i++) if (moving) { tv += g * dt; tc += tv * dt; }
		float miss = float.MaxValue;
		for (int i = 0; i < 120; i++)
		{
			v += g * dt; p += v * dt;
			if (moving) { tv += g * dt; tc += tv * dt; }
			Bounds ball = new Bounds(p, Vector3.one * (2f * BallRadius));
			foreach (Bounds o in still) if (o.Intersects(ball)) return 1f;
			Vector3 d = p - tc;
			float m = Mathf.Max(Mathf.Abs(d.x) - e.x, Mathf.Max(Mathf.Abs(d.y) - e.y, Mathf.Abs(d.z) - e.z));
			if (m < 0f) return m;
			if (m < miss) miss = m;
			if (p.z > tc.z + e.z + 1f || p.y < -20f) break;
		}
		return miss;
	}

	// Throws at a target: presses under it, holds above the swipe area as long as planned, lets go.
	public static Plan ThrowAt(GameObject target)
	{
		Plan p = Aim(target);
		Throw(p);
		return p;
	}

	public static void Throw(Plan p)
	{
		Mouse(p.From, true);
		Step();
		Mouse(p.To, true);
		for (int i = 1; i < p.HoldFrames; i++) Step();
		Mouse(p.To, false);
		Step();
	}
}
