// The host's part: sets the game up as Unity would start it, and runs typed commands the way a player's
// taps would (a button's On Click, a typed input, a touch control), stepping frames between them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using ControlFreak2;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Keeps one piece of state, sentShown; everything else drives the engine through EngineHost,
/// PhotonServer and the scene objects.
/// </summary>
public static class GameHost
{
    /// <summary>
    /// Marks errors in the command line itself, such as usage, unknown objects or unconvertible
    /// words; Run prints only its message, while other exceptions also get their type name.
    /// </summary>
    class CommandException : Exception
    {
        public CommandException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Run steps this many frames after every command except wait, including commands that failed.
    /// </summary>
    public const int FramesPerCommand = 5;

    /// <summary>
    /// Counts the PhotonServer.Sent entries that "peer sent" has already printed, so each "peer
    /// sent" prints only newer ones; Setup sets it back to 0.
    /// </summary>
    static int sentShown;

    /// <summary>
    /// A fresh engine with the scenes and prefabs registered; the main menu is loaded and started.
    /// </summary>
    public static void Setup(string dataFolder = null, int firstScene = 2)
    {
        EngineHost.Reset();
        if (dataFolder != null)
        {
            EngineHost.DataFolder = dataFolder;
        }
        // The title data path is always beside the program's base directory and does not follow
        // dataFolder.
        PlayFabServer.TitleDataPath = System.IO.Path.Combine(AppContext.BaseDirectory, "titledata.json");
        EngineHost.RegisterScene(0, "Start", MenuScene.Build);
        EngineHost.RegisterScene(1, "Loading", GameScene.BuildLoading);
        EngineHost.RegisterScene(2, "MainMenu", MenuScene.Build);
        EngineHost.RegisterScene(3, "Game", GameScene.Build);
        EngineHost.RegisterScene(4, "Prototype", GameScene.BuildPrototype);
        // Prefabs are registered before any scene loads because the scene builders fetch them with
        // EngineHost.GetPrefab.
        Prefabs.RegisterAll();
        sentShown = 0;
        // firstScene must be one of the indices 0 to 4 registered above; the default 2 builds the
        // main menu, and 3 or 4 start straight in a game scene.
        SceneManager.LoadScene(firstScene);
        EngineHost.Step(2);
    }

    /// <summary>
    /// Runs one command line and returns what it printed (the engine's log lines included).
    /// </summary>
    public static string Run(string commandLine)
    {
        StringBuilder output = new StringBuilder();
        Action<string> log = EngineHost.Log;
        // While the command runs, engine log lines and Print both go into output, so the result
        // includes the engine's own lines.
        EngineHost.Log = line => output.AppendLine(line);
        try
        {
            string line = commandLine.Trim();
            // Blank lines and lines starting with "#" return an empty string and step no frames.
            if (line.Length > 0 && !line.StartsWith("#"))
            {
                bool stepped = false;
                try
                {
                    // stepped stays false if Execute throws, so a failed command still advances
                    // FramesPerCommand frames.
                    stepped = Execute(line);
                }
                catch (CommandException e)
                {
                    Print("error: " + e.Message);
                }
                catch (Exception e)
                {
                    // Call invokes through MethodInfo.Invoke, which wraps the method's own
                    // exception in a TargetInvocationException; unwrapping prints the game's
                    // exception, as in "error: NullReferenceException: ...".
                    Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                    Print("error: " + inner.GetType().Name + ": " + inner.Message);
                }
                if (!stepped)
                {
                    EngineHost.Step(FramesPerCommand);
                }
            }
        }
        finally
        {
            // Restored in finally, so an exception from stepping frames still puts the caller's
            // log sink back.
            EngineHost.Log = log;
        }
        return output.ToString();
    }

