using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part that the Unity player would do: it loads the scenes, runs frames, feeds the
/// player's commands in as input and prints what the screen shows.
/// </summary>
public class Game
{
    public const float FrameTime = 0.05f;

    public Game()
    {
        Engine.Reset();
        Scenes.Register();
        Engine.LoadScene(0);
        Settle();
    }

    public bool Quit { get { return Engine.QuitRequested; } }

    /// <summary>Runs one command; returns what it prints.</summary>
    public string Run(string command)
    {
        string[] words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return "";
        string rest = command.Trim().Substring(words[0].Length).Trim();
        EventSystem events = EventSystem.current;
        switch (words[0])
        {
            case "frames":
                for (int i = 0; i < int.Parse(rest); i++) Frame();
                return "";
            case "screen":
                return Show();
            case "click":
            case "press":
            case "hover":
                GameObject target = Find(rest);
                if (target == null) return "nothing called " + rest + " on the screen\n";
                events.MovePointerTo(target);
                if (words[0] != "hover") events.PointerDown();
                if (words[0] == "click") events.PointerUp();
                break;
            case "release":
                events.PointerUp();
                break;
            case "point":
                events.MovePointerTo(null);
                Input.mousePosition = Camera.main.WorldToScreenPoint(District.Instance.GridPosition(int.Parse(words[1]), int.Parse(words[2])));
                break;
            case "mouse":
                int button = words.Length > 1 ? int.Parse(words[1]) : 0;
                Input.PressMouseButton(button);
                Frame();
                Input.ReleaseMouseButton(button);
                break;
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest));
                break;
            case "axis":
                int split = rest.LastIndexOf(' ');
                Input.SetAxis(rest.Substring(0, split), float.Parse(rest.Substring(split + 1), CultureInfo.InvariantCulture));
                break;
            case "drag":
                Input.PressMouseButton(1);
                Frame();
                Input.mousePosition += new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0);
                Frame();
                Input.ReleaseMouseButton(1);
                break;
            case "pick":
                UnityEngine.Object.FindObjectOfType<SaveStore>().SendMessage(words[1] == "image" ? "OnImageSelected" : "OnFileSelected", rest.Substring(words[1].Length).Trim());
                break;
            default:
                return "unknown command " + words[0] + "\n";
        }
        Frame();
        return "";
    }

    /// <summary>A frame; after a scene load, frames until the new scene has been up for half a second.</summary>
    public void Frame()
    {
        int loads = Engine.LoadedScenes;
        Engine.RunFrame(FrameTime);
        if (Engine.LoadedScenes != loads) Settle();
    }

    void Settle()
    {
        do Engine.RunFrame(FrameTime);
        while (Time.timeSinceLevelLoad < 0.5f && !Engine.QuitRequested);
    }

    // ----- The screen -----

    static string Plain(string text) { return Regex.Replace(text ?? "", "<[^>]*>", "").Replace("\n", " / "); }

    /// <summary>
    /// Shown as the animations would: under an object with an animator, "Content" shows only while
    /// its "open" parameter is on and "Closed" only while it is off.
    /// </summary>
    public static bool Visible(GameObject go)
    {
        if (go == null || !go.activeInHierarchy) return false;
        for (Transform t = go.transform; t.parent != null; t = t.parent)
        {
            Animator animator = t.parent.GetComponent<Animator>();
            if (animator == null) continue;
            if (t.name == "Content" && !animator.GetBool("open")) return false;
            if (t.name == "Closed" && animator.GetBool("open")) return false;
        }
        return true;
    }

    static IEnumerable<GameObject> Hierarchy(Transform t)
    {
        yield return t.gameObject;
        for (int i = 0; i < t.childCount; i++)
            foreach (GameObject go in Hierarchy(t.GetChild(i))) yield return go;
    }

    static IEnumerable<GameObject> Shown()
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).SelectMany(Hierarchy).Where(Visible);
    }

    static string LabelOf(GameObject go)
    {
        Text text = go.GetComponentsInChildren<Text>().FirstOrDefault();
        return text != null ? Plain(text.text) : "";
    }

    /// <summary>
    /// A UI object on the screen by its name or the text it shows; "NAME@L,R" looks only on the
    /// construction of the plot at line L, row R.
    /// </summary>
    public GameObject Find(string what)
    {
        IEnumerable<GameObject> shown = Shown().Where(g => g.GetComponent<Selectable>() != null || g.GetComponent<EventTrigger>() != null
                                                           || g.GetComponent<SwissArmyKnife.TooltipObject>() != null);
        Match plot = Regex.Match(what, @"^(.*)@(\d+),(\d+)$");
        if (plot.Success)
        {
            Construction construction = District.Instance._blocks[int.Parse(plot.Groups[2].Value), int.Parse(plot.Groups[3].Value)]?.Construction;
            if (construction == null) return null;
            shown = shown.Where(g => g.GetComponentInParent<Construction>() == construction);
            what = plot.Groups[1].Value;
        }
        List<GameObject> candidates = shown.ToList();
        return candidates.FirstOrDefault(g => g.name == what) ?? candidates.FirstOrDefault(g => LabelOf(g) == what);
    }

    public string Show()
    {
        var screen = new StringBuilder();
        screen.AppendLine("== " + SceneManager.GetActiveScene().name + " ==");
        District district = District.Instance;
        foreach (GameObject go in Shown())
        {
            if (go.GetComponentInParent<Block>() != null) continue;
            Construction owner = go.GetComponentInParent<Construction>();
            if (owner != null && !InBubble(go.transform)) continue;
            string where = owner != null && owner.Block != null ? "  [" + owner.Block.Line + "," + owner.Block.Row + "] " : "  ";
            var selectable = go.GetComponent<Selectable>();
            if (selectable is Toggle toggle)
                screen.AppendLine(where + "toggle " + go.name + " \"" + LabelOf(go) + "\" " + (toggle.isOn ? "[x]" : "[ ]") + State(go, selectable));
            else if (selectable != null)
                screen.AppendLine(where + "button " + go.name + " \"" + LabelOf(go) + "\"" + State(go, selectable));
            else if (go.GetComponent<Text>() is Text text && go.GetComponentInParent<Selectable>() == null && text.text != "")
                screen.AppendLine(where + "text " + go.name + ": " + Plain(text.text));
            else if (go.GetComponent<Image>() is Image image && image.sprite != null && go.GetComponentInParent<Selectable>() == null)
                screen.AppendLine(where + "image " + go.name + " " + image.sprite.name + Tooltip(go));
            else if (go.GetComponent<Animator>() is Animator animator && animator.lastTrigger != null && go.GetComponent<Bubble>() == null)
                screen.AppendLine(where + "arrow " + go.name + " " + animator.lastTrigger);
        }
        if (Cursor.texture != null) screen.AppendLine("cursor " + Cursor.texture.name);
        if (district != null) ShowGrid(district, screen);
        return screen.ToString();
    }

    static bool InBubble(Transform t)
    {
        for (; t != null; t = t.parent)
            if (t.name == "Content") return true;
        return false;
    }

    static string State(GameObject go, Selectable selectable)
    {
        var image = go.GetComponent<Image>();
        string icons = string.Join(" ", Enumerable.Range(0, go.transform.childCount).Select(i => go.transform.GetChild(i).gameObject)
            .Where(c => c.activeSelf && c.name.StartsWith("Icon ")).Select(c => c.name.Substring(5)));
        return (image != null && image.sprite != null ? " " + image.sprite.name : "") + (icons != "" ? " icons: " + icons : "")
            + Tooltip(go) + (selectable.IsInteractable() ? "" : " (disabled)");
    }

    static string Tooltip(GameObject go)
    {
        var tooltip = go.GetComponent<SwissArmyKnife.TooltipObject>();
        if (tooltip == null || string.IsNullOrEmpty(tooltip._tooltip)) return "";
        return " (" + Plain(tooltip._tooltip) + (tooltip._coins != 0 ? ", " + tooltip._coins + " pièces" : "") + ")";
    }

    /// <summary>
    /// A line a grid line: each cell shows its construction or tile, then the heatmap letter and
    /// colour, the spent cash, the bubbles shown, and + where the network shown connects the plot.
    /// </summary>
    static void ShowGrid(District district, StringBuilder screen)
    {
        UndergroundNetwork network = district._undergroundnetworksbyType.FirstOrDefault(n => n.gameObject.activeInHierarchy);
        if (network != null)
            screen.AppendLine("network " + network._type + ": " + network._connections.Count(c => c != null && c.IsActive) + " active connections");
        screen.AppendLine("grid (line: cell per row 0-14)");
        for (int line = 0; line < District.LINES; line++)
        {
            var cells = new List<string>();
            for (int row = 0; row < District.ROWS; row++)
            {
                Block block = district._blocks[line, row];
                TileInfo info = district._grid[row]._tileInfos[line];
                string cell = block != null && block.Construction != null ? block.Construction._id
                    : info._instance == null ? "."
                    : info._prefab.name.StartsWith("Border") ? "="
                    : info._prefab.name + "@" + info._rotation;
                if (block != null)
                {
                    if (block.Construction != null && block.Construction.Visibility != Visibility.Real) cell += "(" + block.Construction.Visibility + ")";
                    if (Visible(block._heatMapBackground.gameObject) && block._heatMapLetter.text != "")
                        cell += ":" + block._heatMapLetter.text + Hex(block._heatMapBackground.color);
                    else if (network != null && line % 2 == 1 && row % 2 == 1)
                        cell += Hex(block._heatMapBackground.color);
                    if (Visible(block._cashGroup)) cell += " $" + block._cashAmount.text;
                    int bubbles = block.GetComponentsInChildren<Image>().Count(i => i.gameObject.CompareTag("Bubble"));
                    if (bubbles > 0) cell += " o" + bubbles;
                    if (block._illegalSign.activeSelf) cell += " !";
                    if (network != null && line % 2 == 1 && row % 2 == 1 && network.IsBlockConnected(row, line)) cell += " +";
                }
                cells.Add(cell);
            }
            screen.AppendLine(line.ToString().PadLeft(2) + ": " + string.Join(" | ", cells));
        }
    }

    static string Hex(Color c)
    {
        return "#" + ((int)(c.r * 255)).ToString("X2") + ((int)(c.g * 255)).ToString("X2") + ((int)(c.b * 255)).ToString("X2");
    }
}
