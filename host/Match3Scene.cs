// The level scene (Match3Scene) as the host makes it for the engine stand-in: the match-3 engine's objects
// (LevelLoadController, SessionAssistant, FieldAssistant, AnimationAssistant, ControlAssistant, AudioAssistant,
// BoostManager, FieldCamera with its Camera, PoolManager, ContentAssistant), the HUD and the level windows (the garden's
// pre-level, lives and bank windows among them, and the testers' level select), each with the game's own component and
// the serialized values and references the game's code uses; and the prefabs the tutorials' step assets refer to.
// Prefabs (the pools' prototypes, the content items, templates the windows clone) are engine assets: each is a blank
// GameObject carrying the components its name stands for, with blank sprites where the code indexes a sprite array.
// They are active themselves but parked under an inactive holder, so they never wake and their clones start active.
// What these objects do is the game's own code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Match3Engine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneParts;

namespace Host
{
    // The engine's own classes of these names, not the global ones of the same names.
    using Constants = Match3Engine.Constants;
    using PoolManager = Match3Engine.PoolManager;

    public static class Match3Scene
    {
        /// <summary>
        /// Builds the scene; common makes the parts every scene has (the AudioManager, the UIMainController root with
        /// the loading screen the scene switch closes and the common popups) and returns the UI root.
        /// </summary>
        public static void Build(Func<SceneParts, GameObject> common)
        {
            var scene = new SceneParts();
            var ui = common(scene);
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);

            // The board first: chips register with FieldAssistant when they wake.
            Add<FieldAssistant>(scene.Root("FieldAssistant"));
            Add<SessionAssistant>(scene.Root("SessionAssistant"));
            Add<AnimationAssistant>(scene.Root("AnimationAssistant"));
            Add<ControlAssistant>(scene.Root("ControlAssistant"));
            var audio = scene.Root("AudioAssistant");
            Add<AudioAssistant>(audio).music = Add<AudioSource>(audio);
            Add<BoostManager>(scene.Root("BoostManager"));

            var camera = scene.Root("FieldCamera");
            camera.tag = "MainCamera";
            Add<FieldCamera>(camera).camera = Add<Camera>(camera);

            Pools(Add<PoolManager>(scene.Root("PoolManager")), prefabs);
            Add<ContentAssistant>(scene.Root("ContentAssistant")).cItems = Content(prefabs);

            Hud(ui, prefabs);
            LevelWindows(ui, prefabs);
            Tutorials(prefabs);

            // The level starts from the GameController's current level when the scene starts.
            Add<LevelLoadController>(scene.Root("LevelLoadController")).AutoLoad = true;

            scene.Activate();
        }

        /// <summary>
        /// The prefabs the level loads from Resources: the boosters' icons, which the unlock popup and the buy window show
        /// (UI/Match3/Boosters/&lt;booster&gt;, the garden's buy window too), and the masks the swap booster lays over the
        /// chip it picks, one per count of sides it may go to, 5 for two sides at a corner (UI/Match3/SwapMask/SwapMaskN).
        /// </summary>
        public static void RegisterPrefabs()
        {
            foreach (BoosterType type in Enum.GetValues(typeof(BoosterType)))
                Engine.Prefabs[type.ToString()] = () =>
                {
                    var icon = new GameObject(type.ToString());
                    icon.SetActive(false);
                    Add<Image>(icon);
                    return icon;
                };
            for (int sides = 1; sides <= 5; sides++)
            {
                var name = "SwapMask" + sides;
                Engine.Prefabs[name] = () =>
                {
                    var mask = new GameObject(name);
                    mask.SetActive(false);
                    Mask(mask);
                    return mask;
                };
            }
        }

        /// <summary>A mask that dims the screen but for a spot, drawn by its Image's material, and takes the taps.</summary>
        static void Mask(GameObject go) => Add<UIImageMaskController>(go).mask = Add<Image>(go);

        // ------------------------------------------------------------------ prefabs

        static GameObject Prefab(GameObject prefabs, string name, params Type[] components)
        {
            var go = Child(prefabs, name);
            foreach (var type in components) Add(go, type);
            return go;
        }

        /// <summary>
        /// A board piece held in a slot: Chip, its ChipBehaviour, an Animation with the chips' clips (ChipAnimationController)
        /// and a SpriteRenderer.
        /// </summary>
        static GameObject ChipPrefab(GameObject prefabs, ChipAnimations clips, string name, Type behaviour)
        {
            var go = Prefab(prefabs, name, typeof(Chip), behaviour, typeof(Animation), typeof(ChipAnimationController), typeof(SpriteRenderer));
            go.GetComponent<ChipAnimationController>().animations = clips;
            return go;
        }

