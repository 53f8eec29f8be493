using System.IO;
using UnityEngine;

// The `startup` scene and the prefabs it needs (Managers, splash screen, FX), built as the editor would.
static class StartupScene
{
	static GameObject managersPrefab;

	public static void Register()
	{
		managersPrefab = BuildManagers();
		Engine.RegisterScene("startup", Build);
	}

	// startup: Root [LevelRoot] -> StartPageController; ManagersAdder [managersSrc] beside it.
	static void Build()
	{
		GameObject root = SceneKit.Node("Root");
		root.AddComponent<LevelRoot>();
		SceneKit.Node("StartPageController", root).AddComponent<StartPageController>();
		SceneKit.Node("ManagersAdder").AddComponent<ManagersAdder>().managersSrc = managersPrefab;
	}

	// Managers (tag Managers) [TimeManager, AdvRootBehaviour]
	//   GameManagers (tag GameManagers) [GameAudioManager, GameManager, NorronorAPIManager, CheatsManager, RallentyManager]
	// GameAudioManager comes first so that its Start (which sets Instance) runs before GameManager.Start loads the ui.
	static GameObject BuildManagers()
	{
		GameObject root = Engine.CreatePrefab("Managers");
		root.tag = "Managers";
		root.AddComponent<TimeManager>();
		root.AddComponent<AdvRootBehaviour>();

		GameObject go = SceneKit.Node("GameManagers", root, "GameManagers");
		GameAudioManager audio = go.AddComponent<GameAudioManager>();
		audio.SOUNDS_PATH = "Sounds";
		audio.AUDIO_SOURCES = 8;
		audio.AudioEnabled = true;

		GameManager game = go.AddComponent<GameManager>();
		game.StageInfoXML = Xml("stages");
		game.SplashScreen = Splash();
		game.basketFireFx = Fx("FxBasketFire", false);
		game.basketExplosionFx = Fx("FxBasketExplosion", true);
		game.fireworksFx = Fx("FxFireworks", true);
		game.basketFx = Fx("FxBasket", true);
		game.enableTime = true;
		game.FlashesSpeed = GameManager.StadiumFlashesSpeed.NORMAL;
		game.FlashesCategory = GameManager.StadiumFlashesCategory.ALL_STADIUM;

		go.AddComponent<NorronorAPIManager>();
		go.AddComponent<CheatsManager>();
		go.AddComponent<RallentyManager>();
		return root;
	}

	// A TextAsset made from Assets/Xml/NAME.xml (the ui scene uses it for the localization table too).
	public static TextAsset Xml(string name)
	{
		TextAsset asset = new TextAsset(File.ReadAllText(Path.Combine(Application.dataPath, "Xml", name + ".xml")));
		asset.name = name;
		return asset;
	}

	// The splash prefab: a blank quad.
	static GameObject Splash()
	{
		GameObject root = Engine.CreatePrefab("SplashScreen");
		GameObject quad = SceneKit.Node("SplashQuad", root);
		quad.AddComponent<MeshFilter>().mesh = UiKit.Mesh("splash_quad");
		quad.AddComponent<MeshRenderer>().material = UiKit.Material("splash");
		return root;
	}

	// An effect prefab: the ParticleSystem the code plays, destroying itself when done if autoDestruct.
	static GameObject Fx(string name, bool autoDestruct)
	{
		GameObject root = Engine.CreatePrefab(name);
		root.AddComponent<ParticleSystem>();
		if (autoDestruct)
			root.AddComponent<CFX_AutoDestructShuriken>();
		return root;
	}
}
