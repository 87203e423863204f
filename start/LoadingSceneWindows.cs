// Scene "Loading", continued: the HUD of the aquarium and fish store views and the windows, popups
// and tutorial steps on the persistent canvas (they listen to the game's events from the start, so
// they live with the screens). Each gets the game components and prefabs its code reaches; text,
// images and other art stay blank.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    static partial class LoadingScene
    {
        // The aquarium screen's HUD: currencies, inventory, tanks, fish info, task and offer buttons.
        static void AquariumHud(GameView view)
        {
            Transform hud = view.transform;
            CurrencyTopBar topBar = MakeUi<CurrencyTopBar>("CurrencyTopBar", hud);
            // Each of the currencies "CN" and "GM" gets a display in the top bar. Each display
            // gets a store opener bound to OpenStore.
            foreach (string currency in new[] { "CN", "GM" })
            {
                CurrencyDisplay display = MakeUi<CurrencyDisplay>("Currency_" + currency, topBar.transform).With("m_currency", currency);
                // "bank" matches a tab key in SupplyStore, so either currency's opener opens the
                // bank tab.
                UIStoreOpener bank = MakeUi<UIStoreOpener>("StoreOpener", display.transform).With("m_tabToOpen", "bank");
                AddButton(bank.gameObject, bank.OpenStore);
            }

            UIInventoryWindow inventory = MakeUi<UIInventoryWindow>("InventoryWindow", hud);
            GameObject items = Ui("Items", inventory.transform);
            items.AddComponent<GridLayoutGroup>();
            items.AddComponent<UIGridResizer>();
            // Items are laid out in a grid under "Items". The "Dragging" object sits directly on
            // the HUD, and is passed as m_rootWhileDragging.
            inventory.With("m_inventoryItemsRoot", items.transform, "m_inventoryItemPrefab", Prefabs.InventoryItem,
                "m_rootWhileDragging", Ui("Dragging", hud).transform);

            UITankWindow tanks = MakeUi<UITankWindow>("TankWindow", hud);
            UITankWindowButton[] tankButtons = new UITankWindowButton[3];
            for (int i = 0; i < tankButtons.Length; i++) tankButtons[i] = MakeUi<UITankWindowButton>("Tank" + i, tanks.transform);
            // The window gets three numbered tank buttons plus two sales tank buttons. The
            // previous and next buttons are created and passed in the same call.
            tanks.With("m_tankButtons", tankButtons, "m_salesTankButton", MakeUi<UITankWindowButton>("SalesTank", tanks.transform),
                "m_salesTank2Button", MakeUi<UITankWindowButton>("SalesTank2", tanks.transform),
                "m_prevButton", Button("PrevButton", tanks.transform, tanks.PrevButtonSelected), "m_nextButton", Button("NextButton", tanks.transform, tanks.NextButtonSelected));

            UIFishInfoPanel info = MakeUi<UIFishInfoPanel>("FishInfoPanel", hud);
            UIFishInfoPanelImp normalInfo = MakeUi<UIFishInfoPanelImp>("Normal", info.transform);
            // The panel holds a normal and a magic implementation. Its next and previous fish
            // buttons are handed over as GameObjects.
            info.With("m_normalFishInfoPanel", normalInfo, "m_magicFishInfoPanel", MakeUi<UIFishInfoPanelImp>("Magic", info.transform),
                "m_nextFishButton", Button("Next", info.transform, info.NextFishSelected).gameObject,
                "m_previousFishButton", Button("Previous", info.transform, info.PreviousFishSelected).gameObject);
            // Autopsy, delete and sell live only on the normal panel, yet all three call the outer
            // panel's methods.
            normalInfo.With("m_autopsyButton", Button("AutopsyButton", normalInfo.transform, info.AutopsySelected).gameObject);
            Button("DeleteButton", normalInfo.transform, info.DeleteFishSelected);
            Button("SellButton", normalInfo.transform, info.SellFishSelected);
            UITankDecorationResizePanel resize = MakeUi<UITankDecorationResizePanel>("DecorationResizePanel", hud);
            GameObject resizeRoot = Ui("Panel", resize.transform);
            // The scales are 0.6, 1 and 1.4 in x and y, with z kept at 1. The four buttons sit in
            // "Panel", the object passed as m_panelRoot.
            resize.With("m_panelRoot", resizeRoot, "m_smallScale", new Vector3(0.6f, 0.6f, 1f), "m_medScale", Vector3.one, "m_largeScale", new Vector3(1.4f, 1.4f, 1f));
            Button("Small", resizeRoot.transform, resize.SmallSizeSelected);
            Button("Medium", resizeRoot.transform, resize.MediumSizeSelected);
            Button("Large", resizeRoot.transform, resize.LargeSizeSelected);
            Button("Remove", resizeRoot.transform, resize.RemoveFromTankSelected);
            // These indicators get no wiring here beyond being placed on the HUD.
            MakeUi<UISelectedFish>("SelectedFish", hud);
            MakeUi<UISelectedDecoration>("SelectedDecoration", hud);
            MakeUi<UIAllurePotionDisplay>("AllurePotionDisplay", hud);
            MakeUi<UIPausedIndicator>("PausedIndicator", hud);
            UIResearchReminderButton researchButton = MakeUi<UIResearchReminderButton>("ResearchReminderButton", hud);
            // Each of these four HUD buttons is a component whose own object gets a click bound to
            // its select method.
            AddButton(researchButton.gameObject, researchButton.ButtonSelected);
            SpecialOfferButton offer = MakeUi<SpecialOfferButton>("SpecialOfferButton", hud);
            AddButton(offer.gameObject, offer.SelectButton);
            OfferwallButton offerwall = MakeUi<OfferwallButton>("OfferwallButton", hud);
            AddButton(offerwall.gameObject, offerwall.ButtonSelected);
            UITasksButton tasksButton = MakeUi<UITasksButton>("TasksButton", hud);
            AddButton(tasksButton.gameObject, tasksButton.SelectButton);

            RewardedVideoButton video = MakeUi<RewardedVideoButton>("RewardedVideoButton", hud);
            // The rewarded video component gets a child "Button" object. Its AdId is the same
            // string the autopsy window uses for reviving a fish.
            MakeUi<Button>("Button", video.transform);
            video.With("AdId", "ADC001");

            HourlyReward hourly = MakeUi<HourlyReward>("HourlyReward", hud);
            // The shell gets three positions, mirrored left and right: x of -200, 0 and 200, with
            // y of -250, -260 and -250.
            MakeUi<HourlyRewardShell>("Shell", hourly.transform).With("m_randomPostions",
                new[] { new Vector3(-200, -250, 0), new Vector3(0, -260, 0), new Vector3(200, -250, 0) });
            GameObject prize = Ui("RewardDisplay", hourly.transform), notice = Ui("NotificationPopup", hourly.transform);
            Button("CloseButton", prize.transform, hourly.CloseRewardDisplay);
            Button("CloseButton", notice.transform, hourly.CloseNotificationPopup);
            // The reward display and the notification popup each have their own "CloseButton",
            // bound to different HourlyReward methods. They are passed as m_rewardRoot and
            // m_notificationPopup.
            hourly.With("m_rewardRoot", prize, "m_notificationPopup", notice);
        }

        // The fish store screen's HUD: its exit button's availability and the store's own windows.
        static void FishStoreHud(GameView view)
        {
            UIExitFishStoreButtonAvailability exit = MakeUi<UIExitFishStoreButtonAvailability>("ExitAvailability", view.transform);
            // Find looks up the button created before FishStoreHud is called. If it were missing,
            // Find would return null and .gameObject would throw. The component also gets the
            // ExitFishStore tutorial step id.
            exit.With("m_buttonRoot", view.transform.Find("ExitStoreButton").gameObject, "m_tutorialStepId", TutorialStepId.ExitFishStore);
        }

        // The windows and popups, on an always active holder.
        static void Windows(Transform canvas)
        {
            // Every window and popup is a child of this one "Windows" holder under the canvas.
            Transform w = Ui("Windows", canvas).transform;

            Autopsy autopsy = MakeUi<Autopsy>("Autopsy", w);
            autopsy.gameObject.AddComponent<CanvasGroup>();
            autopsy.With("m_reviveFishAdId", "ADC001");
            string[] damage = { "m_environmentDamage", "m_overfedDamage", "m_ickDamage", "m_fungalDamage", "m_starvationDamage" };
            for (int i = 0; i < damage.Length; i++)
                autopsy.With(damage[i], MakeUi<AutopsyItem>(damage[i].Substring(2), autopsy.transform).With("m_damageType", (Autopsy.DamageType)i));
            Button("ReviveWithGemsButton", autopsy.transform, autopsy.SelectReviveWithGems);
            Button("ReviveWithAdButton", autopsy.transform, autopsy.SelectReviveWithAd);
            Button("DeleteButton", autopsy.transform, autopsy.SelectDelete);
            Button("CloseButton", autopsy.transform, autopsy.SelectClose);
            // The previous and next buttons are passed as GameObjects. The revive, delete and
            // close buttons are only bound to methods.
            autopsy.With("m_previousButton", Button("PreviousButton", autopsy.transform, autopsy.SelectPreviousFish).gameObject,
                "m_nextButton", Button("NextButton", autopsy.transform, autopsy.SelectNextFish).gameObject);

            AutopsySolutionCenter solutions = MakeUi<AutopsySolutionCenter>("AutopsySolutionCenter", w);
            string[] roots = { "m_environmentDamageRoot", "m_overfedDamageRoot", "m_ickDamageRoot", "m_fungalDamageRoot", "m_starvationDamageRoot" };
            // cures is indexed in step with roots. For i = 1, the category "overfedDamageRoot"
            // gets one item named and keyed "upgrade_auto feeder".
            string[][] cures = { new[] { "research_icon_environment0" }, new[] { "upgrade_auto feeder" },
                new[] { "supplies_icktreatment" }, new[] { "supplies_fungaltreatment" }, new[] { "food" } };
            for (int i = 0; i < roots.Length; i++)
            {
                AutopsySolutionCenterCategory category = MakeUi<AutopsySolutionCenterCategory>(roots[i].Substring(2), solutions.transform);
                List<AutopsySolutionCenterItem> cureItems = new List<AutopsySolutionCenterItem>();
                foreach (string id in cures[i])
                    cureItems.Add(MakeUi<AutopsySolutionCenterItem>(id, category.transform).With("m_itemId", id));
                // Each category carries its own UIGridResizer on the category object, along with
                // its items as an array.
                category.With("m_items", cureItems.ToArray(), "m_gridResizer", category.gameObject.AddComponent<UIGridResizer>());
                solutions.With(roots[i], category);
            }

            CriticalFailurePopup rescue = MakeUi<CriticalFailurePopup>("CriticalFailurePopup", w);
            Button("CloseButton", rescue.transform, rescue.Hide);
            MakeUi<MedicineTipPopup>("MedicineTipPopup", w);
            StorePurchasePopup purchasePopup = MakeUi<StorePurchasePopup>("StorePurchasePopup", w);
            // The purchase popup's share button is handed over as shareButton. Its close button
            // calls Hide.
            purchasePopup.With("shareButton", Button("ShareButton", purchasePopup.transform, purchasePopup.SelectFacebookShareButton).gameObject);
            Button("CloseButton", purchasePopup.transform, purchasePopup.Hide);
            // Opened by the fish store's repair spots (OpenRepairAttractionPopup).
            RepairAttractionPopup repair = MakeUi<RepairAttractionPopup>("RepairAttractionPopup", w);
            Button("PurchaseButton", repair.transform, repair.SelectPurchase);
            Button("CancelButton", repair.transform, repair.SelectCancel);
            SellMagicFishWarningPopup sellMagic = MakeUi<SellMagicFishWarningPopup>("SellMagicFishWarningPopup", w);
            // The warning shows a fish made from Prefabs.StaticFish under its own "FishRoot".
            sellMagic.With("m_staticFishPrefab", Prefabs.StaticFish, "m_fishRoot", Ui("FishRoot", sellMagic.transform).transform);
            Button("YesButton", sellMagic.transform, sellMagic.SelectedYesButton);
            Button("NoButton", sellMagic.transform, sellMagic.SelectedNoButton);

            SpeciesSection(w);
            Tasks(w);
            DailyRewards(w);

            UIFishDiscoveryCenter discovery = MakeUi<UIFishDiscoveryCenter>("FishDiscoveryCenter", w);
            UINormalFishDiscoveredWindow normal = MakeUi<UINormalFishDiscoveredWindow>("NormalFishDiscovered", discovery.transform);
            GameObject normalItems = Ui("Items", normal.transform);
            normalItems.AddComponent<UIGridResizer>();
            // The normal window fills its "Items" grid from NormalFishDiscoveredItem. Its share
            // button field is named "ShareButton", while the magic window below uses
            // "m_shareButton".
            normal.With("m_itemPrefab", Prefabs.NormalFishDiscoveredItem, "m_itemRoot", normalItems.transform,
                "ShareButton", Button("ShareButton", normal.transform, normal.SelectFacebookShareButton).gameObject);
            Button("OkButton", normal.transform, normal.SelectedOkButton);
            UIMagicFishDiscoveredWindow magic = MakeUi<UIMagicFishDiscoveredWindow>("MagicFishDiscovered", discovery.transform);
            // The magic window shows a static fish at scale 1 under "FishRoot". It has a confetti
            // prefab and its own share button.
            magic.With("m_staticFishPrefab", Prefabs.StaticFish, "m_fishRoot", Ui("FishRoot", magic.transform).transform,
                "m_staticFishScale", 1f, "m_confettiPrefab", Prefabs.Confetti,
                "m_shareButton", Button("ShareButton", magic.transform, magic.SelectFacebookShareButton).gameObject);
            Button("OkButton", magic.transform, magic.SelectedOkButton);
            // Both discovery windows are children of the discovery center and are passed to it.
            discovery.With("m_normalFishDiscoveredWindow", normal, "m_magicFishDiscoveredWindow", magic);

            SpecialOfferWindow offer = MakeUi<SpecialOfferWindow>("SpecialOfferWindow", w);
            Button("BuyNowButton", offer.transform, offer.SelectBuyNow);
            Button("CloseButton", offer.transform, offer.SelectClose);
            MELRAVEXCrossPromoWindow crossPromo = MakeUi<MELRAVEXCrossPromoWindow>("CrossPromoWindow", w);
            Button("YesButton", crossPromo.transform, crossPromo.SelectYes);
            Button("CloseButton", crossPromo.transform, crossPromo.SelectClose);
            // Each ReminderWindow gets its ReminderId through With, which returns the window
            // itself.
            ReminderWindow sellReminder = MakeUi<ReminderWindow>("ReminderDragFishToSellTank", w).With("m_reminderId", ReminderId.DragFishToSellTank);
            Button("DismissButton", sellReminder.transform, sellReminder.SelectedDismissButton);
            ReminderWindow research = MakeUi<ReminderWindow>("ReminderResearchEnvironment", w).With("m_reminderId", ReminderId.ResearchEnvironment);
            // The research reminder adds a ReminderWindowResearch on the same object. Its go-there
            // and dismiss buttons call that component, not the ReminderWindow.
            ReminderWindowResearch researchReminder = research.gameObject.AddComponent<ReminderWindowResearch>();
            Button("GoThereButton", research.transform, researchReminder.GoToEnvironmentResearchSelected);
            Button("DismissButton", research.transform, researchReminder.DismissWindowSelected);

            // The fish store's windows.
            // Closed until the fish store view's customers button opens it on a customer.
            UIFishStoreCustomerWindow customerWindow = MakeUi<UIFishStoreCustomerWindow>("FishStoreCustomerWindow", w);
            customerWindow.With("m_name", MakeUi<Text>("Name", customerWindow.transform));
            GameObject customers = customerWindow.gameObject;
            // The window starts inactive. Two lambdas toggle the same captured object: the button
            // made under "FishStoreView" shows it, and its close button hides it. This lookup
            // needs that view to exist before Windows runs.
            customers.SetActive(false);
            Button("CustomersButton", canvas.Find("FishStoreView"), () => customers.SetActive(true));
            Button("CloseButton", customers.transform, () => customers.SetActive(false));
            UIFishStoreFishWindow fishWindow = MakeUi<UIFishStoreFishWindow>("FishStoreFishWindow", w);
            GridLayoutGroup grid = MakeUi<GridLayoutGroup>("FishGrid", fishWindow.transform);
            // One grid object serves as both m_fishItemRoot (its transform) and m_fishGrid.
            fishWindow.With("m_fishItemPrefab", Prefabs.FishStoreFishItem, "m_fishItemRoot", grid.transform, "m_fishGrid", grid);
            TutorialWindow constructionWindow = MakeUi<TutorialWindow>("ConstructionCompleteWindow", w);
            Button("OkButton", constructionWindow.transform, constructionWindow.SelectedOkButton);
            // ShowConstructionComplete gets the construction window and that window's "Popup"
            // child, whose OK button calls SelectedOkButton.
            MakeUi<ShowConstructionCompleteWindow>("ShowConstructionComplete", w).With("m_tutorialWindow", constructionWindow,
                "m_popup", Ui("Popup", constructionWindow.transform));
        }

        // The species book: the Findex, the species view (a fish and its ancestors) and the magic fish.
        static void SpeciesSection(Transform w)
        {
            UISpeciesSection section = MakeUi<UISpeciesSection>("SpeciesSection", w);
            // The species section carries a CanvasGroup beside its component.
            section.gameObject.AddComponent<CanvasGroup>();

            UIFindexView findex = MakeUi<UIFindexView>("FindexView", section.transform);
            GameObject categories = Ui("Categories", findex.transform), findexItems = Ui("Items", findex.transform);
            categories.AddComponent<UIGridResizer>();
            findexItems.AddComponent<UIGridResizer>();
            // Categories and items get separate grid roots, each with a UIGridResizer. Each view
            // gets an m_viewName: "Findex", "Species" or "Magic Fish".
            findex.With("m_viewName", "Findex",
                "m_categoryPrefab", Prefabs.FindexCategory, "m_categoriesRoot", categories.transform,
                "m_itemPrefab", Prefabs.FindexItem, "m_itemsRoot", findexItems.transform);

            UISpeciesView species = MakeUi<UISpeciesView>("SpeciesView", section.transform);
            species.With("m_viewName", "Species");
            foreach (string slot in new[] { "m_selectedFishItem", "m_parent1Item", "m_parent2Item", "m_grandparent1Item",
                "m_grandparent2Item", "m_grandparent3Item", "m_grandparent4Item" })
            {
                // Each of the seven slots gets a UISpeciesItem named without "m_", such as
                // "parent1Item". The item shows a StaticFish under its own "FishRoot".
                UISpeciesItem item = MakeUi<UISpeciesItem>(slot.Substring(2), species.transform);
                item.With("m_fishPrefab", Prefabs.StaticFish, "m_itemRoot", Ui("FishRoot", item.transform).transform);
                species.With(slot, item);
            }
            foreach (int step in new[] { -10, -1, 1, 10 })
                MakeUi<UIModifyPriceButton>("Price" + step, species.transform).With("m_speciesView", species, "m_baseModifier", step);
            Button("DefaultPriceButton", species.transform, species.SetDefaultPrice);

            UIMagicFishView magic = MakeUi<UIMagicFishView>("MagicFishView", section.transform);
            GridLayoutGroup grid = MakeUi<GridLayoutGroup>("Grid", magic.transform);
            grid.gameObject.AddComponent<UIGridResizer>();
            // The magic fish view's grid is both the parent and the layout for MagicFishViewItem
            // prefabs.
            magic.With("m_viewName", "Magic Fish",
                "m_itemPrefab", Prefabs.MagicFishViewItem, "m_itemGrid", grid);

            UISpeciesSectionButton findexButton = MakeUi<UISpeciesSectionButton>("FindexButton", section.transform);
            UISpeciesSectionButton speciesButton = MakeUi<UISpeciesSectionButton>("SpeciesButton", section.transform);
            UISpeciesSectionButton magicButton = MakeUi<UISpeciesSectionButton>("MagicFishButton", section.transform);
            // The three section buttons are bound to the section's select methods here. The same
            // components are then passed to the section in the next call.
            AddButton(findexButton.gameObject, section.SelectFindexView);
            AddButton(speciesButton.gameObject, section.SelectSpeciesView);
            AddButton(magicButton.gameObject, section.SelectMagicFishView);
            section.With("m_findexView", findex, "m_speciesView", species, "m_magicFishView", magic,
                "m_findexButton", findexButton, "m_speciesButton", speciesButton, "m_magicFishButton", magicButton);
            Button("CloseButton", section.transform, section.SelectClose);
        }

        // The task list (one row per task of a wave) and its tip window.
        static void Tasks(Transform w)
        {
            TaskSystem tasks = MakeUi<TaskSystem>("TaskSystem", w);
            // Three task rows; the wave's fourth task is its chest, shown in the chest area.
            UITaskItem[] rows = new UITaskItem[3];
            for (int i = 0; i < rows.Length; i++)
            {
                // Rows get m_taskNum 0, 1 and 2. Each row gets collect and tip buttons bound to
                // its own methods.
                rows[i] = MakeUi<UITaskItem>("Task" + i, tasks.transform).With("m_taskNum", i);
                rows[i].With("m_collectButton", Button("CollectButton", rows[i].transform, rows[i].SelectCollect).gameObject,
                    "m_tipButton", Button("TipButton", rows[i].transform, rows[i].SelectTip).gameObject);
            }
            // The chest area is a separate object under the task system, with a button that calls
            // SelectChest.
            GameObject chest = Ui("CollectableChest", tasks.transform);
            Button("ChestButton", chest.transform, tasks.SelectChest);
            Button("CloseButton", tasks.transform, tasks.SelectClose);
            tasks.With("m_taskItems", rows, "m_collectableChestRoot", chest);
            UITaskTipWindow tip = MakeUi<UITaskTipWindow>("TaskTipWindow", w);
            // The tip window's go-there button is handed over as a GameObject. Its close button is
            // only bound.
            tip.With("m_goThereButton", Button("GoThereButton", tip.transform, tip.SelectGoThere).gameObject);
            Button("CloseButton", tip.transform, tip.SelectClose);
        }

        static void DailyRewards(Transform w)
        {
            // Inside LoadingScene, the simple name DailyRewards refers to this method, so global::
            // is needed to reach the component type.
            global::DailyRewards daily = MakeUi<global::DailyRewards>("DailyRewards", w);
            // Days are made from DailyRewardDay under "Days". Three chest prefabs and a
            // visible-day prefab are passed beside it.
            daily.With("m_dayItemPrefab", Prefabs.DailyRewardDay, "m_dayItemsRoot", Ui("Days", daily.transform).transform,
                "m_chestPrefab", Prefabs.DailyRewardChest, "m_silverChestPrefab", Prefabs.DailyRewardSilverChest,
                "m_goldChestPrefab", Prefabs.DailyRewardGoldChest, "m_visiblePrefab", Prefabs.DailyRewardVisible);
            Button("CloseButton", daily.transform, daily.SelectClose);
            // The presentation is a separate window next to DailyRewards, with its own close
            // button.
            DailyRewardsPresentation prize = MakeUi<DailyRewardsPresentation>("DailyRewardsPresentation", w);
            Button("CloseButton", prize.transform, prize.SelectClose);
        }

        // The tutorial steps, each with the id it stands for; a step shows itself while it is active.
        static void TutorialSteps(Transform canvas)
        {
            Transform t = Ui("Tutorial", canvas).transform;
            // The aquarium's first steps live on its view: they read their saved state when the
            // view turns on, after the save has loaded, also on a later start.
            Transform aquarium = Ui("Tutorial", canvas.Find("GameView")).transform;
            // This path only resolves because AquariumHud already placed InventoryWindow on
            // GameView.
            UIInventoryWindow inventory = canvas.Find("GameView/InventoryWindow").GetComponent<UIInventoryWindow>();
            // One TutorialWindow is shared by the steps that take m_tutorialWindow. Only the two
            // egg and hormone steps also get the inventory window.
            TutorialWindow window = MakeUi<TutorialWindow>("TutorialWindow", t);
            Button("OkButton", window.transform, window.SelectedOkButton);
            Step<TutorialStepPlaceEggs>(TutorialStepId.PlaceEggs, aquarium).With("m_tutorialWindow", window, "m_inventoryWindow", inventory);
            Step<TutorialStepUseGrowthHormone>(TutorialStepId.UseGrowthHormone, aquarium).With("m_tutorialWindow", window, "m_inventoryWindow", inventory);
            Step<TutorialStepDragFishToSellTank>(TutorialStepId.DragFishToSellTank, t);
            Step<TutorialStepHitSellFishButton>(TutorialStepId.HitSellFishButton, t);
            Step<TutorialStepSellFish>(TutorialStepId.WaitToSellFish, t);
            Step<TutorialStepExitFishStore>(TutorialStepId.ExitFishStore, t);
            Step<TutorialStepBreedFish>(TutorialStepId.BreedFish, t).With("m_tutorialWindow", window);
            Step<TutorialStepSummarize>(TutorialStepId.Summarize, t).With("m_tutorialWindow", window);
            // Like the first two steps, this one lives under the aquarium view's "Tutorial" holder
            // rather than the canvas-wide one.
            Step<TutorialStepBuyEnvironmentResearch>(TutorialStepId.BuyEnvironmentResearch, aquarium);
        }

        /// <summary>A tutorial step named after its id.</summary>
        static T Step<T>(TutorialStepId id, Transform parent) where T : Component
        {
            // The object name is the enum name, for example "PlaceEggs" for
            // TutorialStepId.PlaceEggs. The same id is passed as m_id, and With returns the step
            // so callers can chain more fields.
            return MakeUi<T>(id.ToString(), parent).With("m_id", id);
        }
    }
}