        /// <summary>The chips' clips (blank: missing art), the extras keyed by name.</summary>
        static ChipAnimations ChipClips()
        {
            var clips = ScriptableObject.CreateInstance<ChipAnimations>();
            AnimationClip Clip(string name) => new AnimationClip { name = name };
            clips.AppearAnimation = Clip(Constants.CHIP_APPEAR_ANIM);
            clips.DestroyAnimation = Clip(Constants.CHIP_DESTROY_ANIM);
            clips.IdleAnimation = Clip(Constants.CHIP_IDLE_ANIM);
            clips.FallAnimation = Clip(Constants.CHIP_FALL_ANIM);
            clips.FadeInAnimation = Clip(Constants.CHIP_FADEIN_ANIM);
            clips.FadeOutAnimation = Clip(Constants.CHIP_FADEOUT_ANIM);
            clips.BumpDownAnimation = Clip(Constants.CHIP_BUMPDOWN_ANIM);
            clips.HintAnimation = Clip(Constants.CHIP_HINT_ANIM);
            clips.LockedAnimation = Clip(Constants.CHIP_LOCKED_ANIM);
            clips.DefeatAnimation = Clip(Constants.CHIP_DEFEAT_ANIM);
            clips.Animations = new[] { Constants.CHIP_PORTALIN_ANIM, Constants.CHIP_PORTALOUT_ANIM }
                .Select(n => new ChipAnimations.AnimationInfo { hash = n, clip = Clip(n) }).ToArray();
            return clips;
        }

        /// <summary>Blank clips (missing art) on a piece's Animation, for the code that reads their length.</summary>
        static GameObject Clips(GameObject go, params string[] names)
        {
            foreach (var name in names) go.GetComponent<Animation>().AddClip(null, name);
            return go;
        }

        /// <summary>A particle effect: ParticleEffectBase playing its own ParticleSystem.</summary>
        static GameObject Effect(GameObject prefabs, string name, params Type[] more)
        {
            var go = Prefab(prefabs, name, new[] { typeof(ParticleSystem), typeof(ParticleEffectBase) }.Concat(more).ToArray());
            go.GetComponent<ParticleEffectBase>().mainPs = go.GetComponent<ParticleSystem>();
            return go;
        }

        /// <summary>Missing art: n blank sprites.</summary>
        static Sprite[] Sprites(int n) => Enumerable.Range(0, n).Select(i => new Sprite()).ToArray();

        /// <summary>A sprite collection asset: n blank sprites in each named group.</summary>
        static SpriteCollection SpriteGroups(string[] names, int n)
        {
            var collection = ScriptableObject.CreateInstance<SpriteCollection>();
            collection.list = names.Select(name => new SpriteCollection.SpriteGroup { name = name, sprites = Sprites(n) }).ToList();
            return collection;
        }

        static SpriteRenderer ChildSprite(GameObject parent, string name) => Add<SpriteRenderer>(Child(parent, name));

        static List<GameObject> Many(int n, Func<int, GameObject> make) => Enumerable.Range(0, n).Select(make).ToList();

        /// <summary>A tile with borders drawn at its four corners, one sprite per corner mask.</summary>
        static void Bordered(GameObject go)
        {
            var tile = go.GetComponent<BorderedTile>() ?? Add<BorderedTile>(go);
            tile.borders = new[] { "LeftTop", "LeftBottom", "RightTop", "RightBottom" }.Select(n => ChildSprite(go, n)).ToArray();
            int masks = Utils.GroundBorderMasks[Utils.TileBorder.LeftTop].Length;
            tile.ltBorderSprites = Sprites(masks);
            tile.lbBorderSprites = Sprites(masks);
            tile.rtBorderSprites = Sprites(masks);
            tile.rbBorderSprites = Sprites(masks);
        }

