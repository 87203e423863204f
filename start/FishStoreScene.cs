// Scene "FishStore" (FishStoreControl's m_sceneToLoad, loaded additively by SceneLoadControl): the
// sales floor on the tile map of Resources/FishStore.csv (indoor x 1-39, y 1-39; cash register
// (11, 19); street exit (59, 59)). Customers (peeps) come in, buy fish from the sell tanks and use
// the attractions; the mascot runs sales; bought upgrades are built by construction workers.
using System.Collections.Generic;
using UnityEngine;
using static Start.Build;

namespace Start
{
    static class FishStoreScene
    {
        public static void Build()
        {
            Transform root = Go("FishStore").transform;
            Make<Camera>("FishStoreCamera", root);

            Make<FishStorePeepSpawner>("PeepSpawner", root).With("m_peepPrefabs", Prefabs.Peeps);

            GameObject mascot = Go("Mascot", root);
            mascot.AddComponent<Animator>();
            mascot.AddComponent<Spine.Unity.SkeletonAnimator>();
            FishStoreMascot mascotControl = mascot.AddComponent<FishStoreMascot>();
            mascotControl.With("m_skipButton", Button("SkipButton", mascot.transform, mascotControl.SelectSkipButton).gameObject);
            FishStoreBalloons balloons = Make<FishStoreBalloons>("Balloons", root);
            List<FishStoreBalloon> list = new List<FishStoreBalloon>();
            for (int i = 0; i < 3; i++)
            {
                GameObject b = Go("Balloon" + i, balloons.transform);
                b.AddComponent<Rigidbody>();
                b.AddComponent<BoxCollider>();
                list.Add(b.AddComponent<FishStoreBalloon>());
            }
            balloons.With("m_balloons", list.ToArray());
            Go("CashierWorker", root).AddComponent<Animator>().gameObject.AddComponent<FishStoreWorker>();

            // Sell tanks: the first is there from the start, the second comes with "upgrade_sellingtank".
            SellTank("SellTank1", root, 0, 16, 12, 18, 12, 20, 12);
            SellTank("SellTank2", root, 1, 26, 12, 28, 12);

            // Attractions, used once their item is owned.
            Attraction("TV", root, "upgrade_tv", 8, 30, 10, 30);
            Attraction("Bookshelf", root, "upgrade_bookshelf", 24, 32, 26, 32);
            Attraction("VendingMachine", root, "upgrade_vendingmachine", 34, 20);
            Attraction("Fountain", root, "upgrade_revealfountain", 20, 24, 22, 24);

            // What construction builds: each item's look before and after, and the tiles the
            // workers stand on.
            Upgradable("SellTank2Construction", root, "upgrade_sellingtank", 27, 14);
            Upgradable("TVConstruction", root, "upgrade_tv", 9, 28);
            Upgradable("BookshelfConstruction", root, "upgrade_bookshelf", 25, 30);
            Upgradable("VendingMachineConstruction", root, "upgrade_vendingmachine", 33, 22);
            Upgradable("FountainConstruction", root, "upgrade_revealfountain", 21, 26);
            Upgradable("ResearchLabConstruction", root, "research_icon_environment0", 5, 6);
            foreach (FishStoreUpgradeItem.UpgradeType type in System.Enum.GetValues(typeof(FishStoreUpgradeItem.UpgradeType)))
                Make<FishStoreUpgradeItem>("Upgrade_" + type, root).With("m_itemType", type);

            Make<FishStoreConstructionManager>("ConstructionManager", root).With("m_workerPrefabs", new[] { Prefabs.ConstructionWorker });
        }

        static void SellTank(string name, Transform parent, int requiredLevel, params int[] zoneTiles)
        {
            FishStoreSellTank tank = Make<FishStoreSellTank>(name, parent);
            List<FishStoreSellTankZone> zones = new List<FishStoreSellTankZone>();
            for (int i = 0; i + 1 < zoneTiles.Length; i += 2)
                zones.Add(Make<FishStoreSellTankZone>("Zone" + i / 2, tank.transform).With("X", zoneTiles[i], "Y", zoneTiles[i + 1]));
            tank.With("m_requiredFishStoreLevel", requiredLevel, "m_zones", zones.ToArray());
            Go("Fish", tank.transform).AddComponent<FishStoreFishVisibility>();
        }

        static void Attraction(string name, Transform parent, string itemId, params int[] zoneTiles)
        {
            List<FishStoreAttractionZone> zones = new List<FishStoreAttractionZone>();
            for (int i = 0; i + 1 < zoneTiles.Length; i += 2)
                zones.Add(new FishStoreAttractionZone { X = zoneTiles[i], Y = zoneTiles[i + 1] });
            Make<FishStoreAttraction>(name, parent).With("m_requiredItemId", itemId, "m_zones", zones.ToArray());
        }

        static void Upgradable(string name, Transform parent, string itemId, int tileX, int tileY)
        {
            FishStoreUpgradableItem item = Make<FishStoreUpgradableItem>(name, parent);
            FishStoreUpgradableItem.UpgradeLevel before = new FishStoreUpgradableItem.UpgradeLevel
            { ItemIdForUpgradeLevel = "", Objects = new List<GameObject> { Go("Before", item.transform) } };
            // Tapping the empty spot opens the store where its item is sold, or the repair popup
            // for the attraction that is repaired in place.
            if (itemId == "upgrade_revealfountain") before.Objects[0].AddComponent<OpenRepairAttractionPopup>().With("m_itemId", itemId);
            else before.Objects[0].AddComponent<OpenSupplyStore>().With("m_tab", itemId.StartsWith("research") ? "research" : "upgrades");
            FishStoreUpgradableItem.UpgradeLevel after = new FishStoreUpgradableItem.UpgradeLevel
            { ItemIdForUpgradeLevel = itemId, Objects = new List<GameObject> { Go("After", item.transform) } };
            item.With("m_upgradeLevels", new List<FishStoreUpgradableItem.UpgradeLevel> { before, after },
                "m_constructionTiles", new[] { new FishStoreConstructionTile { X = tileX, Y = tileY }, new FishStoreConstructionTile { X = tileX + 1, Y = tileY, Orientation = FishStoreConstructionTile.OrientationType.West } });
        }
    }
}
