using System.Collections.Generic;
using UnityEngine;

// The level scenes level_1..level_3 (reference/scenes.md §2 "level_1 / level_2 / level_3"), built in code with
// the real classes as the scene files would. The three share one court: the hoop hangs 3.05 high over the
// centre line, 11.8 down the court; the shooter's spot comes from the stage data relative to it.
static class LevelScenes
{
	const float HoopY = 3.05f, HoopZ = 11.8f, RimRadius = 0.23f, BasketUpDownY = 1.97122f;
	// The basket turns about a pivot just behind the backboard (the rotating opponent swings it 90..270 degrees).
	static readonly Vector3 BasketPivot = new Vector3(0f, 0f, 12.25f);

	// Stems of the camera FSM callbacks, by CameraManager.CamStates value (reference/messages.md §3.5).
	static readonly string[] CamStems = {
		"IdleCamera", "WaitCamera", "FollowCamera", "EndShotCamera", "HappyCamera", "SlideshowCamera", "FreezeCamera",
		"HalfTimeCamera", "PrepareCamera", "PrepareShot", "ObstacleCamera", "FinalSuperShotIntro", "SuperShot",
		"SuperShotLaunchRequest", "FollowSuperShot" };

	static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

	public static void Register()
	{
		// level_1 is the courtyard (EASY); level_2 (PRO, TIME ATTACK) and level_3 (HELL, TRUE HELL) are
		// arenas with a crowd, whose camera flashes GameManager fires on the FxStadiumFlash objects.
		Engine.RegisterScene("level_1", () => Build(1, false));
		Engine.RegisterScene("level_2", () => Build(4, true));
		Engine.RegisterScene("level_3", () => Build(7, true));
	}

	static void Build(int firstShow, bool arena)
	{
		GameObject root = Node("Root", null, Vector3.zero);
		root.AddComponent<LevelRoot>();

		// First under the root, so that InputManager reads the mouse before the ball and its preview use the aim
		// in the same frame (a one-frame lag would leave the preview drawn for the previous mouse position).
		GameObject levels = Node("LevelsManager", root, Vector3.zero, "LevelsManager");
		levels.AddComponent<LevelsManager>().ballTexture = UiKit.Texture("ball_diffuse");
		levels.AddComponent<InputManager>().debugGo = Node("AimDebug", root, Vector3.zero);

		Court(root, arena);
		GameObject basketRoot = Basket(root);
		Shooter(root);
		BallObject(root);
		MainCamera(root, firstShow);

		GameObject aim = Node("AimPlane", root, Vector3.zero, "AimPlane");
		aim.layer = LayerMask.NameToLayer("aimPlane");
		// A vertical plane through the shot line: InputManager turns it so its thin local y axis points sideways.
		// A trigger, so that the launched ball flies through it.
		Box(aim, Vector3.zero, new Vector3(80f, 0.02f, 80f), true);

		Opponents(root, basketRoot);

		GameObject flyers = Node("FlyersManager", root, Vector3.zero);
		FlyersManager fm = flyers.AddComponent<FlyersManager>();
		fm.FlyerPrefabBig = Prefab("FlyerBig", FlyerBig);
		fm.FlyerPrefabSmall = Prefab("FlyerSmall", FlyerSmall);
		fm.FlyerPrefabText = Prefab("FlyerText", FlyerText);
		fm.FlyerPrefabLastShot = Prefab("FlyerLastShot", FlyerLastShot);
	}

