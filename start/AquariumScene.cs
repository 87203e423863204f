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

            TankSystem main = Tank("MainTank", root, 0, new Vector3(-450, 250, 0), new Vector3(450, -250, 0));
            main.gameObject.tag = "MainTankSystem";
            main.gameObject.AddComponent<TankDropZone>();

            TankSystem breeding = Tank("BreedingTank", root, -1, new Vector3(-100, 80, 0), new Vector3(100, -80, 0));
            breeding.transform.localPosition = new Vector3(600, -200, 0);
            breeding.gameObject.tag = "BreedingTank";
            breeding.gameObject.AddComponent<Breeder>();
            breeding.gameObject.AddComponent<TankDropZone>();

            // The upgrades shown in the tank once bought; the snail and the seahorse swim in it.
            foreach (TankUpgradeItem.UpgradeType type in System.Enum.GetValues(typeof(TankUpgradeItem.UpgradeType)))
            {
                TankUpgradeItem upgrade = Make<TankUpgradeItem>("Upgrade_" + type, main.transform).With("m_itemType", type);
                if (type == TankUpgradeItem.UpgradeType.CleaningSnail)
                    upgrade.gameObject.AddComponent<SnailUpgrade>().With("m_tankTopLeft", Corner(main, "m_tankTopLeft"), "m_tankBottomRight", Corner(main, "m_tankBottomRight"));
                if (type == TankUpgradeItem.UpgradeType.GoldenSeahorse)
                    upgrade.gameObject.AddComponent<SeahorseUpgrade>().With("m_tankTopLeft", Corner(main, "m_tankTopLeft"), "m_tankBottomRight", Corner(main, "m_tankBottomRight"));
            }

            MELRAVEXCrossPromoCrab crab = Make<MELRAVEXCrossPromoCrab>("CrossPromoCrab", main.transform);
            crab.gameObject.AddComponent<BoxCollider>();
            crab.With("m_swrveResourceName", "crossPromo", "m_crabSprite", Make<SpriteRenderer>("Crab", crab.transform));
        }

        static TankSystem Tank(string name, Transform parent, int index, Vector3 topLeft, Vector3 bottomRight)
        {
            TankSystem tank = Make<TankSystem>(name, parent);
            Transform corner1 = Go("TopLeft", tank.transform).transform, corner2 = Go("BottomRight", tank.transform).transform;
            corner1.localPosition = topLeft;
            corner2.localPosition = bottomRight;
            tank.With("m_tankIndex", index, "m_fishPrefab", Prefabs.Fish, "m_fishScale", 1f, "m_fishType", FishPrefabs.PrefabType.Sprite,
                "m_fishRoot", Go("Fish", tank.transform).transform, "m_itemsRoot", Go("Items", tank.transform).transform,
                "m_tankTopLeft", corner1, "m_tankBottomRight", corner2);
            return tank;
        }

        static Transform Corner(TankSystem tank, string field)
        {
            return (Transform)typeof(TankSystem).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(tank);
        }
    }
}