        static void Pools(PoolManager pools, GameObject prefabs)
        {
            // The chip set: one prototype per colour or bomb radius.
            var clips = ChipClips();
            pools.Berry_Prototypes = Many(6, i => ChipPrefab(prefabs, clips, "Berry" + i, typeof(Berry)));
            pools.BerryWS_Prototypes = Many(6, i => ChipPrefab(prefabs, clips, "BerryWS" + i, typeof(BerryWithStar)));
            pools.Bomb_Prototypes = Many(6, i =>
            {
                var bomb = ChipPrefab(prefabs, clips, "BombR" + i, typeof(Bomb));
                bomb.GetComponent<Bomb>().Radius = i;
                return bomb;
            });
            pools.Lizard_Prototypes = Many(6, i =>
            {
                var lizard = ChipPrefab(prefabs, clips, "Lizard" + i, typeof(Lizard));
                lizard.GetComponent<Lizard>().frames = Sprites(1);
                return lizard;
            });
            pools.Rainbow_Prototype = ChipPrefab(prefabs, clips, "Rainbow", typeof(Rainbow));
            pools.Juice_Prototype = ChipPrefab(prefabs, clips, "Juice", typeof(Juice));
            pools.Nut_Prototype = ChipPrefab(prefabs, clips, "Nut", typeof(Nut));
            var bombcorn = ChipPrefab(prefabs, clips, "Bombcorn", typeof(Bombcorn));
            bombcorn.GetComponent<Bombcorn>().RocketStart = Child(bombcorn, "RocketStart").transform;
            pools.Bombcorn_Prototype = bombcorn;
            pools.Cap_Prototype = ChipPrefab(prefabs, clips, "Cap", typeof(Cap));
            pools.Cap_Prototype.GetComponent<Cap>().sprites = Sprites(5);

            var honey = Prefab(prefabs, "Honey", typeof(Honey), typeof(SpriteRenderer), typeof(Locker));
            Lockers(honey);
            Bordered(honey);
            pools.Honey_Prototype = honey;

            // The copies of a collected chip that fly to the goal panel: the chip's sprite and its overlay.
            pools.CollectChip_Prototype = FlyingCopy(prefabs, "CollectChip");
            pools.CollectRollerChip_Prototype = FlyingCopy(prefabs, "CollectRollerChip");

            pools.BerryCrushEffect_Prototypes = Many(6, i => Effect(prefabs, "BerryCrush" + i));
            pools.GrassCrushEffect_Prototypes = Many(2, i => Effect(prefabs, "GrassCrush" + i));
            pools.BombCrushEffect_Prototypes = Many(6, i => Effect(prefabs, "BombCrushR" + i));
            pools.BombBlotEffect_Prototypes = Many(6, i => Effect(prefabs, "BombBlotR" + i));
            // One per BoostManager.ExplosionMixType, which indexes them.
            pools.BombMixCrushEffect_Prototypes = Many(Enum.GetValues(typeof(BoostManager.ExplosionMixType)).Cast<int>().Count(v => v >= 0),
                i => Effect(prefabs, "BombMixCrush" + i));
            pools.BombAppearEffect_Prototype = Effect(prefabs, "BombAppear");
            pools.RainbowCrushEffect_Prototype = Effect(prefabs, "RainbowCrush");
            pools.RainbowMixCrushEffect_Prototype = Effect(prefabs, "RainbowMixCrush");
            pools.RainbowChipsDefeatEffect_Prototype = Effect(prefabs, "RainbowChipsDefeat");
            pools.LockCrushEffect_Prototype = Effect(prefabs, "LockCrush");
            pools.IceCrushEffect_Prototype = Effect(prefabs, "IceCrush");
            pools.BlockCrushEffect_Prototype = Effect(prefabs, "BlockCrush");
            pools.StoneCrushEffect_Prototype = Effect(prefabs, "StoneCrush");
            pools.HoneyCrushEffect_Prototype = Effect(prefabs, "HoneyCrush");
            pools.BottleCrushEffect_Prototype = Effect(prefabs, "BottleCrush");
            pools.SoilCrushEffect_Prototype = Effect(prefabs, "SoilCrush");
            pools.ColorBoxCrushEffect_Prototype = Effect(prefabs, "ColorBoxCrush", typeof(EffectPainter));
            pools.BombcornCrushEffect_Prototype = Effect(prefabs, "BombcornCrush");
            pools.HammerBoosterCrushEffect_Prototype = Effect(prefabs, "HammerBoosterCrush");

            var lightning = Prefab(prefabs, "RainbowLightning", typeof(LineRenderer), typeof(SmoothLightning));
            lightning.GetComponent<SmoothLightning>().lineCurve = new AnimationCurve();
            lightning.GetComponent<SmoothLightning>().factorCurve = new AnimationCurve();
            pools.RainbowLightning_Prototype = lightning;

            // Things that fly to the HUD: coins, energy, honey, a fruit box's sparks, bombs and coins collected.
            pools.FlyCoin_Prototype = Effect(prefabs, "FlyCoin", typeof(SpriteRenderer), typeof(CollectItemFlyAnimation));
            var energy = Effect(prefabs, "FlyEnergy", typeof(SpriteRenderer), typeof(CollectEnergyFlyAnimation));
            energy.GetComponent<CollectEnergyFlyAnimation>().renderer = energy.GetComponent<SpriteRenderer>();
            energy.GetComponent<CollectEnergyFlyAnimation>().mainPs = energy.GetComponent<ParticleSystem>();
            pools.FlyEnergy_Prototype = energy;
            pools.FlyHoney_Prototype = Effect(prefabs, "FlyHoney", typeof(SpriteRenderer), typeof(CollectItemFlyAnimation));
            pools.FlyParticle_Prototype = Effect(prefabs, "FlyParticle");
            pools.BombCollect_Prototype = Effect(prefabs, "BombCollect", typeof(SpriteRenderer), typeof(CollectItemFlyAnimation));
            pools.GroundCoin_Prototype = Effect(prefabs, "GroundCoin", typeof(SpriteRenderer), typeof(CollectItemFlyAnimation));
            pools.FlyLadybug_Prototype = Prefab(prefabs, "FlyLadybug", typeof(EffectBase), typeof(SpriteRenderer), typeof(CollectItemFlyAnimation));
            pools.HammerBoosterEffect_Prototype = Prefab(prefabs, "HammerBoosterEffect", typeof(EffectBase));
            // A piece of corn painted in its colour (three kinds, six colours) that bursts as it lands.
            var debris = Prefab(prefabs, "BombcornDebris", typeof(EffectBase), typeof(SpriteRenderer), typeof(CornDebrisFlyAnimation), typeof(CornPainter));
            var painter = debris.GetComponent<CornPainter>();
            painter.renderer = debris.GetComponent<SpriteRenderer>();
            painter.spriteCollection = SpriteGroups(new[] { "0", "1", "2" }, 6);
            debris.GetComponent<CornDebrisFlyAnimation>().ExplosionParticle = Add<ParticleSystem>(Child(debris, "Explosion", active: false));
            pools.BombcornDebrisEffect_Prototype = debris;
        }