	// Floor, ground collider and (arenas) the stadium flashes.
	static void Court(GameObject root, bool arena)
	{
		GameObject floor = Node(arena ? "Arena" : "Courtyard", root, Vector3.zero);
		Mesh(floor, arena ? "arena_court" : "courtyard_floor");
		floor.AddComponent<SurfaceReflection>();  // the floor's reflection, off while paused
		floor.AddComponent<SurfaceReflectionDisablerOnPause>();
		GameObject ground = Node("GroundCollider", root, Vector3.zero);
		Box(ground, new Vector3(0f, -0.5f, 5f), new Vector3(60f, 1f, 60f), false);
		if (!arena)
			return;
		for (int i = 0; i < 6; i++)
		{
			GameObject flash = Node("FxStadiumFlash" + i, root, new Vector3(i % 2 == 0 ? -14f : 14f, 6f, (i / 2) * 8f), "FxStadiumFlash");
			ParticleSystem ps = flash.AddComponent<ParticleSystem>();
			ps.playOnAwake = false;
			ps.loop = false;
		}
	}

	// BasketRoot (turned 90 degrees as GameManager sets it before each shot) -> BasketUpDownRoot (local y 1.97122)
	// -> hoop (Basket) with its rim, triggers and net, intact and breakable backboards. Local x points back down
	// the court, so the hoop sits 0.45 in front of the pivot.
	static GameObject Basket(GameObject root)
	{
		GameObject basketRoot = Node("BasketRoot", root, BasketPivot, "BasketRoot");
		basketRoot.transform.rotation = Quaternion.AngleAxis(90f, Vector3.up);
		GameObject upDown = Node("BasketUpDownRoot", basketRoot, new Vector3(0f, BasketUpDownY, 0f), "BasketUpDownRoot");
		Vector3 hoop = new Vector3(BasketPivot.z - HoopZ, HoopY - BasketUpDownY, 0f);

		GameObject basket = Node("Basket", upDown, hoop, "Basket");
		Mesh(basket, "basket_iron");
		for (int i = 0; i < 16; i++)
		{
			float a = i * Mathf.PI / 8f;
			GameObject iron = Node("Iron" + i, basket, new Vector3(Mathf.Cos(a) * RimRadius, 0f, Mathf.Sin(a) * RimRadius), "Iron");
			iron.AddComponent<SphereCollider>().radius = 0.025f;
		}
		// The ball passes the hoop trigger, then the basket trigger just below; lingering over 0.2 s between
		// the two (on the rim) makes the basket not perfect.
		GameObject hoopTrigger = Node("HoopTrigger", basket, Vector3.zero);
		Box(hoopTrigger, Vector3.zero, new Vector3(0.36f, 0.1f, 0.36f), true);
		hoopTrigger.AddComponent<HoopTrigger>();
		GameObject trigger = Node("BasketTrigger", basket, new Vector3(0f, -0.25f, 0f));
		SphereCollider sc = trigger.AddComponent<SphereCollider>();
		sc.radius = 0.1f;
		sc.isTrigger = true;
		trigger.AddComponent<BasketTrigger>();

		GameObject cloth = Node("Cloth", upDown, hoop, "Cloth");
		cloth.AddComponent<ClothController>();
		GameObject net = Node("net", cloth, new Vector3(0f, -0.2f, 0f));
		net.AddComponent<InteractiveCloth>();
		Mesh(net, "basket_net");

		GameObject board = Node("Backboard", upDown, new Vector3(0.05f, HoopY + 0.375f - BasketUpDownY, 0f), "Backboard");
		Mesh(board, "backboard");
		Box(board, Vector3.zero, new Vector3(0.05f, 1.05f, 1.8f), false);

		GameObject broken = Node("BasketAnimated", upDown, new Vector3(0.05f, HoopY + 0.375f - BasketUpDownY, 0f), "BasketAnimated");
		UiKit.Anim(Node("backboard_broken", broken, Vector3.zero), "animated_backb_anim", 3f);
		return basketRoot;
	}

