using System;
using System.IO;
using System.Linq;
using Sfs2X;
using TMPro;
using UnityEngine.UI;
using static SceneBuilder;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A new start of the program for each test: a clean engine, its own PlayerPrefs folder, the player's scene set-ups.</summary>
public abstract class StartTest : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "drone-tests", Guid.NewGuid().ToString("N"));

    protected StartTest()
    {
        Engine.Reset();
        ResetProgramStatics();
        Application.persistentDataPath = dataPath;
        Debug.Lines.Clear();
        Scenes.Register();
    }

    /// <summary>The program's own static fields.</summary>
    static readonly System.Reflection.FieldInfo[] programStatics = typeof(GameManager).Assembly.GetTypes()
        .Where(t => !t.IsGenericTypeDefinition && !t.Name.Contains('<'))
        .SelectMany(t => t.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
        .ToArray();

    /// <summary>The program's static fields as the process started with them, taken before the first test runs.</summary>
    static readonly (System.Reflection.FieldInfo field, object value)[] freshStatics = programStatics
        .Where(f => !f.IsLiteral && !f.IsInitOnly)
        .Select(f => (f, f.GetValue(null))).ToArray();

    /// <summary>The fields of the program's plain singletons (held in static readonly fields), as the process started with them.</summary>
    static readonly (object owner, System.Reflection.FieldInfo field, object value)[] freshSingletons = programStatics
        .Where(f => f.IsInitOnly && f.FieldType == f.DeclaringType && f.FieldType.IsClass && !typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType))
        .Select(f => f.GetValue(null)).Where(o => o != null)
        .SelectMany(o => o.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
            .Where(f => !f.IsInitOnly).Select(f => (o, f, f.GetValue(o)))).ToArray();

    /// <summary>The program's static state as a new process has it.</summary>
    static void ResetProgramStatics()
    {
        foreach (var (field, value) in freshStatics) field.SetValue(null, value);
        foreach (var (owner, field, value) in freshSingletons) field.SetValue(owner, value);
        // The room-variable handlers hold the last room state they saw; a new process builds them anew.
        typeof(Network.RoomVariableRouter).GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, Type.EmptyTypes).Invoke(Network.RoomVariableRouter.Instance, null);
    }

    /// <summary>An SFSObject of the given keys and values, each put with the type it has.</summary>
    protected static Sfs2X.Entities.Data.SFSObject Obj(params (string key, object value)[] items)
    {
        var o = new Sfs2X.Entities.Data.SFSObject();
        foreach (var (key, value) in items)
            switch (value)
            {
                case int i: o.PutInt(key, i); break;
                case float f: o.PutFloat(key, f); break;
                case double d: o.PutDouble(key, d); break;
                case bool b: o.PutBool(key, b); break;
                case string s: o.PutUtfString(key, s); break;
                case int[] a: o.PutIntArray(key, a); break;
                case Sfs2X.Entities.Data.ISFSObject so: o.PutSFSObject(key, so); break;
                case Sfs2X.Entities.Data.ISFSArray sa: o.PutSFSArray(key, sa); break;
                case Sfs2X.Util.ByteArray ba: o.PutByteArray(key, ba); break;
                default: throw new ArgumentException(key);
            }
        return o;
    }

    /// <summary>Starts the program as the player does: the first scene, then frames. VideoQuality reads the saved choice anew, as a
    /// new process does on its first use.</summary>
    protected static void Launch()
    {
        typeof(VideoQuality).GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, Type.EmptyTypes).Invoke(VideoQuality.instance, null);
        SceneManager.LoadNow(Scenes.First);
    }

    /// <summary>Ends this run and starts the program again on the same PlayerPrefs file.</summary>
    protected void Restart()
    {
        Engine.Reset();
        ResetProgramStatics();
        PlayerPrefs.Reload();
        Launch();
    }

    protected static string Scene => SceneManager.GetActiveScene().name;

    protected static void RunUntilScene(string name, int maxFrames = 2000) =>
        Assert.True(Engine.RunUntil(() => Scene == name, maxFrames), "scene " + name + " not reached; now " + Scene);

    public virtual void Dispose()
    {
        Engine.Reset();
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
    }
}

