/*
 * Builds and runs a phone app for paying employee wages, either per employee, per owned property,
 * or all at once, and for toggling per-save options. The home page lists each property in
 * LOCATION_NAMES with its unpaid total and buttons to pay, toggle autopay, or open that property's
 * page; each property page lists its employees with their own pay and autopay buttons. Payments
 * read the cash balance from the MoneyManager, deduct the amount, and set each employee's
 * PaidForToday flag, which every wage total then uses to skip that employee. Autopay runs as a
 * coroutine at startup and after each sleep ends; it pays flagged properties first, then flagged
 * employees. Toggles are stored in Config dictionaries keyed by the game seed, so the seed must be
 * set before any page is built.
 */
using CustomPhone;
using Il2CppScheduleOne.Employees;
using Il2CppScheduleOne.GameTime;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.Money;
using Il2CppScheduleOne.Property;
using Il2CppInterop.Runtime.Injection;
using MelonLoader;
using UnityEngine;
using UnityEngine.UI;

using Il2CppScheduleOne.ObjectScripts;
using Il2CppFishNet.Connection;
using System;
using System.Collections.Generic;
using System.Collections;
using Il2CppScheduleOne.PlayerScripts;



namespace WagesManager
{
  public class WagesManagerApp : CustomPhoneApp
  {

    /// <summary>
    /// Pages by key: "main" for the home page plus one entry per name in LOCATION_NAMES; ChangePage
    /// shows only one of them at a time.
    /// </summary>
    public Dictionary<string, GameObject> m_pages = new Dictionary<string, GameObject>();
    /// <summary>
    /// Key of the visible page; OnExit and OnBtnBackClick read it to choose between returning to
    /// "main" and leaving the app.
    /// </summary>
    public string currentPage = "main";
    /// <summary>
    /// Stays null until CreateHomePage runs and is reset to null in Cleanup, so RefreshAppUI checks
    /// it before writing.
    /// </summary>
    private Text total_wages_text = null;
    /// <summary>
    /// Unpaid-total labels on the home page, keyed by property name; RefreshAppUI rewrites every
    /// entry.
    /// </summary>
    private Dictionary<string, Text> location_wages_text = new Dictionary<string, Text>();
    /// <summary>
    /// Per-employee "Due" labels keyed by the employee GUID string; rebuilding a row overwrites the
    /// entry so only the newest label is updated.
    /// </summary>
    private Dictionary<string, Text> employee_wages_text = new Dictionary<string, Text>();

    /// <summary>
    /// Scroll view of each property page, keyed by property name; RefreshEmployeeRows clears and
    /// refills it.
    /// </summary>
    private Dictionary<string, GameObject> locations_employees_scrolls = new Dictionary<string, GameObject>();

    // Owned property names sorted by display location in game's world (top down starting from 12 o'clock from town center).
    public List<string> LOCATION_NAMES = new List<string>{
      "MotelRoom",
      "Sweatshop",
      "Bungalow",
      "Barn",
      "DocksWarehouse",
      "Manor",
      "StorageUnit"
    };

    /// <summary>
    /// Indexed directly when home rows are built, so every name in LOCATION_NAMES needs an entry
    /// here or the dictionary indexer throws KeyNotFoundException.
    /// </summary>
    public Dictionary<string, string> LOCATION_DISPLAY_NAMES = new Dictionary<string, string>
    {
      { "MotelRoom", "Motel"},
      { "Sweatshop", "Sweatshop"},
      { "Bungalow", "Bungalow"},
      { "Barn", "Barn"},
      { "DocksWarehouse", "Docks"},
      { "Manor", "Manor"},
      { "StorageUnit", "Storage Unit"}
    };


    // Constructor 
    public WagesManagerApp() : base("WagesMgrApp", "Wages Manager", resources.WAGES_MGR_ICON_PNG)
    {
    }



    // Wage related functions
    public float getTotalWagesForLocation(string location)
    {
      // Sums the DailyWage of unpaid employees at owned properties whose name equals location; a
      // property that isn't owned contributes nothing, so the result is 0.
      float total = 0f;

      for (int i = 0; i < Property.OwnedProperties.Count; i++)
      {
        Property property = Property.OwnedProperties[i];

        // There is no break after a match, so if two owned properties shared a name, both would be
        // added into the same total.
        if (property.name == location)
        {
          // Compute total from all employees
          for (int j = 0; j < property.Employees.Count; j++)
          {
            Employee employee = property.Employees[j];

            // Skip if employee was already paid
            if (employee.PaidForToday)
            {
              continue;
            }

            // Example: wages of 100, 150 and 200 with the 200 employee already paid give 250.
            total += employee.DailyWage;
          }
        }
      }

      return total;
    }

    /// <summary>
    /// Sums unpaid wages over everything in the EmployeeManager's AllEmployees list, with no filter
    /// by property, so it can differ from the sum of the per-location totals.
    /// </summary>
    public float getTotalWages()
    {
      EmployeeManager employees = UnityEngine.Object.FindObjectOfType<EmployeeManager>();

      // FindObjectOfType returns null when no manager exists in the scene; the total then reads as
      // 0 and callers treat that as nothing to pay.
      if (employees == null)
      {
        MelonLogger.Warning("Could not find employee manager.");
        return 0f;
      }

      float total = 0f;

      // Iterate over employees. Mind the index
      for (int i = 0; i < employees.AllEmployees._size; i++)
      {
        Employee employee = employees.AllEmployees[i];

        // Skip if employee was already paid
        if (employee.PaidForToday)
        {
          continue;
        }

        // Same value as employee.DailyWage, read again through the list.
        total += employees.AllEmployees[i].DailyWage;
      }

      return total;
    }


