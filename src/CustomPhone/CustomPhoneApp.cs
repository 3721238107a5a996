/*
 * Base class for custom apps added to the game's phone. Create finds the home screen and apps
 * canvases, then CreateHomeIcon clones the dealer management app as this app's canvas and relabels
 * the last icon under AppIcons, and CreateBackButton adds a BACK button to that canvas. ShowApp
 * and HideApp swap which of the two canvases is enabled and toggle the app canvas, with
 * RefreshAppUI as the subclass hook run on every show. The Create* helpers build buttons, text,
 * backgrounds and scroll lists using the built-in Arial font and sprites decoded from image byte
 * arrays. Update, called each frame, switches the app off once the apps canvas is disabled, and
 * Cleanup destroys the created objects and clears init so Create can run again.
 */
using System;
using MelonLoader;
using UnityEngine;
using UnityEngine.UI;
using HarmonyLib;

using Il2CppScheduleOne.UI.Phone;
using Il2CppScheduleOne.UI.Phone.Messages;
using Il2CppFluffyUnderware.DevTools.Extensions;
using Il2CppScheduleOne.PlayerScripts;
using Il2CppScheduleOne.Money;
using Il2CppScheduleOne;
using Il2CppScheduleOne.Persistence;
using Il2CppScheduleOne.Employees;

namespace CustomPhone
{
    public abstract class CustomPhoneApp
    {
        /// <summary>
        /// Width 650 by height 1200, shared by every app because it is static.
        /// </summary>
        public static Vector2 PHONE_SCREEN_SIZE = new Vector2(650, 1200);


        /// <summary>
        /// Settings read by CreateButton: btnPos becomes the local position within the parent,
        /// btnSize the RectTransform size, and the text fields style a child Text stretched over
        /// the button.
        /// </summary>
        public struct ButtonStyle
        {
            public Color backgroundColor;
            public Vector3 btnPos;
            public Vector2 btnSize;
            public string btnText;
            public int fontSize;
            public TextAnchor textAnchor;
            public Color textColor;
        }

        /// <summary>
        /// Settings read by CreateButtonImage; image holds encoded image bytes that are decoded
        /// into the button's sprite.
        /// </summary>
        public struct ButtonImageStyle
        {
            public Color backgroundColor;
            public Vector3 btnPos;
            public Vector2 btnSize;
            public byte[] image;
        }

        /// <summary>
        /// Settings read by CreateText; pos is assigned to anchoredPosition, so its z component is
        /// dropped by the Vector3 to Vector2 conversion.
        /// </summary>
        public struct MyTextStyle
        {
            public Color color;
            public int fontSize;
            public FontStyle fontStyle;
            public Vector3 pos;
            public Vector2 size;
            public string text;
            public TextAnchor textAnchor;
        }

        /// <summary>
        /// Only stores the values; no UI is built until Create is called. id also names the cloned
        /// canvas and appears in log lines, title becomes the home icon label, and icon is decoded
        /// into the icon sprite.
        /// </summary>
        public CustomPhoneApp(string id, string title, byte[] icon)
        {
            this.id = id;
            this.title = title;
            this.icon = icon;
        }
        
        /// <summary>
        /// Needs my_app_cvs, so it must run after CreateHomeIcon. Following CreateButton's rules,
        /// the button sits at local (0, -677) in the app canvas and measures 180 by 90 units. The
        /// GameObject is kept in btnBackGO so that Cleanup can destroy it.
        /// </summary>
        protected void CreateBackButton()
        {
            btnBackGO = new GameObject("BtnBack");
            Button btn = CreateButton(my_app_cvs, btnBackGO, new ButtonStyle
            {
                backgroundColor = new Color(0.25f, 0.15f, 0.1f),
                btnSize = new Vector2(180, 90),
                btnPos = new Vector3(0, -677, 0),

                btnText = "BACK",
                fontSize = 24,
                textAnchor = TextAnchor.MiddleCenter,
                textColor = Color.white
            });

            // Routed through the virtual OnBtnBackClick so subclasses can change what BACK does;
            // the explicit Action cast gives the lambda a delegate type for AddListener.
            btn.onClick.AddListener((Action)(() => { OnBtnBackClick(); }));
        }