        static GameObject FlyingCopy(GameObject prefabs, string name)
        {
            var go = Prefab(prefabs, name, typeof(EffectBase), typeof(SpriteRenderer), typeof(CollectItemFlyAnimation));
            ChildSprite(go, "Overlay");
            return go;
        }

        /// <summary>The two rope sprites of a Locker.</summary>
        static void Lockers(GameObject go)
        {
            var locker = go.GetComponent<Locker>();
            locker.SrVert = ChildSprite(go, "SrVert");
            locker.SrHor = ChildSprite(go, "SrHor");
        }

        /// <summary>ContentAssistant's items, by the names the board asks for (Match3Engine.Constants).</summary>
        static List<ContentAssistant.ContentAssistantItem> Content(GameObject prefabs)
        {
            // Blocks and other pieces with levels: one sprite per level.
            const int levels = 5;
            var items = new List<GameObject>();
            GameObject Item(string name, params Type[] components)
            {
                var go = Prefab(prefabs, name, components);
                items.Add(go);
                return go;
            }

            // A slot: its chip holder and the collider the player touches.
            Item(Constants.EMPTY_SLOT, typeof(Slot), typeof(SlotForChip), typeof(Collider2D));
            Bordered(Item(Constants.FIELD_BORDER, typeof(FieldBorder), typeof(BorderedTile)));
            Item(Constants.EMPTY_CHIP, typeof(Chip), typeof(Empty), typeof(Animation));

            var ground = Item(Constants.GROUND, typeof(Chip), typeof(Ground), typeof(Animation), typeof(SpriteRenderer), typeof(BorderedTile));
            Bordered(ground);
            ground.GetComponent<Ground>().locksSprites = Sprites(levels);
            ground.GetComponent<Ground>().jewelsSprites = Sprites(levels);
            // The cat's frames by state; the colour boxes' sprites by colour, one per level.
            Item(Constants.CAT, typeof(Chip), typeof(Cat), typeof(Animation), typeof(SpriteRenderer)).GetComponent<Cat>().AnimSprites =
                SpriteGroups(new[] { "Idle", "Stan", "StanOff", "Thieve" }, 1);

            Item(Constants.JELLY, typeof(Jelly), typeof(Animation), typeof(SpriteRenderer)).GetComponent<Jelly>().sprites = Sprites(levels);
            Item(Constants.BLOCK, typeof(Block), typeof(Animation), typeof(SpriteRenderer)).GetComponent<Block>().sprites = Sprites(levels);
            Clips(Item(Constants.STONE, typeof(Stone), typeof(Animation), typeof(SpriteRenderer)), "Destroy").GetComponent<Stone>().sprites = Sprites(levels);
            Item(Constants.BOTTLE, typeof(Bottle), typeof(Animation), typeof(SpriteRenderer)).GetComponent<Bottle>().sprites = Sprites(levels);
            Item(Constants.MULTY_SLOT_BLOCK, typeof(MultiBlock), typeof(Animation), typeof(SpriteRenderer)).GetComponent<MultiBlock>().sprites = Sprites(levels);
            Clips(Item(Constants.COLOR_BLOCK, typeof(ColorBlock), typeof(Animation), typeof(SpriteRenderer)), "Destroy").GetComponent<ColorBlock>().spriteCollection =
                SpriteGroups(Enumerable.Range(0, 6).Select(i => i.ToString()).ToArray(), levels);

            var fruitbox = Item(Constants.FRUITBOX, typeof(Fruitbox), typeof(Animation), typeof(SpriteRenderer)).GetComponent<Fruitbox>();
            // Its fruits, which fly out as chips (up to five) when it breaks; sprites by fruit id.
            fruitbox.chipSlots = Enumerable.Range(0, 5).Select(i => ChildSprite(fruitbox.gameObject, "Chip" + i).transform).ToArray();
            fruitbox.levelSr = ChildSprite(fruitbox.gameObject, "Level");
            fruitbox.levelSprites = Sprites(Constants.FRUITBOX_MAX_LEVEL);
            fruitbox.sprites = Sprites(6);

            Item(Constants.COLLECTOR, typeof(Collector));
            Item(Constants.LIZARD_HOLE, typeof(LizardHole));
            Item(Constants.PORTAL, typeof(Portal));
            Item(Constants.WALL, typeof(Wall));
            var transporter = Item(Constants.TRANSPORTER, typeof(Transporter));
            transporter.GetComponent<Transporter>().Substrate = ChildSprite(transporter, "Substrate");
            Bordered(Item(Constants.WATER, typeof(Water), typeof(BorderedTile)));

            Item(Constants.ICE, typeof(Shell), typeof(SpriteRenderer)).GetComponent<Shell>().sprites = Sprites(levels);
            Lockers(Item(Constants.LOCK, typeof(Lock), typeof(Locker)));
            // The photo: one image drawn over a grid of cells, one cell per slot.
            var photo = Item(Constants.PHOTO, typeof(Photo), typeof(CollectPhotoFlyAnimation)).GetComponent<Photo>();
            photo.SpriteGrid = Add<SpriteGridMesh>(Child(photo.gameObject, "SpriteGrid"));
            Add<MeshFilter>(photo.SpriteGrid.gameObject);
            Add<MeshRenderer>(photo.SpriteGrid.gameObject);
            photo.SpriteGrid.GridSizeX = photo.SpriteGrid.GridSizeY = 9;
            photo.SpriteGrid.CellSize = Vector2.one;
            // The roller and the colour bottle show their liquid filling up.
            var roller = Item(Constants.ROLLER, typeof(Roller), typeof(Animation), typeof(SpriteRenderer)).GetComponent<Roller>();
            Refs(roller, "luquidRoot", "luquidTop", "luquid");
            roller.luquidScaleCurve = new AnimationCurve();
            var bottle = Item(Constants.COLOR_BOTTLE, typeof(ColorBottle), typeof(LiquidBottle), typeof(Animation), typeof(SpriteRenderer)).GetComponent<ColorBottle>();
            Refs(bottle, "luquidRenderer", "luquidTopRenderer", "targetChipRenderer");
            bottle.luquidScaleCurve = new AnimationCurve();
            foreach (var colours in new[] { "targetEnumeration", "liquidEnumeration", "liquidTopEnumeration" })
                Set(bottle, colours, Sprites(6));

            return items.Select(go => new ContentAssistant.ContentAssistantItem { item = go, category = "" }).ToList();
        }

