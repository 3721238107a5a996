// The example host: plays MelonLoader's part, loading WagesManager.dll through the loader stand-in in
// stubs/, and the player's, reading commands from standard input, one a line, with a frame after each.
using System.Reflection;
using Il2CppScheduleOne;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.Employees;
using Il2CppScheduleOne.GameTime;
using Il2CppScheduleOne.Money;
using Il2CppScheduleOne.UI.Phone;
using MelonLoader;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Property = Il2CppScheduleOne.Property.Property;

/// <summary>
/// Start, Run and Employee are public so other code can drive the host without standard input;
/// JobTests calls Start and Employee directly.
/// </summary>
public static class Host
{
    public static void Main()
    {
        Start();
        for (string line; (line = Console.ReadLine()) != null;) Run(line);
    }

    /// <summary>
    /// Loads the mod from the build folder. JobTests calls this a second time so the mod reads its
    /// saved settings back.
    /// </summary>
    public static void Start() =>
        MelonHost.LoadMod(Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "WagesManager.dll")));

    public static void Run(string line)
    {
        // Runs of spaces count as one separator, so "cash   50" still gives two words.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A blank line is ignored outright: it prints nothing and, unlike every other line, runs
        // no frame.
        if (words.Length == 0) return;
        bool done;
        // For a bare command, words[1..] is empty. A bad number, an unknown enum name or a lookup
        // that comes back null raises one of these three exception types, and the line is then
        // reported like an unknown command; any other exception still escapes.
        try { done = Execute(words[0], words[1..]); }
        catch (Exception e) when (e is FormatException or ArgumentException or NullReferenceException) { done = false; }
        if (!done) Console.WriteLine("can't read: " + line);
        // The frame runs whether or not the command was understood, so a failed line still costs
        // one frame.
        MelonHost.Frame();
    }

    static bool Execute(string command, string[] args)
    {
        // The name and the argument count are matched together, so a known command with the wrong
        // number of words falls through to false and is reported as unreadable.
        switch (command, args.Length)
        {
            case ("scene", 1 or 2):
                // Without a second word the scene gets seed 0; "scene Main 7" loads Main with seed
                // 7.
                MelonHost.LoadScene(args[0], args.Length == 2 ? int.Parse(args[1]) : 0);
                return true;
            case ("cash", 1):
                Object.FindObjectOfType<MoneyManager>().cashBalance = float.Parse(args[0]);
                return true;
            case ("property", 1):
                Property.OwnedProperties.Add(new GameObject(args[0]).AddComponent<Property>());
                return true;
            case ("hire", 5):
                // The arguments are property name, type, first name, last name and daily wage. For
                // example, "hire Barn Cleaner Ann Bell 100" hires Cleaner Ann Bell at the property
                // whose GameObject is named Barn, for 100 a day.
                Object.FindObjectOfType<EmployeeManager>().CreateEmployee(Property.OwnedProperties.Find(p => p.name == args[0]),
                    Enum.Parse<EEmployeeType>(args[1]), args[2], args[3], float.Parse(args[4]));
                return true;
            case ("issue", >= 2):
                // Everything after the employee name is rejoined and split at '|'. "issue Jane No
                // tools | Buy tools" gives Reason "No tools" and Fix "Buy tools". With no '|' the
                // Fix is empty, and text after a second '|' is dropped.
                var issue = string.Join(' ', args[1..]).Split('|');
                var employee = Employee(args[0]);
                employee.WorkIssues.Add(new NoWorkReason { Reason = issue[0].Trim(), Fix = issue.Length > 1 ? issue[1].Trim() : "" });
                employee.TimeSinceLastWorked = 60;
                return true;
            case ("wait", 1):
                MelonHost.Wait(float.Parse(args[0]));
                return true;
            case ("tap", >= 1):
                // The words are rejoined so that labels with spaces, such as "Pay all wages", can
                // be tapped.
                return Tap(string.Join(' ', args));
            case ("show", 0):
                Show();
                return true;
            case ("close", 0):
                Object.FindObjectOfType<Phone>().Close();
                return true;
            case ("exit", 0):
                Object.FindObjectOfType<GameInput>().Exit(ExitType.Escape);
                return true;
            case ("sleep", 1):
                NetworkSingleton<TimeManager>.Instance.Sleep(int.Parse(args[0]));
                return true;
            // The guard admits only on or off; any other word skips this case, and the line is
            // reported as unreadable.
            case ("endofday", 1) when args[0] is "on" or "off":
                NetworkSingleton<TimeManager>.Instance.IsEndOfDay = args[0] == "on";
                return true;
            case ("check", 1):
                Check(Employee(args[0]));
                return true;
        }
        return false;
    }

    /// <summary>
    /// Matches the GameObject name, which CreateEmployee sets to the first name, not the full name.
    /// </summary>
    public static Employee Employee(string firstName) => Object.FindObjectOfType<EmployeeManager>().AllEmployees.Find(e => e.name == firstName);

    /// <summary>
    /// Joins names from the root down with '/'. For example, a button PayButton_0 under Payment_0
    /// under Row_0 gives a path ending "Row_0/Payment_0/PayButton_0".
    /// </summary>
    static string PathOf(Transform t) => t.parent is null ? t.name : PathOf(t.parent) + "/" + t.name;

    /// <summary>Taps the active button whose path ends with the target, or whose label reads it.</summary>
    static bool Tap(string target)
    {
        // Only buttons on active objects are found. The leading '/' makes the target match whole
        // trailing names, so "Barn/PayWagesButton" would not match a button under RowBarn. A label
        // match compares the first Text below the button exactly. The first match in search order
        // wins.
        var button = Object.FindObjectsOfType<Button>().FirstOrDefault(b =>
            PathOf(b.transform).EndsWith("/" + target) || b.GetComponentInChildren<Text>()?.text == target);
        // When nothing matches, no click happens and false is returned, which Run reports as
        // unreadable.
        button?.onClick.Invoke();
        return button is not null;
    }

    /// <summary>Prints the cash, then the shown app's active objects, or the home screen's icons.</summary>
    static void Show()
    {
        Console.WriteLine($"cash: ${Object.FindObjectOfType<MoneyManager>().cashBalance}");
        var apps = GameObject.Find("AppsCanvas").transform;
        // A disabled apps canvas means the home screen is showing, so only the icon labels are
        // listed.
        if (!apps.GetComponent<Canvas>().enabled)
        {
            var icons = GameObject.Find("AppIcons").transform;
            for (int i = 0; i < icons.childCount; i++) Console.WriteLine("icon: " + icons.GetChild(i).GetComponentInChildren<Text>().text);
            return;
        }
        // Children carrying an App component are skipped, so the game's own apps are never
        // printed.
        for (int i = 0; i < apps.childCount; i++)
            if (apps.GetChild(i).GetComponent<App>() is null) Print(apps.GetChild(i), 0);
    }

    static void Print(Transform t, int depth)
    {
        // An inactive object hides its whole subtree.
        if (!t.gameObject.activeInHierarchy) return;
        var button = t.GetComponent<Button>();
        var text = t.GetComponentInChildren<Text>();
        // A button prints the first label found below it in brackets, a Text object prints its
        // text in quotes, and anything else prints only its name.
        var shown = button is not null ? $" [{text?.text}]" : t.GetComponent<Text>() is not null ? $" \"{text.text}\"" : "";
        Console.WriteLine(new string(' ', depth * 2) + t.name + shown);
        // Children of a button are not walked, because its label is already on the button's own
        // line.
        if (button is null)
            for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), depth + 1);
    }

    /// <summary>Prints what the game asks of the employee.</summary>
    static void Check(Employee employee)
    {
        Console.WriteLine($"CanWork: {employee.CanWork()}");
        Console.WriteLine($"GetWorkIssue: {employee.GetWorkIssue(out var reason)}");
        // A null reason gives an empty list, so nothing is printed under GetWorkIssue when there
        // is no issue.
        foreach (var node in reason?.DialogueNodeData ?? new())
            Console.WriteLine($"  {node.DialogueNodeLabel}: \"{node.DialogueText}\" ({node.choices.Length} choices)");
        // These lines print the answers the mod patches: a Botanist's access to its property, and
        // the Chemist and Packager configuration save checks.
        if (employee is Botanist botanist) Console.WriteLine($"IsEntityAccessible: {botanist.IsEntityAccessible(botanist.AssignedProperty)}");
        if (employee is Chemist chemist) Console.WriteLine($"ShouldSave: {chemist.configuration.ShouldSave()}");
        if (employee is Packager packager) Console.WriteLine($"ShouldSave: {packager.configuration.ShouldSave()}");
    }
}
