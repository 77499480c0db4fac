// The garden's living parts as the host makes them for the engine stand-in: what the garden scene and its prefabs hold
// for lives, daily challenges, the magic box, the tutorials and reminders, the settings window and the characters (their
// buttons and element templates, the passers and animals controllers with their databases, the character prefabs of the
// location_all bundle, the tutorial overlays of Resources/FUEPrefabs). Called from Scenes.BuildGardenScene and
// Prefabs.Register. No game logic here.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Host.SceneParts;

namespace Host
{
    public static class GardenLife
    {
        /// <summary>The garden scene's parts for these jobs, on the windows GardenWindows made.</summary>
        public static void Build(SceneParts scene, UIGameWindow game)
        {
            var root = game.gameObject;
            var panel = game.notificationsPanel;
            Button(panel.heartsNotificationElement.gameObject, panel.heartsNotificationElement.OnButtonClick);
            Button(panel.challengesNotificationElement.gameObject, panel.challengesNotificationElement.OnButtonClick);
            Button(Get<GameObject>(game, "_gpButton"), game.OnGpButtonClick);

            Lives(root);
            Challenges(root);
            MagicBox(root);
            Settings(root);

            var rateUs = Window<UIRateUsPopUp>(root, "RateUs");
            Button(rateUs, "OkButton", rateUs.ClickOkButton);
            var followUs = Window<UIFollowUsPopUp>(root, "FollowUs");
            Parts(followUs);
            Button(followUs, "OkButton", followUs.ActionButtonOkClick);
            var updated = Find<UIGameUpdatedPopUp>(root, "GameUpdated");
            Button(updated, "RewardButton", updated.GetRewardForUpdateGame);

            Passers(scene);
            Animals(scene);
        }

        static T Find<T>(GameObject root, string name) where T : Component => root.transform.Find(name).GetComponent<T>();

        // The lives popups: send, ask and ad buttons, the friends to pick, the inbox's requests.
        static void Lives(GameObject root)
        {
            foreach (var name in new[] { "LivesPopup", "GetMoreLives" })
            {
                var lives = Find<UILivesPopup>(root, name);
                Button(lives, "SendLivesButton", lives.SendLives);
                Button(lives, "AskForLivesButton", lives.AskForLives);
                Button(Get<GameObject>(lives, "_watchAdElement"), lives.WatchAd);
            }
            var send = Find<UISendLivesPopup>(root, "SendLivesPopup");
            Button(send.ButtonObject.gameObject, send.SendLives);
            Button(send.FriendsContainer.elementTemplate.gameObject, send.FriendsContainer.elementTemplate.OnButtonClick);
            var ask = Find<UIAskLivesPopup>(root, "AskLivesPopup");
            Button(ask.ButtonObject.gameObject, ask.AskLives);
            Button(ask.FriendsContainer.elementTemplate.gameObject, ask.FriendsContainer.elementTemplate.OnButtonClick);

            var inbox = Find<UILivesInboxPopup>(root, "LivesInboxPopup");
            var request = inbox.RequestsContainer.elementTemplate;
            Button(request, "Button", request.OnButtonClick);
            Button(inbox, "ProcessButton", inbox.Process);
        }

        // The daily challenges: each listed challenge opens its progress popup, whose play button starts its levels; the
        // progress popup shows one slot per level in a row of 5, 7 or 10.
        static void Challenges(GameObject root)
        {
            var list = Find<UIDailyChallengesPopup>(root, "DailyChallengesPopup");
            var item = list.ChallengesContainer.elementTemplate;
            Button(item, "Button", item.OnButtonClick);

            var progress = Find<UIChallengesProgressPopup>(root, "ChallengeProgressPopup");
            progress.ProgressAreaFiveElements = ProgressArea(progress, "Five", 5);
            progress.ProgressAreaSevenElements = ProgressArea(progress, "Seven", 7);
            progress.ProgressAreaTenElements = ProgressArea(progress, "Ten", 10);
        }

        static List<UIChallengesProgressElement> ProgressArea(Component owner, string name, int count)
        {
            var area = Child(owner.gameObject, name, false);
            return Enumerable.Range(0, count).Select(i =>
            {
                var element = Add<UIChallengesProgressElement>(Child(area, name + i));
                Refs(element, "TextElement", "activeTextElement", "completedView", "defaultView");
                return element;
            }).ToList();
        }

        // The magic box: its tabs are one toggle group; the skin change popup's buttons.
        static void MagicBox(GameObject root)
        {
            var magicBox = Find<UIMagicBoxWindow>(root, "MagicBox");
            var tabs = Add<ToggleGroup>(Child(magicBox.gameObject, "Tabs"));
            foreach (var tab in new[] { "_wardropeSkin", "_gardenTab", "_petsTab", "_shopTab" })
                Get<Toggle>(magicBox, tab).group = tabs;
            var change = Find<UISimplePopupWindow>(root, "ChangeSkin");
            Button(change, "AcceptButton", change.OnAcceptButtonClick);
            Button(change, "CloseButton", change.CloseWindow);
        }

