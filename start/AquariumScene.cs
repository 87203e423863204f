// Scene "Aquarium" (GameControl's m_sceneToLoad, loaded additively by SceneLoadControl): the tanks.
// The shown tank (index 0, tagged "MainTankSystem") switches between the player's tanks; the
// breeding tank (index -1, tagged "BreedingTank") breeds the two fish put in it. Also the tank
// upgrades and the cross-promotion crab.
using UnityEngine;
using static Start.Build;

namespace Start
{
    static class AquariumScene
    {
        public static void Build()
        {
            Transform root = Go("Aquarium").transform;

            TankSystem main = Tank("MainTank", root, 0, "MainTankSystem", new Vector3(-450, 250, 0), new Vector3(450, -250, 0));

            TankSystem breeding = Tank("BreedingTank", root, -1, "BreedingTank", new Vector3(-100, 80, 0), new Vector3(100, -80, 0));
            breeding.transform.localPosition = new Vector3(600, -200, 0);
            breeding.gameObject.AddComponent<Breeder>();

            // The upgrades shown in the tank once bought; the snail and the seahorse swim in it.
            Transform topLeft = main.transform.Find("TopLeft"), bottomRight = main.transform.Find("BottomRight");
            foreach (TankUpgradeItem.UpgradeType type in System.Enum.GetValues(typeof(TankUpgradeItem.UpgradeType)))
            {
                TankUpgradeItem upgrade = Make<TankUpgradeItem>("Upgrade_" + type, main.transform).With("m_itemType", type);
                if (type == TankUpgradeItem.UpgradeType.CleaningSnail)
                    upgrade.gameObject.AddComponent<SnailUpgrade>().With("m_tankTopLeft", topLeft, "m_tankBottomRight", bottomRight);
                if (type == TankUpgradeItem.UpgradeType.GoldenSeahorse)
                    upgrade.gameObject.AddComponent<SeahorseUpgrade>().With("m_tankTopLeft", topLeft, "m_tankBottomRight", bottomRight);
            }

            MELRAVEXCrossPromoCrab crab = Make<MELRAVEXCrossPromoCrab>("CrossPromoCrab", main.transform);
            crab.gameObject.AddComponent<BoxCollider>();
            crab.With("m_swrveResourceName", "crossPromo", "m_crabSprite", Make<SpriteRenderer>("Crab", crab.transform));
        }

        /// <summary>A tank (a drop target) with its corners and the roots its fish and items go in.</summary>
        static TankSystem Tank(string name, Transform parent, int index, string tag, Vector3 topLeft, Vector3 bottomRight)
        {
            TankSystem tank = Make<TankSystem>(name, parent);
            tank.gameObject.tag = tag;
            tank.gameObject.AddComponent<TankDropZone>();
            Transform corner1 = Go("TopLeft", tank.transform).transform, corner2 = Go("BottomRight", tank.transform).transform;
            corner1.localPosition = topLeft;
            corner2.localPosition = bottomRight;
            tank.With("m_tankIndex", index, "m_fishPrefab", Prefabs.Fish, "m_fishScale", 1f, "m_fishType", FishPrefabs.PrefabType.Sprite,
                "m_fishRoot", Go("Fish", tank.transform).transform, "m_itemsRoot", Go("Items", tank.transform).transform,
                "m_tankTopLeft", corner1, "m_tankBottomRight", corner2);
            return tank;
        }
    }
}
