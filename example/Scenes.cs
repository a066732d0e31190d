// The engine's part, and no more: what each scene that the code names holds, with its serialized
// references set, and the resources that the code loads. Scene files and art are not written.
using System;
using System.Linq;
using System.Reflection;
using Renlenia;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Scenes
    {
        /// <summary>
        /// Binds each scene name to a builder that SceneManager runs on load. It also registers the
        /// fade transition and the Player prefab as resources. Caution's Timeout is set through
        /// SetField, which reaches non-public fields.
        /// </summary>
        public static void Register()
        {
            SceneManager.Register("Blank", () => new GameObject("Blank").AddComponent<Blank>());
            SceneManager.Register("Caution", () =>
            {
                var caution = new GameObject("Caution").AddComponent<Caution>();
                SetField(caution, "Timeout", 3f);
            });
            SceneManager.Register("Prologue", () => new GameObject("Prologue"));
            // Registered under SceneCoordinator's constant, so a load by that constant finds this
            // builder.
            SceneManager.Register(SceneCoordinator.Title_Scene, () => new GameObject("Title").AddComponent<Title>());
            SceneManager.Register("MainMenu", () => BuildMainMenu());
            SceneManager.Register("GameMain", BuildGameMain);
            Resources.Register("Transitions/SMFadeTransition", new GameObject("SMFadeTransition"));
            var player = new GameObject("Player");
            Resources.Register("Prefabs/Game/Player", player);
            player.AddComponent<Player>();
        }

        /// <summary>A MainMenu with every serialized field filled; Menus and Popups are named after its Menu_ and Popup_ constants.</summary>
        public static MainMenu BuildMainMenu()
        {
            // Event banners are art: each event the player has gets a blank placeholder, unless the host has its banner.
            foreach (var gameEvent in Davinci.Unity.Utils.UniqueComponent<gv>.Instance.EventList)
            {
                // Only banners that are still missing get a placeholder, so a sprite the host
                // registered under that id is kept.
                if (Resources.Load<Sprite>("Banner/" + gameEvent.EventBannerId) == null)
                {
                    Resources.Register("Banner/" + gameEvent.EventBannerId, new Sprite { name = gameEvent.EventBannerId });
                }
            }
            var menu = new GameObject("MainMenu").AddComponent<MainMenu>();
            // Gathers MainMenu's non-public string constants. The ones beginning with Menu_ or
            // Popup_ name the views made below.
            var constants = typeof(MainMenu).GetFields(BindingFlags.NonPublic | BindingFlags.Static).Where(f => f.IsLiteral && f.FieldType == typeof(string)).Select(f => (string)f.GetValue(null)).ToList();
            // The ordering puts Menus and Popups last, because false sorts before true. Every
            // other serialized field is therefore set before the views are made under MenuRoot or
            // PopupRoot.
            foreach (var field in typeof(MainMenu).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                         .Where(f => f.IsDefined(typeof(SerializeField))).OrderBy(f => f.Name == "Menus" || f.Name == "Popups"))
            {
                var type = field.FieldType;
                if (field.Name == "Menus" || field.Name == "Popups")
                {
                    var prefix = field.Name == "Menus" ? "Menu_" : "Popup_";
                    // The parent is read from the menu's MenuRoot or PopupRoot. If it is null,
                    // Make falls back to the menu's own object.
                    var root = (GameObject)typeof(MainMenu).GetField(field.Name == "Menus" ? "MenuRoot" : "PopupRoot", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu);
                    // Each view is made inactive, so the views start off until the menu shows one.
                    field.SetValue(menu, constants.Where(c => c.StartsWith(prefix)).Select(c => (GameObject)Make(menu, c, typeof(GameObject), root, false)).ToArray());
                }
                else if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)))
                {
                    var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                    // Array and List fields get three items named after the field. For example, a
                    // Button[] field "Tabs" gets Tabs_0, Tabs_1 and Tabs_2.
                    var items = Enumerable.Range(0, 3).Select(i => Make(menu, field.Name + "_" + i, element)).ToArray();
                    var array = Array.CreateInstance(element, items.Length);
                    // The items come back as object[] and are copied into a typed array. A List
                    // field is then built by passing that array to the List's constructor.
                    Array.Copy(items, array, items.Length);
                    field.SetValue(menu, type.IsArray ? array : Activator.CreateInstance(type, array));
                }
                else if (field.GetValue(menu) == null)
                {
                    field.SetValue(menu, Make(menu, field.Name, type));
                }
            }
            return menu;
        }

        /// <summary>
        /// A Sprite is a bare named object with no GameObject. Any other type gets a new GameObject
        /// under the parent, or under the menu when no parent is given. GameObject requests return
        /// that object; any other type returns the component added to it.
        /// </summary>
        private static object Make(MainMenu menu, string name, Type type, GameObject parent = null, bool active = true)
        {
            if (type == typeof(Sprite))
            {
                return new Sprite { name = name };
            }
            var go = new GameObject(name);
            go.transform.SetParent((parent ?? menu.gameObject).transform);
            go.SetActive(active);
            if (type == typeof(GameObject))
            {
                return go;
            }
            // Controls that the engine draws with an image carry one, as the banner button does.
            if (type == typeof(UnityEngine.UI.Button))
            {
                go.AddComponent<UnityEngine.UI.Image>();
                var label = new GameObject(name + "Label");
                label.transform.SetParent(go.transform);
                label.AddComponent<UnityEngine.UI.Text>();
            }
            return go.AddComponent(type);
        }

        /// <summary>
        /// The mission field: a camera, the player's light, a boss with its behaviour FSM, and a phase
        /// graph under the GameField: Spawn, OpenText, Wait, a branch (default route 1) to a light change
        /// or a sound, a boss HP check (threshold 0.5) to the light change or Clear.
        /// </summary>
        private static void BuildGameMain()
        {
            new GameObject("Main Camera").tag = "MainCamera";
            new GameObject("Player Light") { tag = "PlayerLight" }.AddComponent<Light>();
            var field = new GameObject("GameField").AddComponent<GameField>();
            var boss = new GameObject("Boss").AddComponent<Boss>();
            // HP equal to MaxHP gives an HP ratio of 1 at the start, above any threshold below 1.
            boss.HP = boss.MaxHP = 100;
            boss.gameObject.AddComponent<PlayMakerFSM>().FsmName = "行動制御";
            // The boss goes into GameController's reactive Boss property, which
            // getNextIndexCheckBossHP reads for the HP ratio.
            new GameObject("GameController").AddComponent<GameController>().Boss.Value = boss;
            // Each point is a child of GameField, where getSpawnPhase and the kill checks look for
            // points. Next starts empty and is filled after all points exist.
            Func<string, PhasingPoint.PhaseType, string[], PhasingPoint> point = (name, type, param) =>
            {
                var p = new GameObject(name).AddComponent<PhasingPoint>();
                p.transform.SetParent(field.transform);
                p.Type = type;
                p.Param = param;
                p.Next = new System.Collections.Generic.List<PhasingPoint>();
                return p;
            };
            var spawn = point("Spawn", PhasingPoint.PhaseType.Spawn, new string[0]);
            var text = point("OpenText", PhasingPoint.PhaseType.OpenText, new[] { "@TEXT_1@" });
            var wait = point("Wait", PhasingPoint.PhaseType.Wait, new[] { "1.5" });
            var branch = point("Branch_Route", PhasingPoint.PhaseType.Branch_Route, new[] { "@TEXT_2@", "0", "@TEXT_3@", "1", "1", "" });
            var light = point("Change_Spot_Light_State", PhasingPoint.PhaseType.Change_Spot_Light_State, new[] { "30", "45", "2" });
            var sound = point("Play_SFX", PhasingPoint.PhaseType.Play_SFX, new[] { "SE_Alarm" });
            var check = point("Check_Boss_HP", PhasingPoint.PhaseType.Check_Boss_HP, new[] { "1", "0.5" });
            var clear = point("Clear", PhasingPoint.PhaseType.Clear, new string[0]);
            // Links: Spawn, OpenText, Wait, then the branch to the light change or the sound. The
            // sound leads to the HP check, the HP check to the light change or Clear, and the
            // light change to Clear.
            spawn.Next.Add(text);
            text.Next.Add(wait);
            wait.Next.Add(branch);
            branch.Next.AddRange(new[] { light, sound });
            light.Next.Add(clear);
            sound.Next.Add(check);
            check.Next.AddRange(new[] { light, clear });
            // The player is created at Spawn's position and rotation only after the whole graph is
            // linked.
            Player.create(spawn.transform.position, spawn.transform.rotation);
        }

        /// <summary>
        /// Walks the type and then each base type with DeclaredOnly, so non-public fields declared
        /// on a base class are found too. A string is converted to the field's type with the
        /// invariant culture, for example "3" into a float field; any other value is assigned as
        /// given. Throws ArgumentException if no type in the chain has the field.
        /// </summary>
        public static void SetField(object target, string name, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    field.SetValue(target, value is string && field.FieldType != typeof(string)
                        ? Convert.ChangeType(value, field.FieldType, System.Globalization.CultureInfo.InvariantCulture) : value);
                    return;
                }
            }
            throw new ArgumentException(target.GetType().Name + " has no field " + name);
        }
    }
}