        /// <summary>
        /// Builds the app canvas by cloning the game's dealer management app and stripping its
        /// DealerManagementApp component and Container child, then takes over a home screen icon
        /// for this app.
        /// </summary>
        protected void CreateHomeIcon()
        {
            var appIcons = GameObject.Find("AppIcons");
            if (appIcons == null)
            {
                MelonLogger.Error("Could not find AppIcons object.");
                return;
            }


            MelonLogger.Msg("Finding dealer app as template...");

            // FindChild is called on AppsCanvas, so Create must have set AppsCanvas before this
            // runs.
            GameObject dealer_app = AppsCanvas.transform.FindChild("DealerManagement").gameObject;
            MelonLogger.Msg("Found dealer app!");

            my_app_cvs = UnityEngine.Object.Instantiate(dealer_app);
            my_app_cvs.name = id;


            MelonLogger.Msg("Deleting cloned dealer app's extra data...");
            my_app_cvs.GetComponent<DealerManagementApp>().Destroy();
            MelonLogger.Msg("Cloned dealer app's extra data has been deleted!");

            // Reparented under AppsCanvas and reset to the parent's origin with unit scale and a
            // 90 degree z rotation, the same rotation ApplyRotationFix gives a transform.
            my_app_cvs.transform.parent = AppsCanvas.transform;

            MelonLogger.Msg("Deleting unused container...");
            my_app_cvs.transform.FindChild("Container").gameObject.Destroy();
            MelonLogger.Msg("Deleted unused container!");

            my_app_cvs.transform.localPosition = Vector3.zero;
            my_app_cvs.transform.localScale = Vector3.one;
            my_app_cvs.transform.localRotation = Quaternion.Euler(0, 0, 90);

            

            MelonLogger.Msg("Setting app icon label...");
            // The icon is taken to be whatever is the last child of AppIcons at this moment; its
            // Label text and the image under Mask are then overwritten.
            app_icon = appIcons.transform.GetChild(appIcons.transform.childCount - 1).gameObject;
            app_icon.transform.FindChild("Label").gameObject.GetComponent<Text>().text = title;
            MelonLogger.Msg("App icon label set!");

            MelonLogger.Msg("Setting app icon image...");
            // The 2 by 2 texture is only a starting size; LoadImage resizes it to the decoded
            // image, so the sprite rect below covers the whole image, with its pivot at the
            // centre.
            var texture_icon = new Texture2D(2, 2);
            ImageConversion.LoadImage(texture_icon, icon);

            var spriteIcon = Sprite.Create(
                texture_icon,
                new Rect(0f, 0f, texture_icon.width, texture_icon.height),
                new Vector2(0.5f, 0.5f)
            );
            var image_ref = app_icon.transform.FindChild("Mask").GetChild(0).GetComponent<Image>();
            image_ref.sprite = spriteIcon;
            MelonLogger.Msg("App icon image set!");

            MelonLogger.Msg("Setting app icon button...");
            app_btn = app_icon.GetComponent<Button>();

            // Tapping the home icon calls the virtual ShowApp.
            app_btn.onClick.AddListener((Action)(() =>
            {
                ShowApp();
            }));
            MelonLogger.Msg("App icon button set!");

            // The canvas starts hidden until ShowApp activates it.
            my_app_cvs.SetActive(false);
        }

        /// <summary>
        /// Reparents btnGO under parent and adds the Button and Image; adding the Image gives btnGO
        /// the RectTransform that the following lines size.
        /// </summary>
        public Button CreateButton(GameObject parent, GameObject btnGO, ButtonStyle style)
        {
            btnGO.transform.parent = parent.transform;

            Button btn = btnGO.AddComponent<Button>();
            Image img = btnGO.AddComponent<Image>();
            img.color = style.backgroundColor;

            // Anchors are a single point at 50% width and 40% height, but the later localPosition
            // assignment overrides the zero anchoredPosition, so btnPos decides the final spot
            // relative to the parent's pivot.
            RectTransform rectTransform = btnGO.GetComponent<RectTransform>();
            rectTransform.anchorMin = new Vector2(0.5f, 0.40f);
            rectTransform.anchorMax = new Vector2(0.5f, 0.40f);
            rectTransform.anchoredPosition = Vector2.zero; // Centered by default
            rectTransform.sizeDelta = style.btnSize; // Button dimensions

            btnGO.transform.localScale = Vector3.one;
            btnGO.transform.localPosition = style.btnPos;
            btnGO.transform.localRotation = Quaternion.Euler(0, 0, 0);

            // The child label is stretched over the button's full rect by zero offsets, so
            // textAnchor aligns the text within the btnSize area.
            GameObject btnCont = new GameObject("ButtonText");
            btnCont.transform.parent = btnGO.transform;
            btnCont.transform.localScale = Vector3.one;
            btnCont.transform.localPosition = Vector3.zero;
            btnCont.transform.localRotation = Quaternion.Euler(0, 0, 0);

            Text text = btnCont.AddComponent<Text>();
            text.text = style.btnText;

            // The engine's built-in Arial font is looked up again on every call.
            Font arial = Resources.GetBuiltinResource<Font>("Arial.ttf");
            text.font = arial;

            text.fontSize = style.fontSize;
            text.alignment = style.textAnchor;
            text.color = style.textColor;

            RectTransform textRectTransform = text.GetComponent<RectTransform>();
            textRectTransform.anchorMin = Vector2.zero; // Stretch across the button
            textRectTransform.anchorMax = Vector2.one;  // Stretch across the button
            textRectTransform.offsetMin = Vector2.zero; // No offset
            textRectTransform.offsetMax = Vector2.zero; // No offset

            return btn;
        }