    // True when the command stepped the frames itself.
    static bool Execute(string line)
    {
        // There is always at least one word, since Run passes only trimmed non-empty lines and any
        // non-space character matches the word pattern.
        List<string> w = Words(line);
        switch (w[0])
        {
            case "call":
                Need(w, 3, "call <object> <method> [args]");
                Call(Find(w[1]), w[2], w.Skip(3).ToList());
                return false;
            case "type":
                Need(w, 2, "type <object> <text>");
                // Takes the raw rest of the line, not w[2], so "type RoomName my room" sets "my
                // room" without quotes, and "type RoomName" alone sets an empty text.
                Get<InputField>(w[1]).text = Rest(line, 2);
                return false;
            case "set":
                Need(w, 3, "set <object> <value>");
                Set(Find(w[1]), w[2]);
                return false;
            case "press":
                Need(w, 2, "press <button>");
                CF2Input.Press(w[1]);
                return false;
            case "axis":
                Need(w, 3, "axis <name> <value>");
                CF2Input.SetAxis(w[1], (float)Convert(w[2], typeof(float)));
                return false;
            case "wait":
                Need(w, 2, "wait <seconds>");
                // Returns true because EngineHost.Run has advanced time itself, so Run adds no
                // frames.
                EngineHost.Run((float)Convert(w[1], typeof(float)));
                return true;
            case "show":
                Show();
                return false;
            case "peer":
                Need(w, 2, "peer room|join|leave|props|rpc|spawn|sent ...");
                Peer(w.Skip(1).ToList());
                return false;
            default:
                throw new CommandException("unknown command '" + w[0] + "' (call, type, set, press, axis, wait, show, peer)");
        }
    }

    #region Objects

    /// <summary>
    /// The one scene object with that name, or whose path ends with "Parent/Child".
    /// </summary>
    public static GameObject Find(string nameOrPath)
    {
        string[] parts = nameOrPath.Split('/');
        // Every scene object is tested, so "Selection/RedCount" matches
        // GameMenu/TeamSelectionPage/Selection/RedCount; a name without "/" matches that name at
        // any depth.
        List<GameObject> found = EngineHost.SceneObjects().Where(go => EndsWith(go.transform, parts)).ToList();
        if (found.Count == 0)
        {
            throw new CommandException("no object '" + nameOrPath + "'");
        }
        // An ambiguous name is an error, not a pick; the message lists each full path so a longer
        // suffix can be given.
        if (found.Count > 1)
        {
            throw new CommandException("'" + nameOrPath + "' names " + found.Count + " objects: " + string.Join(", ", found.Select(Path)));
        }
        return found[0];
    }

    public static T Get<T>(string nameOrPath) where T : Component
    {
        GameObject go = Find(nameOrPath);
        T component = go.GetComponent<T>();
        if (component == null)
        {
            throw new CommandException(Path(go) + " has no " + typeof(T).Name);
        }
        return component;
    }

    public static string Path(GameObject go)
    {
        string path = go.name;
        for (Transform t = go.transform.parent; t != null; t = t.parent)
        {
            path = t.gameObject.name + "/" + path;
        }
        return path;
    }

    static bool EndsWith(Transform t, string[] parts)
    {
        // Walks parts from last to first while t climbs one parent per step; running out of
        // parents fails, but ancestors above the first part are allowed.
        for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
        {
            if (t == null || t.gameObject.name != parts[i])
            {
                return false;
            }
        }
        return true;
    }

    #endregion

    #region Commands

    // A public method of a MonoBehaviour on the object, as a button's On Click calls it.
    static void Call(GameObject go, string method, List<string> args)
    {
        // Searches every MonoBehaviour on the object, inherited public methods included, pairing
        // each method with the component to invoke it on.
        List<KeyValuePair<MonoBehaviour, MethodInfo>> candidates = new List<KeyValuePair<MonoBehaviour, MethodInfo>>();
        foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
        {
            foreach (MethodInfo m in b.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                ParameterInfo[] ps = m.GetParameters();
                // A method fits when every parameter past the given words is optional; Join(string
                // name, int team = 0) would fit one or two words but not three.
                if (m.Name == method && args.Count <= ps.Length && ps.Skip(args.Count).All(p => p.IsOptional))
                {
                    candidates.Add(new KeyValuePair<MonoBehaviour, MethodInfo>(b, m));
                }
            }
        }
        if (candidates.Count == 0)
        {
            throw new CommandException(Path(go) + " has no public method " + method + " taking " + args.Count + " argument(s)");
        }
        // The overload with exactly as many parameters as arguments first.
        candidates = candidates.OrderBy(c => c.Value.GetParameters().Length).ToList();
        Exception lastError = null;
        // OrderBy is stable, so equal parameter counts keep component order. A candidate whose
        // words fail to convert is skipped; the first that converts is invoked and no other is
        // tried, even if it throws.
        foreach (KeyValuePair<MonoBehaviour, MethodInfo> c in candidates)
        {
            object[] values;
            try
            {
                values = Arguments(c.Value.GetParameters(), args);
            }
            catch (CommandException e)
            {
                lastError = e;
                continue;
            }
            object result = c.Value.Invoke(c.Key, values);
            if (c.Value.ReturnType != typeof(void))
            {
                Print("= " + Format(result));
            }
            return;
        }
        // Reached only when every candidate failed to convert, so lastError holds the last
        // conversion error and is not null.
        throw lastError;
    }

