// Scene "Loading", the first scene: the persistent objects. The "GameSystem" root (kept across
// scene loads by GameControlAccess) holds the screens (loading, menu, aquarium, fish store), the
// cameras and the UI canvas with the screens' views, the windows, the tutorial steps, the supply
// store, the menus, the alert and the scene-load cover. The main camera, AdPop, the effects, the
// fish prefabs and the GlobalCreator are roots of their own (the last four keep themselves).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    static partial class LoadingScene
    {
        public static void Build()
        {
            // The root holds GameSystem and GameControlAccess on one object. Every screen control,
            // camera, the EventSystem and the canvas below are parented under it, so they share
            // this root's lifetime.
            GameObject root = Go("GameSystem");
            GameSystem system = root.AddComponent<GameSystem>();
            GameControlAccess access = root.AddComponent<GameControlAccess>();
            // The UI camera sees the UI layer, the main camera the rest (Utils.GetCameraForLayer).
            int ui = 1 << LayerMask.NameToLayer("UI");
            // The two cameras split the layers by mask. If "UI" is layer 5, ui is 1 << 5 = 32: the
            // UI camera draws only that bit, and the main camera's ~ui draws every other layer.
            Make<Camera>("UICamera", root.transform).cullingMask = ui;
            Make<EventSystem>("EventSystem", root.transform);

            // The canvas gets a CanvasScaler and a GraphicRaycaster. The raycaster is what lets
            // the EventSystem route clicks to the buttons made under this canvas.
            Transform canvas = Ui("Canvas", root.transform).transform;
            canvas.gameObject.AddComponent<CanvasScaler>();
            canvas.gameObject.AddComponent<GraphicRaycaster>();

            // Screens and their views (a view starts active; its Start switches it off until the
            // screen activates it).
            GameView loadingView = MakeUi<GameView>("LoadingScreen", canvas);
            // The loading view holds a "LoadingBar" with a "Text" child and a "Bar" child.
            Transform bar = Ui("LoadingBar", loadingView.transform).transform;
            MakeUi<Text>("Text", bar);
            MakeUi<Image>("Bar", bar);
            LoadingControl loading = Make<LoadingControl>("LoadingControl", root.transform);
            // The loading control gets its one view and an animator that LoadedAnimator builds on
            // the control's own object.
            loading.With("m_views", new[] { loadingView }, "myAnimator", LoadedAnimator(loading.gameObject));

            GameView menuView = MakeUi<GameView>("MenuView", canvas);
            MenuControl menu = Make<MenuControl>("MenuControl", root.transform);
            // The Facebook button is created inside this call, and its GameObject is handed over
            // as m_facebookButton. Play and reset follow as plain buttons bound to the menu's
            // methods.
            menu.With("m_views", new[] { menuView }, "m_musicToPlay", "MUS_Music",
                "m_facebookButton", Button("FacebookButton", menuView.transform, menu.FacebookLogin).gameObject);
            Button("PlayButton", menuView.transform, menu.PlayGame);
            Button("ResetGameButton", menuView.transform, menu.ResetGame);

            GameView gameView = MakeUi<GameView>("GameView", canvas);
            GameControl game = Make<GameControl>("GameControl", root.transform);
            // "Aquarium" matches the scene name GameStart.Register gives AquariumScene.Build, so
            // the game control's scene lookup finds that builder.
            game.With("m_views", new[] { gameView }, "m_sceneToLoad", "Aquarium", "m_musicToPlay", "MUS_Music");
            Button("SupplyStoreButton", gameView.transform, game.SupplyStoreButtonPressed);
            Button("FishStoreButton", gameView.transform, game.FishStoreButtonPressed);
            Button("OptionsButton", gameView.transform, OptionsMenu.ShowOptions);
            Button("SpeciesSectionButton", gameView.transform, game.SpeciesSectionButtonPressed);
            Button("InventoryButton", gameView.transform, game.InventoryButtonPressed);
            Button("InfoButton", gameView.transform, game.InfoButtonPressed);
            // The HUD goes inside GameView. TutorialSteps later finds "GameView/InventoryWindow"
            // by path, so this call must come before it.
            AquariumHud(gameView);

            GameView fishStoreView = MakeUi<GameView>("FishStoreView", canvas);
            FishStoreControl fishStore = Make<FishStoreControl>("FishStoreControl", root.transform);
            // "FishStore" is the name registered for FishStoreScene.Build.
            fishStore.With("m_views", new[] { fishStoreView }, "m_sceneToLoad", "FishStore", "m_musicToPlay", "MUS_Music");
            Button("ExitStoreButton", fishStoreView.transform, fishStore.ExitStoreButtonPressed);
            // FishStoreHud finds "ExitStoreButton" under this view by name, so the button must
            // already exist when it runs.
            FishStoreHud(fishStoreView);

            // The loading control is the GameSystem's default control. It is the only screen
            // control not handed to GameControlAccess on the next line.
            system.With("defaultControl", loading);
            access.With("gameSystemRoot", root, "gameControl", game, "menuControl", menu, "fishStoreControl", fishStore);

            // This order matters. Windows adds a "CustomersButton" under the canvas's
            // "FishStoreView", and TutorialSteps looks up "GameView" and its inventory window.
            // Both lookups need the screens above to exist first.
            Windows(canvas);
            TutorialSteps(canvas);
            SupplyStore(canvas);
            Menus(canvas);
            Alert(canvas);
            SceneLoadCover(canvas);

            // Roots of their own.
            GameObject mainCamera = Go("Main Camera");
            // With the "MainCamera" tag, Camera.main returns this camera.
            mainCamera.tag = "MainCamera";
            mainCamera.AddComponent<Camera>().cullingMask = ~ui;
            // A null parent makes AdPop a root object rather than a child of GameSystem.
            MakeUi<AdPop>("AdPop", null);
            Effects();
            FishPrefabsObject();
            GlobalCreator creator = Make<GlobalCreator>("GlobalCreator");
            // The creator gets the Swrve component prefab and the GAS prefab from Prefabs.
            creator.With("m_swrveComponentPrefab", Prefabs.SwrveComponent, "m_gasPrefab", Prefabs.GasImplementation);
        }

        // UISupplyStore with its five tab toggles and roots, and the StoreMenu that fills the items.
        static void SupplyStore(Transform canvas)
        {
            // The store carries a CanvasGroup beside UISupplyStore, and its close button calls
            // SelectClose.
            UISupplyStore store = MakeUi<UISupplyStore>("SupplyStore", canvas);
            store.gameObject.AddComponent<CanvasGroup>();
            Button("CloseButton", store.transform, store.SelectClose);
            StoreMenu menu = MakeUi<StoreMenu>("StoreMenu", store.transform);

            // One catalog list is read by all five tabs. Each tab keeps only the items whose Tab
            // equals its key.
            List<CatalogItem> items = Catalog();

            List<StoreMenuTab> tabs = new List<StoreMenuTab>();
            List<Toggle> toggles = new List<Toggle>();
            // Each triple holds a tab key, then the store's toggle field name, then its root field
            // name. The key names the "Tab_" and "Root_" objects and also becomes
            // StoreMenuTab.key.
            foreach (string[] tab in new[] { new[] { "supplies", "m_suppliesToggle", "m_suppliesRoot" }, new[] { "bank", "m_bankToggle", "m_bankRoot" },
                new[] { "upgrades", "m_upgradesToggle", "m_upgradesRoot" }, new[] { "research", "m_researchToggle", "m_researchRoot" },
                new[] { "decorate", "m_decorationsToggle", "m_decorationsRoot" } })
            {
                Toggle toggle = MakeUi<Toggle>("Tab_" + tab[0], store.transform);
                toggles.Add(toggle);
                GameObject tabRoot = Ui("Root_" + tab[0], store.transform);
                Transform itemRoot = Ui("Items", tabRoot.transform).transform;
                // The "Items" child of each tab root is where StoreMenu places that tab's item
                // prefabs. It carries a UIGridResizer.
                itemRoot.gameObject.AddComponent<UIGridResizer>();
                store.With(tab[1], toggle, tab[2], tabRoot);

                // The tab's item sprites, named after the item ids and icons the store looks up.
                List<Sprite> sprites = new List<Sprite>();
                // The set skips duplicate names. An item whose Icon equals its Id, or two items
                // that share an icon, add only one sprite. Null or empty names are skipped as
                // well.
                HashSet<string> names = new HashSet<string>();
                foreach (CatalogItem item in items)
                    if (item.Tab == tab[0])
                        foreach (string n in new[] { item.Id, item.Icon })
                            if (!string.IsNullOrEmpty(n) && names.Add(n)) sprites.Add(Sprite(n));
                // Every tab uses the same Prefabs.StoreItem and differs only in key, root and
                // sprites.
                tabs.Add(new StoreMenuTab { key = tab[0], itemPrefab = Prefabs.StoreItem, itemRoot = itemRoot, itemSprites = sprites });
            }
            menu.With("m_tabs", tabs);
            // The tab toggles are one group: switching one on switches the others off.
            foreach (Toggle a in toggles)
                foreach (Toggle b in toggles)
                    if (a != b) a.onValueChanged.AddListener(on => { if (on) b.isOn = false; });
        }

        // MenuController and the menus it shows (options, Facebook override, profile reset).
        static void Menus(Transform canvas)
        {
            // Every menu below is a child of the MenuController object.
            MenuController controller = MakeUi<MenuController>("Menus", canvas);
            OptionsContent(Menu<OptionsMenu>("OptionsMenu", controller.transform));
            FacebookLoginMenu facebook = Menu<FacebookLoginMenu>("FacebookLoginMenu", controller.transform);
            Button("OverrideButton", facebook.transform, facebook.HandleOverride);
            Button("ResumeButton", facebook.transform, facebook.HandleResume);
            ResetProfileController reset = Menu<ResetProfileController>("ResetProfileMenu", controller.transform);
            // ResetProfileController gets its clear button and an InputField as idField in one
            // call, then a return button.
            reset.With("clear", Button("ClearButton", reset.transform, reset.HandleClear), "idField", MakeUi<InputField>("IdField", reset.transform));
            Button("ReturnButton", reset.transform, reset.HandleReturn);
        }

        // The options: sound toggles, pause, Facebook, Google Play achievements, support, EULA,
        // profile reset, the admin's profile wipe and the language buttons.
        static void OptionsContent(OptionsMenu options)
        {
            Transform t = options.transform;
            Toggle music = MakeUi<Toggle>("MusicToggle", t), sound = MakeUi<Toggle>("SoundToggle", t);
            music.onValueChanged.AddListener(options.HandleMusicToggle);
            sound.onValueChanged.AddListener(options.HandleSoundToggle);
            // The achievements button sits inside a "GooglePlay" holder. That holder, not the
            // button, is passed as m_googlePlayRoot.
            GameObject googlePlay = Ui("GooglePlay", t);
            Button("AchievementsButton", googlePlay.transform, options.OpenAchievements);
            options.With("musicToggle", music, "soundToggle", sound,
                "m_facebookLoginButton", Button("FacebookLoginButton", t, options.HandleFBLogin).gameObject,
                "m_facebookLogoutButton", Button("FacebookLogoutButton", t, options.HandleFBLogout).gameObject, "m_googlePlayRoot", googlePlay);
            Button("PauseButton", t, options.TogglePause);
            Button("SupportButton", t, options.Support);
            Button("EulaButton", t, options.Eula);
            Button("ResetButton", t, options.HandleResetTap);
            // The admin wipe calls the static ResetProfileController.ShowReset, not a method of
            // the options menu.
            Button("AdminResetButton", t, ResetProfileController.ShowReset);
            Button("CloseButton", t, options.Hide);
            I2.Loc.SetLanguage english = MakeUi<I2.Loc.SetLanguage>("Language_English", t);
            english._Language = "English";
            // Only an English language button is made. Its SetLanguage gets "English", and
            // clicking it calls ApplyLanguage.
            AddButton(english.gameObject, english.ApplyLanguage);
        }

        static T Menu<T>(string name, Transform parent) where T : MenuBase
        {
            // Every menu from this helper gets an animator from MenuAnimator and m_disableOnAwake
            // set to true.
            T menu = MakeUi<T>(name, parent);
            menu.With("m_myAnimator", MenuAnimator(menu.gameObject), "m_disableOnAwake", true);
            return menu;
        }

        // AlertPop with three icon buttons and three text buttons; button i answers ButtonTap(i).
        static void Alert(Transform canvas)
        {
            AlertPop alert = MakeUi<AlertPop>("AlertPop", canvas);
            RectTransform window = (RectTransform)Ui("Window", alert.transform).transform;
            List<RectTransform> iconButtons = new List<RectTransform>(), textButtons = new List<RectTransform>();
            List<Text> labels = new List<Text>();
            for (int i = 0; i < 3; i++)
            {
                // The copy n is needed because the for variable i is one variable shared by all
                // passes. Without it, every button would call ButtonTap(3) once the loop ends.
                int n = i;
                iconButtons.Add((RectTransform)Button("Button" + i, window, () => alert.ButtonTap(n)).transform);
                Button textButton = Button("TextButton" + i, window, () => alert.ButtonTap(n));
                textButtons.Add((RectTransform)textButton.transform);
                // Each text button has a "Label" child. The three labels, in order, are passed as
                // m_buttonTexts.
                labels.Add(MakeUi<Text>("Label", textButton.transform));
            }
            alert.With("m_window", window, "m_buttonList", iconButtons, "m_textButtonList", textButtons, "m_buttonTexts", labels,
                "m_textTitle", MakeUi<Text>("Title", window), "m_textCenteredMessage", MakeUi<Text>("Message", window));
        }

        // The cover SceneLoadControl shows while it swaps the additive scenes.
        static void SceneLoadCover(Transform canvas)
        {
            SceneLoadControl cover = MakeUi<SceneLoadControl>("SceneLoadControl", canvas);
            // The cover gets an animator built by LoadedAnimator, like the loading control.
            cover.With("m_myAnimator", LoadedAnimator(cover.gameObject));
        }

        // The effect pools EffectsController.Spawn is asked for.
        static void Effects()
        {
            EffectsController effects = Make<EffectsController>("EffectsController");
            List<EffectType> list = new List<EffectType>();
            foreach (KeyValuePair<string, GameObject> e in Prefabs.Effects)
            {
                // Each entry of Prefabs.Effects becomes one EffectType. It is keyed by the
                // dictionary key, sized 5, and parented under the controller.
                EffectType type = new EffectType();
                type.With("key", e.Key, "m_prefab", e.Value, "m_count", 5, "m_parent", effects.transform);
                list.Add(type);
            }
            effects.With("m_effects", list);
        }

        static void FishPrefabsObject()
        {
            FishPrefabs fishPrefabs = Make<FishPrefabs>("FishPrefabs");
            // Two repositories come from Prefabs.FishRepo: the Sprite type for fish in the world
            // and the Image type for fish in the UI. The editor fish data is passed as well.
            fishPrefabs.With("m_fishPrefabsRepo", Prefabs.FishRepo(FishPrefabs.PrefabType.Sprite),
                "m_uiFishPrefabsRepo", Prefabs.FishRepo(FishPrefabs.PrefabType.Image), "m_fishData", Prefabs.FishEditorData);
        }
    }
}