    /// <summary>
    /// Returns the first owned property whose name matches, or null when the player doesn't own it;
    /// PayWagesForLocation uses null to stop early.
    /// </summary>
    public Property? getPropertyForLocation(string location)
    {
      // Find the owned property for the location
      for (int i = 0; i < Property.OwnedProperties.Count; i++)
      {
        Property property = Property.OwnedProperties[i];

        if (property.name == location)
        {
          return property;
        }
      }

      return null;
    }

    /// <summary>
    /// Pays a single employee: returns false when the employee is null, already paid, or the wage
    /// exceeds cash, and true once cash is deducted and the flag set.
    /// </summary>
    public bool PayWagesForEmployee(Employee employee)
    {
      if (employee == null)
      {
        MelonLogger.Error("Employee is null.");
        return false;
      }

      // An already paid employee is refused, so the same day's wage can't be deducted twice.
      if (employee.PaidForToday)
      {
        MelonLogger.Msg("Employee " + employee.name + " already paid for today.");
        return false;
      }

      MoneyManager money = UnityEngine.Object.FindObjectOfType<MoneyManager>();
      float cash = money.cashBalance;

      // A wage equal to the cash balance passes this check and leaves the balance at 0.
      if (employee.DailyWage > cash)
      {
        // The UI is refreshed even on failure, so the shown totals match the current state after
        // the notification.
        RefreshAppUI();
        MelonLogger.Msg($"Wages exceed your money. Wages: {employee.DailyWage}, cash: {cash}");
        Notifications.SendNotification("ERROR", "Not enough money", Notifications.NotificationType.Error);
        return false;
      }

      // The cash is deducted before the flag is set; the wage totals and labels then treat this
      // employee as owing nothing.
      money.ChangeCashBalance(-employee.DailyWage, true, true);
      employee.PaidForToday = true;
      Notifications.SendNotification("Wages paid", $"Paid ${employee.DailyWage} for {employee.name}", Notifications.NotificationType.BANK_TRANSFER_SUCCESS);
      MelonLogger.Msg($"Paid ${employee.DailyWage} for {employee.name}.");
      return true;

    }

    /// <summary>
    /// Pays every unpaid employee at one property with a single cash deduction of their combined
    /// wages.
    /// </summary>
    public void PayWagesForLocation(string location)
    {
      // Find property
      Property? property = getPropertyForLocation(location);

      if (property == null)
      {
        MelonLogger.Warning("Property for location " + location + " not owned.");
        return;
      }

      // The total is taken before any flag changes, so it covers exactly the employees the loop
      // below will flag.
      float total = getTotalWagesForLocation(location);

      // Nothing owed (every employee paid, or no employees) ends here without touching cash or
      // sending a notification.
      if (total == 0f)
      {
        MelonLogger.Msg("No wages to pay for " + location + ".");
        RefreshAppUI();
        return;
      }

      MoneyManager money = UnityEngine.Object.FindObjectOfType<MoneyManager>();
      float cash = money.cashBalance;

      // The whole total must fit in cash; there is no partial payment of some employees.
      if (total > cash)
      {
        RefreshAppUI();
        MelonLogger.Msg($"Wages exceed your money. Wages: {total}, cash: {cash}");
        Notifications.SendNotification("ERROR", "Not enough money", Notifications.NotificationType.Error);
        return;
      }

      // The money leaves in one step; the loop below only sets flags and moves no cash.
      money.ChangeCashBalance(-total, true, true);

      // Pay wages for all employees
      for (int i = 0; i < property.Employees.Count; i++)
      {
        // Each employee is handled in its own try, so an exception is logged with its index and
        // the loop goes on to the next employee.
        try
        {
          Employee employee = property.Employees[i];
          if (employee.PaidForToday)
          {
            continue;
          }
          employee.PaidForToday = true;
        }
        catch (Exception e)
        {
          MelonLogger.Error($"Error paying wages for employee {i}: {e}");
        }
      }


      // The notification reports the total computed before payment, not a recount.
      Notifications.SendNotification("Wages paid", $"Paid ${total} for {location}", Notifications.NotificationType.BANK_TRANSFER_SUCCESS);
      MelonLogger.Msg($"Paid ${total} for {location}.");
    }


    /// <summary>
    /// Autopay pass: waits delay seconds, pays every property whose autopay flag is on, then pays
    /// each remaining unpaid employee whose own flag is on, and finally refreshes the labels.
    /// </summary>
    private IEnumerator __autopay_feature(int delay)
    {

      yield return new WaitForSeconds(delay);
      // Autopay for every locations
      for (int i = 0; i < LOCATION_NAMES.Count; i++)
      {
        string name = LOCATION_NAMES[i];
        // Location keys combine the seed and the property name, for example seed 1234 and "Barn"
        // give "1234_Barn", so each save keeps its own settings.
        string key = Config.game_seed + "_" + name;

        // A key that has never been toggled counts as off.
        bool autopay = Config.autopay_locations.Value.GetValueOrDefault(key, false);

        if (autopay)
        {
          MelonLogger.Msg("Auto-Paying wages for " + name + "...");
          // PayWagesForLocation does its own ownership, zero-total and cash checks, so a property
          // with the flag set but not owned is only logged.
          PayWagesForLocation(name);
        }

      }

      // Autopay for all employees
      for (int i = 0; i < LOCATION_NAMES.Count; i++)
      {
        // Second pass over the same properties; employees paid by the location pass above already
        // have PaidForToday set and are skipped here.
        string name = LOCATION_NAMES[i];

        for (int j = 0; j < Property.OwnedProperties.Count; j++)
        {
          Property property = Property.OwnedProperties[j];

          if (property.name == name)
          {
            // Employees are reached through the owned properties, so an employee at a property not
            // listed in LOCATION_NAMES is never auto-paid.
            for (int k = 0; k < property.Employees.Count; k++)
            {
              Employee employee = property.Employees[k];

              // Only employees not yet paid
              if (!employee.PaidForToday)
              {
                // Check if employee has autopay
                string key = $"{Config.game_seed}_{employee.GUID}";
                if (Config.autopay_employees.Value.GetValueOrDefault(key, false))
                {
                  PayWagesForEmployee(employee);
                }
              }

              // Called for every employee, paid or not, so labels for employees paid by the
              // location pass are updated too.
              UpdateEmployeeWagesText(employee);
            }
          }
        }
      }

      // Brings the home page totals up to date after both passes.
      RefreshAppUI();
    }


