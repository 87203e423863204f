// The builders' few helpers: make objects, add components, set serialized fields by name (as the
// engine's scene loader does), give an Animator the transitions the code waits for.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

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
        public static T Make<T>(string name, Transform parent = null, bool ui = false) where T : Component
        {
            return Go(name, parent, ui).AddComponent<T>();
        }

        public static T MakeUi<T>(string name, Transform parent) where T : Component { return Make<T>(name, parent, true); }

        public static void Set(object target, string field, object value) { EngineLoop.SetField(target, field, value); }

        /// <summary>Sets several serialized fields: name, value, name, value, ...</summary>
        public static T With<T>(this T target, params object[] fieldsAndValues)
        {
            for (int i = 0; i + 1 < fieldsAndValues.Length; i += 2) Set(target, (string)fieldsAndValues[i], fieldsAndValues[i + 1]);
            return target;
        }

        /// <summary>An Animator on go whose bool parameter moves it between two states.</summary>
        public static Animator Animator(GameObject go, string boolParameter, string stateWhenFalse, string stateWhenTrue)
        {
            Animator a = go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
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