        // ------------------------------------------------------------------ HUD

        /// <summary>A panel that slides in and out, moving its own element.</summary>
        static UITweenMoveAnimation Slide(GameObject go)
        {
            var slide = go.GetComponent<UITweenMoveAnimation>() ?? Add<UITweenMoveAnimation>(go);
            slide.TargetElement = (RectTransform)go.transform;
            slide.duration = 0.3f;
            return slide;
        }

        /// <summary>A text of owner's field that sits in its own group (the code shows and hides the group).</summary>
        static void GroupedText(Component owner, string field)
        {
            var group = Child(owner.gameObject, field + "Group");
            Set(owner, field, Add<TextMeshProUGUI>(Child(group, field)));
        }

        /// <summary>A goal's icon and counter (the goal panel's slots and the windows' goal rows).</summary>
        static GameObject TaskInfo(GameObject prefabs, string name)
        {
            var info = Add<UICollectTaskInfo>(Child(prefabs, name));
            Parts(info);
            return info.gameObject;
        }

        static void Hud(GameObject ui, GameObject prefabs)
        {
            var window = Window<UIMatch3Window>(ui, "Match3UI", open: true);
            var settings = Ref<UIMatch3SettingsPanel>(window, "_settingsPanel");
            var sound = Ref<Toggle>(settings, "MuteSoundButton");
            sound.onValueChanged.AddListener(settings.OnButtonMuteEffectAudioClick);
            Ref<Toggle>(settings, "MuteMusicButton").onValueChanged.AddListener(settings.OnButtonMuteMusicClick);

            var hud = Add<HUDController>(Child(window.gameObject, "HUD"));
            Refs(hud, "heartsCountTextElement", "heartsTimerTextElement", "coinsCountTextElement", "starsCounterTextElement",
                "CoinsDestPoint", "KeysDestPoint", "PauseButton", "FinishButton", "BlackCarpet");
            hud.ShufflePopup = Ref<GameObject>(hud, "ShufflePopup", active: false);
            hud.BlackCarpet.gameObject.SetActive(false);
            Ref<UIUpdater>(hud, "timerUpdater").enabled = false;
            hud.QuitButton = Button(hud, "QuitButton", settings.OnButtonCloseMatch3Click);
            foreach (var panel in new[] { "ProgressPanelTrans", "EnergyPanelTrans", "SettingsPanelTrans", "UserPanelTrans" })
                Slide(Ref<UITweenMoveAnimation>(hud, panel).gameObject);

            var chain = Add<UIExplosionChainPopupTween>(Child(prefabs, "ExplosionChainPopup"));
            chain.TargetElement = (RectTransform)chain.transform;
            Add<TextMeshProUGUI>(Child(chain.gameObject, "Text"));
            chain.scales = Enumerable.Repeat(1f, 6).ToArray();
            chain.colors = new[] { ScriptableObject.CreateInstance<TMP_ColorGradient>() };
            hud.ExplosionChainPopup = chain.gameObject;

            var progress = Ref<UILevelProgressPanel>(hud, "ProgressPanel");
            Refs(progress, "LevelNumLabel", "CollectSlotsContainer");
            GroupedText(progress, "MovesCountLabel");
            GroupedText(progress, "TimeLeftLabel");
            progress.CollectSlotTemplate = TaskInfo(prefabs, "CollectSlot");

            var energy = Ref<EnergyBar>(hud, "EnergyBarSlider");
            Refs(energy, "topBorder", "rainbowBacklight", "liquid", "bubblesPS", "rainbowPS");
            Add<Animation>(Ref<RectTransform>(energy, "rainbow").gameObject);
            energy.topBorderWidthCurve = new AnimationCurve();

            // The booster panel slides as a whole; each booster button slides on its own.
            var boosters = Slide(Child(hud.gameObject, "BoosterPanel"));
            var panelButton = Child(boosters.gameObject, "BoosterPanelButton");
            hud.BoosterPanelButton = Button(panelButton, Add<BoostersButton>(panelButton).OnButtonClickAction);
            hud.HammerBoosterButton = BoosterButton<HammerBoosterButton>(boosters.gameObject, "HammerBoosterButton", b => b.OnButtonClickAction);
            hud.HammerBoosterButton2 = BoosterButton<HammerBoosterButton>(boosters.gameObject, "HammerBoosterButton2", b => b.OnButtonClickAction);
            hud.SwapBoosterButton = BoosterButton<SwapBoosterButton>(boosters.gameObject, "SwapBoosterButton", b => b.OnButtonClickAction);
            hud.SwapBoosterButton2 = BoosterButton<SwapBoosterButton>(boosters.gameObject, "SwapBoosterButton2", b => b.OnButtonClickAction);
        }

