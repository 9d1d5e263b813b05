/*
 * Tests the visual and utility components one at a time in a bare scene. Each test builds
 * GameObjects by hand and sets their public fields while they are inactive. It then activates them
 * so their start-up code runs with those fields in place, steps the frame loop, and checks meshes,
 * transforms, material offsets, audio or frame-rate settings. No level is loaded except in the
 * tutorial arrow test, so shared objects a component relies on, such as Achievements, are created
 * first. Obj and On build objects, Near compares vectors within a tolerance, and Watch turns a
 * sprite's texture offset into a trace of frame digits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using E = ZALNORIA_Enums;
using SA = ZALNORIA_SpriteAnimations;

// Objects are made as a scene holds them: set up inactive, then woken.
public class EffectsTests : GameTest
{
	/// <summary>
	/// The object starts inactive, so its components' Awake and OnEnable wait until the test has
	/// set their fields and calls SetActive(true).
	/// </summary>
	static GameObject Obj(string name, Vector3 pos, params Type[] comps)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.position = pos;
		foreach (Type t in comps) go.AddComponent(t);
		return go;
	}

	static GameObject On(string name, Vector3 pos, params Type[] comps) { GameObject go = Obj(name, pos, comps); go.SetActive(true); return go; }
	static T C<T>(GameObject go) where T : Component { return go.GetComponent<T>(); }
	/// <summary>
	/// Fails once the distance between the vectors reaches tol (0.001 by default), and the message
	/// prints both vectors.
	/// </summary>
	static void Near(Vector3 want, Vector3 got, float tol = 1e-3f) { Assert.True((want - got).magnitude < tol, string.Join(" ", want.x, want.y, want.z, "!=", got.x, got.y, got.z)); }
	/// <summary>
	/// A straight curve from a at time 0 to b at time 1.
	/// </summary>
	static AnimationCurve Line(float a, float b) { return new AnimationCurve(new Keyframe(0f, a), new Keyframe(1f, b)); }
	static Vector3 V(float x, float y, float z) { return new Vector3(x, y, z); }
	static readonly Vector3 O = Vector3.zero;
	static readonly Type MR = typeof(MeshRenderer), MF = typeof(MeshFilter);

	static ZALNORIA_RNS Path(params Vector3[] nodes)
	{
		GameObject go = Obj("Path", O, MR, MF, typeof(ZALNORIA_RNS));
		// Each node becomes a child transform of the path object in the order given, so the spline
		// runs through them in that order.
		foreach (Vector3 n in nodes) { Transform t = new GameObject("Node").transform; t.position = n; t.parent = go.transform; }
		return C<ZALNORIA_RNS>(go);
	}

	/// <summary>
	/// Finds a section's centre by averaging its first 4 vertices, with sections 5 vertices apart;
	/// section 2, for example, averages vertices 10 to 13.
	/// </summary>
	static Vector3 Ring(Mesh m, int section) { Vector3 c = O; for (int i = 0; i < 4; i++) c += m.vertices[section * 5 + i]; return c / 4f; }

	// Rings of 4 (+1) round the RNS spine through the controls, rebuilt each frame.
	[Fact]
	public void Piorun2_TubeAlongItsRnsSpine()
	{
		GameObject go = Obj("Piorun", V(1, 0, 0), MR, MF, typeof(RNS), typeof(Piorun2));
		Transform[] ctrl = new Transform[3];
		// With integer division, i * 4 + i / 2 puts the controls at y = 0, 4 and 9, all at x = 1
		// like the Piorun2 object, so ring centres come out at local x = 0.
		for (int i = 0; i < 3; i++) ctrl[i] = On("Ctrl", V(1, i * 4 + i / 2, 0)).transform;
		Piorun2 p = C<Piorun2>(go);
		p.Spine = C<RNS>(go); p.ExternalCtrls = ctrl; p.Radius = Line(0.5f, 0.5f);
		go.SetActive(true);
		Levels.Step();
		Mesh m = C<MeshFilter>(go).sharedMesh;
		Near(O, Ring(m, 0)); Near(V(0, 4, 0), Ring(m, 4)); Near(V(0, 9, 0), Ring(m, 9));
		// A flat radius curve of 0.5 puts the first vertex 0.5 from its ring's centre.
		Assert.Equal(0.5f, (m.vertices[0] - Ring(m, 0)).magnitude, 3);
		// Moving the controls is picked up on the next frame; the moved nodes sit at local x = 4 -
		// 1 = 3.
		ctrl[1].position = V(4, 4, 0); ctrl[2].position = V(4, 10.25f, 0);
		Levels.Step();
		Near(V(3, 4, 0), Ring(m, 4)); Near(V(3, 10.25f, 0), Ring(m, 9));
		NoErrors();
	}

	[Fact]
	public void ZalnoriaRns_PathAndMesh()
	{
		ZALNORIA_RNS r = Path(O, V(0, 0, 4), V(3, 0, 8));
		// Two smoothing passes, a mesh built on start with one section per unit of length, and a
		// width of 0.5.
		r._SmoothIterations = 2; r._GenerateMeshOnStart = true; r._MeshStep = 1f; r._MeshWidth = 0.5f;
		r.gameObject.SetActive(true);
		// GetPosition takes a fraction of MaxDistance: 0 and 1 give the end nodes, and 4 /
		// MaxDistance reaches the middle node 4 units along the first straight leg.
		Near(O, r.GetPosition(0f)); Near(V(3, 0, 8), r.GetPosition(1f)); Near(V(0, 0, 4), r.GetPosition(4f / r.MaxDistance));
		Mesh m = C<MeshFilter>(r.gameObject).sharedMesh;
		// Vertices 34 and 35 are the last section's pair; their midpoint is the end node, and
		// vertex 35's v coordinate is 1.
		Near(V(3, 0, 8), (m.vertices[35] + m.vertices[34]) / 2f);
		Assert.Equal(1f, m.uv[35].y, 4);
		// Every second section takes the second rectangle.
		r._TextureMapping = E.ERNSMapping.SECTIONS; r._Section2Interval = 2;
		r._Section1UV = new Rect(0f, 0f, 0.5f, 1f); r._Section2UV = new Rect(0.5f, 0f, 0.5f, 1f);
		r.GenerateMesh();
		Vector2[] uv = m.uv;
		// With interval 2, vertices 0, 4 and 8 alternate between the two rectangles' left edges,
		// 0.5 and 0.
		Assert.Equal(new[] { 0.5f, 0f, 0.5f }, new[] { uv[0].x, uv[4].x, uv[8].x });
		// Without a MeshFilter, generating on start only logs a warning, which NoErrors then
		// accepts.
		GameObject bare = Obj("Bare", O, typeof(ZALNORIA_RNS));
		C<ZALNORIA_RNS>(bare)._GenerateMeshOnStart = true;
		bare.SetActive(true);
		Assert.Contains("Warning: Add MeshFilter component", Debug.Messages);
		NoErrors();
	}

	[Fact]
	public void RnsRider_RidesPausesStops()
	{
		ZALNORIA_RNS path = Path(O, V(4, 0, 0), V(8, 0, 0));
		path.gameObject.SetActive(true);
		ZALNORIA_RNSRider r = C<ZALNORIA_RNSRider>(Obj("Rider", O, typeof(ZALNORIA_RNSRider)));
		Transform t = r.transform;
		// Speed 0.5 over a linear curve and one loop: the 8-unit path takes 2 s, so after 1 s the
		// rider is near x = 4.
		r._Spline = path; r._Speed = 0.5f; r._PositionCurve = Line(0f, 1f); r._LoopsToPlay = 1f; r._LookAlongPath = true;
		r.gameObject.SetActive(true);
		r.Play();
		Levels.Run(1f);
		Near(V(4, 0, 0), t.position, 0.1f);
		// Looking along the path turns the rider's forward axis to +x.
		Near(Vector3.right, t.rotation * Vector3.forward);
		r.Pause();
		Levels.Run(1f);
		Near(V(4, 0, 0), t.position, 0.1f);
		r.Play();
		Levels.Run(1.5f);
		Near(V(8, 0, 0), t.position);
		// After 2.5 s of play, the single loop has ended on the last node and the rider has
		// disabled itself; Play then restarts from the beginning and reaches x = 4 after another
		// second.
		Assert.False(r.enabled);
		r.Play();
		Levels.Run(1f);
		Near(V(4, 0, 0), t.position, 0.1f);
		NoErrors();
	}

	[Fact]
	public void MeshQuad_AxisAnchorUVsColours()
	{
		GameObject go = Obj("Quad", O, MR, MF, typeof(ZALNORIA_MeshQuad));
		ZALNORIA_MeshQuad q = C<ZALNORIA_MeshQuad>(go);
		// Facing -z, anchored bottom-left, 2 wide and 1 high: vertex 0 is the top-left corner (0,
		// 1, 0) and vertex 3 the bottom-right (2, 0, 0). The UV rect maps those corners to (0.5,
		// 0.25) and (1, 0).
		q._Axis = E.EWorldAxes.Z_MINUS; q._Anchor = E.EMeshAnchor.BOTTOM_LEFT; q._QuadSize = new Vector2(2f, 1f);
		q._UVs = new Rect(0.5f, 0f, 0.5f, 0.25f); q._AssignVertexColors = true; q._VertexColor = new Color(1f, 0f, 0f, 1f);
		go.SetActive(true);
		Levels.Step();
		Mesh m = C<MeshFilter>(go).sharedMesh;
		Near(V(0, 1, 0), m.vertices[0]); Near(V(2, 0, 0), m.vertices[3]);
		Assert.Equal(new[] { new Vector2(0.5f, 0.25f), new Vector2(1f, 0f) }, new[] { m.uv[0], m.uv[3] });
		Assert.All(m.colors, c => Assert.Equal(new Color(1f, 0f, 0f, 1f), c));
	}

	static SA Sprite(SA.EAnimEndAction end, params SA.FrameClipData[] clips)
	{
		SA s = C<SA>(Obj("Sprite", O, typeof(MeshRenderer), typeof(SA)));
		// A 2x2 frame sheet; the object is activated only after the end action and clips are set.
		s._FramesX = 2; s._FramesY = 2; s._EndAnimAction = end; s._Clips = clips;
		s.gameObject.SetActive(true);
		return s;
	}

	/// <summary>
	/// Frame indices into the 2x2 sheet, played for a loop count from min to max.
	/// </summary>
	static SA.FrameClipData Clip(int min, int max, params int[] frames) { return new SA.FrameClipData { _Frames = frames, _MinLoops = min, _MaxLoops = max }; }

	// The frames of the 2x2 sheet each sprite shows, a digit per change.
	static string[] Watch(float seconds, params SA[] s)
	{
		string[] seen = new string[s.Length];
		// Samples once per step for seconds × 60 steps. The offset (x, y), each 0 or 0.5, maps to
		// a digit 2x + 4y: (0.5, 0) gives 1, (0, 0.5) gives 2 and (0.5, 0.5) gives 3.
		for (int f = 0; f < seconds * 60f; f++, Levels.Step())
			for (int i = 0; i < s.Length; i++)
			{
				Vector2 o = s[i].renderer.material.mainTextureOffset;
				string d = "" + Mathf.RoundToInt(o.x * 2f + o.y * 4f);
				// A digit is appended only when it differs from the last one, so the string
				// records changes of frame, not every sample.
				if (seen[i] == null || !seen[i].EndsWith(d)) seen[i] += d;
			}
		return seen;
	}

	[Fact]
	public void Sprites_FramesThenEndAction()
	{
		SA once = Sprite(SA.EAnimEndAction.NOTHING, Clip(1, 1, 0, 1, 2, 3));
		SA off = Sprite(SA.EAnimEndAction.DISABLE, Clip(1, 1, 0, 1, 2, 3));
		Sprite(SA.EAnimEndAction.LOOP);
		// Both one-shot sprites show 0, 1, 2, 3 and end back on frame 0 within a second. NOTHING
		// leaves its component enabled with autoplay cleared, DISABLE turns it off, and the LOOP
		// sprite with no clips only warns.
		Assert.Equal(new[] { "01230", "01230" }, Watch(1f, once, off));
		Assert.True(once.enabled && !once._Autoplay && !off.enabled);
		Assert.Contains("Warning: Uzupelnij klatki animacji!", Debug.Messages);
		// Play on the finished sprite runs the clip again from frame 0.
		once.Play();
		Assert.StartsWith("012", Watch(0.3f, once)[0]);
		NoErrors();
	}

	[Fact]
	public void Sprites_LoopsFromMinToMax()
	{
		string seen = Watch(12f, Sprite(SA.EAnimEndAction.LOOP, Clip(2, 3, 0, 1), Clip(1, 1, 3)))[0];
		// The first clip alternates 0 and 1 and the second shows 3, so splitting on 3 yields the
		// first clip's runs; the last piece is dropped because it may be unfinished.
		List<string> runs = new List<string>(seen.Split('3'));
		runs.RemoveAt(runs.Count - 1);
		// Two loops give "0101" and three give "010101"; over 12 s both counts appear.
		Assert.All(runs, r => Assert.True(r == "0101" || r == "010101", seen));
		Assert.Contains("0101", runs); Assert.Contains("010101", runs);
	}

	[Fact]
	public void Shifter_OffsetWrapsOrUV2Scrolls()
	{
		GameObject go = Obj("Belt", O, MR, MF, typeof(ZALNORIA_UniversalShifter));
		// A one-vertex mesh gives the UV2 channel something to scroll.
		C<MeshFilter>(go).sharedMesh = new Mesh { uv2 = new Vector2[1] };
		Material mat = new Material("Belt");
		go.renderer.sharedMaterials = new[] { mat };
		C<ZALNORIA_UniversalShifter>(go)._Shifts = new[] {
			new ShiftData { _ShiftSpeed = new Vector2(0.5f, 0f) },
			new ShiftData { _Shift = E.EShiftChannels.UV, _UVChannel = E.EUVChannel.UV2, _ShiftSpeed = new Vector2(0f, 1f) } };
		go.SetActive(true);
		Levels.Run(3f);
		// An offset speed of 0.5 for 3 s gives 1.5, read as 0.5 because the main-texture offset
		// wraps into 0 to 1; the UV2 shift at 1 per second reaches 3 unwrapped.
		Assert.Equal(0.5f, mat.GetTextureOffset("_MainTex").x, 2);
		Assert.Equal(3f, C<MeshFilter>(go).sharedMesh.uv2[0].y, 2);
		Object.Destroy(go);
		Levels.Step();
		Assert.True(mat != null); // the shared material stays for the other renderers
		NoErrors();
	}

	static GameObject Body(Vector3 pos, Vector3 velocity, string tag = "Untagged")
	{
		GameObject go = Obj(tag, pos, typeof(SphereCollider), typeof(Rigidbody));
		go.tag = tag;
		Physics.gravity = Vector3.zero; // it flies straight
		go.SetActive(true);
		go.rigidbody.velocity = velocity;
		return go;
	}

	static GameObject Box(Vector3 pos, params Type[] comps) { GameObject go = On("Box", pos, comps); go.AddComponent<BoxCollider>(); return go; }

	[Fact]
	public void Explode_OnFirstBallHit()
	{
		// The test reads bomb hits from Achievements.instance, so that object is placed in the
		// scene first.
		On("CommonStatus", O, typeof(Achievements));
		GameObject bomb = Obj("Bomb", O, typeof(BoxCollider), typeof(Rigidbody), typeof(Explode));
		C<Explode>(bomb).fx = Levels.Prefab("Boom", O, typeof(Light));
		bomb.SetActive(true);
		GameObject near = Box(V(2, 0, 0), typeof(Rigidbody)), far = Box(V(8, 0, 0), typeof(Rigidbody));
		Levels.Step();
		// Nothing explodes before a ball arrives.
		Assert.Null(GameObject.Find("Boom(Clone)"));
		// A ball-tagged body starting 2 units away and flying at 10 along +z reaches the bomb
		// within 0.3 s.
		Body(V(0, 0, -2), V(0, 0, 10), "ball");
		Levels.Run(0.3f);
		Near(O, GameObject.Find("Boom(Clone)").transform.position);
		Assert.Equal(1, Achievements.instance.BombHitNo);
		// The blast pushes the box 2 units away along +x but leaves the one 8 units away asleep.
		Assert.True(near.rigidbody.velocity.x > 1f && far.rigidbody.IsSleeping());
		Vector3 p = bomb.transform.position;
		// The spent bomb is moved to x = 20, z = 0 and y at or below -10.
		Assert.True(p.x == 20f && p.z == 0f && p.y <= -10f);
		// A second ball aimed at the bomb's new spot is stopped by it, but no second hit is
		// counted.
		GameObject again = Body(p + V(0, 0, -1.2f), V(0, 0, 10), "ball");
		Levels.Run(0.1f);
		Assert.True(again.transform.position.z < p.z); // stopped
		Assert.Equal(1, Achievements.instance.BombHitNo);
		NoErrors();
	}

	[Fact]
	public void Shadows_PlacedAndScaled()
	{
		ShadowConfig cfg = C<ShadowConfig>(Obj("ShadowConfig", V(0, 0, 5), typeof(ShadowConfig)));
		// The light shines down and along +z from a config placed at z = 5.
		cfg.LightDir = V(0, -1, 1);
		cfg.gameObject.SetActive(true);
		GameObject prefab = Levels.Prefab("Shadow", O, typeof(MeshRenderer));
		GameObject can = Obj("Can", V(0, 2, 0), typeof(Shadow));
		can.transform.rotation = Quaternion.AngleAxis(30f, Vector3.forward);
		C<Shadow>(can).shadow = prefab;
		ShadowBall ball = C<ShadowBall>(Obj("Ball", V(1, 2, 0.9f), typeof(ShadowBall)));
		ball.shadow = prefab;
		GameObject title = Obj("Title", V(2, 8.02f, 0), typeof(TitleShadow));
		Transform holder = new GameObject("Holder").transform;
		title.transform.parent = holder;
		C<TitleShadow>(title).shadow = prefab;
		foreach (GameObject go in new[] { can, ball.gameObject, title }) go.SetActive(true);
		Levels.Step();
		// Where the light's ray meets the plane, 0.2 before it, turned with the can.
		GameObject shad = C<Shadow>(can).shad;
		Near(V(0, -2.9f, 4.7f), shad.transform.position);
		Near(Vector3.one * 1.3f, shad.transform.localScale);
		Near(Quaternion.AngleAxis(30f, Vector3.forward) * Vector3.up, shad.transform.rotation * Vector3.up);
		// On the wall, moved right and larger as the ball is farther from it.
		GameObject bs = ball.shad;
		Near(V(1.6f, 2, 6.9f), bs.transform.position);
		Near(Vector3.one * 1.06f, bs.transform.localScale);
		// The title's shadow is added as the holder's second child, 1 unit right and 3 below the
		// title at (2, 8.02, 0).
		Near(V(3, 5.02f, 0), holder.GetChild(1).position);
		ball.transform.position = V(0, 0, 7);
		can.SetActive(false);
		Levels.Step();
		// Once the ball moves to z = 7 its shadow object is destroyed, while the disabled can's
		// shadow is only deactivated.
		Assert.True(bs == null && !shad.activeSelf);
		NoErrors();
	}

	[Fact]
	public void HitEffects_WallBounceAndHitSounds()
	{
		// A ColliderBox 4 high and 4 deep stands in the ball's path at x = 3.
		Box(V(3, 0, 0), typeof(ColliderBox)).transform.localScale = V(1, 4, 4);
		AudioSource ballBox = C<AudioSource>(Box(V(-3, 0, 0), typeof(AudioSource), typeof(BallHitSound)));
		AudioSource ballBoxHitByBody = C<AudioSource>(Box(V(0, 3, 7), typeof(AudioSource), typeof(BallHitSound)));
		AudioSource box = C<AudioSource>(Box(V(0, -3, 7), typeof(AudioSource), typeof(BoxHitSound)));
		GameObject ball = Body(V(1.5f, 0, 0), V(5, 0, 0), "ball");
		Body(V(0, 3, 5), V(0, 0, 5));
		Body(V(0, -3, 5), V(0, 0, 5));
		Levels.Run(0.3f);
		// The ball hitting the ColliderBox comes back along x at twice its speed, -10 from +5.
		Assert.Equal(V(-10, 0, 0), ball.rigidbody.velocity);
		// An untagged body sounds the BoxHitSound box but not the BallHitSound one; the ball box
		// at x = -3 sounds later, once the rebounding ball reaches it.
		Assert.True(box.playCount > 0 && ballBoxHitByBody.playCount == 0 && ballBox.playCount == 0);
		Levels.Run(0.5f);
		Assert.True(ballBox.playCount > 0);
		NoErrors();
	}

	[Fact]
	public void AdsBoxSpawner_AnyAdTiltedAtSpawn()
	{
		GameObject[] ads = new GameObject[3];
		for (int i = 0; i < 3; i++) ads[i] = Levels.Prefab("Ad" + i, O, typeof(BoxCollider), typeof(Rigidbody));
		for (int x = 0; x < 9; x++)
		{
			// Nine spawners, 10 units apart along x and 5 up, all share the same three ad prefabs.
			AdsBoxSpawner sp = C<AdsBoxSpawner>(Obj("Ads", V(x * 10, 5, 0), typeof(AdsBoxSpawner)));
			sp.Adsy = ads;
			sp.gameObject.SetActive(true);
		}
		// Nothing spawns before 2.9 s; by 3.25 s each spawner has made exactly one ad at its own
		// position.
		Levels.Run(2.9f);
		Assert.Empty(Object.FindObjectsOfType<Rigidbody>());
		Levels.Run(0.35f);
		Rigidbody[] spawned = Object.FindObjectsOfType<Rigidbody>();
		Assert.Equal(9, spawned.Length);
		foreach (Rigidbody r in spawned)
		{
			Vector3 p = r.transform.position;
			Near(V(Mathf.Round(p.x / 10f) * 10f, 5, 0), p, 0.05f);
			// Each ad is tilted between about 0.8 and 2 degrees from upright, with its centre of
			// mass lowered to y = -3.85.
			Assert.InRange(Vector3.Angle(Vector3.up, r.transform.rotation * Vector3.up), 0.79f, 2.01f);
			Near(V(0, -3.85f, 0), r.centerOfMass);
		}
		Assert.Contains(spawned, r => r.name == "Ad2(Clone)");
		NoErrors();
	}

	[Fact]
	public void TutorialArrow_SlidesFadesDies()
	{
		Load(1);
		Levels.Run(5.3f); // the menu's time runs double: an arrow at 10 s
		TutorialArrow a = Assert.Single(Object.FindObjectsOfType<TutorialArrow>());
		// The arrow head has slid to 3.8 along local y, and the line ends there; line alpha runs
		// from 0 at the start to 3.8 / 25 at the end.
		Near(V(0, 3.8f, 0), a.ArrowHead.transform.localPosition);
		Near(V(0, 3.8f, 0), a.Line.positions[1]);
		Assert.Equal(0f, a.Line.startColor.a);
		Assert.Equal(3.8f / 25f, a.Line.endColor.a, 3);
		// KillMe fades the line's end alpha down over time, and the arrow object is destroyed
		// within 1.2 s.
		a.KillMe();
		Levels.Run(0.2f);
		Assert.InRange(a.Line.endColor.a, 0.01f, 0.1f);
		Levels.Run(1f);
		Assert.True(a == null);
		NoErrors();
	}

	static AlignToScreen Align(Camera cam, AlignToScreen.EMonoMessages when)
	{
		AlignToScreen a = C<AlignToScreen>(Obj("Icon", O, typeof(AlignToScreen)));
		// Viewport coordinates: the right edge at half height, 10 units in front of the camera;
		// medium screens scale by 0.5, large ones by 2.
		a._ReferenceCamera = cam; a._Coordinates = V(1f, 0.5f, 10f); a._WhenToAlign = when;
		a._MediumScreenScale = 0.5f; a._LargeScreenScale = 2f;
		return a;
	}

	static Camera Cam() { return C<Camera>(On("Camera", V(0, 0, -10), typeof(Camera))); }

	[Fact]
	public void AlignToScreen_ScalesPlacesTells()
	{
		Camera cam = Cam();
		AlignToScreen a = Align(cam, AlignToScreen.EMonoMessages.START);
		int told = 0;
		a.EventEndAlignToScreen += () => told++;
		a.gameObject.SetActive(true);
		Levels.Step();
		// The default screen counts as large, so the scale is 2; the icon lands at pixel (1024,
		// 384), right edge and half height, and the end event fires once.
		Assert.Equal(Vector3.one * 2f, a.transform.localScale);
		Near(V(1024, 384, 10), cam.WorldToScreenPoint(a.transform.position), 0.01f);
		Assert.Equal(1, told);
		// Medium screen, when switched on.
		Screen.width = 1280; Screen.height = 720; Screen.dpi = 300f;
		// A 1280×720 screen at 300 dpi counts as medium and takes the 0.5 scale, applied as soon
		// as the object is enabled.
		a = Align(cam, AlignToScreen.EMonoMessages.ON_ENABLED);
		a.gameObject.SetActive(true);
		Assert.Equal(Vector3.one * 0.5f, a.transform.localScale);
	}

	[Fact]
	public void IconGlues_ToScreenEdges()
	{
		Camera cam = Cam();
		IconGlue g = C<IconGlue>(Obj("Icon", V(1, 1, 0), typeof(MeshRenderer), typeof(IconGlue)));
		g.GUICamera = cam; g.Vertical = eLepyVertical.Gora; g.Horizontal = eLepyHorizontal.Prawo;
		IconGlueCollider b = C<IconGlueCollider>(Obj("Button", V(-1, -1, 0), typeof(BoxCollider), typeof(IconGlueCollider)));
		b.GUICamera = cam; b.Vertical = eLepyVertical2.Dol; b.Horizontal = eLepyHorizontal2.Lewo;
		g.gameObject.SetActive(true); b.gameObject.SetActive(true);
		Levels.Step();
		// The renderer's bounds reach the top-right screen corner and the collider's the
		// bottom-left, to within half a pixel.
		Near(V(1024, 768, 10.5f), cam.WorldToScreenPoint(g.renderer.bounds.max), 0.5f);
		Near(V(0, 0, 9.5f), cam.WorldToScreenPoint(b.collider.bounds.min), 0.5f);
		NoErrors();
	}

	[Fact]
	public void StartSettings_WidthPathSpeed()
	{
		GameObject go = Obj("Backdrop", O, typeof(BoxCollider), typeof(DynamicScale), typeof(Camera), typeof(SetRenderPath), typeof(Animation), typeof(AnimSpeedControl));
		Animation anim = C<Animation>(go);
		anim.AddClip(new AnimationClip("Light", 4f), "Light");
		go.SetActive(true);
		// The rendering path is already VertexLit on activation, before any frame runs.
		Assert.Equal(RenderingPath.VertexLit, C<Camera>(go).renderingPath);
		Levels.Step();
		// After a frame, the collider's width is the 1024 / 768 aspect times 1.2.
		Assert.Equal(1024f / 768f * 1.2f, C<BoxCollider>(go).size.x, 4);
		anim.Play("Light");
		Levels.Run(1f);
		// The 4 s clip is at normalized time 0.05 after 1 s instead of 0.25, so it plays at one
		// fifth of normal speed.
		Assert.Equal(0.05f, anim["Light"].normalizedTime, 3);
	}

	/// <summary>
	/// Sixty frames of a fixed delta fed straight to the runtime, so the measured frame rate is set
	/// by dt.
	/// </summary>
	static void Frames(float dt) { for (int i = 0; i < 60; i++) Runtime.Step(dt); }

	[Fact]
	public void FpsManager_SixtyOrThirty()
	{
		On("FPS", O, typeof(FPS_Manager));
		Frames(1f / 60f);
		// At 60 fps the target stays 60, at 25 fps it drops to 30, and at 50 fps it goes back to
		// 60.
		Assert.Equal(60, Application.targetFrameRate);
		Frames(1f / 25f);
		Assert.Equal(30, Application.targetFrameRate);
		Frames(1f / 50f);
		Assert.Equal(60, Application.targetFrameRate);
	}

	static Animation LightRig()
	{
		GameObject go = Obj("Light", O, typeof(Animation), typeof(LightControl));
		LightControl l = C<LightControl>(go);
		// Start, game and end clips of 2, 10 and 1 s.
		l.StartAnim = new AnimationClip("S", 2f); l.GameAnim = new AnimationClip("G", 10f); l.EndAnim = new AnimationClip("E", 1f);
		go.SetActive(true);
		Levels.Step();
		return C<Animation>(go);
	}

	// The clips that have run while the animation plays (playing one stops and rewinds the others).
	static string Playing(Animation a) { return a.isPlaying ? string.Concat(Array.FindAll(new[] { "1", "2", "3" }, s => a[s].normalizedTime > 0f)) : ""; }

	[Fact]
	public void LightControl_StartGameEnd()
	{
		// FirstRound = 1 makes the rig open with the start clip.
		PlayerPrefs.SetInt("FirstRound", 1);
		Animation a = LightRig();
		Assert.Equal("1", Playing(a));
		Levels.Run(1.1f);
		Assert.Equal("2", Playing(a));
		Assert.Equal(0.03f, a["2"].normalizedSpeed, 4);
		// RunEndAnim switches to the end clip on the next frame; the 1 s clip has stopped 1.1 s
		// later.
		C<LightControl>(a.gameObject).RunEndAnim();
		Levels.Step();
		Assert.Equal("3", Playing(a));
		Levels.Run(1.1f);
		Assert.False(a.isPlaying);
		// Later rounds: the game clip at once.
		Assert.Equal("2", Playing(LightRig()));
		NoErrors();
	}
}