    static void Set(GameObject go, string value)
    {
        // Dropdown wins when an object has both; "set MatchMode 0" gives an option index, "set
        // Sensitivity 0.75" a slider value.
        Dropdown dropdown = go.GetComponent<Dropdown>();
        Slider slider = go.GetComponent<Slider>();
        if (dropdown != null)
        {
            dropdown.value = (int)Convert(value, typeof(int));
        }
        else if (slider != null)
        {
            slider.value = (float)Convert(value, typeof(float));
        }
        else
        {
            throw new CommandException(Path(go) + " has no Dropdown or Slider");
        }
    }

    // What a player would read: each active Text, and the values of the input fields and sliders.
    static void Show()
    {
        // Starts only from root objects and recurses in sibling order; ToList snapshots the roots
        // first.
        foreach (GameObject go in EngineHost.SceneObjects().Where(o => o.transform.parent == null).ToList())
        {
            Show(go);
        }
    }

    static void Show(GameObject go)
    {
        // Inactive in the hierarchy ends the recursion, so nothing beneath is printed.
        if (!go.activeInHierarchy)
        {
            return;
        }
        Text text = go.GetComponent<Text>();
        // Texts print only when non-empty, while input fields print even when empty, as "Path =
        // []".
        if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
        {
            Print(Path(go) + ": " + text.text);
        }
        InputField input = go.GetComponent<InputField>();
        if (input != null && input.enabled)
        {
            Print(Path(go) + " = [" + input.text + "]");
        }
        Slider slider = go.GetComponent<Slider>();
        if (slider != null && slider.enabled)
        {
            Print(Path(go) + " = " + Format(slider.value));
        }
        Dropdown dropdown = go.GetComponent<Dropdown>();
        if (dropdown != null && dropdown.enabled)
        {
            Print(Path(go) + " = option " + dropdown.value);
        }
        for (int i = 0; i < go.transform.childCount; i++)
        {
            Show(go.transform.GetChild(i).gameObject);
        }
    }