/// <summary>A start with the REST backend stand-in as the private server, the terms accepted and the game server stand-in reset.</summary>
public abstract class SignedInTest : StartTest
{
    protected readonly string data;
    protected readonly BackendServer backend;

    protected SignedInTest()
    {
        data = Path.Combine(dataPath, "backend");
        Directory.CreateDirectory(data);
        string from = BackendServer.DefaultDataFolder();
        foreach (var d in Directory.GetDirectories(from, "*", SearchOption.AllDirectories)) Directory.CreateDirectory(d.Replace(from, data));
        foreach (var f in Directory.GetFiles(from, "*", SearchOption.AllDirectories)) File.Copy(f, f.Replace(from, data));
        backend = BackendServer.Start(0, data);
        GameServer.Reset();
        // The private-server choice, as the settings popup saves it, and the terms already accepted.
        PlayerPrefs.SetInt("prs_selected", 1);
        PlayerPrefs.SetString("serverip", "127.0.0.1:" + backend.Port);
        PlayerPrefs.SetInt("pv", 1);
        PlayerPrefs.Save();
    }

    public override void Dispose() { backend.Dispose(); base.Dispose(); }

    /// <summary>Changes the passcode reply the backend gives, e.g. "\"result\": 1" to "\"result\": 0".</summary>
    protected void Reply(string from, string to)
    {
        var file = Path.Combine(data, "checkpasscodewithpassword.json");
        File.WriteAllText(file, File.ReadAllText(file).Replace(from, to));
    }

    /// <summary>From the start: the server popup closed, on to the given menu, its resource check closed with Done once it has run.</summary>
    protected static void ToMenu(string menu = "MenuPC")
    {
        RunUntilScene("Loading2d");
        Engine.Frames(2);
        Find<Button>("Close").Click();
        RunUntilScene(menu);
        Assert.True(Engine.RunUntil(() => Find<GameObject>("Done")?.activeInHierarchy == true), string.Join("\n", Debug.Lines.TakeLast(15)));
        Find<Button>("Done").Click();
    }

    protected void ReachCodeEntry()
    {
        Launch();
        ToMenu();
        Find<Button>("EnterCodeButton").Click();
        Assert.False(Find<GameObject>("Keypad").activeSelf);
    }

    /// <summary>Signs in with a configuration that starts in the cockpit, and runs on into the cockpit.</summary>
    protected void SignInToCockpit()
    {
        var config = Path.Combine(data, "uiconf.json");
        File.WriteAllText(config, File.ReadAllText(config).Replace("\"startmode\": \"briefing\"", "\"startmode\": \"cockpit\""));
        ReachCodeEntry();
        Submit("123456", "pw");
        RunUntilScene("cockpit");
    }

    /// <summary>Types the code on the on-screen keys and the password in its field, then presses next.</summary>
    protected static void Submit(string code, string password)
    {
        Find<GameObject>("Keypad").SetActive(true);
        Engine.Frame();
        foreach (var key in code) Find<Button>(key.ToString()).Click();
        Find<Button>("PasswordField").Click();
        foreach (var key in password) Find<Button>(key.ToString()).Click();
        Engine.Frame();
        Assert.Equal(code, Find<TMP_InputField>("Passcode").text);
        Assert.True(Find<GameObject>("Next").activeSelf);
        Find<Button>("Next").Click();
    }

    /// <summary>Signs in with the stand-ins' good session code and runs on to the mission room.</summary>
    protected void SignIn()
    {
        ReachCodeEntry();
        Submit("123456", "pw");
        RunUntilScene("mission2d");
    }
}