        static T BoosterButton<T>(GameObject parent, string name, Func<T, UnityEngine.Events.UnityAction> onClick) where T : MonoBehaviour
        {
            var go = Child(parent, name);
            Slide(go);
            var look = Add<UIBoosterButton>(go);
            look.buttonRef = Add<Button>(go);
            Refs(look, "highlight", "plusIcon");
            look.counterIcon = Child(go, "counterIcon");
            Add<TextMeshProUGUI>(Child(look.counterIcon, "Count"));
            var button = Add<T>(go);
            Set(button, "uiButton", look);
            look.buttonRef.onClick.AddListener(onClick(button));
            return button;
        }

        // ------------------------------------------------------------------ level windows

        static void LevelWindows(GameObject ui, GameObject prefabs)
        {
            var taskInfo = TaskInfo(prefabs, "TaskInfo");
            var boosterInFail = Add<UIBoosterInFail>(Child(prefabs, "BoosterInFail"));
            Parts(boosterInFail);

            // The goals shown as the level starts; it slides in and a tap hides it.
            var tasks = Window<UITaskPanelWindow>(ui, "TaskPanel");
            Slide(tasks.gameObject);
            tasks.TaskInfoTemplate = taskInfo;
            Parts(tasks);
            Button(tasks.gameObject, tasks.OnTapAction);

            // The parent of the tutorials' popups and masks, and the character: overlays that stay open and pass Back on
            // to the level's window.
            Window<UISimpleWindow>(ui, "Match3PopupsRoot", open: true).PreventWindowEscape(true);

            var alice = Window<UIMatch3AliceWindow>(ui, "Match3Alice", open: true);
            alice.PreventWindowEscape(true);
            alice.HappyAliceTrans = Slide(Child(alice.gameObject, "HappyAlice"));
            alice.SadAliceTrans = Slide(Child(alice.gameObject, "SadAlice"));

            // Won: the reward window (its texts of the move and time bonuses sit in their own groups).
            var complete = Window<UILevelCompleteWindow>(ui, "LevelComplete");
            GroupedText(complete, "Bonus2Count");
            GroupedText(complete, "Bonus3Count");
            complete.CoinPrefab = Child(prefabs, "Coin");
            complete.KeyPrefab = Child(prefabs, "Key");
            Parts(complete);
            Button(complete, "ContinueButton", complete.ButtonContinueAction);

            var unlocked = Window<UIBoosterUnlockedWindow>(ui, "BoosterUnlocked");
            Parts(unlocked);
            Button(unlocked, "ContinueButton", unlocked.OnContinueButtonClick);

            // Lost: the deals for more moves or time, the retry.
            var outOfMoves = Window<UIOutOfMovesWindow>(ui, "OutOfMoves");
            outOfMoves.TaskItemTemplate = taskInfo;
            outOfMoves.BoosterPrefab = boosterInFail.gameObject;
            outOfMoves.MovesPrefab = Child(prefabs, "MovesInFail");
            Parts(outOfMoves);
            Button(outOfMoves, "PlayButton", outOfMoves.ButtonPlayAction);
            Button(outOfMoves, "CloseButton", outOfMoves.ButtonCloseAction);

            var timeUp = Window<UITimeUpWindow>(ui, "TimeUp");
            timeUp.TaskItemTemplate = taskInfo;
            timeUp.BoosterPrefab = boosterInFail.gameObject;
            timeUp.TimeupPrefab = Child(prefabs, "TimeInFail");
            Parts(timeUp);
            Button(timeUp, "PlayButton", timeUp.ButtonPlayAction);
            Button(timeUp, "CloseButton", timeUp.ButtonCloseAction);

            var tryAgain = Window<UITryLevelAgainWindow>(ui, "TryLevelAgain");
            BoostersPanel(tryAgain);
            Parts(tryAgain);
            Button(tryAgain, "RetryButton", tryAgain.ButtonRetryAction);
            Button(tryAgain, "CloseButton", tryAgain.ButtonCloseAction);

            var lizards = Window<UILizardRunAwayWindow>(ui, "LizardRunAway");
            lizards.TaskItemTemplate = taskInfo;
            Parts(lizards);
            Button(lizards, "PlayButton", lizards.ButtonPlayAction);
            Button(lizards, "CloseButton", lizards.ButtonCloseAction);

            // Paused.
            var quit = Window<UIQuitMatch3Window>(ui, "QuitMatch3PopUp");
            quit.TaskItemTemplate = taskInfo;
            Parts(quit);
            Button(quit, "PlayButton", quit.ButtonPlayAction);
            Button(quit, "CloseButton", quit.ButtonCloseAction);

            BuyBoosterWindow(ui);

            // The daily challenges' sequence of levels.
            var seqComplete = Window<UISeqLevelCompleteWindow>(ui, "SeqLevelComplete");
            Parts(seqComplete);
            Button(seqComplete, "ContinueButton", seqComplete.ButtonContinueAction);
            Button(seqComplete, "CloseButton", seqComplete.ButtonCloseAction);

            var seqOutOfMoves = Window<UISeqLevelOutOfMovesWindow>(ui, "SeqLevelOutOfMoves");
            seqOutOfMoves.TaskItemTemplate = taskInfo;
            seqOutOfMoves.BoosterPrefab = boosterInFail.gameObject;
            seqOutOfMoves.MovesPrefab = outOfMoves.MovesPrefab;
            Parts(seqOutOfMoves);
            seqOutOfMoves.PlayButton.onClick.AddListener(seqOutOfMoves.ButtonPlayAction);
            Button(seqOutOfMoves, "CloseButton", seqOutOfMoves.ButtonCloseAction);

            var seqTimeUp = Window<UISeqLevelTimeUpWindow>(ui, "SeqLevelTimeUp");
            seqTimeUp.TaskItemTemplate = taskInfo;
            seqTimeUp.BoosterPrefab = boosterInFail.gameObject;
            seqTimeUp.TimeupPrefab = timeUp.TimeupPrefab;
            Parts(seqTimeUp);
            seqTimeUp.PlayButton.onClick.AddListener(seqTimeUp.ButtonPlayAction);
            Button(seqTimeUp, "CloseButton", seqTimeUp.ButtonCloseAction);

            var seqDone = Window<UISequenceCompleteWindow>(ui, "SequenceComplete");
            Parts(seqDone);
            Button(seqDone, "ContinueButton", seqDone.ButtonContinueAction);

            var seqAgain = Window<UITrySequenceAgainWindow>(ui, "TrySequenceAgain");
            BoostersPanel(seqAgain);
            Parts(seqAgain);
            Button(seqAgain, "RetryButton", seqAgain.ButtonRetryAction);
            Button(seqAgain, "CloseButton", seqAgain.ButtonCloseAction);

            // The testers' level select (nothing in the game opens it): a button per level number from 0, up to the last
            // level file (st020).
            var select = Window<UISelectLevelWindow>(ui, "SelectLevel");
            select.LevelsCount = 21;
            select.LevelButtonTemplate = Child(prefabs, "LevelButton");
            Add<Button>(select.LevelButtonTemplate);
            Add<TextMeshProUGUI>(Child(select.LevelButtonTemplate, "Text"));
            Ref(select, "ChildsContainer");

            // The garden's pre-level window (a sequence level opens it before each of its levels), lives shop and bank.
            Scenes.TasksForLevelWindow(ui);
            Scenes.MoreLivesPopup(ui);
            Scenes.BankPopup(ui);
        }