    /// <summary>
    /// Starts the autopay coroutine through MelonLoader and returns at once; the payments happen
    /// after delay seconds.
    /// </summary>
    public void AutoPayWagesFeature(int delay)
    {
      MelonCoroutines.Start(__autopay_feature(delay));
    }

    /// <summary>
    /// Sets an employee's Due label to "$0" in green when paid, or to the daily wage in red when
    /// not; employees without a registered label are ignored.
    /// </summary>
    public void UpdateEmployeeWagesText(Employee employee)
    {
      Color NOT_PAID_COLOR = new Color(1f, 0.4308f, 0.52f);
      Color PAID_COLOR = new Color(0.46f, 1.000f, 0.36f, 1.0f);
      if (employee_wages_text.ContainsKey(employee.GUID.ToString()))
      {
        Text wage_text = employee_wages_text[employee.GUID.ToString()];
        if (employee.PaidForToday)
        {
          wage_text.text = "Due: $0";
          wage_text.color = PAID_COLOR;
        }
        else
        {
          wage_text.text = $"Due: ${employee.DailyWage}";
          wage_text.color = NOT_PAID_COLOR;
        }
      }
    }

    /// <summary>
    /// Builds one employee row inside a property page's scroll view: mugshot, name and salary text,
    /// a Due label, an autopay toggle and a pay button.
    /// </summary>
    public void CreateLocationPageEmployeeRow(GameObject scroll, int idx, Employee employee)
    {


      // Create base widget to controll it's position as a whole
      GameObject game_object = new GameObject($"Row_{idx}");
      game_object.transform.parent = scroll.transform;
      game_object.transform.localScale = Vector3.one;
      // Rows are stacked by index at 200 units each, so row 0 sits at y 0 and row 2 at y -400; the
      // background below is 180 tall, which leaves a 20-unit gap.
      game_object.transform.localPosition = new Vector3(0f, -idx * 200f, 0f);
      game_object.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
      var base_rect_transform = game_object.AddComponent<RectTransform>();
      base_rect_transform.sizeDelta = new Vector2(PHONE_SCREEN_SIZE.x, 200f);

      // Create background
      var base_background = CreateBackground(game_object, Vector2.zero, Vector3.zero, WagesManagerAppStyle.ROW_BACKGROUND_COLOR);
      base_background.GetComponent<RectTransform>().sizeDelta = new Vector2(PHONE_SCREEN_SIZE.x, 180f);




      // Create employee icon
      var employee_icon = new GameObject($"EmployeeIcon_{idx}");
      employee_icon.transform.parent = game_object.transform;
      employee_icon.transform.localScale = Vector3.one;
      employee_icon.transform.localPosition = new Vector3(-230f, 0f, 0f);
      employee_icon.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

      // Setup sprite 
      var icon_image = employee_icon.AddComponent<Image>();
      // The Image component also adds a RectTransform, which the next lines fetch to size the
      // icon.
      icon_image.sprite = employee.MugshotSprite;

      // Set scaling (sizeDelta)
      var icon_size = new Vector2(150f, 150f);
      RectTransform icon_image_rect_transform = employee_icon.GetComponent<RectTransform>();
      icon_image_rect_transform.sizeDelta = icon_size;






      // Create text at the row, by default it will be at the top - left corner
      var employee_infos = new GameObject($"Infos_{idx}");
      employee_infos.transform.parent = game_object.transform;
      employee_infos.transform.localScale = Vector3.one;
      employee_infos.transform.localPosition = new Vector3(70f, 0f, 0f);
      employee_infos.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

      // Employee infos container
      var employee_infos_rect_transform = employee_infos.AddComponent<RectTransform>();
      employee_infos_rect_transform.sizeDelta = new Vector2(400f, 200f);

      // The name line shows the employee type in brackets before the full name.
      CreateText(employee_infos, new MyTextStyle
      {
        text = $"({employee.EmployeeType}) {employee.fullName}",
        fontSize = 32,
        color = new Color(0.1f, 0.6878f, 0.0321f),
        pos = new Vector3(0f, 50f, 0f),
        size = new Vector2(400f, 50f),
        textAnchor = TextAnchor.MiddleLeft,
        fontStyle = FontStyle.Bold
      });

      CreateText(employee_infos, new MyTextStyle
      {
        text = $"Salary: ${employee.DailyWage}",
        fontSize = 24,
        color = Color.white,
        pos = new Vector3(0f, 15f, 0f),
        size = new Vector2(400f, 50f),
        textAnchor = TextAnchor.MiddleLeft,
        fontStyle = FontStyle.Bold
      });





      // Pay wages or view infos
      var employee_buttons = new GameObject($"Payment_{idx}");
      employee_buttons.transform.parent = game_object.transform;
      employee_buttons.transform.localScale = Vector3.one;
      employee_buttons.transform.localPosition = new Vector3(220f, 0f, 0f);
      employee_buttons.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

      float due = employee.PaidForToday ? 0f : employee.DailyWage;
      Color NOT_PAID_COLOR = new Color(1f, 0.4308f, 0.52f);
      // Create label for wage
      employee_wages_text[employee.GUID.ToString()] = CreateText(employee_buttons, new MyTextStyle
      {
        text = $"Due: N/A",
        fontSize = 28,
        color = NOT_PAID_COLOR,
        pos = new Vector3(5f, -13f, 0f),
        size = new Vector2(200f, 40f),
        textAnchor = TextAnchor.LowerCenter,
        fontStyle = FontStyle.Normal
      });

      // Replaces the "Due: N/A" placeholder at once with the real paid or unpaid state.
      UpdateEmployeeWagesText(employee);


      // AutoPayWagesButton
      var btnAutoPayWages = new GameObject($"AutoPayWagesButton_{idx}");
      // Employee keys combine the seed and the employee GUID, so the setting follows the employee
      // rather than the row position.
      string autopay_key = $"{Config.game_seed}_{employee.GUID}";
      bool autopay_on = Config.autopay_employees.Value.GetValueOrDefault(autopay_key, false);
      var btnAutoPayWagesButton = CreateButton(employee_buttons, btnAutoPayWages, new ButtonStyle
      {
        backgroundColor = autopay_on ? WagesManagerAppStyle.BUTTON_COLOR_GREEN : WagesManagerAppStyle.BUTTON_COLOR_RED,
        btnSize = new Vector2(180f, 45f),
        btnPos = new Vector3(-190f, -58f, 0f),
        btnText = autopay_on ? "AutoPay: ON" : "AutoPay: OFF",
        fontSize = 25,
        textAnchor = TextAnchor.MiddleCenter,
        textColor = Color.white
      });
      // The button's label is captured here so the click handler can change its text without
      // searching for it again.
      var autopay_text = btnAutoPayWages.GetComponentInChildren<Text>();

      btnAutoPayWagesButton.onClick.AddListener((Action)(() =>
      {
        // Toggle rule: a missing key is added as true, since missing already reads as off, and an
        // existing key is flipped.
        string key = $"{Config.game_seed}_{employee.GUID}";
        if (Config.autopay_employees.Value.ContainsKey(key)) {
          Config.autopay_employees.Value[key] = !Config.autopay_employees.Value[key];
        } else {
          Config.autopay_employees.Value.Add(key, true);
        }
        // The change is written to the config file on every click, not only at exit.
        Config.mod_config.SaveToFile();

        MelonLogger.Msg($"AutoPay for {employee.fullName} is now {Config.autopay_employees.Value[key]}.");
        autopay_text.text = Config.autopay_employees.Value[key] ? "AutoPay: ON" : "AutoPay: OFF";
        btnAutoPayWagesButton.GetComponent<Image>().color = Config.autopay_employees.Value[key] ? WagesManagerAppStyle.BUTTON_COLOR_GREEN : WagesManagerAppStyle.BUTTON_COLOR_RED;


        // Pay wages if autopay is enabled
        if (Config.autopay_employees.Value[key]) {
          // Turning autopay on runs a pass immediately, with no delay, so a waiting wage is paid
          // without waiting for the next sleep.
          AutoPayWagesFeature(0);
        }
      }));


      // PayButton
      var btnPay = new GameObject($"PayButton_{idx}");
      var btnPayButton = CreateButton(employee_buttons, btnPay, new ButtonStyle
      {
        backgroundColor = WagesManagerAppStyle.BUTTON_COLOR,
        btnSize = new Vector2(180f, 45f),
        btnPos = new Vector3(5f, -58f, 0f),
        btnText = "Pay",
        fontSize = 25,
        textAnchor = TextAnchor.MiddleCenter,
        textColor = Color.white
      });

      // Assign click button
      btnPayButton.onClick.AddListener((Action)(() =>
      {
        // Pay all wages & refresh UI
        MelonLogger.Msg("Paying wages for " + employee.name + "...");
        // PayWagesForEmployee reports refusals itself through logs and notifications, so the
        // return value isn't needed here.
        PayWagesForEmployee(employee);
        // The label is updated whether or not the payment succeeded.
        UpdateEmployeeWagesText(employee);

      }));
    }