        /// <summary>
        /// Creates a Text object under parent, anchored at the parent's centre, so style.pos is an
        /// offset from that centre and style.size is the text box.
        /// </summary>
        public Text CreateText(GameObject parent, MyTextStyle style)
        {
            GameObject text_obj = new GameObject("Text");
            text_obj.transform.parent = parent.transform;
            text_obj.transform.localScale = Vector3.one;
            text_obj.transform.localPosition = Vector3.zero;
            text_obj.transform.localRotation = Quaternion.Euler(0, 0, 0);

            Text text = text_obj.AddComponent<Text>();
            text.text = style.text;

            Font arial = Resources.GetBuiltinResource<Font>("Arial.ttf");
            text.font = arial;

            text.fontSize = style.fontSize;
            text.alignment = style.textAnchor;
            text.color = style.color;
            text.fontStyle = style.fontStyle;

            RectTransform textRectTransform = text.GetComponent<RectTransform>();

            textRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            textRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            textRectTransform.anchoredPosition = style.pos;
            textRectTransform.sizeDelta = style.size; // Text dimensions


            return text;
        }

        /// <summary>
        /// Like CreateButton, except the Image shows a sprite decoded from style.image and no label
        /// is created; positioning follows the same anchor and localPosition rules.
        /// </summary>
        public Button CreateButtonImage(GameObject parent, GameObject btnGO, ButtonImageStyle style)
        {
            btnGO.transform.parent = parent.transform;

            Button btn = btnGO.AddComponent<Button>();
            Image img = btnGO.AddComponent<Image>();

            var texture_img = new Texture2D(2, 2);
            ImageConversion.LoadImage(texture_img, style.image);

            var sprite = Sprite.Create(
                texture_img,
                new Rect(0f, 0f, texture_img.width, texture_img.height),
                new Vector2(0.5f, 0.5f)
            );

            img.sprite = sprite;



            RectTransform rectTransform = btnGO.GetComponent<RectTransform>();
            rectTransform.anchorMin = new Vector2(0.5f, 0.40f);
            rectTransform.anchorMax = new Vector2(0.5f, 0.40f);
            rectTransform.anchoredPosition = Vector2.zero; // Centered by default
            rectTransform.sizeDelta = style.btnSize; // Button dimensions

            btnGO.transform.localScale = Vector3.one;
            btnGO.transform.localPosition = style.btnPos;
            btnGO.transform.localRotation = Quaternion.Euler(0, 0, 0);

            return btn;
        }

        /// <summary>
        /// Creates an Image child tinted with bgColor; when image bytes are given they become its
        /// sprite and bgColor then tints that sprite, with white leaving it unchanged. It is
        /// anchored at the parent's centre, then placed by position.
        /// </summary>
        public GameObject CreateBackground(GameObject parent, Vector2 size, Vector3 position, Color bgColor, byte[] image = null)
        {
            var background_go = new GameObject("Background");
            background_go.transform.parent = parent.transform;

            Image img = background_go.AddComponent<Image>();
            img.color = bgColor;

            if (image != null)
            {
                var texture_img = new Texture2D(2, 2);
                ImageConversion.LoadImage(texture_img, image);

                var sprite = Sprite.Create(
                    texture_img,
                    new Rect(0f, 0f, texture_img.width, texture_img.height),
                    new Vector2(0.5f, 0.5f)
                );

                img.sprite = sprite;
            }


            RectTransform rectTransform = background_go.GetComponent<RectTransform>();
            rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            rectTransform.anchoredPosition = Vector2.zero; // Centered by default
            rectTransform.sizeDelta = size; // Background dimensions


            background_go.transform.localScale = Vector3.one;
            background_go.transform.localPosition = position;
            background_go.transform.localRotation = Quaternion.Euler(0, 0, 0);


            return background_go;
        }