    // The Photon stand-in's other clients.
    static void Peer(List<string> w)
    {
        switch (w[0])
        {
            case "room":
                {
                    Need(w, 3, "peer room <name> <maxPlayers> [closed] [full]");
                    // GameStartTime below is PhotonNetwork.time when the command runs and
                    // NextMatchTime 500 later.
                    int max = (int)Convert(w[2], typeof(int));
                    // As CreateMatchSubPage makes it, and the match its master has set up since.
                    Hashtable props = new Hashtable
                    {
                        { PropertiesKeys.GameMode, (byte)1 },
                        { PropertiesKeys.SceneName, "m" },
                        { PropertiesKeys.RedScore, (byte)0 },
                        { PropertiesKeys.BlueScore, (byte)0 },
                        { PropertiesKeys.GameSetup, true },
                        { PropertiesKeys.GameStartTime, PhotonNetwork.time },
                        { PropertiesKeys.NextMatchTime, PhotonNetwork.time + 500 }
                    };
                    // "closed" and "full" may follow in any order; "peer room Arena 8 full" passes
                    // Arena, ArenaHost, 8, open, and 8 as the last argument.
                    Print("added " + PhotonServer.AddRoom(w[1], w[1] + "Host", max, props, !w.Contains("closed"), w.Contains("full") ? max : 1));
                    break;
                }
            case "join":
                {
                    Need(w, 2, "peer join <nick> [team]");
                    // Counters start at 0 and health at 100; the optional third word is the team
                    // byte, default 0.
                    Hashtable props = new Hashtable
                    {
                        { PropertiesKeys.pKills, (byte)0 },
                        { PropertiesKeys.pDeaths, (byte)0 },
                        { PropertiesKeys.pScore, (byte)0 },
                        { PropertiesKeys.pHealth, (byte)100 },
                        { PropertiesKeys.TeamKey, w.Count > 2 ? (byte)Convert(w[2], typeof(byte)) : (byte)0 }
                    };
                    Print("joined " + PhotonServer.AddPlayer(w[1], props));
                    break;
                }
            case "leave":
                Need(w, 2, "peer leave <nick>");
                PhotonServer.RemovePlayer(PeerPlayer(w[1]));
                break;
            case "props":
                Need(w, 4, "peer props <nick|#id> <key> <byteValue>");
                // The key word is used as the property key exactly as typed; the value must fit a
                // byte, so "300" fails as "not a Byte".
                PhotonServer.SetPlayerProperties(PeerPlayer(w[1]), new Hashtable { { w[2], (byte)Convert(w[3], typeof(byte)) } });
                break;
            case "rpc":
                {
                    Need(w, 4, "peer rpc <nick> <viewID> <method> [args]");
                    PhotonPlayer from = PeerPlayer(w[1]);
                    int viewID = (int)Convert(w[2], typeof(int));
                    List<string> args = w.Skip(4).ToList();
                    // The [PunRPC] method is looked up only to learn its parameter types for
                    // converting the words.
                    MethodInfo m = RpcMethod(viewID, w[3], args.Count);
                    // Take drops the defaults Arguments filled in, so exactly args.Count values
                    // are sent.
                    PhotonServer.Rpc(from, viewID, w[3], Arguments(m.GetParameters(), args).Take(args.Count).ToArray());
                    break;
                }
            case "spawn":
                {
                    Need(w, 2, "peer spawn <nick> [x y z]");
                    PhotonPlayer owner = PeerPlayer(w[1]);
                    Vector3 position = Vector3.zero;
                    Quaternion rotation = Quaternion.identity;
                    // All three coordinates are needed; with fewer, they are ignored. Without a
                    // SpawnManager the player appears at the origin, unrotated.
                    if (w.Count >= 5)
                    {
                        position = new Vector3((float)Convert(w[2], typeof(float)), (float)Convert(w[3], typeof(float)), (float)Convert(w[4], typeof(float)));
                    }
                    else if (SpawnManager.GetInstance() != null)
                    {
                        // A team that is missing or not stored as a byte maps to Team.None.
                        object team = owner.CustomProperties[PropertiesKeys.TeamKey];
                        Transform point = SpawnManager.GetInstance().GetRandomSpawnPoint_TDM(team is byte b ? (OneShotMP.Team)b : OneShotMP.Team.None);
                        position = point.position;
                        rotation = point.rotation;
                    }
                    GameObject player = PhotonServer.Instantiate(owner, "Player", position, rotation);
                    if (player != null)
                    {
                        Print("spawned " + player.name + " of " + owner + ", view " + player.GetComponent<PhotonView>().viewID);
                    }
                    break;
                }
            case "sent":
                for (; sentShown < PhotonServer.Sent.Count; sentShown++)
                {
                    Print(PhotonServer.Sent[sentShown].ToString());
                }
                break;
            default:
                throw new CommandException("unknown peer command '" + w[0] + "' (room, join, leave, props, rpc, spawn, sent)");
        }
    }

    // By nick name, or "#id".
    static PhotonPlayer PeerPlayer(string nick)
    {
        // "#3" looks up player id 3; any other word is a nick, so a nick beginning with "#" cannot
        // be named.
        PhotonPlayer player = nick.StartsWith("#") ? PhotonServer.FindPlayer((int)Convert(nick.Substring(1), typeof(int))) : PhotonServer.FindPlayer(nick);
        if (player == null)
        {
            throw new CommandException("no player '" + nick + "' in the room");
        }
        return player;
    }

    static MethodInfo RpcMethod(int viewID, string method, int argCount)
    {
        PhotonView view = PhotonServer.FindView(viewID);
        if (view == null)
        {
            throw new CommandException("no PhotonView " + viewID);
        }
        // The first component, in GetComponents order, whose type has a match wins.
        foreach (MonoBehaviour b in view.GetComponents<MonoBehaviour>())
        {
            MethodInfo m = EngineHost.FindMethod(b.GetType(), method, argCount, typeof(PunRPC));
            if (m != null)
            {
                return m;
            }
        }
        throw new CommandException("view " + viewID + " has no [PunRPC] " + method + " taking " + argCount + " argument(s)");
    }

    #endregion

    #region Words and values

    static void Print(string line)
    {
        EngineHost.Log(line);
    }

    static void Need(List<string> words, int count, string usage)
    {
        // The count includes the command word, so "call Obj" has two words and fails Need(w, 3,
        // ...).
        if (words.Count < count)
        {
            throw new CommandException("usage: " + usage);
        }
    }

