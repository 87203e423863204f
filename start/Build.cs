// The builders' few helpers: make objects, add components and buttons, set serialized fields by
// name (as the engine's scene loader does), give an Animator the transitions the code waits for.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Start
{
    static class Build
    {
        /// <summary>A new object under parent (a UI object gets a RectTransform).</summary>
        public static GameObject Go(string name, Transform parent = null, bool ui = false)
        {
            GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        public static GameObject Ui(string name, Transform parent) { return Go(name, parent, true); }

        /// <summary>A new object under parent holding a component of type T, returned.</summary>
        public static T Make<T>(string name, Transform parent = null) where T : Component { return Go(name, parent).AddComponent<T>(); }

        public static T MakeUi<T>(string name, Transform parent) where T : Component { return Ui(name, parent).AddComponent<T>(); }

        /// <summary>A Button on go whose tap calls the action (tests tap it with onClick.Invoke or OnPointerClick).</summary>
        public static Button AddButton(GameObject go, UnityAction onTap)
        {
            Button b = go.AddComponent<Button>();
            b.onClick.AddListener(onTap);
            return b;
        }

        /// <summary>A new button under parent whose tap calls the action.</summary>
        public static Button Button(string name, Transform parent, UnityAction onTap) { return AddButton(Ui(name, parent), onTap); }

        /// <summary>Sets several serialized fields: name, value, name, value, ...</summary>
        public static T With<T>(this T target, params object[] fieldsAndValues)
        {
            for (int i = 0; i + 1 < fieldsAndValues.Length; i += 2) EngineLoop.SetField(target, (string)fieldsAndValues[i], fieldsAndValues[i + 1]);
            return target;
        }

        /// <summary>An Animator on go whose bool parameter moves it between two states.</summary>
        public static Animator Animator(GameObject go, string boolParameter, string stateWhenFalse, string stateWhenTrue)
        {
            Animator a = go.AddComponent<Animator>();
            a.AddTransition(boolParameter, false, stateWhenFalse);
            a.AddTransition(boolParameter, true, stateWhenTrue);
            return a;
        }

        /// <summary>The "Loaded" → "Closed" cover the loading and transition screens wait for.</summary>
        public static Animator LoadedAnimator(GameObject go) { return Animator(go, "Loaded", "Open", "Closed"); }

        /// <summary>The "Open" → "Opened" / "Closed" animator MenuBase waits on.</summary>
        public static Animator MenuAnimator(GameObject go) { return Animator(go, "Open", "Closed", "Opened"); }

        public static Sprite Sprite(string name) { return new Sprite { name = name }; }

        /// <summary>One item of the store catalogue the server serves (Assets/Server/Catalog/StoreItems.json).</summary>
        public class CatalogItem { public string Id, Icon, Tab, Currency; }

        /// <summary>The catalogue's store items: their ids name the art (sprites, tank prefabs) and the SKUs.</summary>
        public static List<CatalogItem> Catalog()
        {
            List<CatalogItem> items = new List<CatalogItem>();
            string file = Path.Combine(EngineLoop.AssetsPath, "Server", "Catalog", "StoreItems.json");
            foreach (JToken it in JArray.Parse(File.ReadAllText(file)))
            {
                if ((string)it["ItemClass"] != "storeitem") continue;
                JObject custom = JObject.Parse((string)it["CustomData"] ?? "{}");
                JObject prices = it["VirtualCurrencyPrices"] as JObject;
                items.Add(new CatalogItem
                {
                    Id = (string)it["ItemId"], Icon = (string)custom["icon"], Tab = (string)custom["tab"],
                    Currency = prices != null && prices.Count > 0 ? ((JProperty)prices.First).Name : null,
                });
            }
            return items;
        }

        public static TextAsset Text(string resourcesPath)
        {
            TextAsset t = Resources.Load<TextAsset>(resourcesPath);
            if (t == null) throw new InvalidOperationException("Missing Assets/Resources/" + resourcesPath);
            return t;
        }
    }
}
