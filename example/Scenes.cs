using UnityEngine;

/// <summary>
/// The scenes the game loads by name, built in code from the project's real classes with the
/// objects their inspector fields need, as the engine builds them from its scene files. Art is a
/// blank placeholder; nothing is drawn.
/// </summary>
public static partial class Scenes
{
	/// <summary>Registers every scene the game loads by name.</summary>
	public static void Register()
	{
		Engine.RegisterScene("StartScene", BuildStartScene);
		RegisterLevelSelect();
		RegisterPlay();
		Engine.RegisterPrefab("Prefabs/GameEnv/Dialog/PurchaseDialog", () => Shop("PurchaseDialog", null, ShopItem.ItemType.coin, null).gameObject);
		RegisterSocial();
	}

	static Camera sceneCamera;

	static GameObject Make(string name, GameObject parent, float x, float y)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	static void MakeCamera()
	{
		GameObject go = Make("Main Camera", null, 0, 0);
		go.tag = "MainCamera";
		sceneCamera = go.AddComponent<Camera>();
	}

	/// <summary>A GeneralButton with its collider, back sprite and the scene's camera.</summary>
	static GeneralButton Button(string name, GameObject parent, float x, float y)
	{
		GameObject go = Make(name, parent, x, y);
		GeneralButton button = go.AddComponent<GeneralButton>();
		button.collider = go.AddComponent<BoxCollider2D>();
		button.buttonBackSprite = go.AddComponent<SpriteRenderer>();
		button.camera = sceneCamera;
		return button;
	}

	/// <summary>An NGUI button whose click runs the handler the scene wires to it.</summary>
	static UIButton NguiButton(string name, GameObject parent, MonoBehaviour target, string handler)
	{
		UIButton button = Make(name, parent, 0, 0).AddComponent<UIButton>();
		button.onClick.Add(new EventDelegate(target, handler));
		return button;
	}

	/// <summary>An NGUI toggle whose change runs the handler the scene wires to it.</summary>
	static UIToggle Toggle(string name, GameObject parent, MonoBehaviour target, string handler)
	{
		UIToggle toggle = Make(name, parent, 0, 0).AddComponent<UIToggle>();
		toggle.onChange.Add(new EventDelegate(target, handler));
		return toggle;
	}

	static void BuildStartScene()
	{
		MakeCamera();
		PlaceServerManager();
		StartSceneManager manager = Make("StartSceneManager", null, 0, 0).AddComponent<StartSceneManager>();
		GameObject ui = Make("UI", null, 0, 0);
		manager.playButton = Button("playButton", ui, 0, 0);
		manager.facebookLoginButton = Button("facebookLoginButton", ui, 0, -1.5f);
		manager.facebookLogoutButton = NguiButton("facebookLogoutButton", ui, manager, "OnLogoutFacebook");
		manager.musicMuteButton = Toggle("musicMuteButton", ui, manager, "OnMuteCheck");
		manager.soundMuteButton = Toggle("soundMuteButton", ui, manager, "OnMuteSound");
		NguiButton("helpButton", ui, manager, "OnHelpDialog");
		manager.loginScreen = Make("loginScreen", null, 0, 0);

		GameObject help = Make("helpDialog", null, 0, 0);
		manager.helpDialog = help.AddComponent<HelpScript>();
		manager.helpDialog.HelpSteps = new GameObject[3];
		for (int i = 0; i < 3; i++) manager.helpDialog.HelpSteps[i] = Make("helpStep" + (i + 1), help, 0, 1);
		manager.helpDialog.nextButton = Button("nextButton", help, 1.5f, -3);
		manager.helpDialog.closeButton = Button("closeButton", help, -1.5f, -3);
		help.SetActive(false);

		manager.quitDialog = Make("quitDialog", null, 0, 0);
		NguiButton("quitGameButton", manager.quitDialog, manager, "QuitGameButton");
		NguiButton("closeQuitButton", manager.quitDialog, manager, "CloseQuitDialog");
		manager.quitDialog.SetActive(false);
	}
}