        // The settings window: the music and sound switches, the language list, the account buttons, rename.
        static void Settings(GameObject root)
        {
            var settings = Find<UISettingsWindow>(root, "Settings");
            // The language list's button is a prefab the window copies (its copies show as they are).
            Set(settings, "_languageButtonElement", Resources.Load<GameObject>("LanguageButton").GetComponent<UILanguageButton>());
            Get<Toggle>(settings, "_musicToggle").onValueChanged.AddListener(settings.OnSwitchMusic);
            Get<Toggle>(settings, "_soundToggle").onValueChanged.AddListener(settings.OnSwitchSound);
            Button(Get<GameObject>(settings, "_buttonFacebook"), settings.ClickFbButtonAction);
            Button(Get<GameObject>(settings, "_gpButton"), settings.ClickGpButtonAction);
            Button(settings, "LanguageButton", () => settings.EnableButtonLanguage(true));
            Button(settings, "ChangeNameButton", settings.OnChangeNameButtonClick);
        }

        // The garden's passers: a cat crossing the Passerby1 zone from either end, each end with its own walk
        // (CharacterActions/<name>.xml).
        static void Passers(SceneParts scene)
        {
            var passers = Add<PassersController>(scene.Root("PassersController"));
            passers.dataBase = ScriptableObject.CreateInstance<Passers.PassersDataBase>();
            passers.dataBase.delay = new Passers.MinMaxValue(1f, 2f);
            var cat = ScriptableObject.CreateInstance<Passers.PassersData>();
            cat.characterName = "Cat";
            cat.zoneOfPoints = WaypointsZone.Passerby1;
            cat.delays = new List<Passers.MinMaxValue> { new Passers.MinMaxValue(2f, 4f) };
            Set(cat.spawnCollection, "_collection", new List<Passers.PassersData.SpawnData>
            {
                new Passers.PassersData.SpawnData { name = "Passerby10", weight = 1f },
                new Passers.PassersData.SpawnData { name = "Passerby18", weight = 1f }
            });
            Set(cat.logicCollection, "_collection", new List<Passers.PassersData.IdleActionData>
            {
                new Passers.PassersData.IdleActionData { name = "CatFromWest", weight = 1f },
                new Passers.PassersData.IdleActionData { name = "CatFromEast", weight = 1f }
            });
            Set(passers.dataBase.data, "_collection", new List<Passers.PassersData> { cat });
        }

        // The birds: a pigeon flying across the garden.
        static void Animals(SceneParts scene)
        {
            var animals = Add<AnimalsController>(scene.Root("AnimalsController"));
            animals.animalsdataBase = ScriptableObject.CreateInstance<AnimalsDataBase>();
            animals.animalsdataBase.delay = new MinMaxValue(1f, 2f);
            var pigeon = ScriptableObject.CreateInstance<AnimalData>();
            pigeon.animalName = "Pigeon";
            pigeon.animalType = AnimalType.Bird;
            pigeon.ways = new List<Way> { new Way { startPoint = new Vector3(-10f, 5f, 0f), endPoint = new Vector3(10f, 5f, 4f) } };
            pigeon.movementSettings = new List<MovementSet> { new MovementSet { type = BirdMovementType.Linear, weight = 1 } };
            pigeon.delay = new MinMaxValue(3f, 5f);
            animals.animalsdataBase.animals = new[] { pigeon };
        }

