// examples/GameHost: a short stand-in for the game, which loads the mod through the BepInEx or the
// MelonLoader stand-in and plays enemies from commands on standard input. Not the real game.
using System.Globalization;
using Assets.Scripts.Actors.Enemies;
using Assets.Scripts.Managers;
using BepInEx.Unity.IL2CPP;
using MelonLoader;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

if (args.Length != 1 || args[0] is not ("bepinex" or "melon"))
{
    // A missing, extra or unknown argument exits with code 2 before the mod is loaded.
    Console.Error.WriteLine("usage: dotnet run --project examples/GameHost -- bepinex|melon");
    return 2;
}

// The game's fonts: TMP's default and a loaded Noto asset. Its root, and the config's, is the
// current folder.
var noto = new TMP_FontAsset { name = "NotoSansSC-Bold SDF" };
Console.WriteLine($"[Game] fonts: {TMP_Settings.defaultFontAsset.name}, {noto.name}");
var manager = new GameObject("EnemyManager").AddComponent<EnemyManager>();
var mod = typeof(ShowEnemyHpMod.BepInEntry).Assembly;
if (args[0] == "bepinex")
    IL2CPPChainloader.LoadPlugin(mod);
else
    MelonModLoader.Load(mod);

// Keys from "key" commands pile up here until the next "frame" command, which passes them to its
// first frame only and then clears them.
var keys = new List<KeyCode>();
string? line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    // Empty entries are dropped so words may be separated by several spaces; a blank line gives no
    // words and is skipped without an echo or a listing.
    var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (w.Length == 0)
        continue;
    Console.WriteLine($"> {line.Trim()}");
    try
    {
        switch (w[0])
        {
            case "spawn":
                // "spawn 1 2500 1 0 2" spawns id 1 with 2500 hp at (1, 0, 2). Without coordinates
                // the enemy sits at the origin, and a partial set such as "spawn 1 100 1" fails in
                // Position with IndexOutOfRangeException.
                manager.SpawnEnemy(uint.Parse(w[1]), Number(w[2]), w.Length > 3 ? Position(w, 3) : default);
                break;
            case "damage":
                manager.Hit(Find(w[1]), Number(w[2]));
                break;
            case "move":
                Find(w[1]).destination = Position(w, 2);
                break;
            case "remove":
                manager.RemoveEnemy(Find(w[1]));
                break;
            case "destroy":
                Object.Destroy(Find(w[1]).gameObject);
                break;
            case "key":
                // "key ctrl+r" queues LeftControl and R; other names are matched to KeyCode
                // ignoring case, and an unknown name throws ArgumentException.
                keys.AddRange(w[1].Split('+').Select(k => k.ToLowerInvariant() == "ctrl" ? KeyCode.LeftControl : Enum.Parse<KeyCode>(k, true)));
                break;
            case "frame":
                // The count defaults to 1; a zero or negative count runs no frame, so the queued
                // keys wait for a later one.
                for (int i = w.Length > 1 ? int.Parse(w[1]) : 1; i > 0; i--)
                {
                    Engine.RunFrame(keys.ToArray());
                    keys.Clear();
                }

                break;
            default:
                // Thrown as FormatException so the handler below reports it like a parse error.
                throw new FormatException("unknown command");
        }
    }
    catch (Exception e) when (e is FormatException or IndexOutOfRangeException or ArgumentException or OverflowException or KeyNotFoundException)
    {
        // Only parse, index, argument and lookup errors are caught here; continue skips the enemy
        // listing, and any other exception ends the program.
        Console.WriteLine($"  can't read '{line.Trim()}': {e.Message}");
        continue;
    }

    // Ordering by id keeps the listing in the same order from one command to the next.
    var enemies = Resources.FindObjectsOfTypeAll<Enemy>().OrderBy(e => e.id).ToList();
    if (enemies.Count == 0)
        Console.WriteLine("  no enemies");
    foreach (var enemy in enemies)
        Console.WriteLine($"  enemy {enemy.id} hp {enemy.hp.ToString(CultureInfo.InvariantCulture)}: {Label(enemy)}");
}

Application.Quit();
return 0;

// Invariant culture makes "1.5" parse the same whatever the machine's locale.
static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

static Vector3 Position(string[] w, int at) => new(Number(w[at]), Number(w[at + 1]), Number(w[at + 2]));

static Enemy Find(string text)
{
    var id = uint.Parse(text);
    // An id that parses but matches no enemy throws KeyNotFoundException, which the command loop
    // reports.
    return Resources.FindObjectsOfTypeAll<Enemy>().FirstOrDefault(e => e.id == id) ?? throw new KeyNotFoundException($"no enemy {id}");
}

static IEnumerable<Transform> Children(Transform t) => Enumerable.Range(0, t.childCount).Select(t.GetChild);

// What a player sees, read from the scene: the canvas under the enemy, its text, or its bar's fill.
static string Label(Enemy enemy)
{
    // The label is the first direct child holding a Canvas; inside it the first child with a
    // TextMeshProUGUI is the text, the first with an Image is the bar, and the bar's first child
    // is its fill.
    var canvas = Children(enemy.transform).Select(t => t.GetComponent<Canvas>()).FirstOrDefault(c => c != null);
    if (canvas == null)
        return "no label";
    var root = canvas.transform;
    var text = Children(root).Select(t => t.GetComponent<TextMeshProUGUI>()).First(c => c != null);
    var bar = Children(root).First(t => t.GetComponent<Image>() != null);
    var fill = bar.GetChild(0);
    // activeInHierarchy reports the label as hidden when it or any of its parents is inactive.
    var shown = root.gameObject.activeInHierarchy ? "shown" : "hidden";
    // An active text means numeric mode; otherwise the two widths are printed, so a quarter-full
    // bar 59.6 wide reads "bar 14.9 of 59.6".
    var look = text.gameObject.activeSelf
        ? $"\"{text.text}\" {text.color}"
        : $"bar {((RectTransform)fill).sizeDelta.x.ToString("0.0", CultureInfo.InvariantCulture)} of {((RectTransform)bar).sizeDelta.x.ToString("0.0", CultureInfo.InvariantCulture)} {fill.GetComponent<Image>().color}";
    var scale = root.localScale.x.ToString(CultureInfo.InvariantCulture);
    // A text with no font prints nothing after "font".
    return $"{shown} {look} scale {scale} at {root.position} font {text.font?.name}";
}
