using Il2CppScheduleOne.Money;
using UnityEngine;
using UnityEngine.UI;
using WagesManager;
using Xunit;
using Object = UnityEngine.Object;

// The mod, the loader and the game keep static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a new run of the example host in a folder of its own, where the settings file goes,
/// and plays the player through the host's commands.
/// </summary>
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Seed 7; the Barn pays Jane $200 and John $300, the Motel pays Mia $150; $1000 cash; the app built and
    /// its first auto-pay run.
    /// </summary>
    protected static readonly string[] Farm =
    {
        "scene Main 7", "cash 1000", "property Barn", "property MotelRoom", "hire Barn Botanist Jane Doe 200",
        "hire Barn Chemist John Smith 300", "hire MotelRoom Packager Mia Lee 150", "wait 9",
    };

    /// <summary>The app's home page.</summary>
    protected const string Home = "WagesManagerApp/homepage";

    readonly StringWriter output = new();
    readonly TextWriter console = Console.Out;
    readonly string previousFolder = Directory.GetCurrentDirectory();
    protected readonly string folder = Directory.CreateTempSubdirectory("wages").FullName;

    protected GameTest()
    {
        Directory.SetCurrentDirectory(folder);
        Console.SetOut(output);
        Host.Start();
    }

    /// <summary>Runs the host's commands and returns what was printed since the last call.</summary>
    protected string Run(params string[] lines)
    {
        foreach (var line in lines) Host.Run(line);
        var printed = output.ToString();
        output.GetStringBuilder().Clear();
        return printed;
    }

    protected static float Cash => Object.FindObjectOfType<MoneyManager>().cashBalance;

    protected string Settings => File.ReadAllText(Path.Combine(folder, "UserData", "WagesManagerConfig.cfg"));

    /// <summary>The app's object at the path.</summary>
    protected static Transform At(string path) =>
        path.Split('/').Aggregate(Config.current_app.transform, (t, name) => t.FindChild(name));

    /// <summary>The texts under the app's object at the path, in order.</summary>
    protected static List<string> Texts(string path)
    {
        var texts = new List<string>();
        void Collect(Transform t)
        {
            if (t.GetComponent<Text>() is Text text) texts.Add(text.text);
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i));
        }
        Collect(At(path));
        return texts;
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Directory.SetCurrentDirectory(previousFolder);
        Directory.Delete(folder, true);
    }
}