        /// <summary>
        /// Clones the scroll view from the game's Messages app by its full scene path, wraps it in
        /// a ScrollContainer sized to size, and returns the ScrollRect's content object, where
        /// callers add list rows.
        /// </summary>
        public GameObject CreateScrollView(GameObject app, Vector2 size, Vector3 position)
        {
            var template = GameObject.Find("Camera/OverlayCamera/GameplayMenu/Phone/phone/AppsCanvas/Messages/Container/Home/Scroll View");
            GameObject scrollObj = new GameObject("ScrollContainer");
            scrollObj.transform.parent = app.transform;

            scrollObj.transform.localScale = Vector3.one;
            scrollObj.transform.localPosition = position;
            scrollObj.transform.localRotation = Quaternion.Euler(0, 0, 0);

            var scroll_rt = scrollObj.AddComponent<RectTransform>();
            scroll_rt.sizeDelta = size; // Scroll view dimensions

            var scroll_go = UnityEngine.Object.Instantiate(template, scrollObj.transform);
            scroll_go.name = "ScrollView";
            scroll_go.transform.localPosition = new Vector3(0, 0, 0);
            scroll_go.transform.localScale = Vector3.one;
            scroll_go.transform.localRotation = Quaternion.Euler(0, 0, 0);

            // Clear all gameobjects in scroll/viewport/content
            var viewport = scroll_go.transform.FindChild("Viewport");
            var content = viewport.FindChild("Content");
            for (int i = 0; i < content.childCount; i++)
            {
                content.GetChild(i).gameObject.Destroy();
            }

            // The returned object is read from the ScrollRect itself, so callers get the object
            // that the ScrollRect actually scrolls.
            var scroll_content = scroll_go.GetComponent<ScrollRect>().content;

            return scroll_content.gameObject;
        }

        /// <summary>
        /// Kept so Cleanup can destroy the back button.
        /// </summary>
        public GameObject btnBackGO = null;
        /// <summary>
        /// The default back action only hides the app; overrides can navigate within the app
        /// instead.
        /// </summary>
        public virtual void OnBtnBackClick()
        {
            HideApp();
        }

        /// <summary>
        /// Set by Create only after every step has succeeded; Update does nothing while it is
        /// false.
        /// </summary>
        public bool init = false;
        public GameObject app_icon = null;
        public GameObject my_app_cvs = null;
        public Button app_btn = null;

        /// <summary>
        /// Empty hook called at the end of every ShowApp, so subclasses can rebuild their content
        /// each time the app opens.
        /// </summary>
        public virtual void RefreshAppUI()
        {

        }

        /// <summary>
        /// Hides the home screen canvas, shows the apps canvas and activates this app's canvas,
        /// then records app_was_last_open so Update can react when the apps canvas is later
        /// disabled.
        /// </summary>
        public virtual void ShowApp()
        {
            MelonLogger.Msg("Showing app " + id + "...");

            HomeScreenCanvas.enabled = false;
            AppsCanvas_Canvas.enabled = true;
            app_was_last_open = true;

            my_app_cvs.active = true;


            RefreshAppUI();
            MelonLogger.Msg("App " + id + " is now shown!");
        }

        /// <summary>
        /// True while this app is showing; Update compares it with the apps canvas state every
        /// frame.
        /// </summary>
        public bool app_was_last_open = false;
        /// <summary>
        /// Reverses ShowApp: brings back the home screen canvas and switches off both the apps
        /// canvas and this app's canvas.
        /// </summary>
        public virtual void HideApp()
        {
            MelonLogger.Msg("Hiding app " + id + "...");
            HomeScreenCanvas.enabled = true;
            AppsCanvas_Canvas.enabled = false;
            app_was_last_open = false;

            my_app_cvs.active = false;

            MelonLogger.Msg("App " + id + " is now hidden!");
        }

        // Stuff used to create the app
        public GameObject HomeScreen = null;
        /// <summary>
        /// Set by Create; ShowApp and HideApp toggle these two canvases, so they need Create to
        /// have filled them first.
        /// </summary>
        public Canvas HomeScreenCanvas = null;
        public GameObject AppsCanvas = null;
        public Canvas AppsCanvas_Canvas = null;

