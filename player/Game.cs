using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using SyvoNo.Triglav;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Triglav.Player
{
    /// <summary>
    /// The host's part, shared by the program and the tests: registers the scenes, prefabs and
    /// layers, starts a scene and runs the typed commands (click, touch, hold, key, type, select,
    /// wait, show, quit), each returning what it prints.
    /// </summary>
    public static class Game
    {
        /// <summary>Frames run after each command (except wait), so its effects show.</summary>
        public const int framesPerCommand = 15;
        /// <summary>
        /// Each command's 15 frames therefore advance the game by a quarter second.
        /// </summary>
        public const float frameTime = 1f / 60f;

        /// <summary>
        /// Index into Engine.exceptions of the first exception not yet printed; errors() advances
        /// it.
        /// </summary>
        static int s_ErrorsShown;

        #region start

        /// <summary>Registers everything Unity would load from the game's asset files.</summary>
        public static void register()
        {
            Layers.register();
            BootScenes.register();
            SelectScene.register();
            SystemScene.register();
            Floors.register();
            Prefabs.register();
            // Restarting the count here makes the next errors() print Engine.exceptions from its
            // first entry.
            s_ErrorsShown = 0;
        }

        /// <summary>
        /// Loads the Boot scene (the licence error scene when named), runs half a second, and shows
        /// the screen. Another named scene follows Boot's install check, only when it passed (else
        /// Boot goes on to the licence error scene).
        /// </summary>
        public static string start(string scene)
        {
            // Boot is loaded first for every scene except the licence error scene, because only
            // Boot's install check may lead on to the named scene.
            Engine.LoadFirstScene(scene == BootScenes.LVLError ? scene : BootScenes.Boot);
            // The conditions are evaluated in order, so isCheckPassed is read only after Boot has
            // left the active scene or the 5 seconds have run out; an empty name, Boot or LVLError
            // never triggers a second load.
            if (!string.IsNullOrEmpty(scene) && scene != BootScenes.LVLError && scene != BootScenes.Boot
                && Engine.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != BootScenes.Boot, 5f)
                && GooglePlayInstallCheck.isCheckPassed)
            {
                Engine.LoadFirstScene(scene);
            }
            StringBuilder sb = new StringBuilder();
            // 30 frames of 1/60 s is the half second the summary gives.
            sb.Append(step(30));
            sb.Append(show());
            return sb.ToString();
        }

        /// <summary>Runs frames; returns the errors the engine logged meanwhile.</summary>
        public static string step(int frames)
        {
            // Stops early once a quit is requested, but the errors logged so far are still
            // returned.
            for (int i = 0; i < frames && !Engine.quitRequested; i++) Engine.Step(frameTime);
            return errors();
        }

        /// <summary>The exceptions logged since the last call, one line each.</summary>
        public static string errors()
        {
            StringBuilder sb = new StringBuilder();
            // The shared counter moves past each exception as it is printed, so no exception is
            // printed twice across commands.
            for (; s_ErrorsShown < Engine.exceptions.Count; s_ErrorsShown++)
            {
                Exception e = Engine.exceptions[s_ErrorsShown];
                string at = "";
                if (e.StackTrace != null)
                {
                    // Only the first frame of the trace is kept; Trim drops the '\r' a CRLF trace
                    // leaves behind.
                    string first = e.StackTrace.Split('\n')[0].Trim();
                    at = " (" + first + ")";
                }
                sb.Append("error: ").Append(e.GetType().Name).Append(": ").Append(e.Message).Append(at).Append('\n');
            }
            return sb.ToString();
        }

        #endregion

        #region commands

        public const string help =
            "commands:\n" +
            "  click <path>          click a Button or Toggle\n" +
            "  touch <path>          tap the floor object (the player uses it, fights it or walks there)\n" +
            "  hold <path> [s]       hold a pointer on a UI object (an inventory slot: item info), then release\n" +
            "  key <KeyCode>         press a key (Escape: back / quit dialog)\n" +
            "  type <path> <text>    type text into an InputField and end the edit\n" +
            "  select <path> <n>     set a Dropdown's option or a Slider's value\n" +
            "  wait <seconds>        let the game run\n" +
            "  show                  the loaded scenes, open panels, their texts and what can be clicked\n" +
            "  quit                  end the program\n";

        /// <summary>Runs one typed command and returns what it prints.</summary>
        public static string command(string line)
        {
            // Null counts as an empty line. Blank and '#' lines return before errors() is called,
            // so errors already logged wait for the next command.
            line = (line ?? "").Trim();
            if (line.Length == 0 || line.StartsWith("#")) return "";
            int space = line.IndexOf(' ');
            // Only the verb is lower-cased; the rest keeps its case because find compares names
            // exactly.
            string verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            string result;
            try
            {
                result = run(verb, rest);
            }
            catch (Exception e)
            {
                // A throwing command becomes one printed line, and the engine's logged errors are
                // still appended below it.
                result = "host error: " + e.Message + "\n";
            }
            return result + errors();
        }

        static string run(string verb, string rest)
        {
            switch (verb)
            {
                case "show":
                    return show();
                case "help":
                    return help;
                case "quit":
                case "exit":
                    Application.Quit();
                    return "";
                case "wait":
                    float seconds;
                    // The invariant culture makes "0.5" parse the same on every system locale.
                    if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) return "wait: seconds expected\n";
                    Engine.Run(seconds);
                    return "";
                case "key":
                    KeyCode key;
                    // The name match ignores case, so "escape" works as well as "Escape".
                    if (!Enum.TryParse(rest, true, out key)) return "key: unknown KeyCode '" + rest + "'\n";
                    Engine.PressKey(key);
                    return step(framesPerCommand);
                case "click":
                    return click(rest);
                case "touch":
                    return touch(rest);
                case "hold":
                    return hold(rest);
                case "type":
                    return type(rest);
                case "select":
                    return select(rest);
                default:
                    return "unknown command '" + verb + "' (help lists them)\n";
            }
        }

        static string click(string path)
        {
            GameObject go = find(path);
            if (go == null) return "click: no object at '" + path + "'\n";
            if (!Engine.Click(go)) return "click: '" + path + "' is not an active, interactable Button or Toggle\n";
            return step(framesPerCommand);
        }

        static string touch(string path)
        {
            GameObject go = find(path);
            if (go == null) return "touch: no object at '" + path + "'\n";
            // The touch goes to the object's screen point, so whatever lies at that point receives
            // it.
            Engine.Touch(Engine.WorldToScreenPoint(go.transform.position));
            return step(framesPerCommand);
        }

        /// <summary>
        /// A press held on a UI object: pointer down, the seconds pass, pointer up, and the click
        /// the release makes (as uGUI sends it).
        /// </summary>
        static string hold(string rest)
        {
            string[] parts = rest.Split(' ');
            float seconds = 1f;
            string path = rest;
            // The last word counts as seconds only when there are at least two words and it
            // parses: "hold Slot 2" holds "Slot" for 2 s, while "hold Slot" holds for 1 s.
            if (parts.Length > 1 && float.TryParse(parts[parts.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
            {
                path = rest.Substring(0, rest.LastIndexOf(' '));
            }
            else
            {
                // A failed TryParse leaves 0 in seconds, so the one-second default is set again
                // here.
                seconds = 1f;
            }
            GameObject go = find(path);
            if (go == null) return "hold: no object at '" + path + "'\n";
            PointerEventData data = new PointerEventData(EventSystem.current);
            data.position = Engine.WorldToScreenPoint(go.transform.position);
            // The handlers are called on this object only, with no raycast, so handlers on its
            // parents or children never receive the press.
            foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
            Engine.Run(seconds);
            foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
            // The click follows the release every time, whatever else happens during the hold.
            foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
            return step(framesPerCommand);
        }

        static string type(string rest)
        {
            int space = rest.IndexOf(' ');
            // The path ends at the first space; the text may contain spaces, and an empty text
            // clears the field.
            string path = space < 0 ? rest : rest.Substring(0, space);
            string text = space < 0 ? "" : rest.Substring(space + 1);
            GameObject go = find(path);
            InputField field = go == null ? null : go.GetComponent<InputField>();
            if (field == null || !field.IsInteractable()) return "type: no active InputField at '" + path + "'\n";
            field.text = text;
            // Passes field.text rather than text, so listeners get the value the field actually
            // holds after the setter.
            field.onEndEdit.Invoke(field.text);
            return step(framesPerCommand);
        }

        static string select(string rest)
        {
            // Splitting at the last space lets the path contain spaces, but the value is a single
            // word, so an option whose text has a space can be chosen only by its index.
            int space = rest.LastIndexOf(' ');
            if (space < 0) return "select: a path and a value expected\n";
            string path = rest.Substring(0, space);
            string value = rest.Substring(space + 1);
            GameObject go = find(path);
            if (go == null) return "select: no object at '" + path + "'\n";
            Dropdown dropdown = go.GetComponent<Dropdown>();
            Slider slider = go.GetComponent<Slider>();
            float number;
            // A number is tried first, so "2" selects index 2 even when an option's text is "2".
            if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                if (dropdown == null) return "select: a number expected\n";
                // The first option whose text matches, ignoring case.
                number = dropdown.options.FindIndex(o => string.Equals(o.text, value, StringComparison.OrdinalIgnoreCase));
                if (number < 0) return "select: no option '" + value + "'\n";
            }
            // A Dropdown takes precedence over a Slider on the same object; the cast truncates, so
            // 1.7 selects index 1.
            if (dropdown != null && dropdown.IsInteractable()) dropdown.value = (int)number;
            else if (slider != null && slider.IsInteractable()) slider.value = number;
            else return "select: no active Dropdown or Slider at '" + path + "'\n";
            return step(framesPerCommand);
        }

        #endregion

        #region paths

        /// <summary>
        /// A loaded object by path ("Root/Child/Leaf", active or not). A name shared by siblings
        /// takes "#n" for the n-th of them ("Item#2"), as `show` prints it.
        /// </summary>
        public static GameObject find(string path)
        {
            // An empty or null path finds nothing.
            if (string.IsNullOrEmpty(path)) return null;
            // Only the whole path is trimmed, so a part keeps any spaces next to its '/'.
            string[] parts = path.Trim().Split('/');
            // The search starts from the roots of every loaded scene.
            List<GameObject> level = new List<GameObject>(Engine.allRoots());
            GameObject current = null;
            foreach (string part in parts)
            {
                string name = part;
                int nth = 1;
                int hash = part.LastIndexOf('#');
                // A '#' at position 0 stays part of the name, and "#x" with no number after it is
                // read as part of the name. A failed TryParse sets nth to 0, so it is reset to 1.
                // "#0" or a negative n matches nothing.
                if (hash > 0 && int.TryParse(part.Substring(hash + 1), out nth)) name = part.Substring(0, hash);
                else nth = 1;
                current = null;
                int seen = 0;
                foreach (GameObject go in level)
                {
                    // Destroyed objects compare equal to null and are not counted, just as pathOf
                    // skips them.
                    if (go == null || go.name != name) continue;
                    if (++seen == nth) { current = go; break; }
                }
                if (current == null) return null;
                level = new List<GameObject>();
                // Children are listed whether active or not, so paths reach inactive objects.
                foreach (Transform c in current.transform) level.Add(c.gameObject);
            }
            return current;
        }

        /// <summary>The path find takes back to this object.</summary>
        public static string pathOf(GameObject go)
        {
            List<string> parts = new List<string>();
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                // Siblings are counted over the same lists find walks, so the "#n" index agrees
                // with find's.
                IEnumerable<GameObject> siblings = t.parent == null ? Engine.allRoots() : children(t.parent);
                int index = 0, count = 0;
                foreach (GameObject s in siblings)
                {
                    if (s == null || s.name != t.name) continue;
                    count++;
                    // The index is 1-based, and the first of a name is written without "#1", which
                    // matches find's default of 1.
                    if (s == t.gameObject) index = count;
                }
                // Inserted at the front because the loop walks from the object up to its root.
                parts.Insert(0, index > 1 ? t.name + "#" + index : t.name);
            }
            return string.Join("/", parts);
        }

        static IEnumerable<GameObject> children(Transform t)
        {
            foreach (Transform c in t) yield return c.gameObject;
        }

        #endregion

        #region show

        /// <summary>
        /// The active screen: the loaded scenes; the player; each open panel (active, its
        /// CanvasGroups visible, its isOpen true where it has one) with its visible texts and the
        /// buttons, toggles and fields that can be used; and the touchable objects of the floors.
        /// </summary>
        public static string show()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("scenes: ").Append(scenes()).Append('\n');
            player(sb);
            foreach (GameObject root in Engine.allRoots())
            {
                if (root == null) continue;
                // Inactive panels are included here and filtered out by isOpen; a panel nested in
                // another is listed as an entry of its own.
                foreach (PanelMark panel in root.GetComponentsInChildren<PanelMark>(true))
                {
                    if (isOpen(panel.gameObject)) showPanel(sb, panel);
                }
            }
            floors(sb);
            return sb.ToString();
        }

        static string scenes()
        {
            string active = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            List<string> names = new List<string>();
            foreach (GameObject root in Engine.allRoots())
            {
                if (root == null) continue;
                string n = root.scene.name;
                // Scene names are listed in the order their first root is met, each only once.
                if (n != null && !names.Contains(n)) names.Add(n);
            }
            for (int i = 0; i < names.Count; i++) if (names[i] == active) names[i] += " (active)";
            return string.Join(", ", names);
        }

        static void player(StringBuilder sb)
        {
            PlayerController pc = PlayerController.instance;
            // Before the player and its stats exist, no player line is printed.
            if (pc == null || pc.stats == null || pc.stats.vitality == null) return;
            CommonStats s = pc.stats;
            Vector3 p = pc.transform.position;
            // The coordinates and life values are rounded to whole numbers.
            sb.AppendFormat(CultureInfo.InvariantCulture, "player: {0} '{1}' on {2} at ({3:0},{4:0})  life {5:0}/{6:0}  gold {7}  exp {8}  kills {9}{10}\n",
                pc.playerClass, s.dispName, FloorController.currentFloorName, p.x, p.y,
                s.vitality.getCharged(), s.vitality.mathTotal(), s.gold.read(), s.experience.read(), s.kill.read(),
                s.isDead ? "  DEAD" : "");
            BGMController.BGMController_DataSet bgm = Universe.currentBGM;
            // The implicit bool conversion of a Unity object is false for a destroyed source as
            // well as for null.
            if (bgm == null || !bgm.source) return;
            // The group's volume is the mixer's exposed parameter of its name (BGMVolume) that the options set.
            AudioMixerGroup group = bgm.source.outputAudioMixerGroup;
            float db;
            group.audioMixer.GetFloat(group.name + "Volume", out db);
            sb.AppendFormat(CultureInfo.InvariantCulture, "bgm: {0}  volume {1:0.00}  mixer {2} {3:0.#} dB\n", bgm.audioClip.name, bgm.source.volume, group.name, db);
        }

        /// <summary>Active, every CanvasGroup on the way up visible, and isOpen true where the controller has one.</summary>
        static bool isOpen(GameObject go)
        {
            // An inactive panel is closed whatever its CanvasGroups or isOpen say.
            if (!go.activeInHierarchy) return false;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                // Every ancestor up to the root is checked, because a hidden group anywhere above
                // hides the panel.
                if (!visible(t.gameObject)) return false;
            }
            // Only components on the panel object itself are asked for isOpen, not those on its
            // children.
            foreach (Component c in go.GetComponents<MonoBehaviour>())
            {
                bool? open = openState(c);
                if (open.HasValue && !open.Value) return false;
            }
            return true;
        }

        static bool visible(GameObject go)
        {
            CanvasGroup cg = go.GetComponent<CanvasGroup>();
            // A group with alpha 0 that still blocks raycasts counts as visible, so a transparent
            // cover that catches input is shown.
            return cg == null || cg.alpha > 0f || cg.blocksRaycasts;
        }

        static bool? openState(Component c)
        {
            // PanelMark is excluded so that a member of its own named isOpen cannot hide the
            // panel.
            if (c is PanelMark) return null;
            Type type = c.GetType();
            // Public instance members, inherited ones included, are searched. A property takes
            // precedence over a field, and a member that is not a bool is ignored.
            PropertyInfo p = type.GetProperty("isOpen", BindingFlags.Instance | BindingFlags.Public);
            if (p != null && p.PropertyType == typeof(bool)) return (bool)p.GetValue(c);
            FieldInfo f = type.GetField("isOpen", BindingFlags.Instance | BindingFlags.Public);
            if (f != null && f.FieldType == typeof(bool)) return (bool)f.GetValue(c);
            return null;
        }

        static void showPanel(StringBuilder sb, PanelMark panel)
        {
            sb.Append("panel ").Append(panel.title).Append("  (").Append(pathOf(panel.gameObject)).Append(")\n");
            List<string> lines = new List<string>();
            walk(panel.transform, panel.transform, lines);
            foreach (string l in lines) sb.Append("  ").Append(l).Append('\n');
        }

        /// <summary>Texts (grouped by their parent row), then the controls, in hierarchy order.</summary>
        static void walk(Transform t, Transform panel, List<string> lines)
        {
            GameObject go = t.gameObject;
            // A hidden or inactive subtree is skipped entirely, together with its controls.
            if (!go.activeInHierarchy || !visible(go)) return;
            // A nested panel is left to its own entry so its lines are not printed twice.
            if (t != panel && go.GetComponent<PanelMark>() != null) return;

            string control = controlLine(go);
            if (control != null)
            {
                // A control that cannot be used adds nothing. Either way, its children are not
                // walked, because label already gathers a control's texts.
                if (control.Length > 0) lines.Add(control);
                return;
            }

            List<string> texts = new List<string>();
            foreach (Transform c in t)
            {
                Text text = c.GetComponent<Text>();
                if (text == null || !c.gameObject.activeInHierarchy || string.IsNullOrEmpty(text.text)) continue;
                // Texts directly under the panel get one line each, under their own name. Texts
                // deeper down are joined into one line named after their row.
                if (t == panel) lines.Add(c.name + ": " + plain(text.text));
                else texts.Add(plain(text.text));
            }
            if (texts.Count > 0) lines.Add(t.name + ": " + string.Join(" ", texts));
            foreach (Transform c in t)
            {
                // Text objects are not descended into, so anything beneath a Text is never shown.
                if (c.GetComponent<Text>() == null) walk(c, panel, lines);
            }
        }

        /// <summary>A usable control's line, "" for one that can't be used now, null when not a control.</summary>
        static string controlLine(GameObject go)
        {
            Selectable sel = go.GetComponent<Selectable>();
            if (sel == null) return null;
            // IsInteractable is also false when a parent CanvasGroup disables interaction.
            if (!sel.IsInteractable()) return "";
            string path = pathOf(go);
            if (sel is Button) return "[click] " + path + label(go);
            if (sel is Toggle)
            {
                Toggle t = (Toggle)sel;
                ItemController item = go.GetComponent<ItemController>();
                // An inventory slot is a Toggle with an ItemController, so it is checked before
                // the plain toggle line.
                if (item != null) return "[slot " + (t.isOn ? "on " : "off") + "] " + path + "  " + slotLabel(item);
                return "[toggle " + (t.isOn ? "on" : "off") + "] " + path + label(go);
            }
            if (sel is Dropdown)
            {
                Dropdown d = (Dropdown)sel;
                // Guards against a value outside the options, as with an empty list.
                string current = d.options.Count > d.value ? d.options[d.value].text : "";
                List<string> options = new List<string>();
                for (int i = 0; i < d.options.Count; i++) options.Add(i + "=" + d.options[i].text);
                return "[select " + d.value + " \"" + current + "\"] " + path + "  (" + string.Join(", ", options) + ")";
            }
            if (sel is Slider)
            {
                Slider s = (Slider)sel;
                return string.Format(CultureInfo.InvariantCulture, "[select {0:0.##} of {1:0.##}..{2:0.##}] {3}", s.value, s.minValue, s.maxValue, path);
            }
            if (sel is InputField) return "[type \"" + ((InputField)sel).text + "\"] " + path;
            // Any other Selectable (a Scrollbar, say) is listed by its type name.
            return "[" + sel.GetType().Name + "] " + path;
        }

        /// <summary>The control's visible texts (a shop row: name, price, sale tag).</summary>
        static string label(GameObject go)
        {
            List<string> texts = new List<string>();
            // Only active Text objects are collected, the control's own included, in hierarchy
            // order.
            foreach (Text t in go.GetComponentsInChildren<Text>())
            {
                if (!string.IsNullOrEmpty(t.text)) texts.Add(plain(t.text));
            }
            return texts.Count > 0 ? "  \"" + string.Join(" ", texts) + "\"" : "";
        }

        /// <summary>The text as seen: rich-text tags (&lt;color=...&gt;) dropped, lines joined.</summary>
        static string plain(string text)
        {
            // Only color, b, i and size tags are removed: "<color=#f00>Sale</color>" becomes
            // "Sale"; other tags stay.
            return System.Text.RegularExpressions.Regex.Replace(text, "</?(color|b|i|size)[^>]*>", "").Replace("\n", " ");
        }

        static string slotLabel(ItemController item)
        {
            string index = "#" + item.slotIndex + " ";
            // An empty slot reads like "#3 (empty)".
            if (string.IsNullOrEmpty(item.itemID)) return index + "(empty)";
            string marks = (item.isEquip ? " equipped" : "") + (item.isUse ? " in use" : "") + (item.isLock ? " locked" : "");
            return index + item.itemID + " " + item.itemName + marks;
        }

        /// <summary>The touchable objects of each loaded floor, and what touching them does.</summary>
        static void floors(StringBuilder sb)
        {
            foreach (GameObject root in Engine.allRoots())
            {
                // Only root objects with a StageRoot count as floors.
                if (root == null || root.GetComponent<StageRoot>() == null) continue;
                sb.Append("floor ").Append(root.name).Append(" (touch):\n");
                floorObjects(root.transform, sb);
            }
        }

        static void floorObjects(Transform t, StringBuilder sb)
        {
            GameObject go = t.gameObject;
            // The player and everything below it are left out, as are inactive subtrees.
            if (!go.activeInHierarchy || go.GetComponent<PlayerController>() != null) return;
            string kind = floorKind(go);
            if (kind != null)
            {
                Vector3 p = go.transform.position;
                sb.AppendFormat(CultureInfo.InvariantCulture, "  [{0}] {1}  ({2:0},{3:0})\n", kind, pathOf(go), p.x, p.y);
            }
            // Children are walked even when their parent was listed, so an object's touchable
            // parts are listed too.
            foreach (Transform c in t) floorObjects(c, sb);
        }

        static string floorKind(GameObject go)
        {
            Collider2D col = go.GetComponent<Collider2D>();
            // An entry is reported before the collider check, so it is listed even without an
            // enabled collider.
            if (go.GetComponent<PlayerEntry>() != null) return "entry";
            if (col == null || !col.enabled) return null;
            EnemyController enemy = go.GetComponent<EnemyController>();
            // The checks run in order and the first match wins: an enemy outranks a box, a box
            // outranks a use point, and so on. An enemy without stats falls through to the later
            // checks.
            if (enemy != null && enemy.stats != null && enemy.stats.vitality != null)
            {
                return string.Format(CultureInfo.InvariantCulture, "enemy {0:0}/{1:0}", enemy.stats.vitality.getCharged(), enemy.stats.vitality.mathTotal());
            }
            TreasuryBoxController box = go.GetComponent<TreasuryBoxController>();
            if (box != null) return "box";
            if (go.GetComponent<FloorInteractionReceiver>() != null) return "use";
            FloorJump jump = go.GetComponent<FloorJump>();
            if (jump != null) return "stairs to " + jump.floorName;
            if (go.GetComponent<TrapController>() != null) return "trap";
            if (go.GetComponent<TriggerToAction>() != null || go.GetComponent<TriggerToItemAndFlagAndAction>() != null
                || go.GetComponent<TriggerToBGMAction>() != null) return "walk in";
            return null;
        }

        #endregion
    }
}
