// Stand-in for the game (Il2CppScheduleOne), which can't be had here: the scenes with the phone, the staff
// and properties, money, notifications, time, input and dialogues, with the game's own answers that the
// mod's patches change. Patched methods are kept from being inlined; their parameters are named as the
// patches name them.
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Il2CppInterop.Runtime.InteropTypes.Arrays;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.Dialogue;
using Il2CppScheduleOne.Employees;
using Il2CppScheduleOne.GameTime;
using Il2CppScheduleOne.Management;
using Il2CppScheduleOne.Money;
using Il2CppScheduleOne.UI;
using Il2CppScheduleOne.UI.Phone;
using Il2CppScheduleOne.UI.Phone.Messages;
using Il2CppSystem.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Il2CppScheduleOne
{
    public enum ExitType { Escape, RightClick }

    public class GameInput : MonoBehaviour
    {
        /// <summary>Closes the open app, or else puts the phone away.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Exit(ExitType type) => FindObjectOfType<Phone>().Exit();
    }

    /// <summary>Builds a scene's objects. Main and Tutorial hold the phone and the managers; Menu holds none.</summary>
    internal static class GameScenes
    {
        internal static void Build(string scene, int seed)
        {
            Property.Property.OwnedProperties = new();
            TimeManager.onSleepEnd = null;
            if (scene != "Main" && scene != "Tutorial") return;

            var phone = Path(null, "Camera/OverlayCamera/GameplayMenu/Phone/phone");
            var home = Path(phone, "HomeScreen");
            Path(home, "AppIcons");
            var apps = Path(phone, "AppsCanvas");
            phone.AddComponent<Phone>().Init(home.AddComponent<Canvas>(), apps.AddComponent<Canvas>());

            var scroll = Path(apps, "Messages/Container/Home/Scroll View");
            var content = Path(scroll, "Viewport/Content");
            foreach (var contact in new[] { "Benji", "Uncle Nelson", "Jessi" })
                Path(content, contact).AddComponent<Text>().text = contact;
            scroll.AddComponent<ScrollRect>().content = (RectTransform)content.transform;
            apps.transform.FindChild("Messages").gameObject.AddComponent<MessagesApp>();
            var dealers = Path(apps, "DealerManagement");
            Path(dealers, "Container");
            dealers.AddComponent<DealerManagementApp>();

            new GameObject("EmployeeManager").AddComponent<EmployeeManager>();
            new GameObject("MoneyManager").AddComponent<MoneyManager>();
            new GameObject("NotificationsManager").AddComponent<NotificationsManager>();
            new GameObject("GameManager").AddComponent<GameManager>().seed = seed;
            new GameObject("TimeManager").AddComponent<TimeManager>();
            new GameObject("GameInput").AddComponent<GameInput>();
        }

        /// <summary>Makes the objects along the path under parent, and returns the last.</summary>
        internal static GameObject Path(GameObject parent, string path)
        {
            foreach (var name in path.Split('/'))
            {
                var go = new GameObject(name);
                go.transform.parent = parent?.transform;
                parent = go;
            }
            return parent;
        }
    }
}

namespace Il2CppScheduleOne.DevUtilities
{
    public class NetworkSingleton<T> : MonoBehaviour where T : NetworkSingleton<T>
    {
        public static T Instance { get; private set; }
        protected internal override void Awake() => Instance = (T)this;
    }

    public class GameManager : MonoBehaviour
    {
        public int seed;
    }
}

namespace Il2CppScheduleOne.GameTime
{
    public class TimeManager : NetworkSingleton<TimeManager>
    {
        public static Il2CppSystem.Action<int> onSleepEnd;
        public bool IsEndOfDay;

        /// <summary>Sets the game's own new-day handler: nobody is paid for the new day.</summary>
        protected internal override void Awake()
        {
            base.Awake();
            onSleepEnd = (System.Action<int>)(minsSlept =>
            {
                Console.WriteLine($"game: slept {minsSlept} minutes, a new day begins");
                foreach (var employee in FindObjectOfType<EmployeeManager>().AllEmployees) employee.PaidForToday = false;
            });
        }