	// Players (PlayersManager) -> the shooter (PlayerAnimation, PlayerGfxConfiguration, FaceGfxConfiguration)
	// -> the rig; the rig's held ball is the launch point: 2.2 up and 0.3 in front of the shooter's feet.
	static void Shooter(GameObject root)
	{
		GameObject players = Node("Players", root, Vector3.zero, "Players");
		GameObject shooter = Node("Player", players, Vector3.zero);
		PlayerAnimation pa = shooter.AddComponent<PlayerAnimation>();
		UiKit.FillTextures(shooter.AddComponent<PlayerGfxConfiguration>());
		FaceGfxConfiguration face = shooter.AddComponent<FaceGfxConfiguration>();
		face.isPlayer = true;
		UiKit.Faces(face);
		players.AddComponent<PlayersManager>().playerGo = shooter;

		GameObject model = Rig(shooter, "mnb_player", new Vector3(0f, 2.2f, 0.3f),
			"IdleWithBall", 1f, "IdleNoBall", 1f, "StartShoot", 1f, "Shoot", 1f, "Happy1", 2f, "Happy2", 2f, "Happy3", 2f,
			"Sad1", 2f, "Sad2", 2f, "HalfTime1", 2f, "HalfTime2", 2f, "Slideshow1", 4f, "Slideshow2", 4f);
		pa.player = model;
		pa.playerGfx = model.transform.Find("player").gameObject;
		pa.fakeBall = model.transform.Find("ball").gameObject;
		pa.shadowTarget = Pelvis(model);
		pa.playerShadow = Shadow(root, "PlayerShadow");
		pa.bounceClips = new[] { Sound("dribble0"), Sound("dribble1") };
	}

	// The three opponents, each with its rig; only the jumper has a capsule on the rig's "player", the body
	// Ball reports hits on. Their spots are set by their OnSetup.
	static void Opponents(GameObject root, GameObject basketRoot)
	{
		GameObject jumper = Node("PlayerJumping", root, new Vector3(0f, 0f, 8f));
		PlayerJumpingAnimation jump = jumper.AddComponent<PlayerJumpingAnimation>();
		Opponent(jumper, 2);
		GameObject model = Rig(jumper, "mnb_opponent_jumping", new Vector3(0.3f, 1f, 0.3f),
			"JumpingStay", 1f, "Jumping", 2f, "OpponentHappy1", 2f, "OpponentHappy2", 2f, "OpponentHappy3", 2f);
		jump.player = model;
		jump.playerGfx = Capsule(model);
		jump.shadowTarget = Pelvis(model);
		jump.playerShadow = Shadow(root, "JumpingShadow");
		jump.springGo = jump.shadowTarget.transform.Find("Bip01 Spine").Find("Bip01 L Thigh").GetChild(0).GetChild(0).Find("molla_L").gameObject;

		GameObject sitter = Node("PlayerBasketRotation", root, new Vector3(0f, 0f, 13.17951f));
		PlayerBasketRotationAnimation rot = sitter.AddComponent<PlayerBasketRotationAnimation>();
		Opponent(sitter, 0);
		model = Rig(sitter, "mnb_opponent_rotation", new Vector3(0.3f, 1f, 0.3f),
			"RotatingBasketStay", 1f, "RotatingBasket", 2f, "RotatingBasketEnd", 0.8f, "OpponentHappy1", 2f, "OpponentHappy2", 2f, "OpponentHappy3", 2f);
		rot.player = model;
		rot.playerGfx = model.transform.Find("player").gameObject;
		rot.basketAnim = basketRoot;
		rot.shadowTarget = Pelvis(model);
		rot.playerShadow = Shadow(root, "RotationShadow");

		GameObject hanger = Node("PlayerBasketUpDown", root, new Vector3(0f, 0f, 13.17951f));
		PlayerBasketUpDownAnimation upDown = hanger.AddComponent<PlayerBasketUpDownAnimation>();
		Opponent(hanger, 1);
		model = Rig(hanger, "mnb_opponent_updown", new Vector3(0.3f, 1f, 0.3f),
			"AttachToBasketStay", 1f, "AttachToBasketPrepare", 1f, "AttachToBasket", 2f, "AttachToBasketLoop", 1f, "AttachToBasketEnd", 0.8f,
			"OpponentHappy1", 2f, "OpponentHappy2", 2f, "OpponentHappy3", 2f);
		upDown.player = model;
		upDown.playerGfx = model.transform.Find("player").gameObject;
		upDown.basketAnim = basketRoot.transform.Find("BasketUpDownRoot").gameObject;
		upDown.shadowTarget = Pelvis(model);
		upDown.playerShadow = Shadow(root, "UpDownShadow");
	}