    /// <summary>
    /// Rebuilds the employee rows of one property page from the current employee list of that owned
    /// property.
    /// </summary>
    public void RefreshEmployeeRows(string location)
    {
      // Requires CreateLocationPage to have registered this location first; an unknown key throws
      // KeyNotFoundException.
      GameObject scrollview = locations_employees_scrolls[location];


      // Clear scrollview content
      while (scrollview.transform.GetChildCount() > 0)
      {
        try
        {
          var gameObject = scrollview.transform.GetChild(0).gameObject;
          // DestroyImmediate removes the child at once, so the child count drops on each pass;
          // Unity's deferred Destroy would leave the count unchanged until the end of the frame.
          GameObject.DestroyImmediate(gameObject);
        }
        catch
        {
        }
      }


      // If the property isn't owned, the scroll view stays empty after clearing.
      for (int i = 0; i < Property.OwnedProperties.Count; i++)
      {
        Property property = Property.OwnedProperties[i];

        if (property.name == location)
        {
          // Create employee rows
          for (int j = 0; j < property.Employees.Count; j++)
          {
            Employee employee = property.Employees[j];
            // The employee's index within the property sets the row's vertical position.
            CreateLocationPageEmployeeRow(locations_employees_scrolls[location], j, employee);
          }

          // Only the first property with a matching name gets rows.
          return;
        }

      }
    }

