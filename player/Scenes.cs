// The start's scenes and prefabs: the objects that Unity's scene and prefab files would hold, with
// their serialized fields set and their buttons and sliders wired, named after the fields that hold them.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Player
{
    /// <summary>
    /// The parent is set with worldPositionStays false, so the child keeps a default local
    /// transform under it. The active state is applied last.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    static T Make<T>(string name, GameObject parent = null, bool active = true) where T : Component => Make(name, parent, active).AddComponent<T>();

    static Text Txt(string name, GameObject parent, string text = "", bool active = true)
    {
        Text t = Make<Text>(name, parent, active);
        t.text = text;
        return t;
    }

    /// <summary>
    /// Both language strings are stored on SwitchTexts. Which one is shown is up to SwitchTexts.
    /// </summary>
    static void Caption(string name, GameObject parent, string jpn, string eng, bool active = true)
    {
        SwitchTexts s = Make<SwitchTexts>(name, parent, active);
        s.jpnText = jpn;
        s.engText = eng;
    }

    /// <summary>
    /// The listener passes in the button's own GameObject. A null onClick leaves the button with no
    /// listener at all.
    /// </summary>
    static Button Btn(string name, GameObject parent, Action<GameObject> onClick)
    {
        Button b = Make<Button>(name, parent);
        if (onClick != null) b.onClick.AddListener(() => onClick(b.gameObject));
        return b;
    }

    /// <summary>
    /// The value is set before the listener is added, so the start value never calls onChange. The
    /// handler gets no argument and must read the slider itself.
    /// </summary>
    static void Sld(string name, GameObject parent, float min, float max, float value, Action onChange)
    {
        Slider s = Make<Slider>(name, parent);
        s.minValue = min;
        s.maxValue = max;
        s.value = value;
        s.onValueChanged.AddListener(v => onChange());
    }

    /// <summary>
    /// The sprite comes from Resources under Bitmap/. When it is null, Show leaves the picture out.
    /// </summary>
    static Image Picture(string name, GameObject parent, string sprite)
    {
        Image image = Make<Image>(name, parent);
        image.sprite = Resources.Load<Sprite>("Bitmap/" + sprite);
        return image;
    }

    /// <summary>
    /// The field is looked up by name on the runtime type, public or not. A wrong name gives a null
    /// FieldInfo and throws.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>Sets each empty serialized field to the object under the roots that bears its name, as the scene file would.</summary>
    static void Bind(Component component, params GameObject[] roots)
    {
        foreach (FieldInfo f in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            // Fields that are neither public nor marked SerializeField are skipped. So are fields
            // already holding a Unity object that tests true, which means a destroyed object
            // counts as empty and is rebound.
            if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(component) is UnityEngine.Object o && o) continue;
            // The roots are searched in the order given, and the first transform whose name equals
            // the field name wins. For example, a Text field named stageText gets the Text on the
            // object named stageText.
            GameObject found = roots.SelectMany(r => r.GetComponentsInChildren<Transform>()).FirstOrDefault(t => t.name == f.Name)?.gameObject;
            if (found == null) continue;
            // GameObject fields take the found object. Component fields take its component of that
            // type, which may be null. Fields of other types are left alone.
            if (f.FieldType == typeof(GameObject)) f.SetValue(component, found);
            else if (typeof(Component).IsAssignableFrom(f.FieldType)) f.SetValue(component, found.GetComponent(f.FieldType));
        }
    }

    static GameObject Camera(string name, GameObject parent, Vector3 position, Vector3 angles)
    {
        GameObject cam = Make(name, parent);
        // The camera carries the MainCamera tag. Its position is local to the parent, but its
        // angles are set in world space.
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.transform.localPosition = position;
        cam.transform.eulerAngles = angles;
        return cam;
    }

    static void RegisterScenes()
    {
        SceneManager.Register("Title", () =>
        {
            GameObject canvas = Make<Canvas>("Canvas").gameObject;
            GameObject manager = Make("TitleManager");
            TitleMgr title = manager.AddComponent<TitleMgr>();
            // The title BGM is given as a name, not a clip.
            title.titleBgm = "title";
            ImConfig config = manager.AddComponent<ImConfig>();
            ImCredit credit = manager.AddComponent<ImCredit>();
            Caption("titleText", canvas, "まほうのいけ", "Magic Pond");
            // Each caption is made a child of its button, so the button's text switches with the
            // language.
            Caption("startCaption", Btn("startButtom", canvas, title.OnClickStart).gameObject, "スタート", "Start");
            // The two strings are swapped on purpose, so the button always names the other
            // language.
            Caption("languageCaption", Btn("languageButton", canvas, title.OnClickLunguageButton).gameObject, "English", "日本語");
            Btn("deleteButton", canvas, title.OnClickDeleteButton);
            Btn("configButton", canvas, config.OnClickConfigButton);
            Btn("creditButton", canvas, credit.OnClickCreditButton);
            Make<Image>("braindImage", canvas);
            GameObject confirm = Make("confirmWindow", canvas);
            Caption("confirmText", confirm, "セーブデータを消しますか？", "Delete the save data?");
            // The second and third confirm texts start inactive, so only the first confirm text
            // shows at the start.
            Caption("confirmText2", confirm, "本当に消しますか？", "Really delete it?", false);
            Caption("confirmText3", confirm, "もう元に戻せません。消しますか？", "This cannot be undone. Delete?", false);
            Btn("okButton", confirm, title.OnClickDicisionButton);
            Btn("cancelButton", confirm, title.OnClickCancelButton);
            GameObject configWindow = Make("configWindow", canvas);
            Sld("bgmVolumeSlider", configWindow, 0f, 1f, 1f, config.OnChangeBgmVolume);
            Sld("seVolumeSlider", configWindow, 0f, 1f, 1f, config.OnChangeSeVolume);
            Btn("closeConfigButton", configWindow, config.OnClickCloseConfigButton);
            GameObject creditWindow = Make("creditWindow", canvas);
            Txt("creditText", creditWindow);
            Btn("closeCreditButton", creditWindow, credit.OnClickCloseCreditButton);
            // Binding runs after every object exists. All three components search the same canvas,
            // so object names must be unique in it.
            Bind(title, canvas);
            Bind(config, canvas);
            Bind(credit, canvas);
        });

        SceneManager.Register("Stage", () =>
        {
            GameObject canvas = Make<Canvas>("Canvas").gameObject;
            GameObject cameraBase = Make("cameraBase");
            // The camera sits at (0, 2, -4) under cameraBase, tilted 20 degrees down. cameraBase
            // is passed to Bind as a root, so StageSelect can reach it.
            Camera("Main Camera", cameraBase, new Vector3(0f, 2f, -4f), new Vector3(20f, 0f, 0f)).AddComponent<CameraAdjuster3D>();
            // Stage objects sit 1.5 apart along x. Stage2 names Stage1 as its key stage with a
            // count of 1. Stage1 has an empty key and a count of 0.
            Stage("まほうのいけ", 0f, "Stage1", "", 0, "Magic Pond",
                "ブロックを水に押しこむと、その上を歩けるよ。", "Push a block into the water, then walk over it.");
            Stage("ほしのブロック", 1.5f, "Stage2", "Stage1", 1, "Star Block",
                "★のブロックは一マスずつしか動かないよ。", "A star block moves only one cell a push.");
            StageSelect select = Make<StageSelect>("StageSelect");
            Txt("stageText", canvas);
            Txt("clearLabel", canvas, "CLEAR!");
            Txt("tipsText", canvas);
            Btn("leftButton", canvas, select.OnClickLeftButton);
            Btn("rightButton", canvas, select.OnClickRightButton);
            Btn("startButton", canvas, select.OnClickDicisionButton);
            Btn("returnButton", canvas, select.OnClickReturnButton);
            Bind(select, canvas, cameraBase);
        });

        SceneManager.Register("Game", () =>
        {
            GameObject canvas = Make<Canvas>("Canvas").gameObject;
            // The camera looks 60 degrees down from (3, 7, -3), above maps that span x 0 to 8 and
            // z 0 to 3.
            Camera("Main Camera", null, new Vector3(3f, 7f, -3f), new Vector3(60f, 0f, 0f));
            GameObject effects = Make("Effects");
            // Both particle systems sit under Effects, which is passed to Bind as a second root.
            Make<ParticleSystem>("stageStartParticle", effects);
            Make<ParticleSystem>("stageClearParticle", effects);
            MagicLogic logic = Make<MagicLogic>("MagicLogic");
            Make<Image>("braindImage", canvas);
            Btn("hintButton", canvas, logic.OnClickHintButton);
            Btn("retryButton", canvas, logic.OnClickRetryButton);
            Btn("undoButton", canvas, logic.OnClickAndoButton);
            Btn("returnButton", canvas, logic.OnClickReturnButton);
            Btn("nextButton", canvas, logic.OnClickNextButton);
            GameObject confirm = Make("confirmWindow", canvas);
            Caption("retryConfirmText", confirm, "はじめからやり直しますか？", "Start the stage over?");
            Caption("returnConfirnText", confirm, "ステージ選択にもどりますか？", "Go back to the stage select?");
            Btn("decisionButton", confirm, logic.OnClickDecisionButton);
            Btn("cancelButton", confirm, logic.OnClickCancelButton);
            Picture("getReadyImage", canvas, "get_ready");
            Picture("stageStartImage", canvas, "stage_start");
            Picture("stageClearImage", canvas, "stage_clear");
            Bind(logic, canvas, effects);
        });

        // InterMission is registered with an empty builder, so loading it creates no objects.
        SceneManager.Register("InterMission", () => { });
    }

    /// <summary>
    /// Each stage is an object named after its Japanese name, with a BoxCollider, placed at (x, 0,
    /// 0).
    /// </summary>
    static void Stage(string name, float x, string evePath, string keyStage, int keyCount, string englishName, string tips, string tipsEnglish)
    {
        StageData stage = Make<StageData>(name);
        stage.gameObject.AddComponent<BoxCollider>();
        stage.transform.position = new Vector3(x, 0f, 0f);
        stage.evePath = evePath;
        stage.keyStageName = keyStage;
        stage.keyStageCount = keyCount;
        stage.englishStageName = englishName;
        stage.tipsText = tips;
        stage.tipsTextENG = tipsEnglish;
    }

    static void RegisterPrefabs()
    {
        Resources.Register("Prefabs/System/SceneManager", () =>
        {
            GameObject root = Make("SceneManager");
            Txt("nowLoadingText", Make<Canvas>("nowLoadCanvas", root).gameObject, "Now Loading...");
            Bind(root.AddComponent<SceneMgr>(), root);
            return root;
        });

        Resources.Register("Prefabs/System/SRF", () =>
        {
            GameObject root = Make("SRF");
            // LoadFileName is set by reflection, so it is written even if the field is private.
            Set(root.AddComponent<SRF>(), "LoadFileName", "Start");
            Talk talk = root.AddComponent<Talk>();
            Ask ask = root.AddComponent<Ask>();
            Canvas main = Make<Canvas>("mainCanvas", root);
            // A sorting order of 10 draws this canvas over default canvases but under the
            // FadeScreen overlay at 999.
            main.sortingOrder = 10;
            GameObject canvas = main.gameObject;
            GameObject window = Make("talkWindow", canvas);
            Txt("nameLabel", window);
            Txt("talkText", window);
            Make<Image>("faceImage", Make("faceWindow", window));
            Make<Image>("clickCursor", window);
            Btn("autoButton", window, talk.PushAutoButton);
            Btn("skipButton", window, talk.PushSkipButton);
            Btn("hideButton", window, talk.PushHideButton);
            Btn("optionButton", window, talk.PushOptionButton);
            Btn("backLogButton", window, talk.PushBackLogButton);
            GameObject option = Make("optionWindow", canvas);
            Sld("messageSpeedSlider", option, 0.001f, 0.3f, 0.02f, talk.OnChangeMessageSpeed);
            Sld("autoSpeedSlider", option, 0.1f, 10f, 5f, talk.OnChangeAutoSpeed);
            Btn("closeOptionButton", option, talk.PushCloseOptionButton);
            GameObject backLog = Make("backLogWindow", canvas);
            Txt("backLogText", Make<ScrollRect>("backLogPanel", backLog).gameObject);
            Make<Scrollbar>("backLogScrollBar", backLog);
            Btn("closeBackLogButton", backLog, talk.PushCloseBackLogButton);
            GameObject confirm = Make("confirmWindow", canvas);
            Txt("confirmLabel", confirm);
            Txt("confirmText", confirm);
            // The yes, no and ok buttons get no listener here.
            Txt("yesText", Btn("yesButton", confirm, null).gameObject);
            Txt("noText", Btn("noButton", confirm, null).gameObject);
            Txt("okText", Btn("okButton", confirm, null).gameObject);
            // The AskButton prefab is loaded through Resources, because Bind only finds objects
            // under the given roots.
            Set(ask, "askButtonPrefab", Resources.Load<GameObject>("Prefabs/System/AskButton"));
            Bind(talk, root);
            Bind(ask, root);
            return root;
        });

        Resources.Register("Prefabs/System/AskButton", () =>
        {
            Button button = Make<Button>("AskButton");
            ((RectTransform)button.transform).sizeDelta = new Vector2(400f, 50f);
            Txt("Text", button.gameObject);
            return button.gameObject;
        });

        Resources.Register("Prefabs/System/PictureCanvas", () =>
        {
            GameObject root = Make<Canvas>("PictureCanvas").gameObject;
            root.AddComponent<Picture>();
            return root;
        });

        Resources.Register("Prefabs/System/PopText", () => Make<Text>("PopText").gameObject);

        Resources.Register("Prefabs/System/UnitManager", () =>
        {
            GameObject root = Make("UnitManager");
            // The status window starts inactive.
            GameObject window = Make("statusWindow", Make<Canvas>("statusCanvas", root).gameObject, false);
            // Each Text is named after the field Bind will fill on UnitMgr.
            foreach (string name in new[] { "nameLabel", "statusLv", "statusNext", "statusHP", "statusATK", "statusDEF", "statusMDF", "statusSPD", "statusRange", "statusType", "skillName", "skillText", "tipsText" })
                Txt(name, window);
            Make<Image>("elementImage", window);
            Bind(root.AddComponent<UnitMgr>(), root);
            return root;
        });

        Resources.Register("Prefabs/Unit/Mage", () => Mage().gameObject);
        Resources.Register("Prefabs/Unit/Slime", () =>
        {
            // Slime is a Fighter with element 2. The stats below are set after Unit has already
            // run Bind.
            Unit3D slime = Unit("Slime", "スライム", Unit3D.uClass.Fighter, 2);
            slime._MaxHP = 60;
            slime._ATK = 15;
            slime._DEF = 8;
            slime.EXP = 30;
            slime.RaceType = "魔物";
            return slime.gameObject;
        });

        Resources.Register("Prefabs/Map/Stage1", () => Map("Stage1",
            "########",
            "#P.B.~G#",
            "########"));
        Resources.Register("Prefabs/Map/Stage2", () => Map("Stage2",
            "#########",
            "#P.S.~.G#",
            "#.^..~..#",
            "#########"));

        // These labels get a plain particle object with no extra component.
        foreach (string label in new[] { "PS_Splash", "PS_Aura", "PS_BatBreak", "Heal", "PS_StatusUp", "PS_StatusDown" })
            Resources.Register("ParticleSystem/" + label, () => Make<ParticleSystem>(label).gameObject);
        foreach (Type pooled in new[] { typeof(HitParticle), typeof(HeartParticle), typeof(DotBreakParticle), typeof(DotHealParticle), typeof(FireParticle), typeof(PoisonParticle) })
        {
            // The label comes from the type name, so HitParticle becomes PS_Hit and
            // DotBreakParticle becomes PS_DotBreak. label and pooled are per-iteration variables,
            // so each factory keeps its own pair.
            string label = "PS_" + pooled.Name.Replace("Particle", "");
            Resources.Register("ParticleSystem/" + label, () =>
            {
                GameObject go = Make<ParticleSystem>(label).gameObject;
                go.AddComponent(pooled);
                return go;
            });
        }
        // Effect/MoveParticle and Effect/StarParticle are sprite objects with a Rigidbody2D and
        // their own component.
        foreach (Type sprite in new[] { typeof(MoveParticle), typeof(StarParticle) })
            Resources.Register("Effect/" + sprite.Name, () =>
            {
                GameObject go = Make<SpriteRenderer>(sprite.Name).gameObject;
                go.AddComponent<Rigidbody2D>();
                go.AddComponent(sprite);
                return go;
            });
        Resources.Register("Effect/Flash", () =>
        {
            GameObject go = Make<SpriteRenderer>("Flash").gameObject;
            // Effect.Play reads this ParticleSystem to play it and to time the holder's
            // destruction.
            go.AddComponent<ParticleSystem>();
            return go;
        });
    }

    static Unit3D Mage()
    {
        Unit3D mage = Unit("Mage", "見習い魔法使い", Unit3D.uClass.Wizard, 1);
        mage._MDF = 15;
        mage.EXP = 10;
        mage.RaceType = "人間";
        return mage;
    }

    static Unit3D Unit(string key, string nickName, Unit3D.uClass unitClass, int element)
    {
        GameObject go = Make(key);
        // The Unit layer must already be declared, which Boot does before prefabs are registered.
        go.layer = LayerMask.NameToLayer("Unit");
        go.AddComponent<MeshFilter>();
        go.AddComponent<Animator>().runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Anime/Unit");
        Unit3D unit = go.AddComponent<Unit3D>();
        // The collider centre is raised half a unit, to the middle of a unit standing on y 0.
        go.GetComponent<SphereCollider>().center = new Vector3(0f, 0.5f, 0f);
        unit.Key = key;
        unit.NickName = nickName;
        unit.UnitClass = unitClass;
        unit.Element = element;
        // shotBullte is an empty child, made before Bind so a field of that name can find it.
        Make("shotBullte", go);
        GameObject canvas = Make<Canvas>("unitCanvas", go).gameObject;
        Slider hp = Make<Slider>("hpSlider", canvas);
        // The HP slider is not interactable, so Show never lists it.
        hp.interactable = false;
        Make<Image>("hpFillImage", hp.gameObject);
        Make<Image>("elementImage", canvas);
        Bind(unit, go);
        return unit;
    }

    /// <summary>
    /// One-unit tiles from rows of text, the last row at z 0: # wall, . floor, ^ raised floor, ~ water,
    /// G goal, B block, S star block, P the player on the floor.
    /// </summary>
    static GameObject Map(string name, params string[] rows)
    {
        GameObject root = Make(name);
        for (int r = 0; r < rows.Length; r++)
        {
            for (int x = 0; x < rows[r].Length; x++)
            {
                char c = rows[r][x];
                // Rows count upward from the bottom. In Stage1's three rows, the top row is at z 2
                // and the bottom row at z 0.
                float z = rows.Length - 1 - r;
                // Only #, ~ and G get their own names. Every other character, including B, S, P
                // and ^, makes a floor tile named 床.
                Map tile = Make<Map>(c == '#' ? "壁" : c == '~' ? "水" : c == 'G' ? "ゴール" : "床", root);
                tile.gameObject.layer = LayerMask.NameToLayer("Map");
                // MoveType is 3 for walls, 1 for water and 0 for everything else.
                tile.MoveType = c == '#' ? 3 : c == '~' ? 1 : 0;
                tile.NickName = tile.name;
                // Tile heights are 0 for a wall, -2 for water, -0.3 for raised floor and -1 for
                // other floor. In Stage1, the B at column 3 of the middle row gives a floor tile
                // at (3, -1, 1).
                tile.transform.localPosition = new Vector3(x, c == '#' ? 0f : c == '~' ? -2f : c == '^' ? -0.3f : -1f, z);
                if (c == 'B' || c == 'S')
                {
                    Map block = Make<Map>(c == 'S' ? "スターブロック" : "ブロック", root);
                    block.tag = "Block";
                    block.gameObject.layer = LayerMask.NameToLayer("Block");
                    // A block sits at y 0 above its floor tile, so it is the same height as a
                    // wall.
                    block.transform.localPosition = new Vector3(x, 0f, z);
                }
                if (c == 'P')
                {
                    Unit3D mage = Mage();
                    mage.tag = "Player";
                    // The mage is parented with worldPositionStays false, so the local position
                    // below places it at the map cell on y 0.
                    mage.transform.SetParent(root.transform, false);
                    mage.transform.localPosition = new Vector3(x, 0f, z);
                }
            }
        }
        return root;
    }
}