	// The character rig of reference/scenes.md §1.3 under owner: model (Animation with the clips) -> ball,
	// player (exported z-up) -> head1..3, body, Bip01 -> Pelvis -> Spine -> thighs (springs) and Spine1 chain -> Head
	// (band, beard, moustache, hair1..5).
	static GameObject Rig(GameObject owner, string name, Vector3 ball, params object[] clips)
	{
		GameObject model = Node(name, owner, Vector3.zero);
		Anim(model, clips);
		Mesh(Node("ball", model, ball), "ball_diffuse");
		GameObject player = Node("player", model, Vector3.zero);
		player.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
		for (int i = 1; i <= 3; i++)
			UiKit.Skinned(Node("head" + i, player, Vector3.zero), "mnb_pl_face", "mnb_pl_skin_head" + i);  // face first: FaceGfxConfiguration's .material
		UiKit.Skinned(Node("body", player, Vector3.zero), "mnb_pl_suit", "mnb_pl_skin", "mnb_pl_shoes", "mnb_pl_hair");
		GameObject pelvis = Node("Bip01 Pelvis", Node("Bip01", player, Vector3.zero), new Vector3(0f, 0f, 1f));
		GameObject spine = Node("Bip01 Spine", pelvis, new Vector3(0f, 0f, 0.1f));
		foreach (string side in new[] { "L", "R" })
		{
			GameObject leg = Node("Bip01 " + side + " Thigh", spine, new Vector3(side == "L" ? -0.12f : 0.12f, 0f, -0.1f));
			leg = Node("Bip01 " + side + " Calf", leg, new Vector3(0f, 0f, -0.45f));
			leg = Node("Bip01 " + side + " Foot", leg, new Vector3(0f, 0f, -0.5f));
			Mesh(Node("molla_" + side, leg, new Vector3(0f, 0f, -0.05f)), "spring");
		}
		GameObject head = Node("Bip01 Spine1", spine, new Vector3(0f, 0f, 0.2f));
		head = Node("Bip01 Spine2", head, new Vector3(0f, 0f, 0.2f));
		head = Node("Bip01 Neck", head, new Vector3(0f, 0f, 0.25f));
		head = Node("Bip01 Head", head, new Vector3(0f, 0f, 0.1f));
		foreach (string part in new[] { "band", "beard", "moustache", "hair1", "hair2", "hair3", "hair4", "hair5" })
			Mesh(Node(part, head, Vector3.zero), "mnb_pl_" + part);
		return model;
	}

	static void Opponent(GameObject go, int look)
	{
		OpponentGfxConfiguration gfx = go.AddComponent<OpponentGfxConfiguration>();
		gfx.opponentConfigurationId = look;
		UiKit.FillTextures(gfx);
	}

	static GameObject Pelvis(GameObject model)
	{
		return model.transform.Find("player").Find("Bip01").Find("Bip01 Pelvis").gameObject;
	}

	// The opponent's body collider on the rig's "player" (z up): the jumper grows it while jumping.
	static GameObject Capsule(GameObject model)
	{
		GameObject player = model.transform.Find("player").gameObject;
		CapsuleCollider cc = player.AddComponent<CapsuleCollider>();
		cc.direction = 2;
		cc.radius = 0.4f;
		cc.height = 2.2f;
		cc.center = new Vector3(0f, 0f, 1.2f);
		return player;
	}

	static GameObject Shadow(GameObject root, string name)
	{
		GameObject shadow = Node(name, root, new Vector3(0f, 0.075f, 0f));
		Mesh(shadow, "blob_shadow");
		return shadow;
	}

