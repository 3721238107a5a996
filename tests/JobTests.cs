/*
 * Drives the example host through play sessions and checks each change the WagesManager mod makes
 * to the game. Most tests begin with Run(Farm). The asserts then expect $1000 in cash, plus Jane
 * the Botanist ($200) and John the Chemist ($300) at the Barn and Mia, the Packager, at the Motel
 * ($150). Commands are host lines: taps by button path or label, waits in game seconds, scene
 * loads and check printouts. Results are read back from Cash, PaidForToday flags, the saved
 * Settings text, printed lines and the texts under phone objects.
 */
using CustomPhone;
using UnityEngine;
using UnityEngine.UI;
using WagesManager;
using Xunit;

/// <summary>One test for each of the mod's jobs, from loading its settings to the phone library's widgets.</summary>
public class JobTests : GameTest
{
    /// <summary>
    /// Parent of the Barn page's staff rows. Row_0 is Jane and Row_1 is John, in hiring order, and
    /// a newly hired employee becomes Row_2.
    /// </summary>
    const string BarnStaff = "WagesManagerApp/Barn/ScrollContainer/ScrollView/Viewport/Content";

    /// <summary>
    /// Labels of the home-screen icons in child order, which is the order in which apps added them.
    /// </summary>
    static string[] Icons
    {
        get
        {
            var icons = GameObject.Find("AppIcons").transform;
            return Enumerable.Range(0, icons.childCount).Select(i => icons.GetChild(i).FindChild("Label").GetComponent<Text>().text).ToArray();
        }
    }

    /// <summary>
    /// Toggling beds writes all four entries to the settings, with the beds entry keyed by seed 7.
    /// The second Start must then have the mod read that entry back.
    /// </summary>
    [Fact]
    public void Settings_saved_in_one_run_are_read_in_the_next()
    {
        Run(Farm);
        Run("tap Wages Manager", "tap BtnToggleBeds");
        Assert.Contains("[WagesManagerConfig]", Settings);
        foreach (var entry in new[] { "autopay_enabled =", "autopay_employees =", "beds_disabled = { 7 = true }", "overtime_enabled =" })
            Assert.Contains(entry, Settings);

        Host.Start();
        Assert.True(Config.disabled_beds.Value["7"]);
    }

    /// <summary>
    /// The game's two apps add their icons first, so the mod's icon is third, with a 64-pixel image
    /// and its canvas hidden. Loading Main again and waiting six seconds must bring the icon back
    /// as the last one.
    /// </summary>
    [Fact]
    public void The_app_gets_a_home_screen_icon_and_a_hidden_canvas()
    {
        Run(Farm);
        Assert.Equal(new[] { "Messages", "Dealers", "Wages Manager" }, Icons);
        var image = GameObject.Find("AppIcons").transform.GetChild(2).FindChild("Mask").GetChild(0).GetComponent<Image>();
        Assert.Equal(64, image.sprite.texture.width);
        Assert.False(Config.current_app.active);

        Run("scene Main 7", "wait 6");
        Assert.Equal("Wages Manager", Icons.Last());
    }

    /// <summary>
    /// After the title, the home texts come in groups of five per location: offset 1 is the name
    /// and offset 2 the amount due. The Barn's $500 is Jane's 200 plus John's 300, and the $650
    /// total adds the Motel's 150. Both BACK and closing the phone must hide the app.
    /// </summary>
    [Fact]
    public void Tapping_the_icon_opens_the_home_page_and_back_or_closing_hides_it()
    {
        Run(Farm);
        Run("tap Wages Manager");
        Assert.True(Config.current_app.active);
        var texts = Texts(Home);
        Assert.Equal("Wages Manager", texts[0]);
        Assert.Equal(new[] { "Motel", "Sweatshop", "Bungalow", "Barn", "Docks", "Manor", "Storage Unit" },
            texts.Where((_, i) => i % 5 == 1).Take(7));
        Assert.Equal(new[] { "$150", "$0", "$0", "$500", "$0", "$0", "$0" }, texts.Where((_, i) => i % 5 == 2).Take(7));
        Assert.Equal(new[] { "Total wages for today: $650", "Pay all wages", "Beds disabler: OFF", "Work 24/7: OFF" }, texts.TakeLast(4));

        Run("tap BACK");
        Assert.False(Config.current_app.active);
        Run("tap Wages Manager", "close");
        Assert.False(Config.current_app.active);
    }

