// The host's part of the start: sets up the scenes and runs one typed command at a time, as a player's taps would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class Game
{
    // Everything anew: the engine reset, the prefabs built and the three scenes registered.
    public static void Setup()
    {
        Host.Reset();
        UIButton.canClick = true;
        UIButton.current = null;
        Scenes.Register();
    }

    // Opens the Loading scene; frames run with the commands.
    public static void Start() => SceneManager.LoadScene(0);

    // Runs one command and returns what it printed; every command but wait runs one frame after it.
    public static string Do(string command)
    {
        var words = command.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return "";
        string arg = words.Length > 1 ? words[1] : null, output = "";
        try
        {
            switch (words[0])
            {
                case "wait": Host.Run(float.Parse(arg, CultureInfo.InvariantCulture)); return "";
                case "click": output = Click(arg, words.Length > 2 ? words[2] : null); break;
                case "press": output = Press(arg); break;
                case "tap": output = Tap(arg); break;
                case "key":
                    if (arg != "space") return "keys: space";
                    Host.Key(KeyCode.Space);
                    break;
                case "pause": Host.Pause(true); break;
                case "resume": Host.Pause(false); break;
                case "show": output = arg == null ? Show() : ShowObject(command.Substring(command.IndexOf("show") + 4).Trim()); break;
                case "quit": Host.Quit(); break;
                default: return "commands: wait S, click Handler.method [name], press NAME, tap N, key space, pause, resume, show [NAME], quit";
            }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentNullException) { return "bad argument: " + command; }
        Host.Frame();
        return output;
    }

    // A UIButton named `name` wired to a public method of the live handler, pressed through NGUI.
    static string Click(string target, string name)
    {
        int dot = target.LastIndexOf('.');
        var type = dot > 0 ? typeof(GameState).Assembly.GetType(target.Substring(0, dot)) : null;
        var handler = type == null ? null : Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(type.IsInstanceOfType);
        if (handler == null) return "no live " + (dot > 0 ? target.Substring(0, dot) : target);
        var method = type.GetMethod(target.Substring(dot + 1), Type.EmptyTypes);
        if (method == null) return "no method " + target;
        // The handler's own button object for btn_X_Click (or as OwnButton names it): no tap reaches it while hidden or its collider is off.
        var own = type.GetField(OwnButton.TryGetValue(method.Name, out var field) ? field : method.Name.Replace("_Click", ""))?.GetValue(handler);
        if (own is Collider c && !c.enabled || own is GameObject g && !g.activeInHierarchy) return "off";
        var button = new GameObject(name ?? method.Name).AddComponent<UIButton>();
        EventDelegate.Set(button.onClick, (EventDelegate.Callback)Delegate.CreateDelegate(typeof(EventDelegate.Callback), handler, method));
        bool refused = !UIButton.canClick;
        button.SendMessage("OnClick");
        Object.Destroy(button.gameObject);
        return refused ? "refused" : "";
    }

    // Buttons that their handler hides or disables under another name than btn_X.
    static readonly Dictionary<string, string> OwnButton = new Dictionary<string, string>
    {
        ["RetryOnClick"] = "btn_Retry", ["btn_ShotRay3_Click"] = "Ray3Bullet_Collision", ["btn_ShotArtillery_Click"] = "ArtilleryBullet_Collision",
        ["btn_ShotRocket_Click"] = "RocketBullet_Collision", ["btn_ActiveSkill_Click"] = "Skill_Collision",
    };

    // The live object of that name, or the first button under it, gets the OnClick message.
    static string Press(string name)
    {
        var g = GameObject.Find(name);
        if (g == null) return "no live " + name;
        var button = g.GetComponent<UIButton>() ?? g.GetComponentInChildren<UIButton>();
        if (button == null) return "no button on " + name;
        g = button.gameObject;
        bool refused = !UIButton.canClick;
        g.SendMessage("OnClick");
        return refused ? "refused" : "";
    }

    // A tap at the screen point of move road N's centre.
    static string Tap(string road)
    {
        var box = Object.FindObjectsOfType<BoxCollider>().FirstOrDefault(c => c.tag == ObjectsTag.ButtonMovePlayer && c.name == road);
        var cam = GameObject.FindGameObjectWithTag("MainCamera");
        if (box == null || cam == null) return "no road " + road;
        Host.Tap(cam.GetComponent<Camera>().WorldToScreenPoint(box.transform.TransformPoint(box.center)));
        return "";
    }

    static string Show()
    {
        var s = new StringBuilder();
        s.AppendLine(F("coin {0}, ammo ray3 {1} artillery {2} rocket {3}, tank {4}, unlocked [{5}]", GameState.coin, GameState.currAmmoRay3,
            GameState.currAmmoArtillery, GameState.currAmmoRocket, GameState.currTank, string.Join(",", GameState.ListActivePlayer ?? new int[0])));
        s.AppendLine(F("highest score {0} wave {1}, wave {2} of {3} enemies, energy {4}, paused {5}, last spin {6}", GameState.highestScore,
            GameState.highestWave, GameState.currWave, GameState.maxEnemy, GameState.currEnegy, GameState.isPauseGame, GameState.lastSpinTimestamp));
        s.Append(F("language {0}, music {1}, sound {2}, control {3}", GameState.Language, GameState.volumeBGM, GameState.volumeSFX, GameState.control));
        foreach (var label in Object.FindObjectsOfType<UILabel>()) s.Append("\n  " + label.name + ": " + label.text.Replace("\n", "\\n"));
        return s.ToString();
    }

    // The first live object of that name: where it is, a widget's alpha, a texture's fill.
    static string ShowObject(string name)
    {
        var g = GameObject.Find(name);
        if (g == null) return "no live " + name;
        var p = g.transform.position;
        string s = F("{0}: at ({1:0.##}, {2:0.##}, {3:0.##})", name, p.x, p.y, p.z);
        var widget = g.GetComponent<UIWidget>();
        if (widget != null) s += F(", alpha {0:0.##}", widget.color.a);
        if (widget is UITexture texture) s += F(", fill {0:0.##}", texture.fillAmount);
        return s;
    }

    static string F(string format, params object[] args) => string.Format(CultureInfo.InvariantCulture, format, args);
}