        /// <summary>The boosters bought for coins, before a level (the garden's pre-level window) and in it.</summary>
        internal static void BuyBoosterWindow(GameObject root)
        {
            var buy = Window<UIBuyBoosterWindow>(root, "BuyBooster");
            Parts(buy);
            Button(buy, "PlusButton", buy.AddBooster);
            Button(buy, "MinusButton", buy.SubstractBooster);
            Button(buy, "BuyButton", buy.ButtonBuyAction);
            Button(buy, "CloseButton", buy.ButtonCloseAction);
        }

        // ------------------------------------------------------------------ tutorials

        /// <summary>
        /// The tutorials' step assets (Resources/UI/Match3/FUE/*.json, FUEStepFieldState: the slots, the text, the popup's
        /// places) refer to prefabs, set here as Unity's loader would resolve them: the mask that dims all but the spot
        /// shown, the popup with its text, and the arrows and the hand, which a step finds by name.
        /// </summary>
        static void Tutorials(GameObject prefabs)
        {
            var mask = Child(prefabs, "FUEMask");
            Mask(mask);
            var popup = Window<UIMatch3FUEWindow>(prefabs, "Match3FUEPopup", open: true);
            Slide(popup.gameObject);
            Parts(popup);
            var pointers = new[] { "Arrows_Swap_New", "Arrow_Show", "Hand_Tap" }.Select(name => Child(prefabs, name)).ToArray();
            foreach (var file in Directory.GetFiles(Path.Combine(Engine.AssetsRoot, "Resources", "UI", "Match3", "FUE"), "*.json"))
            {
                var step = Resources.Load<FUEStepFieldState>("UI/Match3/FUE/" + Path.GetFileNameWithoutExtension(file));
                step.maskPrefab = mask;
                step.popupPrefab = popup.gameObject;
                step.prefabs = pointers;
            }
        }