    /// <summary>
    /// Creates a hidden page for one property with a title and a scroll view of employee rows, and
    /// returns it for m_pages.
    /// </summary>
    public GameObject CreateLocationPage(GameObject app, string location)
    {
      GameObject game_object = new GameObject(location);
      game_object.transform.parent = app.transform;
      game_object.transform.localScale = Vector3.one;
      game_object.transform.localPosition = Vector3.zero;
      game_object.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
      var basewrapper_rect_trans = game_object.AddComponent<RectTransform>();
      basewrapper_rect_trans.sizeDelta = PHONE_SCREEN_SIZE;

      // Create title of page
      CreateText(game_object, new MyTextStyle
      {
        text = location,
        fontSize = 64,
        color = new Color(0.929412f, 0.580392f, 0.305882f),
        pos = new Vector3(0f, 530f, 0f),
        size = new Vector2(PHONE_SCREEN_SIZE.x, 100f),
        textAnchor = TextAnchor.MiddleCenter,
        fontStyle = FontStyle.Bold
      });


      // The scroll view must be stored before RefreshEmployeeRows runs, because that method looks
      // it up in this dictionary.
      locations_employees_scrolls[location] = CreateScrollView(game_object, PHONE_SCREEN_SIZE, new Vector3(0f, -64f, 0f));
      RefreshEmployeeRows(location);


      // By default, hide the location page
      game_object.active = false;
      // Shown later only through ChangePage, which also rebuilds the rows.
      return game_object;
    }


    /// <summary>
    /// Builds one home-page row for a property: display name, unpaid-total label, pay button,
    /// autopay toggle and a button that opens the property's page.
    /// </summary>
    public GameObject CreateHomePageLocationRow(int idx, GameObject parent, string name)
    {
      GameObject game_object = new GameObject("Row" + name);
      game_object.transform.parent = parent.transform;
      game_object.transform.localScale = Vector3.one;
      // Rows step down 75 units from y 400, so index 0 is at 400 and index 6 at -50.
      game_object.transform.localPosition = new Vector3(0f, 400f - idx * 75f, 0f);
      game_object.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);


      CreateText(game_object, new MyTextStyle
      {
        text = LOCATION_DISPLAY_NAMES[name],
        fontSize = 28,
        color = Color.white,
        pos = new Vector3(-40f, 10f, 0f),
        size = new Vector2(500f, 50f),
        textAnchor = TextAnchor.MiddleLeft,
        fontStyle = FontStyle.Normal
      });

      // Registered so RefreshAppUI can write the property's unpaid total over the "N/A"
      // placeholder.
      location_wages_text[name] = CreateText(game_object, new MyTextStyle
      {
        text = $"N/A",
        fontSize = 24,
        color = new Color(0.46f, 1.000f, 0.36f, 1.0f),
        pos = new Vector3(-40f, -15f, 0f),
        size = new Vector2(500f, 50f),
        textAnchor = TextAnchor.MiddleLeft,
        fontStyle = FontStyle.Normal
      });







      // Pay button
      var btnPay = new GameObject("PayWagesButton");
      var btnPayButton = CreateButton(game_object, btnPay, new ButtonStyle
      {
        backgroundColor = WagesManagerAppStyle.BUTTON_COLOR,
        btnSize = new Vector2(120f, 50f),
        btnPos = new Vector3(-40f, 0f, 0f),
        btnText = "Pay",
        fontSize = 24,
        textAnchor = TextAnchor.MiddleCenter,
        textColor = Color.white
      });

      // Assign click button
      btnPayButton.onClick.AddListener((Action)(() =>
      {
        // Pay all wages & refresh UI
        PayWagesForLocation(name);
        // Refreshes every total even when the payment was refused or there was nothing to pay.
        RefreshAppUI();

      }));



      // AutoPayWagesButton
      var btnAutoPayWages = new GameObject("AutoPayWagesButton");
      // Same seed-and-name key format the autopay coroutine reads, so this toggle decides whether
      // that property is paid automatically.
      string autopay_key = Config.game_seed + "_" + name;
      bool autopay_on = Config.autopay_locations.Value.GetValueOrDefault(autopay_key, false);
      var btnAutoPayWagesButton = CreateButton(game_object, btnAutoPayWages, new ButtonStyle
      {
        backgroundColor = autopay_on ? WagesManagerAppStyle.BUTTON_COLOR_GREEN : WagesManagerAppStyle.BUTTON_COLOR_RED,
        btnSize = new Vector2(175f, 50f),
        btnPos = new Vector3(130f, 0f, 0f),
        btnText = autopay_on ? "AutoPay: ON" : "AutoPay: OFF",
        fontSize = 24,
        textAnchor = TextAnchor.MiddleCenter,
        textColor = Color.white
      });
      // Captured so the click handler below can update the label text.
      var autopay_text = btnAutoPayWages.GetComponentInChildren<Text>();

      btnAutoPayWagesButton.onClick.AddListener((Action)(() =>
      {
        // Same toggle rule as the employee button: absent means off, and the first click adds
        // true. autopay_key was fixed when the row was built.
        if (Config.autopay_locations.Value.ContainsKey(autopay_key)) {
          Config.autopay_locations.Value[autopay_key] = !Config.autopay_locations.Value[autopay_key];
        } else {
          Config.autopay_locations.Value.Add(autopay_key, true);
        }
        Config.mod_config.SaveToFile();


        MelonLogger.Msg($"AutoPay for {name} is now {Config.autopay_locations.Value[autopay_key]}.");
        btnAutoPayWagesButton.GetComponent<Image>().color = Config.autopay_locations.Value[autopay_key] ? WagesManagerAppStyle.BUTTON_COLOR_GREEN : WagesManagerAppStyle.BUTTON_COLOR_RED;

        // Pay wages if autopay is enabled
        if (Config.autopay_locations.Value[autopay_key]) {
          AutoPayWagesFeature(0);
        }

        // Update text
        autopay_text.text = Config.autopay_locations.Value[autopay_key] ? "AutoPay: ON" : "AutoPay: OFF";
      }));




