// A console host that does the loader's and the engine's part: it points the config folder at
// ./BepInEx/config, starts the plug-in, runs frames and takes commands from its arguments (split
// on ';') or, without arguments, from standard input, one per line.
using System;
using System.IO;
using System.Linq;
using System.Numerics;
using BepInEx;
using BepInEx.Logging;
using UnityEngine;

// Sets the config folder and console logging before any plug-in is added, so plug-ins read and
// write config there from their first call. It then puts each plug-in from the plugins folder on
// one manager object and adds this mod's Plugin last. One frame runs, then every command goes
// through Run. Input stops when the commands run out or when Run returns false, which only the
// quit command does. An exception is printed and skips only the command that threw it.
BepInEx.Paths.ConfigPath = Path.Combine(Environment.CurrentDirectory, "BepInEx", "config");
ManualLogSource.EchoToConsole = true;
// As the loader does, each plug-in in ./BepInEx/plugins starts before this one.
var manager = new GameObject("BepInEx_Manager");
// Only .dll files directly in this folder are read, not files in subfolders. A missing folder
// gives an empty array, so the loop does nothing.
string pluginsDir = Path.Combine(Environment.CurrentDirectory, "BepInEx", "plugins");
foreach (string dll in Directory.Exists(pluginsDir) ? Directory.GetFiles(pluginsDir, "*.dll") : new string[0])
{
    // A type is loaded only if it derives from BaseUnityPlugin and carries BepInPlugin itself,
    // because inherited attributes are not counted.
    foreach (Type t in System.Reflection.Assembly.LoadFrom(dll).GetTypes().Where(t => t.IsSubclassOf(typeof(BaseUnityPlugin)) && t.IsDefined(typeof(BepInPlugin), false)))
    {
        // The type is known only at run time, so the generic AddComponent<T> is closed over it by
        // reflection. It is invoked with no arguments.
        typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(t).Invoke(manager, null);
    }
}
// This is added after the loop, so every plug-in found in the folder is already on the manager.
manager.AddComponent<CloverPitAllInOne.Plugin>();
// This frame runs before the first command, so whatever the components do on their first frame has
// already happened.
EngineHost.Frame();

// The arguments are joined with spaces and then split on ';', so the words click Play; frames 10
// become "click Play" and " frames 10". ReadLines is lazy, so each stdin line runs before the next
// one is read.
var commands = args.Length > 0 ? string.Join(" ", args).Split(';') : ReadLines();
foreach (string raw in commands)
{
    string line = raw.Trim();
    if (line.Length == 0) continue;
    // The line is split at the first space only, so "type Name box = Bob" gives the command "type"
    // and the rest "Name box = Bob".
    string[] w = line.Split(' ', 2);
    string rest = w.Length > 1 ? w[1].Trim() : "";
    try
    {
        // Only the command word is lower-cased. Card names, key names and targets keep their case.
        if (!Run(w[0].ToLowerInvariant(), rest)) break;
    }
    catch (Exception ex)
    {
        // A parse error lands here, as does a type or slide command with no '=' (Substring
        // throws). The loop then moves on to the next command.
        Console.WriteLine("error: " + ex.Message);
    }
}

// The sequence ends when ReadLine returns null at the end of input.
static System.Collections.Generic.IEnumerable<string> ReadLines()
{
    string l;
    while ((l = Console.ReadLine()) != null) yield return l;
}

// Quoted or plain text, then an optional occurrence "#n" for controls drawn more than once.
static (string text, int n) Target(string s)
{
    // A hash at position 0 is not a suffix, so there must be text before " #".
    int hash = s.LastIndexOf(" #", StringComparison.Ordinal);
    // "\"Buy\" #2" gives hash 5, so the result is ("Buy", 2). "Buy #x" fails to parse and is kept
    // whole as ("Buy #x", 0). Trim removes quotes only at the ends.
    return hash > 0 && int.TryParse(s.Substring(hash + 2), out int n) ? (s.Substring(0, hash).Trim('"'), n) : (s.Trim('"'), 0);
}