	// The ball: Rigidbody (mass 1, so the impulse InputManager computes is the launch velocity), radius 0.12,
	// its MeshRenderer first so that .renderer is it, then the trail.
	static void BallObject(GameObject root)
	{
		GameObject go = Node("Ball", root, new Vector3(0f, 0.17f, 5f), "Ball");
		go.AddComponent<Rigidbody>();
		go.AddComponent<SphereCollider>().radius = 0.12f;
		Mesh(go, "ball_diffuse");
		go.AddComponent<TrailRenderer>().sharedMaterial = UiKit.Material("ball_trail");
		Ball ball = go.AddComponent<Ball>();
		ball.NormalTrailTexture = UiKit.Texture("trail_normal");
		ball.FlameTrailTexture = UiKit.Texture("trail_flame");
		ball.bounceClips = new[] { Sound("ball_bounce0"), Sound("ball_bounce1"), Sound("ball_bounce2") };
		ball.ironClip = Sound("ball_iron");
		ball.backboardClip = Sound("ball_backboard");
		ball.kickFiredSnd = Sound("ball_fire_loop");
		ball.fxFireEffect = Prefab("FxBallFire", p => p.AddComponent<ParticleSystem>());
		ball.fxSuperShotEffect = Prefab("FxSuperShot", p => { p.AddComponent<ParticleSystem>(); p.AddComponent<CFX_AutoRotate>().rotation = new Vector3(0f, 0f, 360f); });

		BallTrajectory bt = go.AddComponent<BallTrajectory>();
		bt.trajectoryArrowPrefab = Prefab("TrajectoryArrow", p => Mesh(p, "trajectory_arrow"));
		bt.trajectoryCrossPrefab = Prefab("TrajectoryCross", p => Mesh(p, "trajectory_cross"));
		bt.DotPrefab = Prefab("TrajectoryDot", p => Mesh(p, "trajectory_dot"));
		bt.PolylineMaterial = UiKit.Material("trajectory_line");
		bt.PolylineGhostMaterial = UiKit.Material("trajectory_ghost");
		bt.PolylineHelpMaterial = UiKit.Material("trajectory_help");
		bt.PolylineRedMaterial = UiKit.Material("trajectory_red");
		bt.CrossMaterial = UiKit.Material("trajectory_cross");
		bt.DotMaterial = UiKit.Material("trajectory_dot");
		bt.DotImprovedMaterial = UiKit.Material("trajectory_dot_improved");
	}

	// The main camera: state machine over the 15 CameraManager.CamStates (starting in freeze, which touches
	// nothing before OnLevelStarted), interpolator, states with their framing offsets (local to the players or
	// the obstacle, which face the basket or the shooter), and the slide-show and super-shot clips of this level.
	static void MainCamera(GameObject root, int firstShow)
	{
		GameObject go = Node("MainCamera", root, new Vector3(-7f, 4.5f, 2f), "MainCamera");
		go.transform.LookAt(new Vector3(0f, 2f, 9f));
		go.AddComponent<Camera>().fieldOfView = 60f;
		Anim(go, "camera_show" + firstShow, 6f, "camera_show" + (firstShow + 1), 6f, "camera_show" + (firstShow + 2), 6f,
			"camera_shot1", 3f, "camera_shot2", 3f);
		FiniteStateMachine fsm = go.AddComponent<FiniteStateMachine>();
		fsm.stateNames = CamStems;
		fsm.startState = (int)CameraManager.CamStates.freeze;
		go.AddComponent<CameraInterpolator>();
		CameraStates cs = go.AddComponent<CameraStates>();
		cs.IdleSourceOffset = new Vector3(0f, 2.5f, -4f);
		cs.IdleTargetOffset = new Vector3(0f, 2.5f, 6f);
		cs.happySourceOffset = new Vector3(0.8f, 1.7f, 3.5f);
		cs.happyTargetOffset = new Vector3(0f, 1.3f, 0f);
		cs.halfTimeSourceOffset = new Vector3(-0.8f, 1.9f, 4.5f);
		cs.prepareSourceOffset = new Vector3(1.5f, 2f, -3.5f);
		cs.prepareTargetOffset = new Vector3(0f, 1.8f, 4f);
		cs.obstacleSourceOffset = new Vector3(1.5f, 2f, 4f);
		cs.obstacleTargetOffset = new Vector3(0f, 1.5f, 0f);
		cs.obstacleSourceOffsetTo = new Vector3(-1.5f, 2.5f, 5f);
		cs.obstacleTargetOffsetTo = new Vector3(0f, 1.5f, 0f);
		cs.superShotSourceOffset = new Vector3(1.2f, 1.8f, -2.5f);
		cs.superShotTargetOffset = new Vector3(0f, 2f, 6f);
		go.AddComponent<CameraManager>();
	}