        public void Sleep(int minutes)
        {
            IsEndOfDay = false;
            onSleepEnd?.Invoke(minutes);
        }
    }
}

namespace Il2CppScheduleOne.Money
{
    public class MoneyManager : MonoBehaviour
    {
        public float cashBalance;

        /// <summary>
        /// visualizeChange and playCashSound are ignored in this stub, which only adds change to
        /// cashBalance and logs it, unlike the game, which shows the change on screen and plays the
        /// cash sound when asked.
        /// </summary>
        public void ChangeCashBalance(float change, bool visualizeChange = true, bool playCashSound = false)
        {
            cashBalance += change;
            Console.WriteLine($"game: cash {change:+0.##;-0.##} = {cashBalance}");
        }
    }
}

namespace Il2CppScheduleOne.UI
{
    public class NotificationsManager : MonoBehaviour
    {
        /// <summary>
        /// duration and playSound are ignored in this stub, which only logs the title, subtitle and
        /// icon size, unlike the game, which shows the notification on screen for duration seconds
        /// and plays its sound when asked.
        /// </summary>
        public void SendNotification(string title, string subtitle, Sprite icon, float duration = 5f, bool playSound = true) =>
            Console.WriteLine($"game: notification \"{title}\" \"{subtitle}\" " + (icon is null ? "without icon" : $"with a {icon.texture.width}x{icon.texture.height} icon"));
    }
}

namespace Il2CppScheduleOne.UI.Phone
{
    public class Phone : MonoBehaviour
    {
        Canvas homeScreen, appsCanvas;

        internal void Init(Canvas homeScreen, Canvas appsCanvas)
        {
            this.homeScreen = homeScreen;
            this.appsCanvas = appsCanvas;
            appsCanvas.enabled = false;
        }

        public void Close()
        {
            homeScreen.enabled = appsCanvas.enabled = false;
            Console.WriteLine("game: phone put away");
        }

        internal void Exit()
        {
            if (!appsCanvas.enabled) { Close(); return; }
            appsCanvas.enabled = false;
            homeScreen.enabled = true;
            Console.WriteLine("game: app closed");
        }
    }

    /// <summary>A phone app adds its icon as the last child of AppIcons when it wakes, its copies too.</summary>
    public abstract class App : MonoBehaviour
    {
        protected abstract string AppName { get; }

        protected internal override void Awake()
        {
            var icon = GameScenes.Path(GameObject.Find("AppIcons"), AppName);
            icon.AddComponent<Button>();
            GameScenes.Path(icon, "Label").AddComponent<Text>().text = AppName;
            GameScenes.Path(icon, "Mask/Image").AddComponent<Image>();
        }
    }

    public class DealerManagementApp : App
    {
        protected override string AppName => "Dealers";
    }
}

namespace Il2CppScheduleOne.UI.Phone.Messages
{
    public class MessagesApp : App
    {
        protected override string AppName => "Messages";
    }
}

namespace Il2CppScheduleOne.Property
{
    public class Property : MonoBehaviour
    {
        public static List<Property> OwnedProperties = new();
        public List<Employee> Employees = new();
    }
}

namespace Il2CppScheduleOne.Dialogue
{
    public class DialogueChoiceData
    {
        public string ChoiceText;
    }

    public class DialogueNodeData
    {
        public string DialogueNodeLabel;
        public string DialogueText;
        public Il2CppReferenceArray<DialogueChoiceData> choices = new(0);
        internal DialogueNodeData Copy() => (DialogueNodeData)MemberwiseClone();
    }

    public class DialogueContainer : ScriptableObject
    {
        public List<DialogueNodeData> DialogueNodeData = new();

        public DialogueNodeData GetDialogueNodeByLabel(string label) => DialogueNodeData.Find(node => node.DialogueNodeLabel == label);

