// The example: a console that plays the engine's role. It starts the game server stand-in with the
// replies found in a folder, loads the scene named on its command line and reads typed commands in
// place of the screen and the touch panel; after each command it prints what changed.
using System;
using System.Globalization;
using System.Linq;
using Renlenia;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Printed once at start, and again for any command word that is not recognised.
        /// </summary>
        private const string Help = "commands: load SCENE | click BUTTON | type INPUT TEXT | toggle TOGGLE on|off | answer CHOICE | " +
                                    "set OBJECT.FIELD VALUE | wait SECONDS | phase | gizmos [SELECTED] | show | quit";

        public static void Main(string[] args)
        {
            using (var server = new Stubs.GameServer())
            {
                if (args.Length > 1)
                {
                    server.LoadFolder(args[1]);
                }
                GameConfig.Game_Server_Url = server.Url;
                Social.localUser.id = args.Length > 2 ? args[2] : "local-player";
                // The scene builders must be registered before the first LoadScene below, or
                // loading by name would find nothing.
                Scenes.Register();
                Console.WriteLine(Help);
                var screen = new Screen(server);
                // The first load goes through Run as well, so everything the opening scene shows
                // is printed as "+" lines.
                Run(screen, () => SceneManager.LoadScene(args.Length > 0 ? args[0] : "Blank"));
                string line;
                // Input ends at end of stream or at a line that is exactly "quit" after trimming.
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    // At most three words are taken, so the third keeps its inner spaces: "type
                    // Name hello world" gives "type", "Name" and "hello world".
                    var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 0)
                    {
                        continue;
                    }
                    // "show" prints the whole reading directly and bypasses Run, so it prints no
                    // change list.
                    if (words[0] == "show")
                    {
                        foreach (var entry in screen.Read())
                        {
                            Console.WriteLine("  {0}: {1}", entry.Key, entry.Value);
                        }
                        continue;
                    }
                    Run(screen, () => Command(words));
                }
            }
        }

        /// <summary>
        /// Reads the screen before and after the command and prints "+ key: value" for new or
        /// changed lines and "- key" for lines that are gone, or "(no change)" when there are none.
        /// An exception from the command is printed, and the after reading and the comparison still
        /// run.
        /// </summary>
        private static void Run(Screen screen, Action command)
        {
            var before = screen.Read();
            try
            {
                command();
            }
            catch (Exception e)
            {
                Console.WriteLine("! " + e.GetType().Name + ": " + e.Message);
            }
            var after = screen.Read();
            var changes = after.Where(x => !before.ContainsKey(x.Key) || before[x.Key] != x.Value).Select(x => "+ " + x.Key + ": " + x.Value)
                .Concat(before.Keys.Where(k => !after.ContainsKey(k)).Select(k => "- " + k)).ToList();
            changes.ForEach(Console.WriteLine);
            if (changes.Count == 0)
            {
                Console.WriteLine("(no change)");
            }
        }

        private static void Command(string[] words)
        {
            // A missing second or third word becomes an empty string, so commands without an
            // argument still reach the switch.
            var arg = words.Length > 1 ? words[1] : string.Empty;
            var rest = words.Length > 2 ? words[2] : string.Empty;
            if (new[] { "click", "type", "toggle", "answer", "phase" }.Contains(words[0]))
            {
                // A touch lands in the engine's next frame, after the new scene's objects have started.
                Engine.Step();
            }
            switch (words[0])
            {
                case "load":
                    SceneManager.LoadScene(arg);
                    break;
                case "click":
                    // A button that is not interactable or not active in the hierarchy makes the
                    // command throw; Run then prints the message and onClick never fires.
                    var button = Find<Button>(arg);
                    if (!button.interactable || !button.gameObject.activeInHierarchy)
                    {
                        throw new InvalidOperationException(arg + " is not usable now");
                    }
                    button.onClick.Invoke();
                    break;
                case "type":
                    Find<InputField>(arg).text = rest;
                    break;
                case "toggle":
                    // Any value other than "off", including a missing one, turns the toggle on.
                    Find<Toggle>(arg).isOn = rest != "off";
                    break;
                case "answer":
                    // The choice name is matched to MessageBox.Selected without regard to case; an
                    // unknown name makes Enum.Parse throw.
                    Davinci.Unity.Utils.UniqueComponent<MessageBox>.Instance.select((MessageBox.Selected)Enum.Parse(typeof(MessageBox.Selected), arg, true));
                    break;
                case "set":
                    // Splits at the last dot: "gv.Level 3" names object or type "gv" and field
                    // "Level". With no dot, dot is -1 and the Substring calls throw.
                    var dot = arg.LastIndexOf('.');
                    // An object of the scene by name, else a unique component such as gv, made on first use.
                    var target = Engine.AllObjects.FirstOrDefault(x => x.name == arg.Substring(0, dot))
                                 ?? ((Component)typeof(gv).Assembly.GetType("Renlenia." + arg.Substring(0, dot), true)
                                     .GetProperty("Instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.FlattenHierarchy)
                                     .GetValue(null)).gameObject;
                    // The first component on the object whose type has a field of that name gets
                    // the value. If no component has it, First throws. SetField then converts the
                    // text to the field's type.
                    var component = target.GetComponents<Component>().First(c => c.GetType().GetField(arg.Substring(dot + 1),
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public) != null);
                    Scenes.SetField(component, arg.Substring(dot + 1), rest);
                    break;
                case "wait":
                    // Seconds are parsed with the invariant culture, so "1.5" is one and a half on
                    // every machine.
                    Engine.Advance(float.Parse(arg, CultureInfo.InvariantCulture));
                    break;
                case "gizmos":
                    // What the editor draws, with the named object selected.
                    Gizmos.Drawn.Clear();
                    // An unknown or missing name passes null, so gizmos are drawn with nothing
                    // selected.
                    Engine.DrawGizmos(Engine.AllObjects.FirstOrDefault(x => x.name == arg));
                    Gizmos.Drawn.ForEach(call => Console.WriteLine("  " + call));
                    break;
                case "phase":
                    PhaseRunner.Walk();
                    break;
                default:
                    Console.WriteLine(Help);
                    break;
            }
        }

        /// <summary>
        /// Returns the T on the first object of that name that has one; same-named objects without
        /// a T are skipped. Throws ArgumentException if no object qualifies.
        /// </summary>
        private static T Find<T>(string name) where T : Component
        {
            var found = Engine.AllObjects.Where(x => x.name == name).Select(x => x.GetComponent<T>()).FirstOrDefault(x => x != null);
            if (found == null)
            {
                throw new ArgumentException("no " + typeof(T).Name + " named " + name);
            }
            return found;
        }
    }
}