	// Flyer prefabs (reference/scenes.md §3): the big one's "animation" child holds textField, textFieldNumber and
	// the two swooshes; the text flyer's holds textField and textFieldStroke.
	static void FlyerBig(GameObject p)
	{
		GameObject anim = UiKit.Anim(Node("animation", p, Vector3.zero), "flyer_big", 1.5f).gameObject;
		UiKit.Text("textField", anim);
		UiKit.Text("textFieldNumber", anim);
		Mesh(Node("svolaz_good", anim, Vector3.zero, null, false), "svolaz_good");
		Mesh(Node("svolaz_perfect", anim, Vector3.zero, null, false), "svolaz_perfect");
	}

	static void FlyerSmall(GameObject p)
	{
		p.tag = "Flyer_SMALL";
		p.transform.localScale = new Vector3(1f, 0.5f, 1f);
		UiKit.Text("textField", p);
	}

	static void FlyerText(GameObject p)
	{
		GameObject anim = UiKit.Anim(Node("animation", p, Vector3.zero), "flyer_text", 3f).gameObject;
		UiKit.Text("textFieldStroke", anim);
		UiKit.Text("textField", anim);
	}

	static void FlyerLastShot(GameObject p)
	{
		UiKit.Text("textField", UiKit.Anim(Node("animation", p, Vector3.zero), "flyer_last_shot", 3.5f).gameObject);
	}

	// ---- editor-like helpers ----

	static GameObject Node(string name, GameObject parent, Vector3 localPosition, string tag = null, bool active = true)
	{
		GameObject go = SceneKit.Node(name, parent, tag, active);
		go.transform.localPosition = localPosition;
		return go;
	}

	// A prefab (outside any scene), made once and reused by every load of the levels.
	static GameObject Prefab(string name, System.Action<GameObject> fill)
	{
		GameObject prefab;
		if (prefabs.TryGetValue(name, out prefab) && prefab != null)
			return prefab;
		prefab = Engine.CreatePrefab(name);
		fill(prefab);
		prefabs[name] = prefab;
		return prefab;
	}

	static void Box(GameObject go, Vector3 center, Vector3 size, bool trigger)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = center;
		box.size = size;
		box.isTrigger = trigger;
	}

	// An Animation with placeholder clips, given as name, length pairs.
	static void Anim(GameObject go, params object[] clips)
	{
		Animation anim = go.AddComponent<Animation>();
		for (int i = 0; i < clips.Length; i += 2)
			anim.AddClip(new AnimationClip { name = (string)clips[i], length = (float)clips[i + 1] }, (string)clips[i]);
	}

	static void Mesh(GameObject go, string material)
	{
		go.AddComponent<MeshFilter>().sharedMesh = UiKit.Mesh(go.name);
		go.AddComponent<MeshRenderer>().sharedMaterial = UiKit.Material(material);
	}

	// An inspector-assigned sound (not loaded from Resources).
	static AudioClip Sound(string name)
	{
		return new AudioClip(name, 0.5f);
	}
}