static bool Run(string cmd, string rest)
{
    switch (cmd)
    {
        // Key names are matched without regard to case. An unknown name throws.
        case "key": EngineHost.PressKey(Enum.Parse<KeyCode>(rest, true)); EngineHost.Frame(); break;
        case "click": { var t = Target(rest); EngineHost.Click(t.text, t.n); EngineHost.Frame(); Report(); break; }
        case "type":
        case "slide":
        {
            // The value starts after the first '=', so the value may itself contain '='.
            int sep = rest.IndexOf('=');
            var t = Target(rest.Substring(0, sep).Trim());
            string value = rest.Substring(sep + 1).Trim();
            // Slider values use invariant culture, so "0.5" works and "0,5" fails.
            if (cmd == "type") EngineHost.Type(t.text, value, t.n); else EngineHost.Slide(t.text, float.Parse(value, System.Globalization.CultureInfo.InvariantCulture), t.n);
            EngineHost.Frame();
            Report();
            break;
        }
        case "frames": EngineHost.Frame(int.Parse(rest)); break;
        case "wait": EngineHost.Wait(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); break;
        case "controls": foreach (var c in EngineHost.Controls) Console.WriteLine("  " + c); break;
        case "run": GameplayMaster.StartRun(); EngineHost.Frame(); Console.WriteLine("run started, seed " + GameplayData.SeedGetAsString()); break;
        case "pick": Console.WriteLine(DeckBoxUI.ChooseCard(Enum.Parse<RunModifierScript.Identifier>(rest, true)) ? "card pick complete" : "box stays open"); break;
        case "spin": Console.WriteLine(GameplayMaster.instance.Spin()); break;
        case "restock": Console.WriteLine(StoreCapsuleScript.BuyTry(4)); break;
        case "buy": Console.WriteLine(StoreCapsuleScript.BuyTry(int.Parse(rest))); break;
        case "deposit": GameplayMaster.Deposit(BigInteger.Parse(rest)); break;
        case "redbutton": Console.WriteLine("fired " + RedButtonScript.Press()); break;
        case "ending": Ending(); break;
        case "interest": GameplayData.InterestRateSet(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); break;
        case "endround": Console.WriteLine(GameplayMaster.instance.EndRound()); break;
        case "lose": Console.WriteLine(GameplayMaster.instance.LoseRun()); break;
        // LeaderboardBlockPatches skips this call and LeaderboardsSync.Upload below. The printed
        // highscore and entry count show whether either call went through.
        case "highscore": PlatformMaster.PlayerHighscoreSet(long.Parse(rest)); Console.WriteLine("highscore " + PlatformMaster.Highscore); break;
        case "upload": LeaderboardsSync.Upload(long.Parse(rest)); Console.WriteLine("leaderboard entries " + Steamworks.SteamUserStats.Uploaded.Count); break;
        case "state": State(); break;
        case "log": foreach (string l in ManualLogSource.Lines) Console.WriteLine(l); break;
        case "quit": return false;
        default: Console.WriteLine("commands: key K; click TEXT [#n]; type TARGET = VALUE; slide LABEL = V; frames N; wait S; controls; run; pick CARD; spin; restock; buy ID; deposit N; redbutton; ending; interest N; endround; lose; highscore N; upload N; state; log; quit"); break;
    }
    return true;
}

static void Report()
{
    // Report prints nothing when a control matched.
    if (!EngineHost.LastActionMatched) Console.WriteLine("no enabled control matched");
}

// The game's part after the final door: it starts the ending coroutine and resumes it once a frame.
static void Ending()
{
    // The coroutine is driven by hand. Each MoveNext runs to the next yield and is followed by one
    // frame, and the yielded value is ignored.
    System.Collections.IEnumerator ending = GameplayMaster.instance.EndingCoroutine_Main();
    int frames = 1;
    // The count includes the final MoveNext that returns false. With two yields, MoveNext returns
    // true, true, false, so two frames run and frames ends at 3.
    for (; ending.MoveNext(); frames++) EngineHost.Frame();
    Console.WriteLine($"ending took {frames} frames, free roaming {GameplayMaster.EndingFreeRoaming}");
}

static void State()
{
    // This check stops the lines below from reading run data when no run exists.
    if (GameplayData.Instance == null) { Console.WriteLine("no run"); return; }
    Console.WriteLine($"phase {GameplayMaster.GetGamePhase()}  seed {GameplayData.SeedGetAsString()}  game time {Panik.Tick.GameTime:0.00}s");
    Console.WriteLine($"coins {GameplayData.CoinsGet()}  deposit {GameplayData.DepositGet()}  tickets {GameplayData.CloverTicketsGet()}  interest {GameplayData.InterestRateGet()}%");
    Console.WriteLine($"debt {GameplayData.DebtGet()} (missing {GameplayData.DebtMissingGet()})  rounds left {GameplayData.RoundsLeftToDeadline()}  spins left {GameplayData.SpinsLeftGet()}");
    Console.WriteLine($"luck {GameplayData.LuckGet()} / store {GameplayData.StoreLuckGet()} / activation {GameplayData.ActivationLuckGet()}  max charms {GameplayData.MaxEquippablePowerupsGet(true)}  666 chance {GameplayData.SixSixSix_ChanceGet()}");
    Console.WriteLine($"memory card {GameplayData.RunModifier_GetCurrent()}  2nd {CloverPitAllInOne.Features.MildCheatHelper.SecondaryMemoryCard}");
    // Normal charms are listed first, then skeleton charms.
    Console.WriteLine("equipped: " + string.Join(", ", PowerupScript.list_EquippedNormal.Concat(PowerupScript.list_EquippedSkeleton).Select(p => p.identifier)));
    // An empty drawer slot prints as "-".
    Console.WriteLine("drawer: " + string.Join(", ", PowerupScript.array_InDrawer.Select(p => p?.identifier.ToString() ?? "-")));
    // The refresh button shows only its cost. Every other capsule shows its id, its charm (or "-")
    // and its cost.
    Console.WriteLine("shop: " + string.Join(", ", StoreCapsuleScript.list.Select(c => c.isRefreshButton ? $"restock {c.GetCapsuleCost()}" : $"{c.id}:{c.powerup?.identifier.ToString() ?? "-"} {c.GetCapsuleCost()}")));
    // Only the first seven kinds, in enum declaration order, are printed.
    Console.WriteLine($"symbols: " + string.Join(", ", Enum.GetValues<SymbolScript.Kind>().Take(7).Select(k => $"{k} {GameplayData.Symbol_Chance_GetAsPercentage(k):0.0}%")));
    Console.WriteLine($"last spin: {GameplayMaster.instance.lastSpin}  player at {PlayerScript.instanceP1.transform.position}  camera at {CameraController.instance.freeCamTransform.position}");
}
