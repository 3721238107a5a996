/*
 * Checks the wage rules end to end by sending text commands to a running game through Run, then
 * reading cash, employee state, on-screen texts and printed output. Most tests start from the Farm
 * setup. In that setup Barn owes $500 in total, with its Row_0 costing $200, and Mia at MotelRoom
 * owes $150, so a full day of wages costs $650.
 */
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The rules that the jobs rest on.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void Payments_charge_nothing_when_cash_is_short_or_nothing_is_due()
    {
        // Three payment paths are tried at $250, each below what it would charge, and each must
        // print its own error.
        Run(Farm);
        var printed = Run("cash 250", "tap Wages Manager", "tap Pay all wages", "tap RowBarn/PayWagesButton",
            "tap RowBarn/OpenPageButton", "tap Row_1/Payment_1/PayButton_1");
        Assert.Equal(250f, Cash);
        Assert.False(Host.Employee("Jane").PaidForToday || Host.Employee("John").PaidForToday || Host.Employee("Mia").PaidForToday);
        Assert.Equal(3, Regex.Matches(printed, "\"ERROR\" \"Not enough money\"").Count);

        // Paying everything once from $1000 leaves $350. The repeated taps that follow must then
        // find nothing due.
        Run("cash 1000", "tap BACK", "tap Pay all wages");
        printed = Run("tap Pay all wages", "tap RowBarn/PayWagesButton", "tap RowSweatshop/PayWagesButton",
            "tap RowBarn/OpenPageButton", "tap Row_0/Payment_0/PayButton_0");
        Assert.Equal(350f, Cash);
        Assert.DoesNotContain("notification", printed);
    }

    [Fact]
    public void Location_totals_count_only_the_unpaid()
    {
        Run(Farm);
        // Paying Barn's $200 row takes Barn from $500 to $300 and the overall total from $650 to
        // $450.
        Run("tap Wages Manager", "tap RowBarn/OpenPageButton", "tap Row_0/Payment_0/PayButton_0", "tap BACK");
        Assert.Equal("$300", Texts(Home + "/LocationRows/RowBarn")[1]);
        Assert.Equal("Total wages for today: $450", Texts(Home + "/PayAllWages")[0]);
    }

    [Fact]
    public void Auto_pay_runs_locations_before_employees_and_charges_nobody_twice()
    {
        Run(Farm);
        // Cash stays at 0 while the auto-pay switches are set, so nothing can be paid before the
        // sleep. Barn's Row_1 is switched on too, even though Barn's own switch already covers it.
        Run("cash 0", "tap Wages Manager", "tap RowBarn/AutoPayWagesButton", "tap RowMotelRoom/OpenPageButton",
            "tap Row_0/Payment_0/AutoPayWagesButton_0", "tap BACK", "tap RowBarn/OpenPageButton",
            "tap Row_1/Payment_1/AutoPayWagesButton_1", "wait 0.1", "cash 1000");
        var printed = Run("sleep 480", "wait 3");
        // 1000 - 500 - 150 = 350, so the Barn row that was switched twice is charged once.
        Assert.Equal(350f, Cash);
        var barn = printed.IndexOf("Paid $500 for Barn");
        Assert.True(barn >= 0 && barn < printed.IndexOf("Paid $150 for Mia"));
    }

    [Fact]
    public void Auto_pay_after_sleep_runs_at_most_once_a_minute()
    {
        Run(Farm);
        Run("tap Wages Manager", "tap RowBarn/AutoPayWagesButton", "wait 0.1", "sleep 480", "wait 3");
        Assert.True(Host.Employee("Jane").PaidForToday);
        // A second sleep straight after the first must neither pay Jane again nor touch the $1000.
        Run("cash 1000", "sleep 480", "wait 3");
        Assert.False(Host.Employee("Jane").PaidForToday);
        Assert.Equal(1000f, Cash);
    }

    [Fact]
    public void Work_answers_follow_the_switches_pay_end_of_day_and_work_issues()
    {
        Run(Farm);
        Run("tap Wages Manager", "tap Pay all wages");
        // Once Jane is paid she still cannot work, and the reason given is the missing bed.
        Assert.Contains("CanWork: False\nGetWorkIssue: True\n  ENTRY: \"I need a bed before I can work.\"", Run("check Jane"));

        Run("tap BtnToggleBeds", "endofday on");
        // With beds turned off and end of day on, she still cannot work, but no issue is given.
        Assert.Contains("CanWork: False\nGetWorkIssue: False", Run("check Jane"));

        // Text after "|" becomes a fix choice, so John gets one choice and Jane none.
        Run("issue Jane The pots are dry", "issue John The lab is full | Empty it");
        Assert.Contains("ENTRY: \"The pots are dry\" (0 choices)", Run("check Jane"));
        var printed = Run("check John");
        Assert.Contains("ENTRY: \"The lab is full\" (1 choices)", printed);
        Assert.Contains("FIX: \"Empty it\"", printed);
        Assert.Equal("", Host.Employee("John").WorkIssueDialogueTemplate.GetDialogueNodeByLabel("ENTRY").DialogueText);
    }

    [Fact]
    public void No_app_is_built_in_the_tutorial_or_the_menu()
    {
        var printed = Run("scene Tutorial 7", "wait 6");
        Assert.DoesNotContain("icon: Wages Manager", printed + Run("show"));
        Assert.DoesNotContain("App created", printed + Run("scene Menu", "wait 6"));
    }

    [Fact]
    public void Settings_are_kept_per_seed()
    {
        Run(Farm);
        Run("tap Wages Manager", "tap BtnToggleBeds", "tap RowBarn/AutoPayWagesButton");
        // Under Main 8 the settings made above are not carried over, so beds stay required.
        Run("scene Main 8", "property Barn", "hire Barn Botanist Jane Doe 200", "wait 6", "tap Wages Manager");
        Assert.Equal("Beds disabler: OFF", Texts(Home + "/PayAllWages/BtnToggleBeds")[0]);
        Assert.Equal("AutoPay: OFF", Texts(Home + "/LocationRows/RowBarn")[3]);
        Assert.Contains("I need a bed", Run("cash 500", "tap Pay all wages", "check Jane"));

        // Going back to Main 7 brings back both saved switches, and Barn's auto-pay pays Jane
        // without any tap.
        Run("scene Main 7", "cash 1000", "property Barn", "hire Barn Botanist Jane Doe 200", "wait 9");
        Assert.Equal("Beds disabler: ON", Texts(Home + "/PayAllWages/BtnToggleBeds")[0]);
        Assert.True(Host.Employee("Jane").PaidForToday);
    }
}