      // Open page button
      var btnOpenPage = new GameObject("OpenPageButton");
      var btnOpenPageButton = CreateButton(game_object, btnOpenPage, new ButtonStyle
      {
        backgroundColor = WagesManagerAppStyle.BUTTON_COLOR,
        btnSize = new Vector2(50f, 50f),
        btnPos = new Vector3(262f, 0f, 0f),
        btnText = ">",
        fontSize = 32,
        textAnchor = TextAnchor.MiddleCenter,
        textColor = Color.white
      });

      // Assign click button
      btnOpenPageButton.onClick.AddListener((Action)(() =>
      {
        // The page key is the property name, matching the keys Create uses for m_pages.
        ChangePage(name);
      }));

      return game_object;
    }

    // Home page of the app
    public GameObject CreateHomePage(GameObject app)
    {
      // Besides the layout, this method installs the sleep hook and starts the first autopay pass,
      // so it must run only after Config.game_seed is set.
      GameObject game_object = new GameObject("homepage");
      game_object.transform.parent = app.transform;
      game_object.transform.localScale = Vector3.one;
      game_object.transform.localPosition = Vector3.zero;
      game_object.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
      var basewrapper_rect_trans = game_object.AddComponent<RectTransform>();
      basewrapper_rect_trans.sizeDelta = PHONE_SCREEN_SIZE;


      // ####################################
      //          APP NAME
      // ####################################
      CreateText(game_object, new MyTextStyle
      {
        text = "Wages Manager",
        fontSize = 64,
        color = new Color(0.929412f, 0.580392f, 0.305882f),
        pos = new Vector3(0f, 530f, 0f),
        size = new Vector2(PHONE_SCREEN_SIZE.x, 100f),
        textAnchor = TextAnchor.MiddleCenter,
        fontStyle = FontStyle.Bold
      });

      // Create location rows
      GameObject rows = new GameObject("LocationRows");
      rows.transform.parent = game_object.transform;
      rows.transform.localScale = Vector3.one;
      rows.transform.localPosition = new Vector3(0f, 0f, 0f);
      rows.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
      var rows_rect_transform = rows.AddComponent<RectTransform>();
      rows_rect_transform.sizeDelta = new Vector2(PHONE_SCREEN_SIZE.x, 800f);


      // Create rows 
      for (int i = 0; i < LOCATION_NAMES.Count; i++)
      {
        string name = LOCATION_NAMES[i];
        // The row index sets the row's vertical position, so list order is display order.
        CreateHomePageLocationRow(i, rows, name);
      }




      // #####################################################
      // Main button for the app, PayWagesButton + WagesText + 
      // #####################################################
      var rowsBtn = new GameObject("PayAllWages");
      rowsBtn.transform.parent = game_object.transform;
      rowsBtn.transform.localScale = Vector3.one;
      rowsBtn.transform.localPosition = new Vector3(0f, -200f, 0f);
      rowsBtn.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);


      // Total wages text
      var total_wages_text_go = new GameObject("WagesText");
      total_wages_text_go.transform.parent = rowsBtn.transform;
      total_wages_text_go.transform.localScale = Vector3.one;
      total_wages_text_go.transform.localPosition = new Vector3(0f, 0f, 0f);
      total_wages_text_go.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
      // The total label is built by hand here rather than through CreateText, and is kept in a
      // field so RefreshAppUI can update it.
      total_wages_text = total_wages_text_go.AddComponent<Text>();
      // Filled at build time; later values come from RefreshAppUI.
      total_wages_text.text = $"Total wages for today: ${getTotalWages()}";
      total_wages_text.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
      total_wages_text.fontSize = 34;
      total_wages_text.color = Color.white;
      total_wages_text.alignment = TextAnchor.MiddleCenter;

      // Set anchors and size of the text
      var rect_transform = total_wages_text.GetComponent<RectTransform>();
      // Equal min and max anchors pin the label to one point 60% up its parent instead of
      // stretching it.
      rect_transform.anchorMin = new Vector2(0.5f, 0.6f);
      rect_transform.anchorMax = new Vector2(0.5f, 0.6f);
      rect_transform.anchoredPosition = Vector2.zero;
      rect_transform.sizeDelta = new Vector2(500f, 100f);



      // Add button
      var btnPay = new GameObject("BtnPayWages");
      var btnPayButton = CreateButton(rowsBtn, btnPay, new ButtonStyle
      {
        backgroundColor = WagesManagerAppStyle.BUTTON_COLOR,
        btnSize = new Vector2(220f, 60f),
        btnPos = new Vector3(0f, -75f, 0f),
        btnText = "Pay all wages",
        fontSize = 24,
        textAnchor = TextAnchor.MiddleCenter,
        textColor = Color.white
      });

