// The example host: registers every scene layout and prefab (classes implementing ILayout), loads the
// first scene and carries out the commands tap, down, up, slide, type, wait, pause, resume, show, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Fenvilor.Example
{
    /// <summary>A group of scene layouts and prefabs, as Unity's scene and prefab files hold them.</summary>
    public interface ILayout
    {
        void Register();
    }

    public class Host
    {
        /// <summary>The scenes before the menu: started at a later scene, the movies the opening found are listed.</summary>
        static readonly string[] FirstScenes = { Scenes.Terms, Scenes.Caution, Scenes.Opening };

        /// <summary>Scenes reached with the menu's music still playing: it is made first when starting there.</summary>
        static readonly string[] BgmScenes = { Scenes.Menu, Scenes.Howto, Scenes.AppOption, Scenes.ControlModeOption, Scenes.Video };

        public void Start(string scene)
        {
            Engine.Reset();
            foreach (var t in typeof(Host).Assembly.GetTypes().Where(t => typeof(ILayout).IsAssignableFrom(t) && !t.IsInterface))
            {
                ((ILayout)Activator.CreateInstance(t)).Register();
            }
            if (scene != Scenes.Terms)
            {
                // What the earlier scenes leave alive across loads, as if the user had come that way.
                Engine.Build(() => new GameObject("goCreateInstance").AddComponent<goCreateInstance>());
                Engine.Frame();
                if (BgmScenes.Contains(scene)) Layout.StartBgm();
                if (!FirstScenes.Contains(scene)) MovieList.Instance.SetTestList();
            }
            Engine.LoadSceneNow(scene);
            Engine.Frame();
        }

        public void Execute(string line)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#")) return;
            string arg = parts.Length > 1 ? parts[1] : null;
            string rest = parts.Length > 2 ? parts[2] : "";
            switch (parts[0])
            {
                case "tap": Pointer(arg, true, true); break;
                case "down": Pointer(arg, true, false); break;
                case "up": Pointer(arg, false, true); break;
                case "slide":
                    Engine.Guard(() => With<Slider>(arg, s => s.value = float.Parse(rest, CultureInfo.InvariantCulture)));
                    break;
                case "type":
                    Engine.Guard(() => With<InputField>(arg, f => { f.text = rest; f.onEndEdit.Invoke(f.text); }));
                    break;
                case "wait": Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
                case "pause": Engine.SetPaused(true); break;
                case "resume": Engine.SetPaused(false); break;
                case "show": Show(); break;
                case "quit": Engine.Quit(); break;
                default: Engine.Print("unknown command: " + line); break;
            }
        }

        /// <summary>Runs frames for that much game time; while paused only the clock goes on.</summary>
        public void Wait(float seconds)
        {
            if (!Engine.Paused) { Engine.Run(seconds); return; }
            if (!Engine.FastMode) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(seconds));
        }

        /// <summary>The active object of that name created last (the one on top); "ROW/NAME": NAME under the object ROW.</summary>
        public static GameObject Find(string name)
        {
            int slash = name.LastIndexOf('/');
            if (slash > 0)
            {
                GameObject row = Find(name.Substring(0, slash));
                return row == null ? null : row.GetComponentsInChildren<Transform>().Select(t => t.gameObject)
                    .LastOrDefault(g => g.name == name.Substring(slash + 1));
            }
            return Engine.RootObjects().SelectMany(r => r.GetComponentsInChildren<Transform>())
                .Select(t => t.gameObject).LastOrDefault(g => g.name == name);
        }

        static void With<T>(string name, Action<T> act) where T : Component
        {
            GameObject go = Find(name);
            T c = go == null ? null : go.GetComponent<T>();
            if (c == null) { Engine.Print("no active " + typeof(T).Name + " named " + name); return; }
            act(c);
        }

        void Pointer(string name, bool down, bool up)
        {
            GameObject go = Find(name);
            if (go == null) { Engine.Print("no active object named " + name); return; }
            var data = new PointerEventData(null) { pointerPress = go };
            if (down) ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            if (up) ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
            if (down && up) ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler);
        }

        /// <summary>Prints the active objects, indented by depth, with their texts and states.</summary>
        public void Show()
        {
            var sb = new StringBuilder("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            foreach (var root in Engine.RootObjects().Where(r => r.activeSelf)) Describe(root.transform, 1, sb);
            Engine.Print(sb.ToString());
        }

        static void Describe(Transform t, int depth, StringBuilder sb)
        {
            sb.Append('\n').Append(' ', depth * 2).Append(t.name);
            foreach (var c in t.GetComponents<Component>()) sb.Append(State(c));
            foreach (Transform child in t) if (child.gameObject.activeSelf) Describe(child, depth + 1, sb);
        }

        static string State(Component c)
        {
            var b = c as Behaviour;
            string off = b != null && !b.enabled ? " disabled" : "";
            if (c is Text) return " \"" + ((Text)c).text + "\"";
            if (c is Button) return " [button" + (((Button)c).interactable ? "" : " locked") + off + "]";
            if (c is Toggle) return " [toggle " + (((Toggle)c).isOn ? "on" : "off") + off + "]";
            if (c is Slider) return " [slider " + ((Slider)c).value + "]";
            if (c is InputField) return " [input \"" + ((InputField)c).text + "\"]";
            if (c is RawImage)
            {
                var tex = ((RawImage)c).texture;
                return tex == null ? " [raw]" : " [raw " + tex.width + "x" + tex.height + "]";
            }
            if (c is Image)
            {
                var img = (Image)c;
                string s = img.sprite == null ? "" : " " + img.sprite.name;
                if (img.color.a < 1f) s += " alpha " + img.color.a.ToString("0.00", CultureInfo.InvariantCulture);
                return " [image" + s + off + "]";
            }
            if (c is AudioSource)
            {
                var a = (AudioSource)c;
                return a.isPlaying ? " [playing " + (a.clip == null ? "?" : a.clip.name) + "]" : "";
            }
            return "";
        }
    }
}