        /// <summary>A copy owns copies of the nodes.</summary>
        internal override UnityEngine.Object Clone(Transform parent)
        {
            var copy = (DialogueContainer)ShallowCopy();
            copy.DialogueNodeData = new();
            foreach (var node in DialogueNodeData) copy.DialogueNodeData.Add(node.Copy());
            return copy;
        }

        internal static DialogueContainer Of(params (string label, string text)[] nodes)
        {
            var container = new DialogueContainer();
            foreach (var (label, text) in nodes) container.DialogueNodeData.Add(new DialogueNodeData { DialogueNodeLabel = label, DialogueText = text });
            return container;
        }
    }
}

namespace Il2CppScheduleOne.Management
{
    public class ChemistConfiguration
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldSave() => false;
    }

    public class PackagerConfiguration
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldSave() => false;
    }
}

namespace Il2CppScheduleOne.Employees
{
    public enum EEmployeeType { Botanist, Chemist, Packager, Cleaner }

    public class NoWorkReason
    {
        public string Reason;
        public string Fix;
    }

    public class Employee : MonoBehaviour
    {
        public string fullName;
        public EEmployeeType EmployeeType;
        public float DailyWage;
        public bool PaidForToday;
        public Guid GUID;
        public Sprite MugshotSprite;
        public Property.Property AssignedProperty;
        public List<NoWorkReason> WorkIssues = new();
        public int TimeSinceLastWorked;
        public DialogueContainer NotPaidDialogue = DialogueContainer.Of(("ENTRY", "I haven't been paid today."));
        public DialogueContainer BedNotAssignedDialogue = DialogueContainer.Of(("ENTRY", "I need a bed before I can work."));
        public DialogueContainer WorkIssueDialogueTemplate = DialogueContainer.Of(("ENTRY", ""), ("FIX", ""));

        public Employee() => WorkIssueDialogueTemplate.GetDialogueNodeByLabel("ENTRY").choices = new(1) { [0] = new DialogueChoiceData { ChoiceText = "How can I help?" } };

        /// <summary>Work needs pay, a bed and not the end of the day. No employee here has a bed.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CanWork() => PaidForToday && HasBed() && !NetworkSingleton<TimeManager>.Instance.IsEndOfDay;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetWorkIssue(out DialogueContainer notWorkingReason)
        {
            notWorkingReason = !PaidForToday ? NotPaidDialogue : !HasBed() ? BedNotAssignedDialogue : null;
            return notWorkingReason is not null;
        }

        bool HasBed() => false;
    }

    public class Botanist : Employee
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsEntityAccessible(UnityEngine.Object entity) => false;
    }

    public class Chemist : Employee
    {
        public ChemistConfiguration configuration = new();
    }

    public class Packager : Employee
    {
        public PackagerConfiguration configuration = new();
    }

    public class Cleaner : Employee { }

    public class EmployeeManager : MonoBehaviour
    {
        public List<Employee> AllEmployees = new();

        /// <summary>Hires at the property. The GUID stays the same for the same name, as a save keeps it.</summary>
        public Employee CreateEmployee(Property.Property property, EEmployeeType type, string firstName, string lastName, float dailyWage)
        {
            var go = new GameObject(firstName);
            Employee employee = type switch
            {
                EEmployeeType.Botanist => go.AddComponent<Botanist>(),
                EEmployeeType.Chemist => go.AddComponent<Chemist>(),
                EEmployeeType.Packager => go.AddComponent<Packager>(),
                _ => go.AddComponent<Cleaner>(),
            };
            employee.fullName = $"{firstName} {lastName}";
            employee.EmployeeType = type;
            employee.DailyWage = dailyWage;
            employee.GUID = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(employee.fullName)));
            employee.MugshotSprite = Sprite.Create(new Texture2D(2, 2), new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f));
            employee.AssignedProperty = property;
            property.Employees.Add(employee);
            AllEmployees.Add(employee);
            return employee;
        }
    }
}