        public string id;
        public string title;
        public byte[] icon;

        /// <summary>
        /// Rotates t by 90 degrees about z and resets each direct child's rotation to zero;
        /// grandchildren keep their own rotations.
        /// </summary>
        public virtual void ApplyRotationFix(Transform t)
        {
            t.localRotation = Quaternion.Euler(0, 0, 90);
            for (int i = 0; i < t.childCount; i++)
            {
                Transform child = t.GetChild(i);

                if (child == null)
                {
                    MelonLogger.Warning("Child was null?");
                    continue;
                }

                child.localRotation = Quaternion.Euler(0, 0, 0);
            }
        }

        /// <summary>
        /// True only when both AppIcons and AppsCanvas exist in the scene, using Unity's
        /// object-to-bool check.
        /// </summary>
        public static bool CanCreate()
        {
            return GameObject.Find("AppIcons") && GameObject.Find("AppsCanvas");
        }
        /// <summary>
        /// Each destroy sits in its own try, so one failure does not stop the rest. The fields are
        /// nulled and init is cleared so that Update goes idle and Create can be called again.
        /// </summary>
        public virtual void Cleanup()
        {
            try
            {
                if (my_app_cvs != null)
                {
                    GameObject.Destroy(my_app_cvs);
                    my_app_cvs = null;
                }
            } catch { }

            try
            {
                if (app_icon != null)
                {
                    GameObject.Destroy(app_icon);
                    app_icon = null;
                }
            } catch { }

            try
            {
                if (btnBackGO != null)
                {
                    GameObject.Destroy(btnBackGO);
                    btnBackGO = null;
                }
            } catch { }

            init = false;
        }
        /// <summary>
        /// Looks up HomeScreen and AppsCanvas along with their Canvas components; if any is missing
        /// it logs and returns without throwing, leaving init false. It throws only when CanCreate
        /// fails, then builds the icon and app canvas before the back button, which needs that
        /// canvas.
        /// </summary>
        public virtual void Create()
        {
            MelonLogger.Msg("Finding HomeScreen...");
            HomeScreen = GameObject.Find("HomeScreen");
            if (HomeScreen == null)
            {
                MelonLogger.Error("Could not find HomeScreen object.");
                return;
            }
            MelonLogger.Msg("Found HomeScreen!");

            MelonLogger.Msg("Finding HomeScreen canvas...");
            HomeScreenCanvas = HomeScreen.GetComponent<Canvas>();
            if (HomeScreenCanvas == null)
            {
                MelonLogger.Error("Could not find HomeScreen canvas.");
                return;
            }
            MelonLogger.Msg("Found HomeScreen canvas!");


            MelonLogger.Msg("Finding AppsCanvas...");
            AppsCanvas = GameObject.Find("AppsCanvas");
            if (AppsCanvas == null)
            {
                MelonLogger.Error("Could not find AppsCanvas object.");
                return;
            }
            MelonLogger.Msg("Found AppsCanvas!");

            MelonLogger.Msg("Finding AppsCanvas canvas...");
            AppsCanvas_Canvas = AppsCanvas.GetComponent<Canvas>();
            if (AppsCanvas_Canvas == null)
            {
                MelonLogger.Error("Could not find AppsCanvas canvas.");
                return;
            }
            MelonLogger.Msg("Found AppsCanvas canvas!");

            MelonLogger.Msg("Looking if we can create the app...");
            if (!CanCreate())
            {
                throw new Exception("Cannot create at the moment, use CanCreate. This UI can only be created ingame after the phone has been initialized.");
            }

            MelonLogger.Msg("Phone UI is ready, creating app...");
            CreateHomeIcon();
            CreateBackButton();
            MelonLogger.Msg("App created successfully.");

            init = true;
        }
        /// <summary>
        /// Example: while the app is open, app_was_last_open is true. When the apps canvas is
        /// disabled elsewhere, the next call deactivates my_app_cvs and the flag copies the now
        /// false state, so later frames do nothing until ShowApp runs again.
        /// </summary>
        public virtual void Update()
        {
            if (!init)
            {
                return;
            }

            if (my_app_cvs == null)
            {
                return;
            }

            bool is_main_app_closed = AppsCanvas_Canvas.enabled == false;
            if (app_was_last_open && is_main_app_closed)
            {
                my_app_cvs.active = false;
            }
            app_was_last_open = my_app_cvs.active;
        }
    }
}