    /// <summary>
    /// Paying 650 out of 1000 leaves 350, and the total line then reads $0.
    /// </summary>
    [Fact]
    public void Pay_all_charges_every_unpaid_wage_once()
    {
        Run(Farm);
        var printed = Run("tap Wages Manager", "tap Pay all wages");
        Assert.Equal(350f, Cash);
        Assert.True(Host.Employee("Jane").PaidForToday && Host.Employee("John").PaidForToday && Host.Employee("Mia").PaidForToday);
        Assert.Contains("game: notification \"Wages\" \"Paid all wages\"", printed);
        Assert.Equal("Total wages for today: $0", Texts(Home).TakeLast(4).First());
    }

    /// <summary>
    /// Paying the Barn's 500 out of 1000 leaves 500. Mia, who is not at the Barn, stays unpaid, and
    /// the row's due text (index 1) drops to $0.
    /// </summary>
    [Fact]
    public void A_location_row_pays_that_property_only()
    {
        Run(Farm);
        Run("tap Wages Manager", "tap RowBarn/PayWagesButton");
        Assert.Equal(500f, Cash);
        Assert.True(Host.Employee("Jane").PaidForToday && Host.Employee("John").PaidForToday);
        Assert.False(Host.Employee("Mia").PaidForToday);
        Assert.Equal("$0", Texts(Home + "/LocationRows/RowBarn")[1]);
    }

    /// <summary>
    /// Opening a page hides the home page, and an unpaid due text has a red channel of 1. After Ann
    /// is hired at the Barn, reopening the page must show three rows.
    /// </summary>
    [Fact]
    public void A_location_page_lists_its_staff_and_is_rebuilt_each_time()
    {
        Run(Farm);
        Run("tap Wages Manager", "tap RowBarn/OpenPageButton");
        Assert.False(At(Home).gameObject.active);
        Assert.Equal("Barn", Texts("WagesManagerApp/Barn")[0]);
        Assert.Equal(new[] { "(Botanist) Jane Doe", "Salary: $200", "Due: $200", "AutoPay: OFF", "Pay" }, Texts(BarnStaff + "/Row_0"));
        Assert.Equal(1f, At(BarnStaff + "/Row_0/Payment_0").GetComponentInChildren<Text>().color.r);
        Assert.NotNull(At(BarnStaff + "/Row_0/EmployeeIcon_0").GetComponent<Image>().sprite);
        Assert.Equal("(Chemist) John Smith", Texts(BarnStaff + "/Row_1")[0]);

        Run("tap BACK");
        Assert.True(At(Home).gameObject.active);
        Run("hire Barn Cleaner Ann Bell 100", "tap RowBarn/OpenPageButton");
        Assert.Equal(3, At(BarnStaff).childCount);
        Assert.Equal("(Cleaner) Ann Bell", Texts(BarnStaff + "/Row_2")[0]);
    }

    /// <summary>
    /// Paying Jane's 200 out of 1000 leaves 800; her due text turns to $0, and its red channel
    /// drops to 0.46.
    /// </summary>
    [Fact]
    public void An_employee_row_pays_that_wage()
    {
        Run(Farm);
        Run("tap Wages Manager", "tap RowBarn/OpenPageButton", "tap Row_0/Payment_0/PayButton_0");
        Assert.Equal(800f, Cash);
        Assert.True(Host.Employee("Jane").PaidForToday);
        var due = At(BarnStaff + "/Row_0/Payment_0").GetComponentInChildren<Text>();
        Assert.Equal("Due: $0", due.text);
        Assert.Equal(0.46f, due.color.r);
    }

    /// <summary>
    /// The short wait gives auto pay a frame to act. The key 7_Barn pairs the seed with the
    /// location, and the Barn's 500 is paid at once.
    /// </summary>
    [Fact]
    public void Auto_pay_for_a_location_is_saved_per_seed_and_pays_at_once()
    {
        Run(Farm);
        Run("tap Wages Manager", "tap RowBarn/AutoPayWagesButton", "wait 0.1");
        Assert.Equal("AutoPay: ON", Texts(Home + "/LocationRows/RowBarn")[3]);
        Assert.Equal(WagesManagerAppStyle.BUTTON_COLOR_GREEN, At(Home + "/LocationRows/RowBarn/AutoPayWagesButton").GetComponent<Image>().color);
        Assert.Contains("7_Barn = true", Settings);
        Assert.Equal(500f, Cash);
    }

