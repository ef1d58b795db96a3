/*
 * Builds the whole game scene in code. An inactive Scene root holds the camera, the managers, the
 * canvas windows and the DrRoot object with its two scene components, while an inactive Assets
 * root holds the prefabs and the per-stage layouts. build wires the windows first, because the
 * scene components and the popup tables point at objects the window builders create. It then hands
 * the managers and settings to DrRoot and registers 36 coin layouts and 36 trap layouts. Nothing
 * runs until Activate turns the Scene root on; Host builds and activates the scene, then reads
 * Screens, Canvas and MainGameWindow from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AmazingAssets.CurvedWorld;
using MoreMountains.InfiniteRunnerEngine;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Zensator.DreamRunning.Example
{
    /// <summary>
    /// The scene the Unity editor would hold, built in code: every inspector field the scripts read is wired
    /// here, under an inactive root, and Activate starts it. Prefabs and Resources assets stay under another
    /// inactive root, as assets do outside a scene. Art is blank placeholders.
    /// </summary>
    public class DreamRunningScene
    {
        /// <summary>
        /// One blank AudioClip is made per name, in this order, for the sound manager's clip list.
        /// </summary>
        public static readonly string[] ClipNames =
        {
            "BGM_Lobby", "BGM_Stage1", "BGM_Stage2", "BGM_Stage3", "ButtonClick", "Coin", "CorrectAnswer", "WrongBlock"
        };

        /// <summary>
        /// Starts inactive; everything the game runs lives under it until Activate.
        /// </summary>
        public GameObject Root;
        /// <summary>
        /// Never activated, so the prefabs and layouts under it don't run as scene objects.
        /// </summary>
        public GameObject Assets;
        /// <summary>
        /// Set during build and read afterwards through these fields by Host.
        /// </summary>
        public DrRoot DrRoot;
        public DrWindow_Lobby LobbyWindow;
        public DrWindow_MainGame MainGameWindow;
        public DrWindow_Help HelpWindow;
        /// <summary>
        /// Parent of every window; Host.Screen reads its Text and InputField children for the
        /// report.
        /// </summary>
        public GameObject Canvas;

        /// <summary>Windows and popups, in screen order, for the host to say which are open.</summary>
        public readonly List<GameObject> Screens = new();

        /// <summary>
        /// The scene comes back built but inactive, so the caller must still call Activate, as Host
        /// does.
        /// </summary>
        public static DreamRunningScene Build()
        {
            PlayerLoop.Clear();
            var scene = new DreamRunningScene();
            scene.build();
            return scene;
        }

        /// <summary>Like opening the scene in the player: Awake and OnEnable now, Start on the first frame.</summary>
        public void Activate()
        {
            Root.SetActive(true);
        }

        private void build()
        {
            Root = new GameObject("Scene");
            // Deactivated before any child is added, so no component added during build gets Awake
            // or OnEnable until Activate.
            Root.SetActive(false);
            Assets = new GameObject("Assets");
            Assets.SetActive(false);
            var root = Root.transform;

            var camera = make("Main Camera", root);
            // Tagged MainCamera so Camera.main finds it; it sits at y 15, the height of the coin
            // and trap roots and the starting point.
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>().orthographicSize = 10;
            camera.transform.position = new Vector3(0, 15, -10);
            make("EventSystem", root).AddComponent<EventSystem>();
            make("CurvedWorld", root).AddComponent<CurvedWorldController>();
            make("WindowManager", root).AddComponent<JWindowManager>();
            var sound = make("SoundManager", root).AddComponent<JSoundManager>();
            sound.Clips = ClipNames.Select(n => new AudioClip { name = n }).ToList();
            var effects = make("EffectManager", root).AddComponent<DrEffectManager>();
            // Effect prefabs live under Assets; the second argument becomes each one's Duration.
            effects.Prefabs.StarGoal = effect("StarGoal", 1);
            effects.Prefabs.CoinEffect = effect("CoinEffect", 0.5f);
            effects.Prefabs.AnswerEffect = effect("AnswerEffect", 1);
            effects.Prefabs.TrapHitEffect = effect("TrapHitEffect", 1);
            effects.Prefabs.SpeedEffect = effect("SpeedEffect", 0);
            var startingPoint = make("StartingPoint", root);
            // z 0.41 is the centre entry of s_lanes, and y 15 matches the coin and trap roots, so
            // the point sits on the centre lane at track height.
            startingPoint.transform.position = new Vector3(-9, 15, 0.41f);

            // Full-HD reference size; the main game window is given the same size.
            Canvas = make("Canvas", root, true);
            ((RectTransform)Canvas.transform).sizeDelta = new Vector2(1920, 1080);
            // Windows come first: the scene components below take LobbyWindow and MainGameWindow,
            // and buildMainGameWindow needs HelpWindow already made for its Help slot.
            buildLobbyWindow();
            buildHelpWindow();
            buildMainGameWindow();

            var drRootObject = make("DrRoot", root);
            DrRoot = drRootObject.AddComponent<DrRoot>();
            // The scene manager sits on the same object as DrRoot, and the two scene components
            // are its children.
            var sceneManager = drRootObject.AddComponent<JSceneManager>();
            var lobbyScene = make(nameof(DrScene_Lobby), drRootObject.transform).AddComponent<DrScene_Lobby>();
            lobbyScene.Window = LobbyWindow;
            var mainGame = make(nameof(DrScene_MainGame), drRootObject.transform).AddComponent<DrScene_MainGame>();
            // Must follow buildMainGameWindow, because it finds QuestionBox and QuestionText under
            // the main game HUD by name.
            buildMainGameScene(mainGame);

            DrRoot.Manager.SceneManager = sceneManager;
            DrRoot.Manager.SoundManager = sound;
            DrRoot.Manager.Scene_Lobby = lobbyScene;
            DrRoot.Manager.Scene_MainGame = mainGame;
            DrRoot.Setting.StartingPoint = startingPoint;
            // The quiz table is read from disk under Application.dataPath at build time; if the
            // file is missing, File.ReadAllText throws and the build stops here.
            DrRoot.Setting.DataInfoJson = new TextAsset(File.ReadAllText(Path.Combine(Application.dataPath, "Resources/00. DataInfo/QuizTable.txt")));
            // Added after the windows, so as the later sibling it draws over them; it starts
            // hidden.
            var blur = make("UIBlur", Canvas.transform, true).AddComponent<Image>();
            blur.material = new Material { name = "Blur" };
            blur.gameObject.SetActive(false);
            DrRoot.UIBlurImage = blur;
            // Added last under the canvas, so it covers everything, the blur included; alpha 0
            // starts it clear.
            DrRoot.FadeInOutImage = make("FadeInOut", Canvas.transform, true).AddComponent<Image>();
            DrRoot.FadeInOutImage.color = new Color(0, 0, 0, 0);

            // Six main stages by six sub-stages, each pair getting its own coin and trap layout.
            // The seed main * 7 + sub gives 8 for 1-1 and 48 for 6-6. Because sub stays below 7,
            // the seed is distinct for all 36 pairs, and it shifts the lane pattern from stage to
            // stage.
            for (var main = 1; main <= 6; main++)
            {
                for (var sub = 1; sub <= 6; sub++)
                {
                    // Uses the coin and trap prefabs that buildMainGameScene stored in
                    // mainGame.Setting, so that call must come before this loop.
                    Resources.Register($"00. DataInfo/ObjectDatas/Coin_{main}_{sub}", coinLayout(mainGame.Setting.CoinPrefab, main * 7 + sub));
                    Resources.Register($"00. DataInfo/ObjectDatas/Trap_{main}_{sub}", trapLayout(mainGame.Setting.TrapPrefab, main * 7 + sub));
                }
            }
        }

        private void buildLobbyWindow()
        {
            // Starts hidden; Screens lists it so Host reports when it opens.
            var window = make("Window_Lobby", Canvas.transform, true, false);
            Screens.Add(window);
            LobbyWindow = window.AddComponent<DrWindow_Lobby>();
            var title = make("Title", window.transform, true);
            // The title object is the window's PostWindow; the login fields and their two error
            // notices hang under it.
            LobbyWindow.PostWindow = title;
            text("TitleText", title.transform, "드림 러닝");
            // Id field 400 above centre, with the password field 60 below it.
            LobbyWindow.LoginInfo.Id = input("LoginId", title.transform, new Vector3(0, 400, 0));
            LobbyWindow.LoginInfo.Password = input("LoginPassword", title.transform, new Vector3(0, 340, 0));
            LobbyWindow.LoginInfo.PopupIdError = notice("Popup_IdError", title.transform, "아이디를 확인해 주세요.");
            LobbyWindow.LoginInfo.PopupPasswordError = notice("Popup_PasswordError", title.transform, "비밀번호를 입력해 주세요.");

            // One slot per ePopupType member, None through Result, so the int of any member is a
            // valid index; None, Help, Pause and Result stay null in the lobby.
            var popups = new GameObject[11];
            popups[(int)ePopupType.SignUp] = popup("Popup_SignUp", window.transform, "회원가입");
            popups[(int)ePopupType.GradeSelect] = popup("Popup_GradeSelect", window.transform, "학년 선택");
            popups[(int)ePopupType.Lobby] = popup("Popup_Lobby", window.transform, "로비");
            popups[(int)ePopupType.StageSelect] = popup("Popup_StageSelect", window.transform, "대주제 선택");
            popups[(int)ePopupType.SubStageSelect] = popup("Popup_SubStageSelect", window.transform, "소주제 선택");
            popups[(int)ePopupType.MyInfo] = popup("Popup_MyInfo", window.transform, "내 정보");
            popups[(int)ePopupType.RankInfo] = popup("Popup_RankInfo", window.transform, "랭킹");
            LobbyWindow.Setting.Popups = popups;

            var gradeSelect = popups[(int)ePopupType.GradeSelect].transform;
            LobbyWindow.GuestLoginPopup.GradeText = text("GradeText", gradeSelect, "학년을 고르세요");
            // A hidden tab holding one label per grade, 3 through 6.
            var tab = make("GradeTab", gradeSelect, true, false);
            for (var grade = 3; grade <= 6; grade++)
                text("Grade" + grade, tab.transform, grade + "학년");
            LobbyWindow.GuestLoginPopup.TabRoot = tab;

            var signUp = popups[(int)ePopupType.SignUp].transform;
            LobbyWindow.SignUpInfo.SignUpInputs = new StringInputFieldDictionary();
            // y drops by 60 before each field is placed, so the eight fields sit at 200, 140 and
            // so on down to -220.
            var y = 260;
            foreach (var key in new[] { "Id", "Password", "PasswordCheck", "Name", "School", "Grade", "Class", "Number" })
            {
                var field = input("SignUp_" + key, signUp, new Vector3(0, y -= 60, 0));
                // Each field gets a half-transparent placeholder showing its key and a hidden
                // error label, and the dictionary maps that key to the field.
                text("PlaceHolder", field.transform, key).color = new Color(1, 1, 1, 0.5f);
                text("ErrorText", field.transform, "비밀번호가 일치하지 않습니다.").gameObject.SetActive(false);
                LobbyWindow.SignUpInfo.SignUpInputs.Add(key, field);
            }
            // Notices are popups with a Button; this one hangs under the sign-up popup, so it can
            // show only while sign-up is open.
            LobbyWindow.SignUpInfo.PopupSignUpConfirm = notice("Popup_SignUpConfirm", signUp, "가입 신청이 완료되었습니다.");
            LobbyWindow.Popup_ServiceLaterNotice = notice("Popup_ServiceLaterNotice", window.transform, "서비스 준비중입니다.");
        }

        private void buildHelpWindow()
        {
            // Before the main game window, so a click on the open help window reaches it first.
            var window = make("Window_Help", Canvas.transform, true, false);
            Screens.Add(window);
            HelpWindow = window.AddComponent<DrWindow_Help>();
            // An empty popup table rather than none.
            HelpWindow.Setting.Popups = new GameObject[0];
            HelpWindow.CurrentImage = make("HelpImage", window.transform, true).AddComponent<Image>();
            HelpWindow.Tx_Explanation = text("Explanation", window.transform);
            // Fills every slot of the Sprites array that DrWindow_Help provides with a named blank
            // sprite, Help1 upward.
            for (var i = 0; i < HelpWindow.Sprites.Length; i++)
                HelpWindow.Sprites[i] = new Sprite { name = "Help" + (i + 1) };
        }

        private void buildMainGameWindow()
        {
            var window = make("Window_MainGame", Canvas.transform, true, false);
            ((RectTransform)window.transform).sizeDelta = new Vector2(1920, 1080);
            Screens.Add(window);
            var w = MainGameWindow = window.AddComponent<DrWindow_MainGame>();
            var hud = make("HUD", window.transform, true);
            // HUD is the PostWindow; buildMainGameScene finds QuestionBox and QuestionText under
            // it by name, so those names must stay.
            w.PostWindow = hud;
            w.TimerInfo.TimerText = text("TimerText", hud.transform);
            w.TimerInfo.TimerAnim = w.TimerInfo.TimerText.gameObject.AddComponent<Animator>();
            w.ScoreInfo.ScoreText = text("ScoreText", hud.transform);
            var mark = make("AnswerMark", hud.transform, true);
            // O and X marks start hidden under AnswerMark.
            text("Correct", mark.transform, "O").gameObject.SetActive(false);
            text("Wrong", mark.transform, "X").gameObject.SetActive(false);
            w.ScoreInfo.AnswerMark = mark;
            var itemGroup = make("ItemGroup", hud.transform, true);
            // Placed 800 right of and 450 above the centre of the 1920x1080 window, near its
            // top-right corner.
            itemGroup.transform.localPosition = new Vector3(800, 450, 0);
            make("CandyIcon", itemGroup.transform, true).AddComponent<Image>();
            w.ItemInfo.CandyCountText = text("CandyCountText", itemGroup.transform);
            // CandyImage starts hidden, unlike the candy icon beside it.
            w.ItemInfo.CandyImage = make("CandyImage", itemGroup.transform, true, false);
            w.ItemInfo.CandyImage.AddComponent<Image>();
            w.CurrentMoveDistanceText = text("DistanceText", hud.transform);
            w.CurrentMoveSpeed = text("SpeedText", hud.transform);
            w.InputSetting.Joystick = make("Joystick", hud.transform, true).AddComponent<Joystick>();
            var question = make("QuestionBox", hud.transform, true);
            question.AddComponent<Image>();
            // QuestionText is a sibling of QuestionBox under the HUD, not its child.
            text("QuestionText", hud.transform);

            w.GuiSetting.ReadyAnimUI = text("Ready", window.transform, "Ready").gameObject;
            w.GuiSetting.ReadyAnimUI.SetActive(false);
            w.GuiSetting.StartAnimUI = text("Start", window.transform, "Start!").gameObject;
            // Start begins 1500 right of centre, past the 960 half-width, at 0.3 scale, and hidden
            // like Ready.
            w.GuiSetting.StartAnimUI.transform.localPosition = new Vector3(1500, 0, 0);
            w.GuiSetting.StartAnimUI.transform.localScale = new Vector3(.3f, .3f, .3f);
            w.GuiSetting.StartAnimUI.SetActive(false);
            w.GuiSetting.BlockUI = make("BlockUI", window.transform, true, false);

            // Twelve slots, one more than ePopupType has members; any slot not set here stays
            // null.
            var popups = new GameObject[12];
            popups[(int)ePopupType.RankInfo] = popup("Popup_GameRankInfo", window.transform, "랭킹");
            // Help reuses the separate help window under the canvas rather than a popup under this
            // window.
            popups[(int)ePopupType.Help] = HelpWindow.gameObject;
            popups[(int)ePopupType.Pause] = popup("Popup_Pause", window.transform, "일시정지");
            var result = popups[(int)ePopupType.Result] = popup("Popup_Result", window.transform, "결과");
            // Indexed by the window's own enum rather than ePopupType.
            popups[(int)DrWindow_MainGame.eActivePopupType.BanPopUp] = popup("Popup_Ban", window.transform, "잠시 쉬어가요");
            w.Setting.Popups = popups;

            var r = w.ResultInfo;
            r.ResultPopupWindow = result;
            r.Succeeded = text("Succeeded", result.transform, "성공!").gameObject;
            r.Failed = text("Failed", result.transform, "실패").gameObject;
            r.ScoreText = text("ResultScore", result.transform);
            r.AnswerText = text("ResultCorrect", result.transform);
            r.WrongAnswerText = text("ResultWrong", result.transform);
            r.QuestionText = text("NoteQuestion", result.transform);
            r.ListCountText = text("NoteCount", result.transform);
            // Fills the first three Stars slots, one label per star.
            for (var i = 0; i < 3; i++)
                r.Stars[i] = text("Star" + (i + 1), result.transform, "★").gameObject;
        }

        private void buildMainGameScene(DrScene_MainGame mainGame)
        {
            mainGame.Window = MainGameWindow;
            var hud = MainGameWindow.PostWindow.transform;
            // Quiz is a child of the main game scene, while its question parts come from the HUD
            // built earlier.
            var quiz = mainGame.Quiz = make("Quiz", mainGame.transform).AddComponent<DrQuiz>();
            quiz.QuestionRoot = hud.Find("QuestionBox").gameObject;
            quiz.QuestionText = hud.Find("QuestionText").GetComponent<Text>();
            // Answers are placed under AnswerRoot; Host.Screen reads their TextMeshPro texts and
            // lanes from there.
            quiz.AnswerRoot = make("AnswerRoot", quiz.transform).transform;
            quiz.AnswerPrefab = answerPrefab();
            mainGame.MainActorPrefab = runnerPrefab();
            mainGame.Setting.CoinPrefab = coinPrefab();
            // Four trap prefabs whose index matches ePrefabType Trap01 to Trap04, so trapLayout's
            // i % 4 cycles the kinds in enum order.
            mainGame.Setting.TrapPrefab = Enumerable.Range(0, 4).Select(i => trapPrefab((ePrefabType)i)).ToArray();
            // One background prefab under Assets fills every slot up to MaxBackgroundCount.
            var background = backgroundPrefab("Background", Assets.transform);
            for (var i = 0; i < DrScene_MainGame.NBackgroundInfo.MaxBackgroundCount; i++)
                mainGame.BackgroundInfo.BackgroundPrefabs[i] = background.gameObject;
            // A second background lives under the scene itself, at y -1000, far below the y 15
            // track.
            mainGame.EditBackground = backgroundPrefab("EditBackground", mainGame.transform);
            mainGame.EditBackground.transform.position = new Vector3(0, -1000, 0);
        }

        private Parallax backgroundPrefab(string name, Transform parent)
        {
            var background = make(name, parent).AddComponent<Parallax>();
            // Turned so that its local x runs across the lanes (+x toward Left) around the centre lane, and -z
            // along the track.
            background.CoinRoot = make("CoinRoot", background.transform).transform;
            // CoinRoot sits on the centre lane at track height. Its world rotation of -90 degrees
            // about y maps local +x to world +z and local -z to world +x, so a coin at local (2,
            // 0, -20) lands 2 toward the larger-z lane and 20 along the track.
            background.CoinRoot.localPosition = new Vector3(0, 15, 0.41f);
            background.CoinRoot.rotation = Quaternion.Euler(0, -90, 0);
            background.TrapRoot = make("TrapRoot", background.transform).transform;
            // TrapRoot is not turned: trap layouts give x along the track and z as the lane.
            background.TrapRoot.localPosition = new Vector3(0, 15, 0);
            make("Ground", background.transform).AddComponent<MeshRenderer>();
            var jump = make("JumpTrigger", background.transform);
            // A trigger 400 along the track; its depth of 6 spans z -3 to 3, which covers all
            // three lanes of s_lanes.
            jump.transform.localPosition = new Vector3(400, 15, 0);
            box(jump, new Vector3(1, 4, 6), true);
            return background;
        }

        private DrMainActor runnerPrefab()
        {
            var runner = make("Runner", Assets.transform);
            runner.AddComponent<Animator>();
            // Gravity is off and the collider is solid, unlike the trigger colliders on coins and
            // answers.
            runner.AddComponent<Rigidbody>().useGravity = false;
            box(runner, new Vector3(1, 2, 1), false);
            // Returned as the DrMainActor component, the type MainActorPrefab holds.
            return runner.AddComponent<DrMainActor>();
        }

        private GameObject answerPrefab()
        {
            var answer = make("Answer", Assets.transform);
            // Trigger collider; the TextMeshPro on the Text child is handed to DrAnswer.
            box(answer, new Vector3(1, 4, 2.3f), true);
            var tmp = make("Text", answer.transform).AddComponent<TextMeshPro>();
            make("Block", answer.transform).AddComponent<MeshRenderer>();
            make("Icon", answer.transform).AddComponent<SpriteRenderer>();
            make("Sparkle", answer.transform).AddComponent<ParticleSystem>();
            answer.AddComponent<DrAnswer>().TMPro = tmp;
            return answer;
        }

        private GameObject coinPrefab()
        {
            var coin = make("Coin", Assets.transform);
            box(coin, Vector3.one, true);
            // Trigger cube; DrPickObject gets the renderer, and Host.Screen leaves coins whose
            // renderer is disabled out of its ahead list.
            var pick = coin.AddComponent<DrPickObject>();
            pick.MeshRenderer = coin.AddComponent<MeshRenderer>();
            pick.Animation = coin.AddComponent<Animation>();
            return coin;
        }

        private GameObject trapPrefab(ePrefabType type)
        {
            // Named after its kind, Trap01 to Trap04; trapLayout copies this name onto each clone.
            var trap = make(type.ToString(), Assets.transform);
            trap.transform.rotation = Quaternion.Euler(0, 90, 0);
            trap.AddComponent<Rigidbody>().useGravity = false;
            // Only Trap04's collider is a trigger; the other three kinds are solid.
            box(trap, new Vector3(1, 2, 1.5f), type == ePrefabType.Trap04);
            trap.AddComponent<MeshRenderer>();
            trap.AddComponent<DrTrapObject>().PrefabType = type;
            return trap;
        }

        /// <summary>
        /// Lane z values from left to right: Host.lane reads 2.7 as L, 0.41 as C and -1.75 as R.
        /// </summary>
        private static readonly float[] s_lanes = { 2.7f, 0.41f, -1.75f };

        /// <summary>A stage's coins: a row every 12 m, switching lanes as it goes; laid out for the turned coin root.</summary>
        private GameObject coinLayout(GameObject coinPrefab, int seed)
        {
            var layout = make("CoinLayout" + seed, Assets.transform);
            // 240 rows with one coin each, z running from -20 to -(20 + 239 * 12) = -2888. x
            // cycles through 2, 0 and -2 in steps of four coins, shifted by seed. For seed 8
            // (stage 1-1), coins 0-3 get (0 + 8) % 3 = 2 and so x -2, and coins 4-7 get 0 and so x
            // 2.
            for (var i = 0; i < 240; i++)
            {
                var coin = UnityEngine.Object.Instantiate(coinPrefab, layout.transform);
                coin.name = "Coin";
                coin.transform.localPosition = new Vector3(2 - 2 * ((i / 4 + seed) % 3), 0, -(20 + i * 12));
            }
            return layout;
        }

        /// <summary>A stage's traps: one every 90 m, the four kinds in turn.</summary>
        private GameObject trapLayout(GameObject[] trapPrefabs, int seed)
        {
            var layout = make("TrapLayout" + seed, Assets.transform);
            // 32 traps at x 66, 156 and so on up to 66 + 31 * 90 = 2856, their kinds cycling by i
            // % 4. For seed 8, trap 0 goes to s_lanes[(0 + 8) % 3] = -1.75 and trap 1 to
            // s_lanes[0] = 2.7.
            for (var i = 0; i < 32; i++)
            {
                var trap = UnityEngine.Object.Instantiate(trapPrefabs[i % 4], layout.transform);
                trap.name = trapPrefabs[i % 4].name;
                var position = new Vector3(66 + i * 90, 0, s_lanes[(i + seed) % 3]);
                trap.transform.localPosition = position;
                // The layout position is also stored on the trap in OriginPostion.
                trap.GetComponent<DrTrapObject>().OriginPostion = position;
            }
            return layout;
        }

        private GameObject effect(string name, float duration)
        {
            var go = make(name, Assets.transform);
            go.AddComponent<ParticleSystem>();
            var effect = go.AddComponent<DrEffectBase>();
            // Every effect prefab gets a particle system, its given Duration and ResetParent set.
            effect.Duration = duration;
            effect.ResetParent = true;
            return go;
        }

        private GameObject popup(string name, Transform parent, string title)
        {
            // Starts hidden and is listed in Screens, so Host.Screen names it once it and its
            // parents are active.
            var go = make(name, parent, true, false);
            text("Title", go.transform, title);
            Screens.Add(go);
            return go;
        }

        private GameObject notice(string name, Transform parent, string message)
        {
            // A notice is a popup whose title text is the message, plus a Button.
            var go = popup(name, parent, message);
            go.AddComponent<Button>();
            return go;
        }

        private static InputField input(string name, Transform parent, Vector3 position)
        {
            var go = make(name, parent, true);
            go.transform.localPosition = position;
            // The returned InputField is what the window fields hold, placed at the given local
            // position.
            return go.AddComponent<InputField>();
        }

        private static Text text(string name, Transform parent, string value = "")
        {
            // Every label is a UI object with a Text; the value defaults to empty, and Host.Screen
            // skips empty texts.
            var t = make(name, parent, true).AddComponent<Text>();
            t.text = value;
            return t;
        }

        private static void box(GameObject go, Vector3 size, bool trigger)
        {
            // The collider goes on the object itself, not on a child.
            var collider = go.AddComponent<BoxCollider>();
            collider.size = size;
            collider.isTrigger = trigger;
        }

        /// <summary>Parented first, so no message reaches the object before the scene is activated.</summary>
        private static GameObject make(string name, Transform parent, bool ui = false, bool active = true)
        {
            // UI objects get a RectTransform from the start, and SetParent with false keeps local
            // values, so positions set afterwards are relative to the parent.
            var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            go.transform.SetParent(parent, false);
            // active false hides only this object; children added later keep their own active
            // flags.
            go.SetActive(active);
            return go;
        }
    }
}
