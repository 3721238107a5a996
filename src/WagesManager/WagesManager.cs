/*
 * MelonLoader mod entry that adds a WagesManagerApp to the phone and registers the mod's
 * preference entries. After each scene load it looks for an EmployeeManager, and only when one is
 * found does OnUpdate try to build the app. It retries each frame until the phone UI exists, then
 * waits five seconds in a coroutine before calling Create. Once the app is built, its Update runs
 * every frame.
 */
using System;
using System.Collections.Generic;
using MelonLoader;
using MelonLoader.Utils;

using Il2CppScheduleOne.Employees;
using Il2CppScheduleOne.Money;
using UnityEngine;
using HarmonyLib;
using Il2CppScheduleOne.UI.Phone;
using UnityEngine.UI;
using UnityEngine.Events;
using Il2CppScheduleOne.Persistence;
using CustomPhone;

[assembly: MelonInfo(typeof(WagesManager.WagesManager), "WagesManager", "1.0.0", "WagesManager")]

namespace WagesManager
{
	public class WagesManager : MelonMod
	{

		private EmployeeManager employee_mgr = null;
		private bool isInit = false;
		private bool is_initializing = false;
		private WagesManagerApp wages_app = null;
		private object init_routine = null;

		/// <summary>
		/// delay is in seconds. If Create throws, the partly built app is cleaned up and dropped.
		/// </summary>
		private System.Collections.IEnumerator _wait_init(int delay)
		{
			yield return new WaitForSeconds(delay);

			wages_app = new WagesManagerApp();
			try
			{
				wages_app.Create();
				this.isInit = true;
				this.is_initializing = false;
				MelonLogger.Msg("App created successfully. It will be shown when the phone is opened.");
			}
			catch (Exception e)
			{
				MelonLogger.Error($"Error creating WagesManager app: {e}");
				this.wages_app.Cleanup();
				this.wages_app = null;
			}
		}

		/// <summary>
		/// is_initializing stops OnUpdate from starting a second wait while the coroutine runs; it
		/// is cleared again when the UI is not ready, so the next frame retries.
		/// </summary>
		private void initialize()
		{
            this.is_initializing = true;

			// See if we can initialize the app
			if (!CustomPhoneApp.CanCreate())
			{
				MelonLogger.Msg("Waiting for Phone UI to be setup...");
				this.is_initializing = false;
				return;
			}

			// Initialize the app with a delay to prevent lag spike
            this.init_routine = MelonCoroutines.Start(this._wait_init(5));
        }


		public override void OnUpdate()
		{
			if (this.employee_mgr == null)
			{
				return;
			}

			if (!this.isInit)
			{
				if (this.is_initializing)
				{
					return;
				}

				// See if we can initialize the app
				this.initialize();
				return;
			}

			// Forwards the per-frame check that hides the app once the apps canvas closes.
			this.wages_app.Update();
		}


        /// <summary>
        /// In the Tutorial scene, and in any scene without an EmployeeManager, employee_mgr is left
        /// null, so OnUpdate stays idle. Otherwise the flags and app are reset so a fresh app is
        /// built for this scene.
        /// </summary>
        public override void OnSceneWasInitialized(int buildIndex, string sceneName)
        {
			// ExitEvents callbacks from the previous scene are dropped on every scene load.
			ExitEvents.callbacks.Clear();

			// A wait started in the previous scene is stopped, so it builds no second app in this one.
			if (this.init_routine != null)
			{
				MelonCoroutines.Stop(this.init_routine);
				this.init_routine = null;
			}

			MelonLogger.Msg("Scene loaded: " + sceneName);
			this.employee_mgr = null;

			// Custom scene check as tutorial has employee manager but different UI
			// Prevent accidentally clearing the app
			if (sceneName == "Tutorial")
			{
				return; 
			}

			this.employee_mgr = UnityEngine.Object.FindObjectOfType<EmployeeManager>();

			if (this.employee_mgr == null)
			{
				if (sceneName == "Main")
				{
					MelonLogger.Warning("Could not find employee manager. If you're playing online make sure you are the host.");
				}

				return;
			}

			this.is_initializing = false;
			this.isInit = false;
			this.wages_app = null;
		}

		/// <summary>
		/// Creates the WagesManagerConfig category, saved to WagesManagerConfig.cfg in the user
		/// data folder, and four entries stored on the static Config type, each a string-to-bool
		/// dictionary that starts empty.
		/// </summary>
		public override void OnInitializeMelon()
		{
			Config.mod_config = MelonPreferences.CreateCategory("WagesManagerConfig");
			Config.mod_config.SetFilePath(MelonEnvironment.UserDataDirectory + "/WagesManagerConfig.cfg");

			Config.autopay_locations = Config.mod_config.CreateEntry<Dictionary<string, bool>>(
				"autopay_enabled",
                new Dictionary<string, bool>() { },
				null,
				null,
				false
			);

			Config.autopay_employees = Config.mod_config.CreateEntry<Dictionary<string, bool>>(
				"autopay_employees",
				new Dictionary<string, bool>() { },
				null,
				null,
				false
			);

			Config.disabled_beds = Config.mod_config.CreateEntry<Dictionary<string, bool>>(
				"beds_disabled",
				new Dictionary<string, bool>() { },
				null,
				null,
				false
			);

			Config.overtime_enabled = Config.mod_config.CreateEntry<Dictionary<string, bool>>(
				"overtime_enabled",
				new Dictionary<string, bool>() { },
				null,
				null,
				false
			);
			
		}
	}
}