        /// <summary>
        /// The character prefabs of the location_all bundle (Alice, the pet dog, the passing cat, the pigeon), the settings
        /// window's language button, the coins reward item, and the tutorial overlays of Resources/FUEPrefabs for the
        /// garden, the pre-level window and the daily challenges.
        /// </summary>
        public static void RegisterPrefabs()
        {
            Engine.Prefabs["Alice"] = () =>
            {
                var go = Character<CharacterSystem.AlicePerson>("Alice", WaypointsZone.Quests, "Alice0", "Alice1");
                go.GetComponent<MainCharacterAI>().MainCharacter = true;
                return go;
            };
            Engine.Prefabs["Dog"] = () =>
            {
                var go = Character<PetCharacter>("Dog", WaypointsZone.Quests, "Dog0");
                go.GetComponent<PetCharacter>().CharacterAI = go.GetComponent<MainCharacterAI>();
                return go;
            };
            Engine.Prefabs["Cat"] = () =>
            {
                var go = Character<CharacterSystem.CatPerson>("Cat", WaypointsZone.Passerby1, "Cat0");
                // A passer walks from the moment it is placed.
                go.GetComponent<MainCharacterAI>().AiIsRunning = true;
                return go;
            };
            Engine.Prefabs["Pigeon"] = () =>
            {
                var go = new GameObject("Pigeon");
                go.SetActive(false);
                var body = Child(go, "Body");
                Add<Animator>(body);
                Add<BirdMovement>(body);
                var ai = Add<BirdMovementAI>(body);
                ai.animalType = AnimalType.Bird;
                ai.linearTimeOfMovement = new MinMaxValue(1f, 2f);
                return go;
            };

            Engine.Prefabs["LanguageButton"] = () =>
            {
                var go = new GameObject("LanguageButton");
                go.SetActive(false);
                Parts(Add<UILanguageButton>(go));
                return go;
            };
            // A reward's item in the reward popups (Resources/PetRewardPrefabs, RewardPrefabs): its text.
            Engine.Prefabs["coins"] = () =>
            {
                var go = new GameObject("coins");
                go.SetActive(false);
                Parts(Add<UIRewardItem>(go));
                return go;
            };

            Fue<UIFUEDCAppear>("dc_appear", 1, f => f.OnIconClick);
            Fue<UIFUEDCOpen>("dc_open", 1, f => f.OnIconClick);
            Fue<UIFUEDCEnterMatch3>("dc_enter_match3", 1, f => f.OnIconClick);
            Fue<UIFUEDCWin>("dc_win", 2, f => f.OnButtonClick, f => f.SwitchStage1);
            Fue<UIFUEDCDogWin>("dc_dog_win", 1, f => f.OnButtonClick);
            Fue<UIFUEDCChest>("dc_chest", 1, f => f.OnIconClick, f => f.CloseFUE);
            Fue<UIFUEDCDogFeed>("dc_dog_feed", 1, f => f.OnButtonClick);
            // The bomb boosters' unlock tutorials (FUEController.GetUnlockBoosterFUEKey): the booster to press.
            Fue<UIFUEObjectUnlockBooster>("unlock_booster_depthbomb", 1, f => f.OnBoosterButtonClick, null, f => f.boosterType = BoosterType.DepthBomb);
            Fue<UIFUEObjectUnlockBooster>("unlock_booster_megabomb", 1, f => f.OnBoosterButtonClick, null, f => f.boosterType = BoosterType.MegaBomb);
            Fue<UIFUEObjectHistoryPhotos>("historyphotos", 2, f => f.OnCloseButtonClick, f => f.OnHistoryPhotosTabClick);
            Fue<UIFUEObjectRecustomization>("recustomization", 1, null, null, f =>
            {
                var attach = f.benchAttach;
                Set(attach, "elementRectTransform", attach.transform);
                Set(attach, "parentRectTransform", attach.transform.parent);
                Set(attach, "bordersRectTransform", attach.transform.parent);
                Parts(attach);
            });
        }

        // A garden character: its AI, its walk on a zone's paths, its animator, and its skins (children named as the skins,
        // the first one worn).
        static GameObject Character<T>(string name, WaypointsZone zone, params string[] skins) where T : CharacterSystem.BaseCharacter
        {
            var go = new GameObject(name);
            go.SetActive(false);
            Add<Animator>(go);
            Add<CharacterSystem.CharacterAnimatorController>(go);
            Add<CapsuleCollider>(go);
            Add<MovementController>(go).Zone = zone;
            Add<MainCharacterAI>(go).characterName = name;
            var character = Add<T>(go);
            character.characterName = name;
            character.Skins = skins.Select((skin, i) => Child(go, skin, i == 0)).ToList();
            return go;
        }

        // A tutorial overlay: its stages (elements shown in turn, each with its text's anchor and FUE sheet key), the parts
        // it points at, a button for its main action ("Button") and one for its other ("Button2").
        static void Fue<T>(string name, int stages, Func<T, UnityAction> button, Func<T, UnityAction> button2 = null, Action<T> parts = null)
            where T : UIFUEObject
        {
            Engine.Prefabs[name] = () =>
            {
                var go = new GameObject(name);
                go.SetActive(false);
                var fue = Add<T>(go);
                fue.stages = Enumerable.Range(0, stages).Select(i => new UIFUEObject.FUEObjectStage
                {
                    stageElements = Child(go, "Stage" + i, false),
                    textPanelPosition = (RectTransform)Child(go, "Text" + i).transform,
                    localizationTextKey = name + "." + i
                }).ToArray();
                foreach (var f in Serialized.Fields(typeof(T)).Where(f => f.FieldType != typeof(UIFUEObject.FUEObjectStage[]) && f.GetValue(fue) == null))
                    Ref(fue, f.Name);
                parts?.Invoke(fue);
                if (button != null) Button(fue, "Button", button(fue));
                if (button2 != null) Button(fue, "Button2", button2(fue));
                return go;
            };
        }
    }
}