      // Assign click button
      btnPayButton.onClick.AddListener((Action)(() =>
      {
        // Pay all wages & refresh UI
        MoneyManager money = UnityEngine.Object.FindObjectOfType<MoneyManager>();
        // Cash and total are read at click time, so a payment made elsewhere since the page opened
        // is already reflected.
        float cash = money.cashBalance;
        float total = getTotalWages();
        

        // With nothing owed, the handler only refreshes the UI.
        if (total == 0f)
        {
          MelonLogger.Msg("No wages to pay.");
          RefreshAppUI();
          return;
        }

        EmployeeManager employees = UnityEngine.Object.FindObjectOfType<EmployeeManager>();

        // When the total exceeds cash, nothing is paid and nobody is flagged; this branch does not
        // refresh the UI.
        if (total > cash)
        {
          MelonLogger.Msg($"Wages exceed your cash value. Wages: {total}, cash: {cash}");
          Notifications.SendNotification("ERROR", "Not enough money", Notifications.NotificationType.Error);
        }
        else {
          // One deduction for every unpaid wage, then every employee in the list is flagged;
          // employees already paid were excluded from the total, so flagging them again costs
          // nothing.
          money.ChangeCashBalance(-total, true, true);
          // Set PaidForToday to true for all employees
          for (int i = 0; i < employees.AllEmployees._size; i++) {
            // A failure on one employee is logged and the rest are still flagged.
            try
            {
              Employee employee = employees.AllEmployees[i];
              employee.PaidForToday = true;
            }
            catch (Exception e)
            {
              MelonLogger.Error($"Error paying wages for employee {i}: {e}");
            }
          }
          // Refreshed only in the success branch, after all flags are set.
          Notifications.SendNotification("Wages", "Paid all wages", Notifications.NotificationType.BANK_TRANSFER_SUCCESS);
          RefreshAppUI();
        }

      }));



      // Disable Beds Button
      bool beds_disabled = Config.disabled_beds.Value.GetValueOrDefault(Config.game_seed, false);
      // Keyed by the seed alone, so this is one per-save switch; this code only stores and shows
      // the flag.
      var btnBeds = new GameObject("BtnToggleBeds");
      var btnToggleBeds = CreateButton(rowsBtn, btnBeds, new ButtonStyle
      {
        backgroundColor = beds_disabled ? WagesManagerAppStyle.BUTTON_COLOR_GREEN : WagesManagerAppStyle.BUTTON_COLOR_RED,
        btnSize = new Vector2(220f, 60f),
        btnPos = new Vector3(0f, -175f, 0f),
        btnText = beds_disabled ? "Beds disabler: ON" : "Beds disabler: OFF",
        fontSize = 24,
        textAnchor = TextAnchor.MiddleCenter,
        textColor = Color.white
      });
      var btnText = btnToggleBeds.GetComponentInChildren<Text>();


      // Assign click button
      btnToggleBeds.onClick.AddListener((Action)(() =>
      {
        // Toggle no beds mode
        if (Config.disabled_beds.Value.ContainsKey(Config.game_seed))
        {
          // Same toggle rule as the autopay buttons: a missing key becomes true, an existing one
          // is flipped.
          Config.disabled_beds.Value[Config.game_seed] = !Config.disabled_beds.Value[Config.game_seed];
        }
        else
        {
          Config.disabled_beds.Value.Add(Config.game_seed, true);
        }
        Config.mod_config.SaveToFile();
        btnText.text = Config.disabled_beds.Value[Config.game_seed] ? "Beds disabler: ON" : "Beds disabler: OFF";
        btnToggleBeds.GetComponent<Image>().color = Config.disabled_beds.Value[Config.game_seed] ? WagesManagerAppStyle.BUTTON_COLOR_GREEN : WagesManagerAppStyle.BUTTON_COLOR_RED;
        MelonLogger.Msg($"No-beds mode is now {Config.disabled_beds.Value[Config.game_seed]}.");
      }));


      // Overtime Button
      bool overtime = Config.overtime_enabled.Value.GetValueOrDefault(Config.game_seed, false);
      // Also a per-save flag keyed by the seed; this code only stores and displays it.
      var btnOvertime = new GameObject("BtnToggleOvertime");
      var btnToggleOvertime = CreateButton(rowsBtn, btnOvertime, new ButtonStyle
      {
        backgroundColor = overtime ? WagesManagerAppStyle.BUTTON_COLOR_GREEN : WagesManagerAppStyle.BUTTON_COLOR_RED,
        btnSize = new Vector2(220f, 60f),
        btnPos = new Vector3(0f, -275f, 0f),
        btnText = overtime ? "Work 24/7: ON" : "Work 24/7: OFF",
        fontSize = 24,
        textAnchor = TextAnchor.MiddleCenter,
        textColor = Color.white
      });
      var btnOvertimeText = btnToggleOvertime.GetComponentInChildren<Text>();


      // Assign click button
      btnToggleOvertime.onClick.AddListener((Action)(() =>
      {
        // Toggle overtime
        if (Config.overtime_enabled.Value.ContainsKey(Config.game_seed))
        {
          // Missing means off, so the first click adds true.
          Config.overtime_enabled.Value[Config.game_seed] = !Config.overtime_enabled.Value[Config.game_seed];
        }
        else
        {
          Config.overtime_enabled.Value.Add(Config.game_seed, true);
        }
        Config.mod_config.SaveToFile();
        btnOvertimeText.text = Config.overtime_enabled.Value[Config.game_seed] ? "Work 24/7: ON" : "Work 24/7: OFF";
        btnToggleOvertime.GetComponent<Image>().color = Config.overtime_enabled.Value[Config.game_seed] ? WagesManagerAppStyle.BUTTON_COLOR_GREEN : WagesManagerAppStyle.BUTTON_COLOR_RED;
        MelonLogger.Msg($"Overtime is now {Config.overtime_enabled.Value[Config.game_seed]}.");
      }));





      // Add listener
      Il2CppSystem.Action<int> backup = TimeManager.onSleepEnd;
      // Starts at DateTime.MinValue, so the first sleep after the hook is installed always passes
      // the one-minute check.
      DateTime last_update = DateTime.MinValue;
      // Replaces the game's sleep-end delegate with one that first calls the delegate held before,
      // then runs autopay.
      TimeManager.onSleepEnd = (Action<int>)((int minsSlept) => {

        // Call the original method to ensure correct functionality
        backup.Invoke(minsSlept);

        // Custom logic here
        DateTime now = DateTime.UtcNow;

        // More than 1 minutes passed :O
        if ((now - last_update).TotalMinutes > 1)
        {
          // At most one pass per real-time minute; a pass starts 3 seconds after sleep ends and
          // resets the timer.
          AutoPayWagesFeature(3);
          last_update = now;
        }
      });