    // Words split at spaces; "a quoted text" is one word.
    static List<string> Words(string line)
    {
        // `call Feed Say "hi there" 2` gives call, Feed, Say, hi there, 2; a quoted `""` gives an
        // empty word.
        return Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
    }

    // The line after its first n words, unquoted.
    static string Rest(string line, int n)
    {
        // Skips n-1 words with their spaces, then the nth word and at most one space, so "type
        // Chat  hi" keeps " hi".
        Match m = Regex.Match(line, "^\\s*(?:\\S+\\s+){" + (n - 1) + "}\\S+\\s?(.*)$");
        string rest = m.Success ? m.Groups[1].Value : string.Empty;
        // Only a rest that both starts and ends with a quote is unquoted; a lone `"` stays.
        return rest.Length > 1 && rest.StartsWith("\"") && rest.EndsWith("\"") ? rest.Substring(1, rest.Length - 2) : rest;
    }

    // Missing optional parameters take their defaults.
    static object[] Arguments(ParameterInfo[] ps, List<string> args)
    {
        object[] values = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
        {
            values[i] = i < args.Count ? Convert(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
        }
        return values;
    }

    /// <summary>
    /// A word as a value of the type: numbers, bool, enums by name or number, Vector3 "x,y,z", byte[]
    /// "[1,2]"; for an object parameter null, bool, byte[], Vector3, int or else the text.
    /// </summary>
    static object Convert(string s, Type type)
    {
        CultureInfo inv = CultureInfo.InvariantCulture;
        try
        {
            // Checks run in this order, so a string parameter takes any word unchanged, even
            // "null".
            if (type == typeof(string))
            {
                return s;
            }
            if (type.IsEnum)
            {
                // A name in any case, or a number.
                return Enum.Parse(type, s, true);
            }
            if (type == typeof(bool))
            {
                // "1" is true; otherwise bool.Parse takes true or false in any case, and "0"
                // fails.
                return s == "1" || bool.Parse(s);
            }
            if (type == typeof(Vector3))
            {
                // "(1,2,3)" and "1,2,3" both work; fewer than three numbers raise
                // IndexOutOfRangeException, reported as "not a Vector3", and extra numbers are
                // ignored.
                float[] f = s.Trim('(', ')').Split(',').Select(x => float.Parse(x, inv)).ToArray();
                return new Vector3(f[0], f[1], f[2]);
            }
            if (type == typeof(byte[]))
            {
                // Commas and spaces both separate, so "[1,2]" and "[1 2]" match, and "[]" is an
                // empty array.
                return s.Trim('[', ']').Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(x => byte.Parse(x, inv)).ToArray();
            }
            if (type == typeof(object))
            {
                int i;
                if (s == "null" || s == "true" || s == "false")
                {
                    return s == "null" ? null : (object)(s == "true");
                }
                // "[...]" becomes byte[] and exactly two commas a Vector3; "1,2" falls through as
                // text.
                if (s.StartsWith("[") || s.Count(c => c == ',') == 2)
                {
                    return Convert(s, s.StartsWith("[") ? typeof(byte[]) : typeof(Vector3));
                }
                // "7" becomes int 7; "1.5" stays a string.
                return int.TryParse(s, NumberStyles.Integer, inv, out i) ? (object)i : s;
            }
            if (type == typeof(float) || type == typeof(double))
            {
                // Parsed as double first, so "2" and "2.5" both work for a float.
                return System.Convert.ChangeType(double.Parse(s, inv), type, inv);
            }
            if (type.IsPrimitive)
            {
                // Integral types parse as long and then narrow: "300" for a byte overflows, and
                // "2.5" for an int fails the long parse.
                return System.Convert.ChangeType(long.Parse(s, inv), type, inv);
            }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException || e is IndexOutOfRangeException)
        {
            // Only these exception types become command errors; others reach Run.
            throw new CommandException("'" + s + "' is not a " + type.Name);
        }
        // Types without a branch above end here, such as decimal or any class besides string,
        // object and byte[].
        throw new CommandException("cannot give a " + type.Name + " from the command line");
    }

    static string Format(object value)
    {
        // Floats use the invariant culture, so the decimal point is always ".".
        if (value is float f)
        {
            return f.ToString(CultureInfo.InvariantCulture);
        }
        return value == null ? "null" : value.ToString();
    }

    #endregion
}