    /// <summary>
    /// The key joins the seed and John's GUID; his 300 is paid at once, leaving 700.
    /// </summary>
    [Fact]
    public void Auto_pay_for_an_employee_is_saved_under_the_GUID_and_pays_at_once()
    {
        Run(Farm);
        Run("tap Wages Manager", "tap RowBarn/OpenPageButton", "tap Row_1/Payment_1/AutoPayWagesButton_1", "wait 0.1");
        Assert.Equal("AutoPay: ON", Texts(BarnStaff + "/Row_1")[3]);
        Assert.Contains($"7_{Host.Employee("John").GUID} = true", Settings);
        Assert.Equal(700f, Cash);
        Assert.Equal("Due: $0", Texts(BarnStaff + "/Row_1")[2]);
    }

    /// <summary>
    /// Sleep runs the game's handler straight away, clearing PaidForToday. Only three seconds later
    /// does auto pay take the Barn's 500 again, so 1000 − 500 − 500 = 0.
    /// </summary>
    [Fact]
    public void Waking_runs_the_game_handler_then_auto_pay_three_seconds_later()
    {
        Run(Farm);
        Run("tap Wages Manager", "tap RowBarn/AutoPayWagesButton", "wait 0.1");
        var printed = Run("sleep 480");
        Assert.Contains("a new day begins", printed);
        Assert.False(Host.Employee("Jane").PaidForToday);
        Run("wait 3");
        Assert.True(Host.Employee("Jane").PaidForToday && Host.Employee("John").PaidForToday);
        Assert.Equal(0f, Cash);
    }

    /// <summary>
    /// HasBed always answers false here and nobody is paid yet, so Jane cannot work and gives the
    /// not-paid dialogue. Once she is paid, with the bed check off, she can work and has no issue.
    /// </summary>
    [Fact]
    public void Beds_disabler_lets_pay_decide_who_works()
    {
        Run(Farm);
        Run("tap Wages Manager", "tap BtnToggleBeds");
        Assert.Contains("beds_disabled = { 7 = true }", Settings);
        Assert.Equal("Beds disabler: ON", Texts(Home + "/PayAllWages/BtnToggleBeds")[0]);
        var printed = Run("check Jane");
        Assert.Contains("CanWork: False", printed);
        Assert.Contains("ENTRY: \"I haven't been paid today.\"", printed);
        Assert.Contains("CanWork: True\nGetWorkIssue: False", Run("tap Pay all wages", "check Jane"));
    }

    /// <summary>
    /// End of day on its own makes CanWork false here; with 24/7 on, paid Jane must still be able
    /// to work.
    /// </summary>
    [Fact]
    public void Work_24_7_lets_paid_staff_work_at_end_of_day()
    {
        Run(Farm);
        Run("tap Wages Manager", "tap BtnToggleOvertime", "tap Pay all wages", "endofday on");
        Assert.Contains("overtime_enabled = { 7 = true }", Settings);
        Assert.Equal("Work 24/7: ON", Texts(Home + "/PayAllWages/BtnToggleOvertime")[0]);
        Assert.Contains("CanWork: True", Run("check Jane"));
    }

    /// <summary>
    /// The first exit leaves the staff page for the app's home page, and the second closes the app
    /// to the phone's home screen. Neither reaches the game's handler, so no "game:" line appears;
    /// only the third exit puts the phone away.
    /// </summary>
    [Fact]
    public void The_exit_key_goes_to_the_app_while_it_is_shown()
    {
        Run(Farm);
        Run("tap Wages Manager", "tap RowBarn/OpenPageButton");
        var printed = Run("exit");
        Assert.True(At(Home).gameObject.active && Config.current_app.active);
        printed += Run("exit");
        Assert.False(Config.current_app.active);
        Assert.True(GameObject.Find("HomeScreen").GetComponent<Canvas>().enabled);
        Assert.DoesNotContain("game:", printed);
        Assert.Contains("game: phone put away", Run("exit"));
    }

    /// <summary>
    /// IsEntityAccessible answers false here, so the expected True has to come from the mod.
    /// </summary>
    [Fact]
    public void Botanists_reach_every_entity()
    {
        Run(Farm);
        Assert.Contains("IsEntityAccessible: True", Run("check Jane"));
    }

    /// <summary>
    /// Both configurations answer false here; John is the Chemist and Mia the Packager.
    /// </summary>
    [Fact]
    public void Chemist_and_packager_configurations_are_always_saved()
    {
        Run(Farm);
        Assert.Contains("ShouldSave: True", Run("check John"));
        Assert.Contains("ShouldSave: True", Run("check Mia"));
    }