      // An initial pass 3 seconds after the page is built covers wages already owed when the app
      // is created.
      AutoPayWagesFeature(3);




      return game_object;
    }

    /// <summary>
    /// Builds the app: base setup, exit registration, reading the save's seed, then the root
    /// object, home page and one page per property, with only the home page shown.
    /// </summary>
    public override void Create()
    {
      base.Create();
      // my_app_cvs is read only after base.Create has run.
      Config.current_app = this.my_app_cvs;
      ExitEvents.Register(OnExit);

      // The seed is read before any page exists, because the page builders and the autopay
      // coroutine use it in every config key.
      var gameManager = UnityEngine.Object.FindObjectOfType<GameManager>();

      if (gameManager == null)
      {
        MelonLogger.Error("Could not find GameManager. Default save file used.");
        // Without a GameManager every save shares the "default" seed, and with it the same stored
        // toggles.
        Config.game_seed = "default";
      }
      else
      {
        // The seed is stored as text and prefixed to every config key.
        Config.game_seed = gameManager.seed.ToString();
        MelonLogger.Msg("Game seed: " + Config.game_seed);
      }


      GameObject app = new GameObject("WagesManagerApp");
      app.name = "WagesManagerApp";
      // The root is parented to the app canvas, and every page is built under it.
      app.transform.parent = my_app_cvs.transform;
      app.transform.localScale = Vector3.one;
      app.transform.localPosition = Vector3.zero;
      app.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
      var app_rect_transform = app.AddComponent<RectTransform>();
      app_rect_transform.sizeDelta = PHONE_SCREEN_SIZE;



      // Create background
      var app_background = CreateBackground(app, Vector2.zero, Vector3.zero, WagesManagerAppStyle.BACKGROUND_COLOR);
      app_background.GetComponent<RectTransform>().sizeDelta = PHONE_SCREEN_SIZE;



      // Create home
      m_pages["main"] = CreateHomePage(app);

      // Create locations page
      for (int i = 0; i < LOCATION_NAMES.Count; i++)
      {
        // Each property page is keyed by its name, the same key the home row's open button passes
        // to ChangePage.
        m_pages[LOCATION_NAMES[i]] = CreateLocationPage(app, LOCATION_NAMES[i]);
      }

      // CreateLocationPage leaves each property page hidden, and the home page is shown here, so
      // the app opens on "main".
      m_pages["main"].active = true;
    }



    /// <summary>
    /// Rewrites the overall unpaid total and each property's unpaid total; the employee Due labels
    /// are updated separately by UpdateEmployeeWagesText.
    /// </summary>
    public override void RefreshAppUI()
    {
      // Update total wages
      if (total_wages_text != null)
      {
        // Skipped before CreateHomePage has run and after Cleanup.
        total_wages_text.text = $"Total wages for today: ${getTotalWages()}";
      }

      // Update location wages
      foreach (KeyValuePair<string, Text> entry in location_wages_text)
      {
        string location = entry.Key;
        Text text = entry.Value;

        float wages = getTotalWagesForLocation(location);

        // Shows what is still owed, so a fully paid property reads "$0".
        text.text = $"${wages}";
      }

    }




    /// <summary>
    /// Registered with ExitEvents in Create: leaving from a property page returns to the home page,
    /// and only from the home page is the app hidden.
    /// </summary>
    public void OnExit()
    {
      // If the current page is the main page, then we can exit the app
      if (currentPage == "main")
      {
        // Hide the app
        HideApp();
      }
      else
      {
        // Else, change the page to the main page
        ChangePage("main");
      }
    }


    /// <summary>
    /// Switches the visible page; an unknown key only logs an error and leaves the current page and
    /// currentPage unchanged.
    /// </summary>
    public void ChangePage(string page)
    {
      if (m_pages.ContainsKey(page))
      {

        // Hide all pages
        foreach (KeyValuePair<string, GameObject> entry in m_pages)
        {
          // Every page is hidden first, so at most one is visible after the switch.
          entry.Value.active = false;
        }

        // Refresh UI
        RefreshAppUI();

        // If we go back to a location, refresh it's employee list
        if (LOCATION_NAMES.Contains(page))
        { 
          // Property pages get fresh rows on each visit, so hires, departures and paid states
          // since the last visit are shown.
          RefreshEmployeeRows(page);
        }


        // Show the specified page
        m_pages[page].active = true;
        currentPage = page;
        MelonLogger.Msg("Changed to page " + page);
      }
      else
      {
        // The current page stays visible in this case.
        MelonLogger.Error("Page " + page + " not implemented yet.");
      }
    }


    /// <summary>
    /// Back from a property page goes to the home page; only from the home page does the base back
    /// behaviour run.
    /// </summary>
    public override void OnBtnBackClick()
    {
      if (currentPage != "main")
      {
        ChangePage("main");
        return;
      }
      base.OnBtnBackClick();
    }



    /// <summary>
    /// After base cleanup, destroys the total label's object and clears the field so RefreshAppUI
    /// skips it; errors during this are ignored.
    /// </summary>
    public override void Cleanup()
    {
      base.Cleanup();

      // Remove any other objects you created here
      try
      {
        if (total_wages_text != null)
        {
          GameObject.Destroy(total_wages_text.gameObject);
          // Clearing the field is what makes RefreshAppUI's null check skip the destroyed label.
          total_wages_text = null;
        }
      }
      catch
      {
      }

    }





  }
}
