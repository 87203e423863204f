// The prefabs: inactive templates the builders make, the ones the code loads by path registered
// with the engine stand-in (Resources), the rest handed to the scene builders. Art is blank: each
// prefab holds the components the code asks of its instances.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// Static holder that Register fills in one pass. Every field is null until Register runs.
    /// Other builders instantiate the public templates, and FishRepo and FishEditorData hand out
    /// the fish data built beside them.
    /// </summary>
    static class Prefabs
    {
        public static GameObject SwrveComponent, GasImplementation, StoreItem, Particles, Fish, ConstructionWorker;
        /// <summary>
        /// Index 0 is the male peep and index 1 the female, in the order Register builds them.
        /// </summary>
        public static GameObject[] Peeps;
        public static GameObject StaticFish, InventoryItem, FindexCategory, FindexItem, MagicFishViewItem, NormalFishDiscoveredItem,
            DailyRewardDay, DailyRewardChest, DailyRewardSilverChest, DailyRewardGoldChest, DailyRewardVisible, FishStoreFishItem, Confetti;
        /// <summary>
        /// Keyed by the names EffectPrefabs gives: CoinAmount, FishStoreCoin, ConstructionComplete
        /// and ConstructionSmoke.
        /// </summary>
        public static Dictionary<string, GameObject> Effects;
        public static FishEditorData FishEditorData;
        /// <summary>
        /// Two repos built together in FishParts from the same type list. Their parts are
        /// SpriteRenderers in one and UI Images in the other.
        /// </summary>
        static FishPrefabsRepo s_spriteFish, s_imageFish;

        /// <summary>
        /// Sprite gets the sprite repo. Any other PrefabType value gets the UI Image repo.
        /// </summary>
        public static FishPrefabsRepo FishRepo(global::FishPrefabs.PrefabType type) { return type == global::FishPrefabs.PrefabType.Sprite ? s_spriteFish : s_imageFish; }

        /// <summary>
        /// Every template New makes, in creation order. Register registers them all at its end.
        /// </summary>
        static List<GameObject> s_made;

        /// <summary>A new prefab (an inactive template outside every scene).</summary>
        static GameObject New(string name)
        {
            // s_made is only created at the start of Register, so New and the builders that call
            // it may only run inside Register.
            GameObject go = EngineLoop.NewPrefab(name);
            s_made.Add(go);
            return go;
        }

        /// <summary>A new prefab holding a component of type T.</summary>
        static GameObject New<T>(string name) where T : Component
        {
            GameObject go = New(name);
            go.AddComponent<T>();
            return go;
        }

        /// <summary>
        /// The build order matters: Particles must exist before InventoryItemRepo, because the eggs
        /// and the effect tank items take it. StaticFish is made at the top of ListItems because
        /// the later list items take it as their fish template.
        /// </summary>
        public static void Register()
        {
            // A fresh list, so the final loop registers only the templates made in this call.
            s_made = new List<GameObject>();
            SwrveComponent = New<SwrveComponent>("SwrveComponent");

            // The ad definitions come from the TextAssets, so nothing is downloaded.
            GasImplementation = New("GasImplementation");
            GasImplementation.AddComponent<GasImplementation>().With(
                "networkAsset", Text("Gas/AdNetworkDefinitions"), "campaignAsset", Text("Gas/AdCampaignDefinitions"));

            // The SKU list: the catalogue's real-money items.
            List<string> skus = new List<string>();
            foreach (CatalogItem item in Catalog())
                if (item.Currency == "RM") skus.Add(item.Id);
            GameObject googlePlayStore = New("GooglePlayStore");
            // The SKU asset's text is the ids joined by newlines. For example, RM items a and b
            // give "a\nb". With no RM items the text is empty.
            googlePlayStore.AddComponent<GooglePlayStore>().With("skuNames", new TextAsset(string.Join("\n", skus)) { name = "skuNames" });
            // Registered by this name so it can be loaded by path. The final loop registers it a
            // second time under its indexed path.
            EngineLoop.RegisterPrefab("Stores/GooglePlayStore", googlePlayStore);

            // Blank clips for every sound definition (SoundInfo loads them with Resources.Load).
            foreach (JToken d in JObject.Parse(Text("GameConfig/Audio").text)["def"])
                EngineLoop.RegisterAsset((string)d["FilePath"], new AudioClip((string)d["id"], 1f));

            // Shared particle template, referenced by the eggs' hatch effect and by every tank
            // item that has an m_effectPrefab field.
            Particles = New<ParticleSystem>("Particles");

            RegisterCurrencies();
            StoreItem = StoreItemPrefab();
            Effects = EffectPrefabs();
            FishParts();
            Fish = FishPrefab();
            InventoryItemRepo();
            ListItems();
            Peeps = new[] { Peep(SexType.MALE), Peep(SexType.FEMALE) };
            ConstructionWorker = ConstructionWorkerPrefab();

            // All registered, so their unset art gets blank placeholders as the engine's loader
            // gives; the code loads by path only the ones registered above by name.
            for (int i = 0; i < s_made.Count; i++) EngineLoop.RegisterPrefab("(prefabs)/" + i + "/" + s_made[i].name, s_made[i]);
        }

        // The UI pieces the windows instantiate per entry, each with the component asked of it and
        // its own roots.
        static void ListItems()
        {
            // Made first: the Findex, magic-fish, discovered-fish and fish-store items below all
            // take it as their fish template.
            StaticFish = New<UIStaticFish>("StaticFish");

            InventoryItem = New("InventoryItem");
            Image icon = MakeUi<Image>("Icon", InventoryItem.transform);
            UIInventoryItem inventoryItem = InventoryItem.AddComponent<UIInventoryItem>();
            // Button builds a child of the item with this same component's SelectUseButton as its
            // handler. Its GameObject is what m_useButton holds.
            inventoryItem.With("m_itemImage", icon, "m_useButton", Button("UseButton", InventoryItem.transform, inventoryItem.SelectUseButton).gameObject);

            FindexCategory = New<UIFindexCategoryItem>("FindexCategory");
            FindexItem = New("FindexItem");
            // These three list items follow one pattern: StaticFish as m_fishPrefab, and a
            // FishRoot child transform as m_fishRoot.
            FindexItem.AddComponent<UIFindexItem>().With("m_fishPrefab", StaticFish, "m_fishRoot", Ui("FishRoot", FindexItem.transform).transform);
            MagicFishViewItem = New("MagicFishViewItem");
            MagicFishViewItem.AddComponent<UIMagicFishViewItem>().With("m_fishPrefab", StaticFish, "m_fishRoot", Ui("FishRoot", MagicFishViewItem.transform).transform);
            NormalFishDiscoveredItem = New("NormalFishDiscoveredItem");
            NormalFishDiscoveredItem.AddComponent<UINormalFishDiscoveredItem>().With("m_fishPrefab", StaticFish, "m_fishRoot", Ui("FishRoot", NormalFishDiscoveredItem.transform).transform);

            DailyRewardDay = New("DailyRewardDay");
            GameObject dayItemRoot = Ui("ItemRoot", DailyRewardDay.transform);
            // The Animation component sits on the ItemRoot child that m_itemRoot points at, not on
            // the day entry itself.
            dayItemRoot.AddComponent<Animation>();
            UIDailyRewardItem dayItem = DailyRewardDay.AddComponent<UIDailyRewardItem>().With("m_itemRoot", dayItemRoot.transform, "m_banner", Ui("Banner", DailyRewardDay.transform));
            // The whole day entry becomes clickable, and its click goes to the same component's
            // SelectItem.
            AddButton(DailyRewardDay, dayItem.SelectItem);
            // The three chest templates share one component type and differ only in their names.
            DailyRewardChest = New<UIDailyRewardPrefabChest>("Chest");
            DailyRewardSilverChest = New<UIDailyRewardPrefabChest>("SilverChest");
            DailyRewardGoldChest = New<UIDailyRewardPrefabChest>("GoldChest");
            DailyRewardVisible = New<UIDailyRewardPrefabVisible>("Visible");

            FishStoreFishItem = New("FishStoreFishItem");
            FishStoreFishItem.AddComponent<UIFishStoreFishItem>().With("m_staticFishPrefab", StaticFish, "m_staticFishScale", 1f,
                "m_fishRoot", Ui("FishRoot", FishStoreFishItem.transform).transform, "m_soldBadge", Ui("SoldBadge", FishStoreFishItem.transform));

            Confetti = New<ParticleSystem>("Confetti");
        }

        // "FloatingCurrency" and "FlyingCurrency", loaded by those names.
        static void RegisterCurrencies()
        {
            // Registered only by name. Unlike FlyingCurrency, it gets no children and no fields
            // set.
            EngineLoop.RegisterPrefab("FloatingCurrency", New<FloatingCurrency>("FloatingCurrency"));

            GameObject flying = New("FlyingCurrency");
            FlyingCurrency fc = flying.AddComponent<FlyingCurrency>();
            List<Transform> coins = new List<Transform>();
            List<SpriteRenderer> coinSprites = new List<SpriteRenderer>();
            // Five coin children. Their transforms and renderers go into two lists in the same
            // order, so index i in each list refers to Coin i.
            for (int i = 0; i < 5; i++)
            {
                SpriteRenderer coin = Make<SpriteRenderer>("Coin" + i, flying.transform);
                coins.Add(coin.transform);
                coinSprites.Add(coin);
            }
            fc.With("m_currencyTransforms", coins, "m_currencySprites", coinSprites, "m_sprites", Sprites("CN", "GM"));
            EngineLoop.RegisterPrefab("FlyingCurrency", flying);
        }

        /// <summary>A fish store customer of that sex: its names, jobs and looks to pick from, a thought sprite per PeepThought.</summary>
        static GameObject Peep(SexType sex)
        {
            // Only MALE picks the male name and name list. Every other SexType value builds the
            // female variant.
            GameObject prefab = New(sex == SexType.MALE ? "PeepMale" : "PeepFemale");
            GameObject body = Go("Body", prefab.transform);
            body.AddComponent<MeshRenderer>();
            List<Sprite> thoughts = new List<Sprite>();
            // One sprite per PeepThought member, in enum declaration order, named "thought_" plus
            // the member name. A member X gives the sprite thought_X.
            foreach (string t in Enum.GetNames(typeof(FishStorePeep.PeepThought))) thoughts.Add(Sprite("thought_" + t));
            // The Animator and the SkeletonAnimator are both added to the Body child, not to the
            // root that holds FishStorePeep.
            prefab.AddComponent<FishStorePeep>().With("m_animator", body.AddComponent<Animator>(),
                "m_spineAnimator", body.AddComponent<Spine.Unity.SkeletonAnimator>(), "m_gender", sex,
                "m_names", sex == SexType.MALE ? new[] { "Ben", "Carlos", "Dev", "Tom" } : new[] { "Ana", "Grace", "Mei", "Zoe" },
                "m_professions", new[] { "Teacher", "Baker", "Nurse", "Sailor", "Painter" },
                "m_skins", new[] { "skin1", "skin2", "skin3" }, "m_thoughtSprites", thoughts.ToArray());
            return prefab;
        }

        static GameObject ConstructionWorkerPrefab()
        {
            GameObject prefab = New("ConstructionWorker");
            GameObject body = Go("Body", prefab.transform);
            body.AddComponent<MeshRenderer>();
            // Same layout as the peeps: both animators sit on Body. The shadow is a separate
            // SpriteRenderer child of the root.
            prefab.AddComponent<FishStoreConstructionWorker>().With("m_animator", body.AddComponent<Animator>(),
                "m_spineAnimator", body.AddComponent<Spine.Unity.SkeletonAnimator>(), "m_shadow", Make<SpriteRenderer>("Shadow", prefab.transform));
            return prefab;
        }

        /// <summary>A string → sprite table holding a blank sprite named after each key.</summary>
        public static TinyDictionary.StringSprite Sprites(params string[] keys)
        {
            // Keys keep their given order. A repeated key adds a second pair instead of replacing
            // the first.
            List<TinyDictionary.StringSpritePair> pairs = new List<TinyDictionary.StringSpritePair>();
            foreach (string k in keys) pairs.Add(new TinyDictionary.StringSpritePair { key = k, item = Sprite(k) });
            // The pairs are set as the table's _pairs. For example, Sprites("CN", "GM") gives two
            // pairs, each holding a blank sprite named after its key.
            return new TinyDictionary.StringSprite().With("_pairs", pairs);
        }

        // A store entry: its buy button reports the tap to StoreItem.HandlePurchaseButtonClicked.
        static GameObject StoreItemPrefab()
        {
            GameObject prefab = New("StoreItem");
            // The spend button is a UI child. Button and Image are added to it below, so it can be
            // clicked and shown.
            CurrencySpendButton spend = MakeUi<CurrencySpendButton>("SpendButton", prefab.transform);
            spend.gameObject.AddComponent<Button>();
            spend.gameObject.AddComponent<Image>();
            // The spend button's currency starts as CN.
            spend.m_currency = "CN";
            // The event is created here so that AddListener below has an event to add to.
            spend.m_onButtonClicked = new UnityEngine.Events.UnityEvent();
            spend.With("m_text", MakeUi<Text>("Cost", spend.transform));
            StoreItem item = prefab.AddComponent<StoreItem>();
            // The listener is bound to this template's own StoreItem component, so the spend
            // button and the store item must be built together.
            spend.m_onButtonClicked.AddListener(item.HandlePurchaseButtonClicked);
            item.With("m_spendButton", spend, "m_placeButton", Button("PlaceButton", prefab.transform, item.PlaceButtonSelected).gameObject,
                "m_currencySprites", Sprites("CN", "GM", "RM"));
            return prefab;
        }

        // The pooled effects EffectsController.Spawn hands out, by key.
        static Dictionary<string, GameObject> EffectPrefabs()
        {
            Dictionary<string, GameObject> effects = new Dictionary<string, GameObject>();

            GameObject coinAmount = New("CoinAmount");
            coinAmount.AddComponent<CoinAmountEffect>().With("m_text", MakeUi<Text>("Amount", coinAmount.transform));
            effects["CoinAmount"] = coinAmount;

            GameObject coin = New("FishStoreCoin");
            coin.AddComponent<SpriteRenderer>();
            // The renderer is added first, then fetched back with GetComponent and handed to the
            // effect.
            coin.AddComponent<FishStoreCoinEffect>().With("m_spriteRenderer", coin.GetComponent<SpriteRenderer>());
            effects["FishStoreCoin"] = coin;

            // The two particle effects are built alike: each is named after its key and holds a
            // ParticleSystem and a ParticleEffect.
            foreach (string key in new[] { "ConstructionComplete", "ConstructionSmoke" })
            {
                GameObject fx = New(key);
                fx.AddComponent<ParticleSystem>();
                fx.AddComponent<ParticleEffect>();
                effects[key] = fx;
            }
            return effects;
        }

        // Fish parts by type index (bodies 0-20, fins 0-20, the egg 999, the golden guppy 900), eight
        // frames each; the editor data gives every body a frame table for every fin.
        static void FishParts()
        {
            // Body types run from 0 to fishNumBodyTypes - 1, then 900 and 999 are appended. If
            // fishNumBodyTypes were 21, the list would be 0..20, 900, 999: 23 types.
            List<int> types = new List<int>();
            for (int i = 0; i < GameSettings.fishNumBodyTypes; i++) types.Add(i);
            types.Add(900);
            types.Add(999);

            List<string> finNames = new List<string>();
            // Every type's fin name. Each fish in the editor data therefore lists the fins of
            // every type.
            foreach (int t in types) finNames.Add("fin" + t);

            s_spriteFish = ScriptableObject.CreateInstance<FishPrefabsRepo>();
            s_imageFish = ScriptableObject.CreateInstance<FishPrefabsRepo>();
            List<FishPrefabsRepoEntry> sprites = new List<FishPrefabsRepoEntry>(), images = new List<FishPrefabsRepoEntry>();
            FishEditorData = ScriptableObject.CreateInstance<FishEditorData>();
            FishEditorData.Fish = new List<FishEditorFish>();
            foreach (int t in types)
            {
                // Each type adds one entry to both lists at the same position, so index i refers
                // to the same type in the sprite repo and the UI repo.
                sprites.Add(FishEntry(t, false));
                images.Add(FishEntry(t, true));
                // A copy of all fin names with this type's body name appended. For type 3 the list
                // is fin0 … fin900, fin999, body3.
                List<string> fins = new List<string>(finNames) { "body" + t };
                FishEditorData.Fish.Add(FishEditorFish.CreateDefault("body" + t, fins));
            }
            s_spriteFish.Fish = sprites.ToArray();
            s_imageFish.Fish = images.ToArray();
        }

        static FishPrefabsRepoEntry FishEntry(int type, bool ui)
        {
            // Each of the five part arrays gets fishNumFrames templates, one per frame. Type 5,
            // frame 2 makes body5_2, fin5_top2, fin5_bottom2, fin5_side2 and body5_tail2.
            FishPrefabsRepoEntry e = new FishPrefabsRepoEntry { FishName = "fish" + type, TypeIndex = type };
            int frames = GameSettings.fishNumFrames;
            e.Bodies = new GameObject[frames];
            e.TopFins = new GameObject[frames];
            e.BottomFins = new GameObject[frames];
            e.SideFins = new GameObject[frames];
            e.Tails = new GameObject[frames];
            for (int f = 0; f < frames; f++)
            {
                e.Bodies[f] = FishBodyPrefab("body" + type + "_" + f, ui);
                e.TopFins[f] = FishPart("fin" + type + "_top" + f, ui);
                e.BottomFins[f] = FishPart("fin" + type + "_bottom" + f, ui);
                e.SideFins[f] = FishPart("fin" + type + "_side" + f, ui);
                e.Tails[f] = FishPart("body" + type + "_tail" + f, ui);
            }
            return e;
        }

        // A body: the closed and open mouth graphics and the four roots the fins hang on.
        static GameObject FishBodyPrefab(string name, bool ui)
        {
            GameObject prefab = New(name);
            // The ui flag is passed to Go for every child, including the four fin roots below, so
            // the children match the chosen variant.
            GameObject closed = Go("MouthClosed", prefab.transform, ui), open = Go("MouthOpen", prefab.transform, ui);
            // The mouth graphics are UI Images in the UI repo and SpriteRenderers in the sprite
            // repo.
            if (ui) { closed.AddComponent<Image>(); open.AddComponent<Image>(); }
            else { closed.AddComponent<SpriteRenderer>(); open.AddComponent<SpriteRenderer>(); }
            prefab.AddComponent<FishBody>().With("m_bodyMouthClosed", closed, "m_bodyMouthOpen", open,
                "m_topFinRoot", Go("TopFin", prefab.transform, ui).transform, "m_bottomFinRoot", Go("BottomFin", prefab.transform, ui).transform,
                "m_sideFinRoot", Go("SideFin", prefab.transform, ui).transform, "m_tailRoot", Go("Tail", prefab.transform, ui).transform);
            return prefab;
        }

        // A fish in a tank: it builds its body from the parts above; the dead fish graphics are its own.
        static GameObject FishPrefab()
        {
            GameObject prefab = New("Fish");
            prefab.AddComponent<Rigidbody>();
            // Every fish carries both dead-fish graphics, a SpriteRenderer child and a UI Image
            // child, plus a Canvas child built with the ui flag set.
            prefab.AddComponent<global::Fish>().With("m_deadFishSprite", Make<SpriteRenderer>("DeadFishSprite", prefab.transform).gameObject,
                "m_deadFishImage", MakeUi<Image>("DeadFishImage", prefab.transform).gameObject,
                "m_canvasRoot", Go("Canvas", prefab.transform, true));
            return prefab;
        }

        static GameObject FishPart(string name, bool ui)
        {
            GameObject prefab = New(name);
            if (ui) prefab.AddComponent<Image>(); else prefab.AddComponent<SpriteRenderer>();
            return prefab;
        }

        // "InventoryItemRepo": every item's sprite, and the prefab placed in a tank for the items
        // that go into one.
        static void InventoryItemRepo()
        {
            Dictionary<string, GameObject> tankPrefabs = new Dictionary<string, GameObject>();
            GameObject eggs = TankItem<TankItemEggs>("Eggs");
            // One Eggs template serves all four egg rarities, so they share the 30 s m_hatchTime
            // and the Particles hatch effect.
            eggs.GetComponent<TankItemEggs>().With("m_eggs", Go("EggsGraphic", eggs.transform), "m_hatchEffectPrefab", Particles, "m_hatchTime", 30f);
            foreach (string id in new[] { "supplies_eggs_common", "supplies_eggs_uncommon", "supplies_eggs_rare", "supplies_eggs_legendary" })
                tankPrefabs[id] = eggs;
            tankPrefabs["food"] = TankItem<TankItemFood>("Food");
            tankPrefabs["supplies_allurepotion"] = TankItem<TankItemAllurePotion>("AllurePotion");
            tankPrefabs["supplies_fungaltreatment"] = TankItem<TankItemFungalTreatment>("FungalTreatment");
            tankPrefabs["supplies_icktreatment"] = TankItem<TankItemIckTreatment>("IckTreatment");
            tankPrefabs["supplies_medicine_generic"] = TankItem<TankItemMedicine>("Medicine");
            tankPrefabs["supplies_growthhormone"] = TankItem<TankItemGrowthHormone>("GrowthHormone");
            tankPrefabs["supplies_gestationpotion"] = TankItem<TankItemGestationPotion>("GestationPotion");
            tankPrefabs["supplies_hatchingformula"] = TankItem<TankItemHatchingFormula>("HatchingFormula");

            List<InventoryItemRepoEntry> entries = new List<InventoryItemRepoEntry>();
            foreach (CatalogItem item in Catalog())
            {
                string id = item.Id;
                GameObject prefab;
                // An id with a tank template uses that template. Otherwise, an item in the
                // decorate tab gets its own Decoration template. Every other item keeps a null
                // PrefabForTank, which TryGetValue leaves on a miss. "food" gets Food.
                if (!tankPrefabs.TryGetValue(id, out prefab) && item.Tab == "decorate") prefab = Decoration(id);
                // Every catalogue item gets an entry and a blank sprite named after its id,
                // whether or not it has a tank prefab.
                entries.Add(new InventoryItemRepoEntry { Id = id, ItemSprite = Sprite(id), PrefabForTank = prefab });
            }
            InventoryItemRepo repo = ScriptableObject.CreateInstance<InventoryItemRepo>();
            repo.With("m_items", entries.ToArray());
            // Registered as an asset by the name InventoryItemRepo, the path the game loads it by.
            EngineLoop.RegisterAsset("InventoryItemRepo", repo);
        }

        // A tank item; the effect ones get the particle prefab they play.
        static GameObject TankItem<T>(string name) where T : TankItem
        {
            GameObject prefab = New(name);
            Make<SpriteRenderer>("Graphic", prefab.transform);
            T item = prefab.AddComponent<T>();
            // Only a T whose reflection lookup finds a non-public instance field named
            // m_effectPrefab gets the Particles template set. The other tank items keep their
            // defaults.
            if (typeof(T).GetField("m_effectPrefab", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic) != null)
                item.With("m_effectPrefab", Particles);
            return prefab;
        }

        static GameObject Decoration(string id)
        {
            // The template is named after the item id, so each decorate item gets its own
            // template.
            GameObject prefab = New(id);
            Make<SpriteRenderer>("Graphic", prefab.transform);
            prefab.AddComponent<Rigidbody>();
            prefab.AddComponent<BoxCollider>();
            prefab.AddComponent<TankItemDecoration>();
            return prefab;
        }
    }
}