        /// <summary>
        /// A window's pre-level boosters (its _buyBoostersPanel): one element per booster, which the player presses to
        /// select it (or buy it, when there is none) and whose plus buys more.
        /// </summary>
        internal static void BoostersPanel(Component window)
        {
            var panel = Ref<UIBuyBoostersPanel>(window, "_buyBoostersPanel");
            var buttons = new (BoosterType type, UnityEngine.Events.UnityAction select, UnityEngine.Events.UnityAction buy)[]
            {
                (BoosterType.TwoBombs, panel.SelectBoostTwoBombs, panel.BuyBoostTwoBombs),
                (BoosterType.Lightning, panel.SelectBoostLightning, panel.BuyBoostLightning),
                (BoosterType.DynamiteAndLightning, panel.SelectBoostDynamite, panel.BuyBoostDynamite),
                (BoosterType.MegaBomb, panel.SelectBoostMegaBomb, panel.BuyBoostMegaBomb),
                (BoosterType.DepthBomb, panel.SelectBoostDepthBomb, panel.BuyBoostDepthBomb),
            };
            Set(panel, "_boosterElements", buttons.Select(b =>
                {
                    var element = Add<UIBoosterElement>(Child(panel.gameObject, b.type.ToString()));
                    element.boosterType = b.type;
                    Parts(element);
                    Button(element.gameObject, b.select);
                    Button(element.goPlus, b.buy);
                    return element;
                }).ToList());
        }
    }
}
