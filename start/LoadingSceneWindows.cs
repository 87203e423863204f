// Scene "Loading", continued: the HUD of the aquarium and fish store views and the windows, popups
// and tutorial steps on the persistent canvas (they listen to the game's events from the start, so
// they live with the screens). Each gets the game components and prefabs its code reaches; text,
// images and other art stay blank.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    static partial class LoadingScene
    {
        /// <summary>The inventory window (the tutorial steps point at it).</summary>
        static UIInventoryWindow s_inventoryWindow;

        // The aquarium screen's HUD: currencies, inventory, tanks, fish info, task and offer buttons.
        static void AquariumHud(GameView view)
        {
            Transform hud = view.transform;
            CurrencyTopBar topBar = MakeUi<CurrencyTopBar>("CurrencyTopBar", hud);
            topBar.With("m_holderFood", Ui("Food", topBar.transform));
            foreach (string currency in new[] { "CN", "GM" })
            {
                CurrencyDisplay display = MakeUi<CurrencyDisplay>("Currency_" + currency, topBar.transform);
                display.With("m_currency", currency, "m_Animator", display.gameObject.AddComponent<Animator>());
            }

            s_inventoryWindow = MakeUi<UIInventoryWindow>("InventoryWindow", hud);
            GameObject items = Ui("Items", s_inventoryWindow.transform);
            items.AddComponent<GridLayoutGroup>();
            items.AddComponent<UIGridResizer>();
            s_inventoryWindow.With("m_inventoryItemsRoot", items.transform, "m_inventoryItemPrefab", Prefabs.InventoryItem,
                "m_rootWhileDragging", Ui("Dragging", hud).transform);
            Button("InventoryButton", hud, () => EventManager.Game.OnInventoryButtonPressed());

            UITankWindow tanks = MakeUi<UITankWindow>("TankWindow", hud);
            UITankWindowButton[] tankButtons = new UITankWindowButton[3];
            for (int i = 0; i < tankButtons.Length; i++) tankButtons[i] = MakeUi<UITankWindowButton>("Tank" + i, tanks.transform);
            tanks.With("m_tankButtons", tankButtons, "m_salesTankButton", MakeUi<UITankWindowButton>("SalesTank", tanks.transform),
                "m_salesTank2Button", MakeUi<UITankWindowButton>("SalesTank2", tanks.transform),
                "m_prevButton", MakeUi<Button>("Prev", tanks.transform), "m_nextButton", MakeUi<Button>("Next", tanks.transform));

            UIFishInfoPanel info = MakeUi<UIFishInfoPanel>("FishInfoPanel", hud);
            info.With("m_normalFishInfoPanel", MakeUi<UIFishInfoPanelImp>("Normal", info.transform),
                "m_magicFishInfoPanel", MakeUi<UIFishInfoPanelImp>("Magic", info.transform));
            MakeUi<UITankDecorationResizePanel>("DecorationResizePanel", hud);
            MakeUi<UISelectedFish>("SelectedFish", hud);
            MakeUi<UISelectedDecoration>("SelectedDecoration", hud);
            MakeUi<UIAllurePotionDisplay>("AllurePotionDisplay", hud);
            MakeUi<UIPausedIndicator>("PausedIndicator", hud);
            MakeUi<UIResearchReminderButton>("ResearchReminderButton", hud);
            MakeUi<SpecialOfferButton>("SpecialOfferButton", hud);
            MakeUi<OfferwallButton>("OfferwallButton", hud);
            UITasksButton tasksButton = MakeUi<UITasksButton>("TasksButton", hud);
            tasksButton.With("m_animator", tasksButton.gameObject.AddComponent<Animator>());

            RewardedVideoButton video = MakeUi<RewardedVideoButton>("RewardedVideoButton", hud);
            MakeUi<Button>("Button", video.transform);
            video.With("AdId", "ADC001", "OnSuccess", new UnityEvent());

            HourlyReward hourly = MakeUi<HourlyReward>("HourlyReward", hud);
            hourly.With("m_rewardRoot", Ui("Reward", hourly.transform), "m_notificationPopup", Ui("Notification", hourly.transform));
            MakeUi<HourlyRewardShell>("Shell", hourly.transform).With("m_randomPostions",
                new[] { new Vector3(-200, -250, 0), new Vector3(0, -260, 0), new Vector3(200, -250, 0) });
        }

        // The fish store screen's HUD: its exit button's availability and the store's own windows.
        static void FishStoreHud(GameView view)
        {
            UIExitFishStoreButtonAvailability exit = MakeUi<UIExitFishStoreButtonAvailability>("ExitAvailability", view.transform);
            exit.With("m_buttonRoot", view.transform.Find("ExitStoreButton").gameObject,
                "m_constructionMessageRoot", Ui("ConstructionMessage", view.transform), "m_tutorialStepId", TutorialStepId.ExitFishStore);
        }

        // The windows and popups, on an always active holder.
        static void Windows(Transform canvas)
        {
            Transform w = Ui("Windows", canvas).transform;

            Autopsy autopsy = MakeUi<Autopsy>("Autopsy", w);
            autopsy.gameObject.AddComponent<CanvasGroup>();
            autopsy.With("m_reviveFishAdId", "ADC001", "m_heartRateAnimator", autopsy.gameObject.AddComponent<Animator>(),
                "m_deadFishImage", MakeUi<Image>("DeadFish", autopsy.transform));
            string[] damage = { "m_environmentDamage", "m_overfedDamage", "m_ickDamage", "m_fungalDamage", "m_starvationDamage" };
            for (int i = 0; i < damage.Length; i++)
                autopsy.With(damage[i], MakeUi<AutopsyItem>(damage[i].Substring(2), autopsy.transform).With("m_damageType", (Autopsy.DamageType)i));

            AutopsySolutionCenter solutions = MakeUi<AutopsySolutionCenter>("AutopsySolutionCenter", w);
            string[] roots = { "m_environmentDamageRoot", "m_overfedDamageRoot", "m_ickDamageRoot", "m_fungalDamageRoot", "m_starvationDamageRoot" };
            string[][] cures = { new[] { "research_icon_environment0" }, new[] { "upgrade_auto feeder" },
                new[] { "supplies_icktreatment" }, new[] { "supplies_fungaltreatment" }, new[] { "food" } };
            for (int i = 0; i < roots.Length; i++)
            {
                AutopsySolutionCenterCategory category = MakeUi<AutopsySolutionCenterCategory>(roots[i].Substring(2), solutions.transform);
                List<AutopsySolutionCenterItem> cureItems = new List<AutopsySolutionCenterItem>();
                foreach (string id in cures[i])
                    cureItems.Add(MakeUi<AutopsySolutionCenterItem>(id, category.transform).With("m_itemId", id));
                category.With("m_items", cureItems.ToArray(), "m_gridResizer", category.gameObject.AddComponent<UIGridResizer>());
                solutions.With(roots[i], category);
            }

            MakeUi<CriticalFailurePopup>("CriticalFailurePopup", w);
            MakeUi<MedicineTipPopup>("MedicineTipPopup", w);
            MakeUi<StorePurchasePopup>("StorePurchasePopup", w);
            MakeUi<RepairAttractionPopup>("RepairAttractionPopup", w);
            SellMagicFishWarningPopup sellMagic = MakeUi<SellMagicFishWarningPopup>("SellMagicFishWarningPopup", w);
            sellMagic.With("m_staticFishPrefab", Prefabs.StaticFish, "m_fishRoot", Ui("FishRoot", sellMagic.transform).transform);

            SpeciesSection(w);
            Tasks(w);
            DailyRewards(w);

            UIFishDiscoveryCenter discovery = MakeUi<UIFishDiscoveryCenter>("FishDiscoveryCenter", w);
            UINormalFishDiscoveredWindow normal = MakeUi<UINormalFishDiscoveredWindow>("NormalFishDiscovered", discovery.transform);
            GameObject normalItems = Ui("Items", normal.transform);
            normalItems.AddComponent<UIGridResizer>();
            normal.With("m_itemPrefab", Prefabs.NormalFishDiscoveredItem, "m_itemRoot", normalItems.transform);
            UIMagicFishDiscoveredWindow magic = MakeUi<UIMagicFishDiscoveredWindow>("MagicFishDiscovered", discovery.transform);
            magic.With("m_staticFishPrefab", Prefabs.StaticFish, "m_fishRoot", Ui("FishRoot", magic.transform).transform,
                "m_staticFishScale", 1f, "m_confettiPrefab", Prefabs.Confetti);
            discovery.With("m_normalFishDiscoveredWindow", normal, "m_magicFishDiscoveredWindow", magic);

            MakeUi<SpecialOfferWindow>("SpecialOfferWindow", w);
            MakeUi<MELRAVEXCrossPromoWindow>("CrossPromoWindow", w);
            MakeUi<ReminderWindow>("ReminderDragFishToSellTank", w).With("m_reminderId", ReminderId.DragFishToSellTank);
            ReminderWindow research = MakeUi<ReminderWindow>("ReminderResearchEnvironment", w).With("m_reminderId", ReminderId.ResearchEnvironment);
            research.gameObject.AddComponent<ReminderWindowResearch>();

            // The fish store's windows.
            MakeUi<UIFishStoreCustomerWindow>("FishStoreCustomerWindow", w);
            UIFishStoreFishWindow fishWindow = MakeUi<UIFishStoreFishWindow>("FishStoreFishWindow", w);
            GridLayoutGroup grid = MakeUi<GridLayoutGroup>("FishGrid", fishWindow.transform);
            fishWindow.With("m_fishItemPrefab", Prefabs.FishStoreFishItem, "m_fishItemRoot", grid.transform, "m_fishGrid", grid);
            TutorialWindow constructionWindow = MakeUi<TutorialWindow>("ConstructionCompleteWindow", w);
            MakeUi<ShowConstructionCompleteWindow>("ShowConstructionComplete", w).With("m_tutorialWindow", constructionWindow,
                "m_popup", Ui("Popup", constructionWindow.transform));
        }

        // The species book: the Findex, the species view (a fish and its ancestors) and the magic fish.
        static void SpeciesSection(Transform w)
        {
            UISpeciesSection section = MakeUi<UISpeciesSection>("SpeciesSection", w);
            section.gameObject.AddComponent<CanvasGroup>();

            UIFindexView findex = MakeUi<UIFindexView>("FindexView", section.transform);
            GameObject categories = Ui("Categories", findex.transform), findexItems = Ui("Items", findex.transform);
            categories.AddComponent<UIGridResizer>();
            findexItems.AddComponent<UIGridResizer>();
            findex.With("m_viewType", UISpeciesSectionView.ViewTypeEnum.Findex, "m_viewName", "Findex",
                "m_categoryPrefab", Prefabs.FindexCategory, "m_categoriesRoot", categories.transform,
                "m_itemPrefab", Prefabs.FindexItem, "m_itemsRoot", findexItems.transform);

            UISpeciesView species = MakeUi<UISpeciesView>("SpeciesView", section.transform);
            species.With("m_viewType", UISpeciesSectionView.ViewTypeEnum.Species, "m_viewName", "Species");
            foreach (string slot in new[] { "m_selectedFishItem", "m_parent1Item", "m_parent2Item", "m_grandparent1Item",
                "m_grandparent2Item", "m_grandparent3Item", "m_grandparent4Item" })
            {
                UISpeciesItem item = MakeUi<UISpeciesItem>(slot.Substring(2), species.transform);
                item.With("m_fishPrefab", Prefabs.StaticFish, "m_itemRoot", Ui("FishRoot", item.transform).transform);
                species.With(slot, item);
            }
            foreach (int step in new[] { -10, -1, 1, 10 })
                MakeUi<UIModifyPriceButton>("Price" + step, species.transform).With("m_speciesView", species, "m_baseModifier", step);

            UIMagicFishView magic = MakeUi<UIMagicFishView>("MagicFishView", section.transform);
            GridLayoutGroup grid = MakeUi<GridLayoutGroup>("Grid", magic.transform);
            grid.gameObject.AddComponent<UIGridResizer>();
            magic.With("m_viewType", UISpeciesSectionView.ViewTypeEnum.MagicFish, "m_viewName", "Magic Fish",
                "m_itemPrefab", Prefabs.MagicFishViewItem, "m_itemGrid", grid);

            section.With("m_findexView", findex, "m_speciesView", species, "m_magicFishView", magic,
                "m_findexButton", MakeUi<UISpeciesSectionButton>("FindexButton", section.transform),
                "m_speciesButton", MakeUi<UISpeciesSectionButton>("SpeciesButton", section.transform),
                "m_magicFishButton", MakeUi<UISpeciesSectionButton>("MagicFishButton", section.transform));
        }

        // The task list (one row per task of a wave) and its tip window.
        static void Tasks(Transform w)
        {
            TaskSystem tasks = MakeUi<TaskSystem>("TaskSystem", w);
            UITaskItem[] rows = new UITaskItem[4];
            for (int i = 0; i < rows.Length; i++) rows[i] = MakeUi<UITaskItem>("Task" + i, tasks.transform).With("m_taskNum", i);
            tasks.With("m_taskItems", rows);
            MakeUi<UITaskTipWindow>("TaskTipWindow", w);
        }

        static void DailyRewards(Transform w)
        {
            global::DailyRewards daily = MakeUi<global::DailyRewards>("DailyRewards", w);
            daily.With("m_dayItemPrefab", Prefabs.DailyRewardDay, "m_dayItemsRoot", Ui("Days", daily.transform).transform,
                "m_chestPrefab", Prefabs.DailyRewardChest, "m_silverChestPrefab", Prefabs.DailyRewardSilverChest,
                "m_goldChestPrefab", Prefabs.DailyRewardGoldChest, "m_visiblePrefab", Prefabs.DailyRewardVisible);
            MakeUi<DailyRewardsPresentation>("DailyRewardsPresentation", w);
        }

        // The tutorial steps, each with the id it stands for; a step shows itself while it is active.
        static void TutorialSteps(Transform canvas)
        {
            Transform t = Ui("Tutorial", canvas).transform;
            TutorialWindow window = MakeUi<TutorialWindow>("TutorialWindow", t);
            MakeUi<TutorialStepPlaceEggs>("PlaceEggs", t).With("m_id", TutorialStepId.PlaceEggs,
                "m_tutorialWindow", window, "m_inventoryWindow", s_inventoryWindow);
            MakeUi<TutorialStepUseGrowthHormone>("UseGrowthHormone", t).With("m_id", TutorialStepId.UseGrowthHormone,
                "m_tutorialWindow", window, "m_inventoryWindow", s_inventoryWindow);
            MakeUi<TutorialStepDragFishToSellTank>("DragFishToSellTank", t).With("m_id", TutorialStepId.DragFishToSellTank);
            MakeUi<TutorialStepHitSellFishButton>("HitSellFishButton", t).With("m_id", TutorialStepId.HitSellFishButton);
            MakeUi<TutorialStepSellFish>("WaitToSellFish", t).With("m_id", TutorialStepId.WaitToSellFish);
            MakeUi<TutorialStepExitFishStore>("ExitFishStore", t).With("m_id", TutorialStepId.ExitFishStore);
            MakeUi<TutorialStepBreedFish>("BreedFish", t).With("m_id", TutorialStepId.BreedFish, "m_tutorialWindow", window);
            MakeUi<TutorialStepSummarize>("Summarize", t).With("m_id", TutorialStepId.Summarize, "m_tutorialWindow", window);
            MakeUi<TutorialStepBuyEnvironmentResearch>("BuyEnvironmentResearch", t).With("m_id", TutorialStepId.BuyEnvironmentResearch);
        }
    }
}