    /// <summary>
    /// The icon is 32x32. Info and None share one cached sprite, and Error has its own. On the Menu
    /// scene no notifications manager exists, so the mod logs that and sends nothing.
    /// </summary>
    [Fact]
    public void Notifications_reach_the_game_with_the_type_icon()
    {
        Run(Farm);
        var printed = Run("tap Wages Manager", "tap RowBarn/OpenPageButton", "tap Row_0/Payment_0/PayButton_0");
        Assert.Contains("game: notification \"Wages paid\" \"Paid $200 for Jane\" with a 32x32 icon", printed);
        Assert.Same(Notifications.getIcon(Notifications.NotificationType.Info), Notifications.getIcon(Notifications.NotificationType.None));
        Assert.NotSame(Notifications.getIcon(Notifications.NotificationType.Info), Notifications.getIcon(Notifications.NotificationType.Error));
        Assert.Same(Notifications.getIcon(Notifications.NotificationType.Error), Notifications.getIcon(Notifications.NotificationType.Error));

        Run("scene Menu");
        Notifications.SendNotification("Wages", "dropped");
        printed = Run();
        Assert.Contains("Could not find notifications manager", printed);
        Assert.DoesNotContain("game: notification", printed);
    }

    class PlainApp : CustomPhoneApp
    {
        public PlainApp() : base("PlainApp", "Plain", cpa_resources.INFO_ICON_PNG) { }
    }

    [Fact]
    public void CustomPhone_widgets_act_on_the_phone_objects()
    {
        Run("scene Main 7");
        var app = new PlainApp();
        app.Create();
        var root = app.my_app_cvs;
        Assert.Equal("Plain", Icons.Last());
        // The info icon is 32 pixels wide.
        Assert.Equal(32f, app.app_icon.transform.FindChild("Mask").GetChild(0).GetComponent<Image>().sprite.rect.width);

        var button = app.CreateButton(root, new GameObject("Go"), new CustomPhoneApp.ButtonStyle { btnText = "Go", btnPos = new Vector3(1f, 2f, 0f) });
        Assert.Equal("Go", button.GetComponentInChildren<Text>().text);
        Assert.Equal(new Vector3(1f, 2f, 0f), button.transform.localPosition);
        var text = app.CreateText(root, new CustomPhoneApp.MyTextStyle { text = "Hi", pos = new Vector3(4f, 5f, 6f) });
        // Only x and y of the text position are expected to reach anchoredPosition.
        Assert.Equal(new Vector2(4f, 5f), text.GetComponent<RectTransform>().anchoredPosition);
        var background = app.CreateBackground(root, Vector2.one, Vector3.zero, Color.white, resources.WAGES_MGR_ICON_PNG);
        Assert.Equal(64, background.GetComponent<Image>().sprite.texture.height);
        // With no image given, the background has no sprite.
        Assert.Null(app.CreateBackground(root, Vector2.one, Vector3.zero, Color.white).GetComponent<Image>().sprite);
        var imageButton = app.CreateButtonImage(root, new GameObject("Picture"), new CustomPhoneApp.ButtonImageStyle { image = resources.WAGES_MGR_ICON_PNG });
        Assert.Equal(64f, imageButton.GetComponent<Image>().sprite.rect.height);

        var content = app.CreateScrollView(root, Vector2.one, Vector3.zero);
        // After a frame the new view's content is empty and sits four levels below the root, while
        // the Messages app's list keeps its three contacts.
        Run("wait 0.1");
        Assert.Equal(0, content.transform.childCount);
        Assert.Same(root.transform, content.transform.parent.parent.parent.parent);
        Assert.Equal(3, GameObject.Find("Camera/OverlayCamera/GameplayMenu/Phone/phone/AppsCanvas/Messages/Container/Home/Scroll View").GetComponent<ScrollRect>().content.childCount);

        // ApplyRotationFix must turn the root to 90 degrees and reset the child's 45-degree tilt
        // to 0.
        text.transform.localRotation = Quaternion.Euler(0f, 0f, 45f);
        app.ApplyRotationFix(root.transform);
        Assert.Equal(Quaternion.Euler(0f, 0f, 90f), root.transform.localRotation);
        Assert.Equal(Quaternion.Euler(0f, 0f, 0f), text.transform.localRotation);

        // Destroy acts at the end of a frame, so the test waits before checking that the root
        // reads as destroyed and the icon is gone.
        app.Cleanup();
        Run("wait 0.1");
        Assert.False(root);
        Assert.DoesNotContain("Plain", Icons);
    }
}
