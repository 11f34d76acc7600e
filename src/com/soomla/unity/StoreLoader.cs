/*
 * Runs a book store screen as a Unity MonoBehaviour. Update drives a state machine on `status`
 * (init, loading, store, coin page) alongside a landing page, and OnGUI redraws the store, popups
 * and spinner every GUI pass. Store data starts in InitStore, which loads a cached title-list XML
 * or downloads it. ProcessBooks turns that XML into Book objects keyed by id, initializes
 * StoreController with them, then loads covers and resumes downloads for owned books. Buying runs
 * through BuyBook, which charges with StoreInventory and then starts DownloadBundles and GetXML to
 * save a book's bundles and page XML under persistentDataPath. Coroutines raise popups by setting
 * the shared msgtype and IsMessage fields, and GUI buttons clear them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System;
using System.Text;
using JsonFx.Json;
using ArabicSupport;

namespace com.soomla.unity
{
    /*MsgTypes Indicates the type of message to be displayed
     *{
     *      NetworkConfirmation: is when the player is trying to download from an unknown network ass from 3G or gprs.
     *      NetworkError: when he is disconnected.
     *      DownloadError: if there was an error while downloading the scene data ass background and framing design.
     *      NoCoinsError: when the player don't have enough coins to buy the book.
     *      DiscountCodeError: when the user enters a wrong code
     *      DiscountCodeEntered: when the code is correct
     *      EnterCode: a text field appears where he can enter a discount code.
     *}
     */
    public class StoreLoader : MonoBehaviour
    {
        /// <summary>
        /// Analytics logger taken in Start from the NerdFlurryUI component on the "Analytics"
        /// object. It receives the LogEvent and EndTimedEvent calls for the store, the coin page
        /// and coin-pack clicks.
        /// </summary>
        NerdFlurry mNerdFlurry;
        private List<DiscountCode> Books_Discounts;
        public AudioClip buttonclick;
        /// <summary>
        /// AudioSource on this object; Start gives it the buttonclick clip, and the button handlers
        /// call Play on it.
        /// </summary>
        private AudioSource soundsource;
        /*
        ** ArabicWidth is used to regulate the width of the txt before drawn on the gui.
        ** IsLoadingPage: When it is ture: it shows the loading page: one, but it becomes false, it shows the book store.
        ** isDragging: when the player is dragging the screen.
        ** IsDetailedView: is a switch to enable or disable the drawing of the description.
        ** IsMessage: a switch to enable and make the display of the alert massages which indicates connectivity and downloading ... possible.
        ** isrestore: indicates if the player clicked Restore and as soon as it is finished this variable will be set to false.
        */
        private float p, ArabicWidth;
        /// <summary>
        /// Top-left origin of the book grid. StoreScreen resets it to (10, 100) on every pass, so
        /// every y position in the grid is offset by 100 from the top of the scroll content.
        /// </summary>
        private Vector2 pos;
        /// <summary>
        /// Column of the grid cell being drawn, 0 to 2; StoreScreen moves to the next row after the
        /// third column.
        /// </summary>
        private int col = 0;
        /// <summary>
        /// Row of the grid cell being drawn; StoreScreen resets it at the start of each pass and
        /// increments it after every third book.
        /// </summary>
        private int row = 0;
        /// <summary>
        /// Scratch y coordinate that StoreScreen recomputes before drawing each element of a book
        /// card.
        /// </summary>
        private float drawY, scaleX;
        /// <summary>
        /// Screen resolution saved just before the coin page forces 1280x800; the coin page's back
        /// tap restores it.
        /// </summary>
        private Resolution BackupResolution;
        private float productSize, totalHeight, ExtraHeight;
        private Color backupColor;
        private Vector3 colorval;
        private Color nameColor;
        private int backupfontsize;
        /// <summary>
        /// True while a discount-code request is in flight. It hides the code text field, blocks
        /// the OK and cancel hit areas and shows the rotating spinner.
        /// </summary>
        private bool sendingreq;
        /// <summary>
        /// Empty GUISkin created in Start. Image buttons and popups draw under it; labels switch to
        /// the default skin by setting GUI.skin to null.
        /// </summary>
        private GUISkin customGUISkin;
        private GUIStyle customGUIStyle;
        public Texture Spinner;
        /*
        **resvector indicates the resolution of the messages images
        */
        private Vector2 resvector = new Vector2(1024, 800);
        /// <summary>
        /// Size of the virtual canvas: backgrounds, the scroll view and the header are laid out in
        /// 1280x800 units, and ResizeGUI maps rectangles from it to real screen pixels.
        /// </summary>
        private Vector2 fullresvector = new Vector2(1280, 800);
        /// <summary>
        /// Discount code typed in the EnterCode popup, capped at 50 characters by the text field.
        /// It is cleared when the popup opens and when a wrong code is retried.
        /// </summary>
        private string stringToEdit = string.Empty;
        /// <summary>
        /// Language switch read from the "IsArabic" PlayerPrefs key. It picks the "_Ar" textures,
        /// the Arabic fonts, right alignment and the FormatString wrapping.
        /// </summary>
        private bool IsArabic = true;
        public float vpadding = 5, hpadding = 5;
        /// <summary>
        /// Pointer position the current drag is measured from; Update moves it forward every frame
        /// while dragging.
        /// </summary>
        private Vector2 startTouch = Vector2.zero;
        /// <summary>
        /// Scroll offset of the book grid. Update changes it by drag deltas, and
        /// GUI.BeginScrollView clamps it each pass.
        /// </summary>
        private Vector2 booksScrollPosition = Vector2.zero;
        /// <summary>
        /// _loadComplete hides the startup spinner. IsMessage marks a popup as open. _MaybeButton
        /// stays true for a touch that has not moved more than 3 pixels in one frame, so its
        /// release counts as a tap.
        /// </summary>
        private bool _loadComplete, isDragging, IsDetailedView, IsMessage, IsLoadingPage, _MaybeButton;
        /// <summary>
        /// Which popup is shown; none means no popup. Coroutines set it and button handlers reset
        /// it.
        /// </summary>
        private StoreLoader.MsgTypes msgtype = StoreLoader.MsgTypes.none;
        /// <summary>
        /// selectedrow is the grid row whose details panel is open. DownloadingBook is the id being
        /// bought or downloaded, -1 when idle. BClicked and DBClicked hold the book id whose buy or
        /// demo button is pending. XMLTrials counts failed XML downloads for both InitStore and
        /// GetXML and is never reset.
        /// </summary>
        private int selectedrow = -1, DownloadingBook = -1, XMLTrials = 0, BClicked = -1, DBClicked = -1;
        /// <summary>
        /// True once downloading the title list is allowed, after a LAN check or the user's OK on
        /// mobile data; InitStore then skips checkconnection.
        /// </summary>
        private bool DownloadXML;
        /// <summary>
        /// Height reserved for the details panel below the selected row. StoreScreen only ever
        /// raises it to fit the measured text.
        /// </summary>
        public float DetailsHeight = 0;
        public Font font, NameFont, ArabicFont, ArabicNameFont, ArabicDownloadingFont;
        public GameObject CoinPagePrefab, LoadingPagePrefab;
        private Ray ray;
        private RaycastHit hit;
        /*
        ** IsStore: the player can navigate through the book store
        ** IsCoinPage: when player clicks coins, he is navigated to the AddCoins page
        */
        public Status status = Status.IsIntitStore;
        /// <summary>
        /// coinpageisrunning and loadingpageisrunning record that the matching prefab has been
        /// instantiated. storeisrunning keeps InitStore from starting again every frame.
        /// _startdownloading is set by checkconnection when a book download may begin right away.
        /// </summary>
        private bool _storeloading = false, AfterDetails, coinpageisrunning= false, loadingpageisrunning = false, storeisrunning = false, _startdownloading = false;
        /// <summary>
        /// Catalogue of all books keyed by id. ProcessBooks builds it once; it stays null until
        /// then, and later calls reuse it.
        /// </summary>
        private Dictionary<int, Book> books;
        /// <summary>
        /// Key of the book whose card is highlighted and whose details are shown, or -1 for none.
        /// </summary>
        private int clickedbook = -1;
        private string featuresText = string.Empty;
        public static StoreLoader instance = null;
        public static ExampleEventHandler handler;
        /// <summary>
        /// isrestore is true while a restore is running. ProcessBooks then runs RestoringData
        /// instead of CheckDownloading, and clearing it stops RestoringData's loop.
        /// </summary>
        private bool isrestore = false, startrestore = false;
        /// <summary>
        /// Static demo switch; BooksEmpty clears it.
        /// </summary>
        public static bool DemoMode = false;
        /// <summary>
        /// Demo flag a book had before a buy press set it to false. BuyBook puts it back when the
        /// purchase fails for lack of coins and the book is not in the owned list.
        /// </summary>
        public bool OrigDemo = false;

        /// <summary>
        /// Runs once. It saves the resolution, forces landscape, hooks up analytics and the click
        /// sound, reads the language, clears Unity's bundle cache and builds the empty skin. It
        /// then allows auto-rotation between the two landscape orientations only.
        /// </summary>
        void Start()
        {
            BackupResolution = Screen.currentResolution;
            // Any non-landscape orientation is replaced by LandscapeLeft; later in this method
            // AutoRotation is enabled with the portrait directions turned off.
            if (Screen.orientation != ScreenOrientation.LandscapeLeft && Screen.orientation != ScreenOrientation.LandscapeRight && Screen.orientation != ScreenOrientation.Landscape)
                Screen.orientation = ScreenOrientation.LandscapeLeft;
            mNerdFlurry = GameObject.Find("Analytics").GetComponent<NerdFlurryUI>().mNerdFlurry;
            soundsource = this.gameObject.GetComponent<AudioSource>();
            soundsource.clip = buttonclick;
            Resources.UnloadUnusedAssets();
            // Makes the first Update instantiate the landing page prefab.
            IsLoadingPage = true;
            // PlayerPrefs.GetString returns an empty string for a missing key, which gives false
            // here. Any other stored text must parse as a Boolean such as "True" or "False", or
            // Convert.ToBoolean throws.
            IsArabic = (PlayerPrefs.GetString("IsArabic") != null && PlayerPrefs.GetString("IsArabic") != string.Empty) ? Convert.ToBoolean(PlayerPrefs.GetString("IsArabic")) : false;
            // Caching.CleanCache only clears Unity's download cache; the bundles and covers this
            // class saves with File.WriteAllBytes live under persistentDataPath and are not
            // touched.
            Caching.CleanCache();
            customGUISkin = ScriptableObject.CreateInstance<GUISkin>();
            customGUIStyle = new GUIStyle();
            customGUIStyle.stretchWidth = true;
            customGUIStyle.stretchHeight = true;
            customGUIStyle.fixedWidth = 0;
            customGUIStyle.fixedHeight = 0;
            customGUIStyle.border = new RectOffset(0, 0, 0, 0);
            Screen.orientation = ScreenOrientation.AutoRotation;
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
        }

        /// <summary>
        /// Per-frame input and state handling: it starts store init once, turns taps into raycast
        /// hits on the landing page and coin page, and scrolls the store by dragging. The blocks
        /// are independent ifs, so the landing-page block can run in the same frame as the store
        /// block.
        /// </summary>
        void Update()
        {
            #region "INIT"

            // Fires once per init: status leaves IsIntitStore and storeisrunning stays true.
            // Setting status back to IsIntitStore with storeisrunning false, as the StorePicket
            // tap and BooksEmpty do, runs InitStore again.
            if (status == Status.IsIntitStore && !storeisrunning)
            {
                storeisrunning = true;
                status = Status.IsDownloading;
                // Timed event, closed by EndTimedEvent("Store") when the landing page is shown.
                mNerdFlurry.LogEvent("Store", true);
                StartCoroutine(InitStore());
            }
            #endregion
            #region "LANDING"
            if (IsLoadingPage)
            {
                if (loadingpageisrunning)
                {
                    // Tap detection: Began marks a candidate, and any single Moved frame with a
                    // delta above 3 pixels cancels it. For example, a finger drifting 2 pixels per
                    // frame still counts as a tap, while one 5-pixel jump makes it a drag.
                    foreach (Touch t in Input.touches)
                    {
                        if (t.phase == TouchPhase.Began)
                        {
                            _MaybeButton = true;
                        }
                        if (t.phase == TouchPhase.Moved)
                        {
                            if (t.deltaPosition.magnitude > 3)
                                _MaybeButton = false;
                        }
                        if (t.phase == TouchPhase.Ended && _MaybeButton)
                        {
                            ray = Camera.main.ScreenPointToRay(new Vector3(t.position.x, t.position.y, -8));
                            if (Physics.Raycast(ray.origin, ray.direction, out hit))
                            {
                                // The landing page can only be left while its LandingPage.credits
                                // is None. Destroying it and resetting these flags sends the next
                                // Update back through InitStore.
                                if (hit.collider.gameObject.CompareTag("StorePicket") && GameObject.FindGameObjectWithTag("LoadingPage").GetComponent<LandingPage>().credits == LandingPage.CreditsStatus.None) //this shouldn't happen unless landing page is finished.
                                {
                                    Destroy(GameObject.FindGameObjectWithTag("LoadingPage").gameObject);
                                    IsLoadingPage = false;
                                    storeisrunning = false;
                                    loadingpageisrunning = false;
                                    status = Status.IsIntitStore;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // First frame on the landing page: the prefab is created once. Its name must
                    // be "LoadingPage" because other methods find it by that name to send
                    // BooksPicket and UpdateMybooks.
                    mNerdFlurry.EndTimedEvent("Store");
                    GameObject LoadingPage = Instantiate(LoadingPagePrefab) as GameObject;
                    LoadingPage.name = "LoadingPage";
                    loadingpageisrunning = true;
                }
            }
            #endregion
            #region "COINPAGE"
            // The coin page's first frame saves the resolution, forces 1280x800 and instantiates
            // the prefab. Later frames map taps on tagged colliders to actions.
            if (status == Status.IsCoinPage)
            {
                if (coinpageisrunning)
                {
                    foreach (Touch t in Input.touches)
                    {
                        if (t.phase == TouchPhase.Began)
                        {
                            _MaybeButton = true;
                        }
                        if (t.phase == TouchPhase.Moved)
                        {
                            if (t.deltaPosition.magnitude > 3)
                                _MaybeButton = false;
                        }
                        if (t.phase == TouchPhase.Ended && _MaybeButton)
                        {
                            ray = Camera.main.ScreenPointToRay(new Vector3(t.position.x, t.position.y, -8));
                            if (Physics.Raycast(ray.origin, ray.direction, out hit))
                            {
                                // The "back" collider closes the coin page, restores the saved
                                // resolution and returns to the store.
                                if (hit.collider.gameObject.CompareTag("back"))
                                {
                                    soundsource.Play();
                                    Destroy(GameObject.FindGameObjectWithTag("CoinPage").gameObject);
                                    Screen.SetResolution(BackupResolution.width, BackupResolution.height, true);
                                    status = Status.IsStore;
                                    coinpageisrunning = false;
                                }
                                else if (hit.collider.gameObject.CompareTag("StackOfCoins"))
                                {
                                    soundsource.Play();
                                    StoreInventory.BuyItem("coins_100");
                                    Dictionary<string, string> payload = new Dictionary<string, string>();
                                    payload.Add("ItemID", "coins_100");
                                    mNerdFlurry.LogEvent("Clicked Pack", payload, false);
                                }
                                else if (hit.collider.gameObject.CompareTag("BagOfCoins"))
                                {
                                    soundsource.Play();
                                    StoreInventory.BuyItem("coins_550");
                                    Dictionary<string, string> payload = new Dictionary<string, string>();
                                    payload.Add("ItemID", "coins_550");
                                    mNerdFlurry.LogEvent("Clicked Pack", payload, false);
                                }
                                else if (hit.collider.gameObject.CompareTag("ChestOfCoins"))
                                {
                                    soundsource.Play();
                                    StoreInventory.BuyItem("coins_1200");
                                    Dictionary<string, string> payload = new Dictionary<string, string>();
                                    payload.Add("ItemID", "coins_1200");
                                    mNerdFlurry.LogEvent("Clicked Pack", payload, false);
                                }
                                else if (hit.collider.gameObject.CompareTag("PileOfCoins"))
                                {
                                    soundsource.Play();
                                    StoreInventory.BuyItem("coins_2800");
                                    Dictionary<string, string> payload = new Dictionary<string, string>();
                                    payload.Add("ItemID", "coins_2800");
                                    mNerdFlurry.LogEvent("Clicked Pack", payload, false);
                                }
                            }
                        }
                    }
                }
                else
                {
                    BackupResolution = Screen.currentResolution;
                    Screen.SetResolution(1280, 800, true);
                    GameObject CoinPage = Instantiate(CoinPagePrefab) as GameObject;
                    CoinPage.name = "CoinPage";
                    coinpageisrunning = true;
                    mNerdFlurry.LogEvent("CoinPage", false);
                }
            }
            #endregion
            #region "STORE"
            // Drag scrolling with the mouse API. Dragging starts once the pointer has moved more
            // than 10 pixels vertically from the press point. For example, with a press at y=500
            // and the pointer at 520, dragging begins; at 530 on the next frame the offset grows
            // by 30 and startTouch becomes 530.
            if (status == Status.IsStore)
            {
                if (Input.GetMouseButtonDown(0)) // began touch
                {
                    startTouch = Input.mousePosition;
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    isDragging = false;
                }
                else if (Input.GetMouseButton(0))
                {
                    if (!isDragging)
                    {
                        if (Mathf.Abs(startTouch.y - Input.mousePosition.y) > 10)
                        {
                            isDragging = true;
                        }
                    }
                    else
                    {
                        // Scrolling is frozen while a popup is open; the start point is not
                        // advanced either.
                        if (!IsMessage)
                        {
                            booksScrollPosition.y -= startTouch.y - Input.mousePosition.y;
                            startTouch = Input.mousePosition;
                        }
                    }
                }
            }
            #endregion
        }
        /// <summary>
        /// Leaves the landing page and restarts store init, clearing DemoMode. The BooksPicket
        /// message is sent inside a try, so a missing "LoadingPage" or "Back" object is ignored.
        /// The landing page is then destroyed by its "LoadingPage" tag either way.
        /// </summary>
        public void BooksEmpty()
        {
            try
            {
                GameObject.Find("LoadingPage").SendMessage("BooksPicket", GameObject.Find("Back").gameObject);
            }
            catch
            {
            }
            Destroy(GameObject.FindGameObjectWithTag("LoadingPage").gameObject);
            IsLoadingPage = false;
            storeisrunning = false;
            loadingpageisrunning = false;
            status = Status.IsIntitStore;
            DemoMode = false;
        }

        #region "ONGUI"
        /// <summary>
        /// Every GUI pass outside the coin page and landing page draws the background, the header
        /// and home button. Until loading completes it also draws the spinner and any startup
        /// popup; once status is IsStore it runs StoreScreen. On the coin page it only refreshes
        /// the balance text.
        /// </summary>
        void OnGUI()
        {
            GUISizer.BeginGUI();
            // Hides the scrollbars of the book scroll view; scrolling comes only from dragging in
            // Update.
            GUI.skin.horizontalScrollbar = GUIStyle.none;
            GUI.skin.verticalScrollbar = GUIStyle.none;
            if (status != Status.IsCoinPage && !IsLoadingPage)
            {
                GUI.DrawTexture(new Rect(0, 0, fullresvector.x, fullresvector.y), (Texture2D)Resources.Load("Store/BG"));
                #region "OnGUI Header"
                GUI.skin = customGUISkin;
                Texture2D  taptexture= (IsArabic ? Resources.Load("Store/TapTexture_Ar") : Resources.Load("Store/TapTexture")) as Texture2D;
                GUI.DrawTexture(new Rect(0, 0, fullresvector.x, fullresvector.y), taptexture);
                Texture2D back = Resources.Load("Store/Home") as Texture2D;
                // Home returns to the landing page; the next Update instantiates it again.
                if (GUI.Button(new Rect(20, 5, back.width, back.height), back))
                {
                    soundsource.Play();
                    IsLoadingPage = true;
                }
                #endregion
                #region "ONGUI_Spinner"
                // GUISizer is closed so the spinner rotates around the real screen centre. The
                // angle advances 4 degrees per frame, one turn every 90 frames. The matrix is then
                // restored and GUISizer reopened.
                if (!_loadComplete)
                {
                    GUISizer.EndGUI();
                    Matrix4x4 restMatrix = GUI.matrix;
                    float angle = Time.frameCount * 4;
                    Rect center = new Rect(Screen.width / 2f - Spinner.width / 2f, Screen.height / 2f - Spinner.height / 2f, Spinner.width, Spinner.height);
                    GUIUtility.RotateAroundPivot(angle, center.center);
                    GUI.DrawTexture(center, Spinner);
                    GUI.matrix = restMatrix;
                    GUISizer.BeginGUI();
                    #region "NetworkError"
                    // Startup popups for the title-list download. The texture is drawn first and a
                    // GUI.Button with empty content covers it as the click area.
                    if (msgtype == MsgTypes.NetworkError)
                    {
                        GUI.DrawTexture(new Rect(0, 0, fullresvector.x, fullresvector.y), (Texture2D)Resources.Load("popups/semitransparent"));
                        Texture2D networkerror = IsArabic ? (Texture2D)Resources.Load("popups/nointernetaccess_Ar") : (Texture2D)Resources.Load("popups/nointernetaccess");
                        GUI.DrawTexture(new Rect(resvector.x / 3, resvector.y / 3, networkerror.width, networkerror.height), networkerror);
                        Texture2D exit = (Texture2D)Resources.Load("popups/eXit");
                        GUI.skin = customGUISkin;
                        Rect exitRect = new Rect((resvector.x / 3) + (networkerror.width - (exit.width+15)), (resvector.y / 3) + 15, exit.width, exit.height);
                        GUI.DrawTexture(exitRect, exit);
                        if (GUI.Button(exitRect, string.Empty))
                        {
                            // Closing the network error sends the player back to the landing page.
                            msgtype = MsgTypes.none;
                            IsMessage = false;
                            IsLoadingPage = true;
                        }
                    }
                    #endregion
                    #region "NetworkConfermation"
                    // Mobile-data confirmation before the title list is downloaded.
                    if (msgtype == MsgTypes.NetworkConfirmation)
                    {
                        GUI.skin = customGUISkin;
                        GUI.DrawTexture(new Rect(0, 0, fullresvector.x, fullresvector.y), (Texture2D)Resources.Load("popups/semitransparent"));
                        Texture2D dataMobile = IsArabic ? (Texture2D)Resources.Load("popups/dataMobile_Ar") : (Texture2D)Resources.Load("popups/dataMobile");
                        GUI.DrawTexture(new Rect(resvector.x / 3, resvector.y / 3, dataMobile.width, dataMobile.height), dataMobile);
                        Texture2D ok = IsArabic ? (Texture2D)Resources.Load("popups/ok_Ar") : (Texture2D)Resources.Load("popups/ok");
                        Rect buttonRect = new Rect((resvector.x / 3) + (dataMobile.width / 4), (resvector.y / 3) + (dataMobile.height * 4 / 7), ok.width, ok.height);
                        GUI.DrawTexture(buttonRect, ok);
                        if (GUI.Button(buttonRect, string.Empty))
                        {
                            msgtype = MsgTypes.none;
                            IsMessage = false;
                            // DownloadXML makes the rerun of InitStore skip checkconnection, so it
                            // downloads over carrier data without asking again.
                            DownloadXML = true;
                            StartCoroutine(InitStore());
                        }
                        Texture2D cancel = IsArabic ? (Texture2D)Resources.Load("popups/cancel_Ar") : (Texture2D)Resources.Load("popups/cancel");
                        buttonRect = new Rect((resvector.x / 3) + (dataMobile.width / 4) + (ok.width + 10), (resvector.y / 3) + (dataMobile.height * 4 / 7), cancel.width, cancel.height);
                        GUI.DrawTexture(buttonRect, cancel);
                        if (GUI.Button(buttonRect, string.Empty))
                        {
                            msgtype = MsgTypes.none;
                            IsMessage = false;
                            IsLoadingPage = true;
                        }
                    }
                    #endregion
                    #region "DownloadError"
                    if (msgtype == MsgTypes.DownloadError)
                    {
                        GUI.skin = customGUISkin;
                        GUI.DrawTexture(new Rect(0, 0, fullresvector.x, fullresvector.y), (Texture2D)Resources.Load("popups/semitransparent"));
                        Texture2D erroread = IsArabic ? (Texture2D)Resources.Load("popups/error_Ar") : (Texture2D)Resources.Load("popups/error");
                        GUI.DrawTexture(new Rect(resvector.x / 3, resvector.y / 3, erroread.width, erroread.height), erroread);
                        Texture2D tryagain = IsArabic ? (Texture2D)Resources.Load("popups/retry_Ar") : (Texture2D)Resources.Load("popups/retry");
                        Rect buttonRect = new Rect((resvector.x / 3) + (erroread.width / 4), (resvector.y / 3) + (erroread.height * 4 / 7), tryagain.width, tryagain.height);
                        GUI.DrawTexture(buttonRect, tryagain);
                        if (GUI.Button(buttonRect, string.Empty))
                        {
                            msgtype = MsgTypes.none;
                            IsMessage = false;
                            // Retry clears DownloadXML so InitStore checks the connection again.
                            // XMLTrials is not reset, so once three failures have been counted,
                            // each retry makes a single attempt.
                            DownloadXML = false;
                            StartCoroutine(InitStore());
                        }
                        Texture2D cancelatlast = IsArabic ? (Texture2D)Resources.Load("popups/cancel_Ar") : (Texture2D)Resources.Load("popups/cancel");
                        buttonRect = new Rect((resvector.x / 3) + (erroread.width / 4) + (tryagain.width + 10), (resvector.y / 3) + (erroread.height * 4 / 7), cancelatlast.width, cancelatlast.height);
                        GUI.DrawTexture(buttonRect, cancelatlast);
                        if (GUI.Button(buttonRect, string.Empty))
                        {
                            msgtype = MsgTypes.none;
                            IsMessage = false;
                            IsLoadingPage = true;
                        }
                    }
                    #endregion
                }
                #endregion
                // Re-reads the language on every pass so a change stored elsewhere takes effect.
                // StoreScreen's body runs up to its only yield at the end, so it issues its GUI
                // calls inside this OnGUI call.
                if (status == Status.IsStore)
                {
                    IsArabic = (PlayerPrefs.GetString("IsArabic") != null && PlayerPrefs.GetString("IsArabic") != string.Empty) ? Convert.ToBoolean(PlayerPrefs.GetString("IsArabic")) : false;
                    StartCoroutine(StoreScreen());
                }
            }

            #region PACKAGESSTORE
            // On the coin page, the text tagged "CoinPageText" shows the current coin balance at
            // size 40.
            if (status == Status.IsCoinPage)
            {
                GUIText cointxt = GameObject.FindGameObjectWithTag("CoinPageText").GetComponent<GUIText>();
                cointxt.text = ExampleLocalStoreInfo.CurrencyBalance.ToString();
                cointxt.fontSize = 40;
                cointxt.font = GUI.skin.label.font;
            }
            #endregion
            GUISizer.EndGUI();
        }
        #endregion

        /// <summary>
        /// Clears any popup, then sorts reachability into three cases. LAN allows downloading at
        /// once: _startdownloading in the store, otherwise DownloadXML. Carrier data raises
        /// NetworkConfirmation and waits for the user. No network raises NetworkError. Callers read
        /// msgtype or _startdownloading right after the call.
        /// </summary>
        public void checkconnection()
        {
            #region
            msgtype = MsgTypes.none;
            IsMessage = false;
            _startdownloading = false;
            if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                if (status == Status.IsStore)
                    _startdownloading = true;
                else
                    DownloadXML = true;
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                msgtype = MsgTypes.NetworkConfirmation;
                IsMessage = true;
                DownloadXML = false;
            }
            else
            {
                _startdownloading = false;
                msgtype = MsgTypes.NetworkError;
                IsMessage = true;
            }
            #endregion
        }
        /// <summary>
        /// Loads the owned-book list, then gets the title list. The cached file is used without any
        /// network access; otherwise the connection is checked unless DownloadXML is already set,
        /// and the download only starts if no popup was raised. Either way the "books/book" nodes
        /// go to ProcessBooks.
        /// </summary>
        private IEnumerator InitStore()
        {

            HelperClass.DeserializeOwnedBooks();
            msgtype = MsgTypes.none;
            IsMessage = false;
            string xmlPath = Application.persistentDataPath + "/Garnebex/TitleList1.xml";
            if (!Directory.Exists(Application.persistentDataPath + "/Garnebex"))
                Directory.CreateDirectory(Application.persistentDataPath + "/Garnebex");
            XmlDocument TitleList1 = new XmlDocument();
            if (File.Exists(xmlPath))
            {
                TitleList1.Load(xmlPath);
                StartCoroutine(ProcessBooks(TitleList1.SelectNodes("books/book")));
            }
            else
            {
                if (!DownloadXML)
                    checkconnection();
                if (msgtype == MsgTypes.none)
                {
                    string url = "http://comics-store.example/Store/TitleList1.xml";
                    WWW www = new WWW(url);
                    yield return www;
                    if (www.error == null)
                    {
                        TitleList1.LoadXml(www.text);
                        TitleList1.Save(xmlPath);
                        // "First" is set to "1" after a fresh download; ProcessBooks sets it back
                        // to "0" after parsing.
                        PlayerPrefs.SetString("First", "1");

                        StartCoroutine(ProcessBooks(TitleList1.SelectNodes("books/book")));
                    }
                    else
                    {
                        // Shows the error popup and retries automatically while the shared counter
                        // is below 3. Starting from 0, that is three attempts: the counter goes 1,
                        // 2, 3 and then stops. Earlier GetXML failures use up the same count.
                        IsMessage = true;
                        msgtype = MsgTypes.DownloadError;
                        XMLTrials++;
                        if (XMLTrials < 3)
                            StartCoroutine(InitStore());
                    }
                }
            }
        }
        #region "Buying"

        /// <summary>
        /// Adds the book to BooksBuffer.books under its item_id if it is not there yet. A demo book
        /// is downloaded without charging. A full book is charged through StoreInventory.BuyItem
        /// first, then marked non-demo in the owned list, which is saved and reported to the
        /// server, and then downloaded.
        /// </summary>
        private IEnumerator BuyBook(Book b)
        {
            if (!BooksBuffer.books.ContainsKey(b.item_id)) BooksBuffer.books.Add(b.item_id, b);
            try
            {
                if (!b.Demo)
                {
                    try
                    {
                        // FirstOrDefault on the amounts gives 0 when no discount is stored for
                        // this book. Exceptions while reading the discount are swallowed, so the
                        // purchase still goes ahead.
                        int discount = OwnedDiscount.owneddiscounts.Where(d => d.BookID == b.id).Select(d => d.Amount).FirstOrDefault();
                        // The discount is paid out as coins just before buying, and only if that
                        // makes the balance enough. With price 50, discount 10 and balance 42: 52
                        // >= 50, so 10 coins are granted and the purchase leaves 2. With balance
                        // 30, nothing is granted.
                        if (discount != 0)
                            if (ExampleLocalStoreInfo.CurrencyBalance + discount >= b.price)
                                StoreInventory.GiveItem("currency_coin", discount);
                    }
                    catch { }
                    StoreInventory.BuyItem(b.item_id);
                    try
                    {
                        // First throws when the book is not owned; the catch skips the update in
                        // that case.
                        Book ownedBook = OwnedBooks.ownedbooks.Where(owned => owned.id == b.id).First();
                        ownedBook.Demo = false;
                        HelperClass.SerializeOwnedBooks(SystemInfo.deviceUniqueIdentifier);
                    }
                    catch { }
                    StartCoroutine(SaveUserData(b.id));

                }
                // Runs for demo and full books alike; the bundles are fetched from the book's
                // SceneName folder on the store server.
                StartCoroutine(DownloadBundles("http://comics-store.example/Store/ComicsBundles/Android/" + b.SceneName + "/", 0, b.id));
            }
            catch (Exception e)
            {
                // Only an exception whose message or type name contains "InsufficientFunds" gets
                // handling. The catalogue demo flag is taken from the owned copy, or from OrigDemo
                // if the book is not owned, and the buy-coins popup is shown. Other exceptions end
                // the method without a popup.
                if (e.Message.Contains("InsufficientFunds") || e.GetType().ToString().Contains("InsufficientFunds"))
                {
                    try
                    {
                        Book ownedBook = OwnedBooks.ownedbooks.Where(owned => owned.id == b.id).First();
                        books[b.id].Demo = ownedBook.Demo;
                    }
                    catch
                    {
                        books[b.id].Demo = OrigDemo;
                    }
                    IsMessage = true;
                    msgtype = MsgTypes.NoCoinsError;
                }
            }
            yield return null;
        }

        /// <summary>
        /// Downloads a book's asset bundles one after another into persistentDataPath/SceneName. It
        /// reports progress on both the catalogue entry and its owned copy, then refreshes the
        /// landing page and fetches the book's page XML. The version parameter is not read here.
        /// </summary>
        private IEnumerator DownloadBundles(string url, int version, int id)
        {
            OwnedBooks.ownedbooks.Where(b => b.id == id).ToList().ForEach(b => Debug.Log("\n\n" + b.isdownloading));
            // Two parallel lists: remote file stems and local bundle names, paired by index. BG
            // pairs with PageBackgrounds, FM with PageFrames, Anim with SpriteAnimation and Sounds
            // with Sounds. The optional pairs are added in the same order to both lists, so an
            // animated book without sound gets three aligned entries.
            List<string> scenenames = new List<string>();
            scenenames.Add("BG");
            scenenames.Add("FM");
            if (books[id].Animated)
                scenenames.Add("Anim");
            if (books[id].HasSound)
                scenenames.Add("Sounds");
            List<string> BundlesNames = new List<string>();
            BundlesNames.Add("PageBackgrounds");
            BundlesNames.Add("PageFrames");
            if (books[id].Animated)
                BundlesNames.Add("SpriteAnimation");
            if (books[id].HasSound)
                BundlesNames.Add("Sounds");
            #region for_each type of resources
            // Each pair is skipped when its local .unity3d file already exists, so a book that was
            // partly downloaded fetches only the missing bundles.
            for (int i = 0; i < scenenames.Count; i++)
            {
                string ThisUrl = url + scenenames[i];
                ThisUrl += ".unity3d";
                if (!File.Exists(Application.persistentDataPath + "/" + books[id].SceneName + "/" + BundlesNames[i] + ".unity3d"))
                {
                    WWW www = new WWW(ThisUrl);
                    #region "While_Downloading"
                    // Polls the request every frame and copies its progress to the catalogue entry
                    // and to the owned copy, which can be a separate object. For example, the
                    // second of three bundles at 0.456 shows "(2/3): 45.6 %".
                    while (!www.isDone)
                    {
                        books[id].progress = www.progress;
                        books[id].progressText = "(" + (i + 1) + "/" + scenenames.Count + "): " + (www.progress * 100).ToString("F1") + " %";
                        try
                        {
                            Book b = OwnedBooks.ownedbooks.Where(owned => owned.id == id).First();
                            b.isdownloading = true;
                            b.progressText = books[id].progressText;
                            b.progress = books[id].progress;
                        }
                        catch { }
                        books[id].isdownloading = true;
                        yield return null;
                    }
                    #endregion
                    #region"After_Downloading"
                    // The book folder is created before writing, because a first download has no
                    // folder yet.
                    if (www.error == null)
                    {
                        if (!Directory.Exists(Application.persistentDataPath + "/" + books[id].SceneName))
                            Directory.CreateDirectory(Application.persistentDataPath + "/" + books[id].SceneName);
                        byte[] bytes = www.bytes;
                        File.WriteAllBytes(Application.persistentDataPath + "/" + books[id].SceneName + "/" + BundlesNames[i] + ".unity3d", bytes);
                        IsMessage = false;
                    #endregion
                    }
                    else
                    {
                        // A failed bundle raises the error popup but the loop continues, so the
                        // remaining bundles are still attempted.
                        msgtype = MsgTypes.DownloadError;
                        IsMessage = true;
                    }
                    // Clears the downloading flag on both the catalogue entry and every owned copy
                    // with this id.
                    books[id].isdownloading = false;
                    OwnedBooks.ownedbooks.Where(b => b.id == id).ToList().ForEach(b => b.isdownloading = false);
                    try
                    {
                        // Releases the bundle object exposed by the request; any failure there is
                        // ignored.
                        www.assetBundle.Unload(true);
                    }
                    catch { }
                }
            }
            #endregion
            // A failed download keeps its book for the error popup's retry.
            DownloadingBook = msgtype == MsgTypes.DownloadError ? id : -1;
            try
            {
                // Lets the landing page refresh its list of books; a missing landing page is
                // ignored.
                GameObject.Find("LoadingPage").SendMessage("UpdateMybooks");
            }
            catch { }
            // The page XML is requested even when a bundle failed.
            StartCoroutine(GetXML(id));
            try
            {
                Resources.UnloadUnusedAssets();
            }
            catch { }

            yield return null;
        }

        /// <summary>
        /// Saves the book's XML.xml under its SceneName folder unless the file already exists. A
        /// failure retries while the XMLTrials counter shared with InitStore is below 3.
        /// </summary>
        private IEnumerator GetXML(int xmlid)
        {
            string FolderName = books[xmlid].SceneName;
            string xmlPath = Application.persistentDataPath + "/" + FolderName + "/XML.xml";
            if (!Directory.Exists(Application.persistentDataPath + "/" + FolderName))
                Directory.CreateDirectory(Application.persistentDataPath + "/" + FolderName);
            XmlDocument bookXml = new XmlDocument();
            if (!File.Exists(xmlPath))
            {
                string url = "http://comics-store.example/Store/ComicsBundles/Android/" + FolderName + "/" + "XML.xml";
                WWW www = new WWW(url);
                yield return www;
                if (www.error == null)
                {
                    bookXml.LoadXml(www.text);
                    bookXml.Save(xmlPath);
                }
                else
                {
                    XMLTrials++;
                    if (XMLTrials < 3)
                        StartCoroutine(GetXML(xmlid));
                }
            }
        }

        /// <summary>
        /// Posts the purchased book id and this device's unique identifier as form fields to the
        /// store server's book endpoint.
        /// </summary>
        private IEnumerator SaveUserData(int id)
        {
            string url = "http://comics-store.example/api/Book";
            WWWForm data = new WWWForm();
            data.AddField("bookid", id);
            data.AddField("userid", SystemInfo.deviceUniqueIdentifier);
            WWW Request = new WWW(url, data);
            yield return Request;
            if (Request.error == null)
            {
            }
            yield return null;
        }
        #endregion
        #region "Discount"
        /// <summary>
        /// Sends the typed code, escaped for the URL; a null code becomes an empty string. Any
        /// request error shows the wrong-code popup. On success the JSON reply becomes a
        /// DiscountCode whose Amount is set on that book's Discount; it is kept and saved for
        /// BuyBook and the activated popup is shown.
        /// </summary>
        private IEnumerator applydiscountcode(string Code)
        {
            sendingreq = true;
            string url = "http://comics-store.example/API/Code?code=" + WWW.EscapeURL(Code ?? string.Empty);
            WWW Request = new WWW(url);
            yield return Request;
            if (Request.error == null)
            {
                DiscountCode Discount = JsonReader.Deserialize<DiscountCode>(Request.text);
                // The reply's BookID must be a key in the catalogue, or the indexer throws before
                // sendingreq is cleared.
                books[Discount.BookID].Discount = Discount.Amount;
                IsMessage = true;
                sendingreq = false;
                msgtype = MsgTypes.DiscountCodeEntered;
                OwnedDiscount.owneddiscounts.Add(Discount);
                HelperClass.SerializeDiscount(SystemInfo.deviceUniqueIdentifier);
            }
            else
            {
                IsMessage = true;
                msgtype = MsgTypes.DiscountCodeError;
                sendingreq = false;
            }
            yield return null;
        }
        #endregion
        #region "DCR"
        /// <summary>
        /// Acts as a guard: when a restore is already running it ends at once. Otherwise it marks
        /// the restore and reruns InitStore, whose ProcessBooks then calls RestoringData.
        /// </summary>
        private IEnumerator Restore()
        {
            while (isrestore)
                yield break;
            isrestore = true;
            StartCoroutine(InitStore());
            yield return null;
        }

        /// <summary>
        /// Clearing the flag makes RestoringData stop adding books at its next entry.
        /// </summary>
        private void CancelRestoring()
        {
            isrestore = false;
        }

        /// <summary>
        /// Asks the server which books this device id owns and adds each one missing from the owned
        /// list, taking the catalogue object itself. It then saves the list, refreshes the landing
        /// page and clears isrestore. An empty reply sets LandingPage._NoBooksError; a failed
        /// request shows RestoreError.
        /// </summary>
        private IEnumerator RestoringData()
        {
            string url = "http://comics-store.example/api/Book?userID=" + SystemInfo.deviceUniqueIdentifier;
            WWW Request = new WWW(url);
            yield return Request;

            if (Request.error == null)
            {
                User[] UserBooks = JsonReader.Deserialize<User[]>(Request.text);
                foreach (User b in UserBooks)
                {
                    if (!isrestore)
                        break;
                    try
                    {
                        // An id not found in the catalogue throws in the indexer and is skipped by
                        // the empty catch.
                        if (!OwnedBooks.ownedbooks.Exists(book => book.id == b.BookID))
                            OwnedBooks.ownedbooks.Add(books[b.BookID]);
                    }
                    catch { }
                }
                HelperClass.SerializeOwnedBooks(SystemInfo.deviceUniqueIdentifier);
                try
                {
                    GameObject.Find("LoadingPage").SendMessage("UpdateMybooks");
                }
                catch { }
                if (UserBooks.Count() == 0)
                {
                    // IsMessage is set without changing msgtype; the no-books case is signalled
                    // only through LandingPage._NoBooksError.
                    LandingPage._NoBooksError = true;
                    sendingreq = false;
                    IsMessage = true;
                }
            }
            else
            {
                sendingreq = false;
                IsMessage = true;
                msgtype = MsgTypes.RestoreError;
            }
            isrestore = false;
            yield return null;
        }
        #endregion
        #region "BooksProcessing"
        /// <summary>
        /// Compares the server's configuration against versions stored in PlayerPrefs. A newer XML
        /// version deletes the cached title list, so the next InitStore downloads it again, and
        /// stores the new number. With "xmlver" at 1 and the server at "2", the file is deleted and
        /// 2 is saved. Only the first array entry is read.
        /// </summary>
        private IEnumerator GetXMLVer()
        {
            string url = "http://comics-store.example/API/Configurations";
            WWW Request = new WWW(url);
            yield return Request;
            if (Request.error == null)
            {
                XMLData[] xml = JsonReader.Deserialize<XMLData[]>(Request.text);
                float oldxmlver = 0, oldappver = 0;
                try
                {
                    oldxmlver = PlayerPrefs.GetFloat("xmlver");
                    oldappver = PlayerPrefs.GetFloat("Appver");
                }
                catch { }
                // float.Parse uses the current culture, so the server's number format must match
                // the device's decimal separator.
                if (float.Parse(xml[0].CurrentXMLVersion) > oldxmlver)
                {
                    string xmlPath = Application.persistentDataPath + "/Garnebex/TitleList1.xml";
                    if (File.Exists(xmlPath))
                    {
                        File.Delete(xmlPath);
                    }
                    PlayerPrefs.SetFloat("xmlver", float.Parse(xml[0].CurrentXMLVersion));
                }
                if (float.Parse(xml[0].CurrentApplicationVersion) > oldappver)
                {
                    PlayerPrefs.SetFloat("Appver", float.Parse(xml[0].CurrentApplicationVersion));
                }
            }
            else
            {
                IsMessage = true;
                msgtype = MsgTypes.RestoreError;
            }
            yield return null;
        }
        /// <summary>
        /// On the first call, builds the catalogue from the title-list nodes; later calls reuse the
        /// existing dictionary and ignore the nodes. It then completes loading, initializes the
        /// store with the book list and the stored XML version, and loads covers. Finally it
        /// resumes downloads, or runs the restore when one is pending.
        /// </summary>
        private IEnumerator ProcessBooks(XmlNodeList nodes)
        {
            status = Status.IsLoadingXML;
            List<Book> booksL = new List<Book>();
            if (books == null)
            {
                books = new Dictionary<int, Book>();
                foreach (XmlNode node in nodes)
                {
                    Book book = new Book();
                    // Every field is read through LoadXmlData.Decrypt and then converted. A
                    // missing child element throws on InnerText. id and price go through ToInt16,
                    // limited to -32768..32767. A repeated id makes Dictionary.Add throw.
                    book.id = Convert.ToInt16(LoadXmlData.Decrypt(node.Attributes.GetNamedItem("id").Value));
                    book.name = (LoadXmlData.Decrypt(node.SelectSingleNode("name").InnerText));
                    book.Aname = (LoadXmlData.Decrypt(node.SelectSingleNode("Aname").InnerText));
                    book.description = (LoadXmlData.Decrypt(node.SelectSingleNode("description").InnerText));
                    book.Adescription = (LoadXmlData.Decrypt(node.SelectSingleNode("Adescription").InnerText));
                    book.item_id = (LoadXmlData.Decrypt(node.SelectSingleNode("item_id").InnerText));
                    book.price = Convert.ToInt16(LoadXmlData.Decrypt(node.SelectSingleNode("price").InnerText));
                    book.synopsis = (LoadXmlData.Decrypt(node.SelectSingleNode("synopsis").InnerText));
                    book.Asynopsis = (LoadXmlData.Decrypt(node.SelectSingleNode("Asynopsis").InnerText));
                    book.SceneName = (LoadXmlData.Decrypt(node.SelectSingleNode("SceneName").InnerText));
                    book.NumberOfPages = int.Parse(LoadXmlData.Decrypt(node.SelectSingleNode("NumberOfPages").InnerText));
                    book.Age = (LoadXmlData.Decrypt(node.SelectSingleNode("Age").InnerText));
                    book.Active = Convert.ToBoolean(LoadXmlData.Decrypt(node.SelectSingleNode("Active").InnerText));
                    book.Commingsoon = Convert.ToBoolean(LoadXmlData.Decrypt(node.SelectSingleNode("Commingsoon").InnerText));
                    try
                    {
                        // An owned copy's demo flag wins over the XML one; First throws when the
                        // book is not owned, and the XML "Demo" value is used instead.
                        Book b = OwnedBooks.ownedbooks.Where(owned => owned.id == book.id).First();
                        book.Demo = b.Demo;
                    }
                    catch
                    {
                        book.Demo = Convert.ToBoolean(LoadXmlData.Decrypt(node.SelectSingleNode("Demo").InnerText));
                    }
                    book.Animated = Convert.ToBoolean(LoadXmlData.Decrypt(node.SelectSingleNode("Animated").InnerText));
                    // The element is spelled "Hassound" in the XML.
                    book.HasSound = Convert.ToBoolean(LoadXmlData.Decrypt(node.SelectSingleNode("Hassound").InnerText));
                    book.Interactive = Convert.ToBoolean(LoadXmlData.Decrypt(node.SelectSingleNode("Interactive").InnerText));
                    book.SpriteName = (LoadXmlData.Decrypt(node.SelectSingleNode("spritename").InnerText));
                    book.authors = new ArrayList();
                    book.Aauthors = new ArrayList();
                    // English authors come from authors/author and Arabic ones from
                    // authors/aauthor.
                    foreach (XmlNode author in node.SelectNodes("authors/author"))
                    {
                        book.authors.Add(LoadXmlData.Decrypt(author.InnerText));
                    }
                    foreach (XmlNode author in node.SelectNodes("authors/aauthor"))
                    {
                        book.Aauthors.Add(LoadXmlData.Decrypt(author.InnerText));
                    }
                    booksL.Add(book);
                    books.Add(book.id, book);
                }

                PlayerPrefs.SetString("First", "0");
                // Waits one frame after parsing before finishing the setup.
                yield return null;
            }
            else
                booksL.AddRange(books.Values);
            // Hides the spinner and switches to IsStore, which makes OnGUI start drawing the store
            // grid.
            Loadcomplete();
            status = Status.IsStore;
            // The stored float is turned to text and parsed as an int, so it has to hold a whole
            // number; a missing key gives 0.
            int ver = int.Parse(PlayerPrefs.GetFloat("xmlver").ToString());
            // StoreController is initialized with the parsed book list and that version before the
            // local store info is set up and the store is opened.
            StoreController.Initialize(new GarnebexStoreAssets(booksL, ver));
            handler = new ExampleEventHandler();
            ExampleLocalStoreInfo.Init();
            StoreOpening();
            // Reloads the owned list after the store setup, then waits for all covers before
            // resuming downloads.
            HelperClass.DeserializeOwnedBooks();
            yield return StartCoroutine(DownloadTexture());
            if (!isrestore)
                yield return StartCoroutine(CheckDownloading());
            else
                StartCoroutine(RestoringData());
        }

        /// <summary>
        /// Goes through every catalogue book in turn. A saved Cover.png is loaded from disk;
        /// otherwise the cover is downloaded from CoverUrl and saved as PNG. The texture is set on
        /// the catalogue entry and on any owned copy. A failed download leaves Cover null, so the
        /// grid shows the default cover.
        /// </summary>
        private IEnumerator DownloadTexture()
        {
            foreach (KeyValuePair<int, Book> entry in books)
            {
                if (!File.Exists(Application.persistentDataPath + "/" + entry.Value.SceneName + "/Cover.png"))
                {
                    WWW www = new WWW(entry.Value.CoverUrl);
                    yield return www;
                    if (www.error == null)
                    {
                        entry.Value.Cover = www.texture;
                        try
                        {
                            Book b = OwnedBooks.ownedbooks.Where(owned => owned.id == entry.Value.id).First();
                            b.Cover = www.texture;
                        }
                        catch { }
                        try
                        {
                            if (!Directory.Exists(Application.persistentDataPath + "/" + entry.Value.SceneName))
                                Directory.CreateDirectory(Application.persistentDataPath + "/" + entry.Value.SceneName);
                            byte[] bytes = www.texture.EncodeToPNG();
                            File.WriteAllBytes(Application.persistentDataPath + "/" + entry.Value.SceneName + "/Cover.png", bytes);
                        }
                        catch { }
                    }
                    else
                        continue;
                }
                else
                {
                    byte[] bytes = File.ReadAllBytes(Application.persistentDataPath + "/" + entry.Value.SceneName + "/Cover.png");
                    // LoadImage resizes the 0x0 texture to the image's size; when decoding fails,
                    // the cover stays unset.
                    Texture2D tex2D = new Texture2D(0, 0);
                    if (tex2D.LoadImage(bytes))
                    {
                        entry.Value.Cover = tex2D;
                        try
                        {
                            Book b = OwnedBooks.ownedbooks.Where(owned => owned.id == entry.Value.id).First();
                            b.Cover = tex2D;
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Draws the whole store page. Popup hit areas come first so they take clicks before the
        /// buttons beneath them. Then the three-column book grid inside a scroll view, with a
        /// details panel under the selected row, then the popup images and the header on top.
        /// </summary>
        private IEnumerator StoreScreen()
        {
            #region "Book_Arranger"
            pos = new Vector2(10, 10 + 90);
            col = 0; row = 0;
            // productSize is 30% of screen width. The row count is rounded up by integer division:
            // with 7 books on a 1280-wide screen, productSize is 384, (7+2)/3 is 3 rows, and
            // totalHeight is 3*384 + 3*100 = 1452. ExtraHeight adds the details panel only while
            // it is open.
            productSize = Screen.width * (0.3f); totalHeight = (books.Count + 2) / 3 * productSize + pos.y * 3; ExtraHeight = (IsDetailedView ? DetailsHeight : 0.0f);
            // The label font size and GUI colour are saved here and restored after each styled
            // label.
            backupfontsize = GUI.skin.label.fontSize;
            backupColor = GUI.color;
            // Colour of book names in the grid and the details panel, RGB 148, 88, 39 out of 255.
            nameColor = new Color(148.0f / 255, 88.0f / 255, 39.0f / 255);
            #endregion
            #region "MessageBar"
            // Click handling for popups. Their images are drawn later, in the End GUI Messages
            // region, so they appear on top. The hit areas come first so they take the click
            // before the grid buttons underneath.
            if (IsMessage)
            {
                #region "EnterCode"
                if (msgtype == MsgTypes.EnterCode)
                {
                    // The code field uses the default skin so it can be typed into. It is hidden
                    // while a request is pending, which freezes the typed text.
                    GUI.skin = null;
                    Texture2D Enter_box = Resources.Load("popups/discountcode/textboxbg") as Texture2D;
                    Rect _text_field_rect = new Rect((resvector.x / 2) + 50, (resvector.y / 2) - (Enter_box.height / 2) + 10, Enter_box.width, Enter_box.height);
                    if (!sendingreq)
                        stringToEdit = GUI.TextField(_text_field_rect, stringToEdit, 50);
                }
                #endregion
                #region "NetworkError"
                // Closing the network error drops the pending download.
                if (msgtype == MsgTypes.NetworkError)
                {
                    Texture2D networkerror = IsArabic ? (Texture2D)Resources.Load("popups/nointernetaccess_Ar") : (Texture2D)Resources.Load("popups/nointernetaccess");
                    Texture2D exit = (Texture2D)Resources.Load("popups/eXit");
                    GUI.skin = customGUISkin;
                    if (GUI.Button(new Rect((resvector.x / 3) + (networkerror.width - (exit.width+15)), (resvector.y / 3) + 15, exit.width, exit.height), string.Empty))
                    {
                        soundsource.Play();
                        msgtype = MsgTypes.none;
                        IsMessage = false;
                        DownloadingBook = -1;
                        _startdownloading = false;
                    }
                }
                #endregion
                #region "EnterCode Buttons"
                if (msgtype == MsgTypes.EnterCode)
                {
                    Texture2D enterCode = IsArabic ? (Texture2D)Resources.Load("popups/discountcode/enterCode_Ar") : (Texture2D)Resources.Load("popups/discountcode/enterCode");
                    Texture2D ok = IsArabic ? (Texture2D)Resources.Load("popups/ok_Ar") : (Texture2D)Resources.Load("popups/ok");
                    // OK and cancel react only when no discount request is pending.
                    if (GUI.Button(new Rect((resvector.x / 3) + (enterCode.width / 4), (resvector.y / 3) + (enterCode.height * 4 / 7), ok.width, ok.height), string.Empty) && !sendingreq)
                    {
                        soundsource.Play();
                        StartCoroutine(applydiscountcode(stringToEdit));
                    }
                    Texture2D cancelatlast = IsArabic ? (Texture2D)Resources.Load("popups/cancel_Ar") : (Texture2D)Resources.Load("popups/cancel");
                    if (GUI.Button(new Rect((resvector.x / 3) + (enterCode.width / 4) + (ok.width + 10), (resvector.y / 3) + (enterCode.height * 4 / 7), cancelatlast.width, cancelatlast.height), string.Empty) && !sendingreq)
                    {
                        soundsource.Play();
                        msgtype = MsgTypes.none;
                        IsMessage = false;
                    }
                }
                #endregion
                #region "DiscountError"
                // Retry clears the text and returns to the code entry popup.
                if (msgtype == MsgTypes.DiscountCodeError)
                {
                    GUI.skin = customGUISkin;
                    Texture2D er = IsArabic ? (Texture2D)Resources.Load("popups/discountcode/wrongCode_Ar") : (Texture2D)Resources.Load("popups/discountcode/wrongCode");
                    Texture2D tryagain = IsArabic ? (Texture2D)Resources.Load("popups/retry_Ar") : (Texture2D)Resources.Load("popups/retry");
                    if (GUI.Button(new Rect((resvector.x / 3) + (er.width / 4), (resvector.y / 3) + (er.height * 4 / 7), tryagain.width, tryagain.height), string.Empty))
                    {
                        soundsource.Play();
                        stringToEdit = string.Empty;
                        msgtype = MsgTypes.EnterCode;
                    }
                    Texture2D cancel = IsArabic ? (Texture2D)Resources.Load("popups/cancel_Ar") : (Texture2D)Resources.Load("popups/cancel");
                    if (GUI.Button(new Rect((resvector.x / 3) + (er.width / 4) + tryagain.width + 10, (resvector.y / 3) + (er.height * 4 / 7), cancel.width, cancel.height), string.Empty))
                    {
                        soundsource.Play();
                        msgtype = MsgTypes.none;
                        IsMessage = false;
                    }
                }
                #endregion
                #region "DiscountEnterd"
                if (msgtype == MsgTypes.DiscountCodeEntered)
                {
                    GUI.skin = customGUISkin;
                    Texture2D saved = IsArabic ? (Texture2D)Resources.Load("popups/discountcode/codeActivated_Ar") : (Texture2D)Resources.Load("popups/discountcode/codeActivated");
                    Texture2D ok = IsArabic ? (Texture2D)Resources.Load("popups/ok_Ar") : (Texture2D)Resources.Load("popups/ok");
                    if (GUI.Button(new Rect((resvector.x / 3) + (saved.width / 3), (resvector.y / 3) + (saved.height * 4 / 7), ok.width, ok.height), string.Empty))
                    {
                        soundsource.Play();
                        msgtype = MsgTypes.none;
                        IsMessage = false;
                    }
                }
                #endregion
                #region "DataMobile"
                // Mobile-data OK for a book download. A pending demo press (DBClicked set,
                // BClicked -1) on a still-demo book adds it to the owned list and saves it. A
                // pending buy press (BClicked set, DBClicked -1) saves the demo flag in OrigDemo,
                // clears it on the catalogue entry and writes the owned copy's earlier value back.
                // BuyBook then runs.
                if (msgtype == MsgTypes.NetworkConfirmation)
                {
                    GUI.skin = customGUISkin;
                    Texture2D dataMobile = IsArabic ? (Texture2D)Resources.Load("popups/dataMobile_Ar") : (Texture2D)Resources.Load("popups/dataMobile");
                    Texture2D ok = IsArabic ? (Texture2D)Resources.Load("popups/ok_Ar") : (Texture2D)Resources.Load("popups/ok");
                    if (GUI.Button(new Rect((resvector.x / 3) + (dataMobile.width / 4), (resvector.y / 3) + (dataMobile.height * 4 / 7), ok.width, ok.height), string.Empty))
                    {
                        soundsource.Play();
                        _startdownloading = true;
                        msgtype = MsgTypes.none;
                        IsMessage = false;
                        // DownloadingBook was set by the grid button before checkconnection raised
                        // this popup, so it indexes a real catalogue entry here.
                        if (books[DownloadingBook].Demo && BClicked == -1 && DBClicked != -1)
                        {
                            DBClicked = -1;
                            OwnedBooks.ownedbooks.Add(books[DownloadingBook]);
                            HelperClass.SerializeOwnedBooks(SystemInfo.deviceUniqueIdentifier);
                        }
                        if (BClicked != -1 && DBClicked == -1)
                        {
                            bool origdemo = false;
                            try
                            {
                                Book b = OwnedBooks.ownedbooks.Where(owned => owned.id == books[DownloadingBook].id).First();
                                origdemo = b.Demo;
                            }
                            catch { }
                            OrigDemo = books[DownloadingBook].Demo;
                            books[DownloadingBook].Demo = false;
                            try
                            {
                                Book b = OwnedBooks.ownedbooks.Where(owned => owned.id == books[DownloadingBook].id).First();
                                b.Demo = origdemo;
                            }
                            catch { }
                            BClicked = -1;
                        }
                        StartCoroutine(BuyBook(books[DownloadingBook]));
                    }
                    Texture2D cancel = IsArabic ? (Texture2D)Resources.Load("popups/cancel_Ar") : (Texture2D)Resources.Load("popups/cancel");
                    if (GUI.Button(new Rect((resvector.x / 3) + (dataMobile.width / 4) + ok.width + 10, (resvector.y / 3) + (dataMobile.height * 4 / 7), cancel.width, cancel.height), string.Empty))
                    {
                        DBClicked = -1;
                        BClicked = -1;
                        soundsource.Play();
                        _startdownloading = false;
                        msgtype = MsgTypes.none;
                        IsMessage = false;
                        DownloadingBook = -1;
                    }
                }
                #endregion
                #region "DownloadError"
                // Retry re-checks the connection and, when downloading is allowed, reruns
                // DownloadBundles for DownloadingBook. Bundles already saved are skipped.
                if (msgtype == MsgTypes.DownloadError)
                {
                    GUI.skin = customGUISkin;
                    Texture2D erroread = IsArabic ? (Texture2D)Resources.Load("popups/error_Ar") : (Texture2D)Resources.Load("popups/error");
                    Texture2D tryagain = IsArabic ? (Texture2D)Resources.Load("popups/retry_Ar") : (Texture2D)Resources.Load("popups/retry");
                    if (GUI.Button(new Rect((resvector.x / 3) + (erroread.width / 4), (resvector.y / 3) + (erroread.height * 4 / 7), tryagain.width, tryagain.height), string.Empty))
                    {
                        soundsource.Play();
                        _startdownloading = true;
                        msgtype = MsgTypes.none;
                        IsMessage = false;
                        checkconnection();
                        if (_startdownloading)
                            StartCoroutine(DownloadBundles("http://comics-store.example/Store/ComicsBundles/Android/" + books[DownloadingBook].SceneName + "/", 0, books[DownloadingBook].id));
                    }
                    Texture2D cancelatlast = IsArabic ? (Texture2D)Resources.Load("popups/cancel_Ar") : (Texture2D)Resources.Load("popups/cancel");
                    if (GUI.Button(new Rect((resvector.x / 3) + (erroread.width / 4) + tryagain.width + 10, (resvector.y / 3) + (erroread.height * 4 / 7), cancelatlast.width, cancelatlast.height), string.Empty))
                    {
                        soundsource.Play();
                        _startdownloading = false;
                        msgtype = MsgTypes.none;
                        IsMessage = false;
                        DownloadingBook = -1;
                    }
                }
                #endregion
                #region "NoCoinsError"
                // The buy-coins popup's first button opens the coin page; the other one only
                // closes the popup.
                if (msgtype == MsgTypes.NoCoinsError)
                {
                    GUI.skin = customGUISkin;
                    Texture2D buycoins = IsArabic ? (Texture2D)Resources.Load("popups/buycoins_Ar") : (Texture2D)Resources.Load("popups/buycoins");
                    Texture2D tryagain = IsArabic ? (Texture2D)Resources.Load("popups/retry_Ar") : (Texture2D)Resources.Load("popups/retry");
                    if (GUI.Button(new Rect((resvector.x / 3) + (buycoins.width / 4), (resvector.y / 3) + (buycoins.height * 4 / 7), tryagain.width, tryagain.height), string.Empty))
                    {
                        soundsource.Play();
                        msgtype = MsgTypes.none;
                        IsMessage = false;
                        DownloadingBook = -1;
                        status = Status.IsCoinPage;
                    }
                    Texture2D cancelatlast = IsArabic ? (Texture2D)Resources.Load("popups/cancel_Ar") : (Texture2D)Resources.Load("popups/cancel");
                    if (GUI.Button(new Rect((resvector.x / 3) + (buycoins.width / 4) + tryagain.width + 10, (resvector.y / 3) + (buycoins.height * 4 / 7), cancelatlast.width, cancelatlast.height), string.Empty))
                    {
                        soundsource.Play();
                        msgtype = MsgTypes.none;
                        IsMessage = false;
                        DownloadingBook = -1;
                    }
                }
                #endregion
            }
            #endregion
            #region "ScrollView"
            // Visible area is the full 1280x800 canvas; the content is 1024 wide and tall enough
            // for every row, the open details panel and 10 units of margin.
            booksScrollPosition = GUI.BeginScrollView(new Rect(0, 0, fullresvector.x, fullresvector.y), booksScrollPosition, new Rect(0, 0, resvector.x, totalHeight + ExtraHeight + 10));
            // Books are laid out in the dictionary's enumeration order. Each card's demo and buy
            // hit areas are placed before the card's own button, so a press on them is not also
            // taken as a card selection.
            foreach (KeyValuePair<int, Book> entry in books)
            {
                #region "downloadbox"
                Texture2D whitecontainer = Resources.Load("Store/ClickedBookBG1") as Texture2D;
                // Button art depends on the book. An owned non-demo book shows Read; otherwise a
                // net price of 0 or less (price 30, discount 30) shows Free, and anything else
                // shows Buy. Pressed variants use the Clicked/Action names, and Arabic adds "_Ar".
                Texture2D pressedbuy = Resources.Load("Store/" + ((DownloadedBefore(entry.Value.id) && !entry.Value.Demo) ? "ClickedReadB" : ((entry.Value.price - entry.Value.Discount) <= 0 ? "FreeAction" : "ClickedBuyB")) + (IsArabic ? "_Ar" : string.Empty)) as Texture2D;
                Texture2D unpressedbuy = Resources.Load("Store/" + ((DownloadedBefore(entry.Value.id) && !entry.Value.Demo) ? "ReadB" : ((entry.Value.price - entry.Value.Discount) <= 0 ? "Free" : "BuyB")) + (IsArabic ? "_Ar" : string.Empty)) as Texture2D;
                Texture2D demo_pressed = (IsArabic ? Resources.Load("Store/DemoAction_Ar") : Resources.Load("Store/DemoAction")) as Texture2D;
                Texture2D demo_unpressed = (IsArabic ? Resources.Load("Store/Demo_Ar") : Resources.Load("Store/Demo")) as Texture2D;
                Texture2D cover = entry.Value.Cover == null ? (Texture2D)Resources.Load("covers/garnebex" + (IsArabic ? "_Ar" : string.Empty)) : entry.Value.Cover;
                GUI.skin = customGUISkin;
                // Buy row sits below the cover drawn at two fifths of its height, shifted by
                // ExtraHeight for rows after the open details. With pos.y 100, vpadding 5, cover
                // height 500, container height 300 and row 1: 100 + 7 + 200 + 300 = 607.
                drawY = AfterDetails && row > selectedrow ? ExtraHeight + (pos.y + (vpadding + 2) + ((cover.height * 2 / 5) + (row * whitecontainer.height))) : pos.y + (vpadding + 2) + ((cover.height * 2 / 5) + (row * whitecontainer.height));
                // x comes from the column and the container width; the demo area is placed 2 units
                // to the right of the buy area with the same size.
                Rect buy_button_rect = new Rect(pos.x + (hpadding - 5) + (col * (whitecontainer.width)), drawY, unpressedbuy.width, unpressedbuy.height);
                if (!entry.Value.Commingsoon)
                {
                    // Demo area: acts only for an active demo book that is not downloading, and,
                    // unlike buy, even while a popup is open. An owned book opens the reader in
                    // demo mode. Otherwise, on LAN it is added to the owned list as demo, saved
                    // and fetched through BuyBook without charging. On mobile data the popup
                    // finishes the job.
                    if (GUI.Button(new Rect(buy_button_rect.x + buy_button_rect.width + 2, buy_button_rect.y, buy_button_rect.width, buy_button_rect.height), string.Empty))
                    {
                        if (entry.Value.Active && !entry.Value.isdownloading && entry.Value.Demo)
                        {
                            soundsource.Play();
                            DBClicked = entry.Value.id;
                            if (DownloadedBefore(entry.Value.id))
                            {
                                // Static ReadingScript fields are set before LoadLevel, which is
                                // how the chosen folder and flags reach ReadScene.
                                ReadingScript.lastscene = "store";
                                ReadingScript.FolderName = entry.Value.SceneName;
                                ReadingScript.Animated = entry.Value.Animated;
                                ReadingScript.Hassounds = entry.Value.HasSound;
                                ReadingScript.Demo = true;
                                Application.LoadLevel("ReadScene");
                            }
                            else
                            {
                                DownloadingBook = entry.Value.id;
                                checkconnection();
                                if (_startdownloading)
                                {
                                    entry.Value.Demo = true;
                                    OwnedBooks.ownedbooks.Add(entry.Value);
                                    DBClicked = -1;
                                    HelperClass.SerializeOwnedBooks(SystemInfo.deviceUniqueIdentifier);
                                    StartCoroutine(BuyBook(entry.Value));
                                }
                            }
                        }
                    }
                    // Buy area: ignored while a popup is open. An owned non-demo book opens the
                    // reader. Otherwise the book becomes DownloadingBook and the connection is
                    // checked. On LAN the catalogue demo flag is cleared before BuyBook charges
                    // for it.
                    if (GUI.Button(buy_button_rect, string.Empty))
                    {
                        if (!IsMessage && entry.Value.Active && !entry.Value.isdownloading)
                        {
                            soundsource.Play();
                            BClicked = entry.Value.id;
                            if (DownloadedBefore(entry.Value.id) && !entry.Value.Demo)
                            {
                                ReadingScript.lastscene = "store";
                                ReadingScript.FolderName = entry.Value.SceneName;
                                ReadingScript.Animated = entry.Value.Animated;
                                ReadingScript.Hassounds = entry.Value.HasSound;
                                ReadingScript.Demo = false;
                                Application.LoadLevel("ReadScene");
                            }
                            else
                            {
                                DownloadingBook = entry.Value.id;
                                checkconnection();
                                if (_startdownloading)
                                {
                                    bool origdemo = false;
                                    try
                                    {
                                        Book b = OwnedBooks.ownedbooks.Where(owned => owned.id == entry.Value.id).First();
                                        origdemo = b.Demo;
                                    }
                                    catch { }
                                    OrigDemo = entry.Value.Demo;
                                    entry.Value.Demo = false;
                                    try
                                    {
                                        Book b = OwnedBooks.ownedbooks.Where(owned => owned.id == entry.Value.id).First();
                                        b.Demo = origdemo;
                                    }
                                    catch { }
                                    BClicked = -1;
                                    StartCoroutine(BuyBook(entry.Value));
                                }
                            }
                        }
                    }
                }
                Texture2D whitebg = Resources.Load("Store/BookBG1") as Texture2D;
                drawY = AfterDetails && row > selectedrow ? ExtraHeight + (pos.y + (row * whitecontainer.height)) : pos.y + (row * whitecontainer.height);
                Rect bookRect = new Rect(pos.x + (col * (whitecontainer.width)), drawY, whitecontainer.width, whitecontainer.height);
                // The clicked book's card uses the highlighted background.
                GUI.DrawTexture(bookRect, entry.Value.id == clickedbook ? whitecontainer : whitebg, ScaleMode.StretchToFill);
                // Card press on an active book: pressing the open book closes its details, and any
                // other book opens them and records its row.
                if (GUI.Button(bookRect, string.Empty))
                {
                    if (!IsMessage)
                        if (entry.Value.Active)
                        {
                            soundsource.Play();
                            if (clickedbook == entry.Key)
                            {
                                clickedbook = -1;
                                IsDetailedView = false;
                            }
                            else
                            {
                                clickedbook = entry.Key;
                                IsDetailedView = true;
                                selectedrow = row;
                            }
                        }
                }
                drawY = AfterDetails && row > selectedrow ? ExtraHeight + pos.y + (vpadding) + (row * whitecontainer.height) : pos.y + (vpadding) + (row * whitecontainer.height);
                #region "Cover"
                // Cover drawn at two fifths size with integer division: a 512x700 cover becomes
                // 204x280.
                GUI.DrawTexture(new Rect(pos.x + hpadding + (col * (whitecontainer.width)), drawY, (cover.width * 2 / 5), (cover.height * 2 / 5)), cover);
                if (entry.Value.Commingsoon)
                {
                    // The coming-soon badge sits over the bottom edge of the cover.
                    drawY = drawY + ((cover.height * 2 / 5) - (vpadding * 3 / 2));
                    Texture2D comingSoon = Resources.Load("covers/comingSoon" + (IsArabic ? "_Ar" : string.Empty)) as Texture2D;
                    GUI.DrawTexture(new Rect(pos.x + (hpadding - 3) + (col * (whitecontainer.width)), drawY, (comingSoon.width * 7 / 16), (comingSoon.height * 2 / 5)), comingSoon);
                }
                #endregion
                #endregion
                #region "DownloadUI"
                drawY = AfterDetails && row > selectedrow ? ExtraHeight + (pos.y + (vpadding + 2) + ((cover.height * 2 / 5) + (row * whitecontainer.height))) : pos.y + (vpadding + 2) + ((cover.height * 2 / 5) + (row * whitecontainer.height));
                if (!entry.Value.Commingsoon)
                {
                    // Progress bar: the full texture is clipped by a group whose width is the
                    // clamped progress fraction, so progress 0.25 on a 200-wide bar shows 50
                    // units.
                    if (entry.Value.isdownloading)
                    {
                        Texture2D progressbar_empty = Resources.Load("Store/PBEmpty") as Texture2D;
                        Texture2D progressbar_full = Resources.Load("Store/PBFull") as Texture2D;
                        GUI.DrawTexture(new Rect(buy_button_rect.x - 8, buy_button_rect.y + 5, progressbar_empty.width, progressbar_empty.height), progressbar_empty);
                        GUI.BeginGroup(new Rect(buy_button_rect.x - 8, buy_button_rect.y + 5, progressbar_full.width * Mathf.Clamp01(entry.Value.progress), progressbar_full.height));
                        GUI.DrawTexture(new Rect(0, 0, progressbar_full.width, progressbar_full.height), progressbar_full);
                        GUI.EndGroup();
                        GUI.skin.label.font = ArabicDownloadingFont;
                        GUI.skin.label.fontSize = 15;
                        // Integer divisions giving 0, so the progress text is black.
                        GUI.color = new Color(0 / 255, 0 / 255, 0 / 255);
                        GUI.Label(new Rect(buy_button_rect.x + 25, buy_button_rect.y + 20, buy_button_rect.width, buy_button_rect.height), entry.Value.progressText);
                        GUI.color = backupColor;
                        GUI.skin.label.fontSize = backupfontsize;
                    }
                    else
                    {
                        // The pressed buy art shows for the book whose buy press is still pending;
                        // the demo art is drawn only for demo books.
                        GUI.DrawTexture(buy_button_rect, BClicked == entry.Value.id ? pressedbuy : unpressedbuy);
                        if (entry.Value.Demo)
                        {
                            GUI.DrawTexture(new Rect(buy_button_rect.x + buy_button_rect.width + 2, buy_button_rect.y, buy_button_rect.width, buy_button_rect.height), DBClicked == entry.Value.id ? demo_pressed : demo_unpressed);
                        }
                    }
                }
                #endregion
                // Null selects the built-in skin; the font, size and alignment set on its label
                // below stay on that skin across passes until set again.
                GUI.skin = null;
                GUI.skin.label.alignment = IsArabic ? TextAnchor.UpperRight : TextAnchor.UpperLeft;
                drawY = AfterDetails && row > selectedrow ? ExtraHeight + (pos.y + (vpadding + 5) + (row * whitecontainer.height)) : pos.y + (vpadding + 5) + (row * whitecontainer.height);
                GUI.skin.label.font = IsArabic ? ArabicNameFont : NameFont;
                GUI.color = nameColor;
                ArabicWidth = 10;
                // Name label sits right of the cover. Arabic text is shaped by ArabicFixer.Fix and
                // broken into lines by FormatString, which is why word wrap is off for Arabic.
                GUI.Label(new Rect(pos.x + hpadding + 10 + (cover.width * 2 / 5) + (col * (whitecontainer.width)), drawY, whitecontainer.width - (cover.width * 2 / 5) - (hpadding * 2) - 35, whitebg.height - (vpadding * 2)), IsArabic ? FormatString(ArabicFixer.Fix(entry.Value.Aname), ArabicWidth) : (entry.Value.name));
                GUI.skin.label.font = (IsArabic) ? ArabicFont : font;
                GUI.color = backupColor;
                Rect descriptionRect = new Rect(pos.x + hpadding + 10 + (cover.width * 2 / 5) + (col * (whitecontainer.width)), drawY + 40, whitecontainer.width - (cover.width * 2 / 5) - (hpadding * 2) - 35, whitebg.height - (vpadding * 2));
                GUI.skin.label.wordWrap = IsArabic ? false : true;
                ArabicWidth = 15;
                GUI.Label(descriptionRect, "\n" + (IsArabic ? FormatString(ArabicFixer.Fix(entry.Value.Adescription), ArabicWidth) : entry.Value.description));
                // After the third column the row ends; if it is the selected row, its details
                // panel is drawn below it before moving to the next row.
                if (col < 2)
                    col++;
                else
                {
                    if (row == selectedrow && IsDetailedView)
                    {
                        string str = string.Empty;
                        Book b = books[clickedbook];
                        Texture2D cover2 = b.Cover == null ? (Texture2D)Resources.Load("covers/garnebex" + (IsArabic ? "_AR" : string.Empty)) : books[clickedbook].Cover;
                        // The panel starts one container height below the selected row's top.
                        drawY = pos.y + (vpadding) + ((row + 1) * ((Texture2D)Resources.Load("Store/ClickedBookBG1")).height);
                        GUI.DrawTexture(new Rect(pos.x + hpadding, drawY, cover2.width / 1.5f, cover2.height / 1.5f), cover2);
                        GUI.skin.label.font = IsArabic ? ArabicNameFont : NameFont;
                        GUI.color = nameColor;
                        string displayName = IsArabic ? ArabicFixer.Fix(b.Aname) : b.name;
                        GUI.Label(new Rect(pos.x + cover2.width - 50, drawY, fullresvector.x - (cover2.width) - (hpadding * 2) - 100, DetailsHeight), displayName);
                        GUI.skin.label.font = (IsArabic) ? ArabicFont : font;
                        GUI.color = backupColor;
                        ArabicWidth = 60;
                        str = '\n' + (IsArabic ? (ArabicFixer.Fix("ملخص:") + '\n' + FormatString(ArabicFixer.Fix(b.Asynopsis), ArabicWidth)) : ("Synopsis:\n" + b.synopsis));
                        // The price line appears only when the price after discount is above zero.
                        if (b.price - b.Discount > 0)
                            str += '\n' + (IsArabic ? ArabicFixer.Fix("السعر: " + b.price + "  -  الخصم: " + b.Discount + "  -  السعر بعد الخصم: " + (b.price - b.Discount).ToString()) : ("Price: " + b.price + "  -  discount: " + b.Discount + "  -  price after discount: " + (b.price - b.Discount).ToString()));
                        str += '\n' + (IsArabic ? ArabicFixer.Fix("عدد الصفحات: " + b.NumberOfPages) : ("Number Of Pages: " + b.NumberOfPages));
                        str += '\n' + (IsArabic ? ArabicFixer.Fix("السن: " + b.Age) : ("Age: " + b.Age));
                        // featuresText is a field; a book with no features keeps whatever text it
                        // held before.
                        if (b.HasSound || b.Animated || b.Interactive)
                        {
                            this.featuresText = IsArabic ? "خصائص: " : "Features: ";
                            this.featuresText += b.HasSound ? (IsArabic ? "اصوات," : "Narration,") : string.Empty;
                            this.featuresText += b.Animated ? (IsArabic ? "صور متحركه," : "Animation,") : string.Empty;
                            this.featuresText += b.Interactive ? (IsArabic ? "تفاعليه" : "Interactive") : string.Empty;
                        }
                        str += '\n' + (IsArabic ? ArabicFixer.Fix(this.featuresText) : (this.featuresText));
                        ArrayList authors = IsArabic ? b.Aauthors : b.authors;
                        string authortemp = string.Empty;
                        for (int i = 0; i < authors.Count; i++)
                        {
                            authortemp += (i > 0 ? ", " : string.Empty) + authors[i];
                        }
                        str += '\n' + (IsArabic ? (ArabicFixer.Fix("تأليف:") + '\n' + ArabicFixer.Fix(authortemp)) : ("Authors:\n" + authortemp));
                        GUI.color = new Color(30f / 255, 30f / 255, 30f / 255);
                        // DetailsHeight is raised to the height of the text plus the name plus 20
                        // when the text is taller, and is never lowered here. The next pass uses
                        // it as ExtraHeight.
                        if (GUI.skin.GetStyle("label").CalcSize(new GUIContent(str)).y + (GUI.skin.GetStyle("label").CalcSize(new GUIContent(displayName)).y) > DetailsHeight)
                            DetailsHeight = GUI.skin.GetStyle("label").CalcSize(new GUIContent(str)).y + (GUI.skin.GetStyle("label").CalcSize(new GUIContent(displayName)).y) + 20;
                        GUI.Label(new Rect((IsArabic ? 0 : pos.x) + cover2.width - 50, drawY, fullresvector.x - (cover2.width) - (hpadding * 2) - 100, DetailsHeight), '\n' + str + '\n');
                        GUI.color = backupColor;
                        // Once set, rows after the selected one are drawn shifted down by
                        // ExtraHeight.
                        AfterDetails = true;
                    }
                    col = 0;
                    row++;
                }
            }
            // Last row with only one or two books: the loop never reached column three, so its
            // details panel is drawn here. With 7 books the loop ends at row 2, col 1, so a
            // selection in row 2 is drawn by this block.
            if (col != 0 && IsDetailedView && selectedrow == row)
            {
                string str = string.Empty;
                Book b = books[clickedbook];
                Texture2D cover2 = b.Cover == null ? (Texture2D)Resources.Load("covers/garnebex" + (IsArabic ? "_AR" : string.Empty)) : books[clickedbook].Cover;
                drawY = pos.y + (vpadding) + ((row + 1) * ((Texture2D)Resources.Load("Store/ClickedBookBG1")).height);
                GUI.DrawTexture(new Rect(pos.x + hpadding, drawY, cover2.width / 1.5f, cover2.height / 1.5f), cover2);
                GUI.skin.label.font = IsArabic ? ArabicNameFont : NameFont;
                GUI.color = nameColor;
                GUI.Label(new Rect(pos.x + cover2.width, drawY, fullresvector.x - (cover2.width) - (hpadding * 2) - 100, DetailsHeight), IsArabic ? ArabicFixer.Fix(b.Aname) : b.name);
                GUI.skin.label.font = (IsArabic) ? ArabicFont : font;
                GUI.color = backupColor;
                ArabicWidth = 60;
                str = '\n' + (IsArabic ? (ArabicFixer.Fix("ملخص:") + '\n' + FormatString(ArabicFixer.Fix(b.Asynopsis), ArabicWidth)) : ("Synopsis:\n" + b.synopsis));
                if (b.price - b.Discount > 0)
                    str += '\n' + (IsArabic ? ArabicFixer.Fix("السعر: " + b.price + "  -  الخصم: " + b.Discount + "  -  السعر بعد الخصم: " + (b.price - b.Discount).ToString()) : ("Price: " + b.price + "  -  discount: " + b.Discount + "  -  price after discount: " + (b.price - b.Discount).ToString()));
                str += '\n' + (IsArabic ? ArabicFixer.Fix("عدد الصفحات: " + b.NumberOfPages) : ("Number Of Pages: " + b.NumberOfPages));
                str += '\n' + (IsArabic ? ArabicFixer.Fix("السن: " + b.Age) : ("Age: " + b.Age));
                if (b.HasSound || b.Animated || b.Interactive)
                {
                    this.featuresText = IsArabic ? "خصائص: " : "Features: ";
                    this.featuresText += b.HasSound ? (IsArabic ? "اصوات," : "Narration,") : string.Empty;
                    this.featuresText += b.Animated ? (IsArabic ? "صور متحركه," : "Animation,") : string.Empty;
                    this.featuresText += b.Interactive ? (IsArabic ? "تفاعليه" : "Interactive") : string.Empty;
                }
                str += '\n' + (IsArabic ? ArabicFixer.Fix(this.featuresText) : (this.featuresText));
                ArrayList authors = IsArabic ? b.Aauthors : b.authors;
                string authortemp = string.Empty;
                for (int i = 0; i < authors.Count; i++)
                {
                    authortemp += (i > 0 ? "," : string.Empty) + authors[i];
                }
                str += '\n' + (IsArabic ? (ArabicFixer.Fix("تأليف:") + '\n' + ArabicFixer.Fix(authortemp)) : ("Authors:\n" + authortemp));
                GUI.color = new Color(30f / 255, 30f / 255, 30f / 255);
                // This panel measures only the text and adds 5 when growing DetailsHeight.
                if (GUI.skin.GetStyle("label").CalcSize(new GUIContent(str)).y > DetailsHeight)
                    DetailsHeight = GUI.skin.GetStyle("label").CalcSize(new GUIContent(str)).y + 5;
                GUI.Label(new Rect((IsArabic ? 0 : pos.x) + cover2.width - 50, drawY, fullresvector.x - (cover2.width) - (hpadding * 2) - 100, DetailsHeight), '\n' + str + '\n');
                GUI.color = backupColor;
            }
            GUI.EndScrollView();
            #endregion
            #region "End GUI Messages"
            // Popup images drawn over a dimming backdrop. Their buttons have empty bodies because
            // clicks were handled by the hit areas at the start of this method.
            if (msgtype == MsgTypes.NetworkError)
            {
                GUI.DrawTexture(new Rect(0, 0, fullresvector.x, fullresvector.y), (Texture2D)Resources.Load("popups/semitransparent"));
                Texture2D networkerror = IsArabic ? (Texture2D)Resources.Load("popups/nointernetaccess_Ar") : (Texture2D)Resources.Load("popups/nointernetaccess");
                GUI.DrawTexture(new Rect(resvector.x / 3, resvector.y / 3, networkerror.width, networkerror.height), networkerror);
                Texture2D exit = (Texture2D)Resources.Load("popups/eXit");
                GUI.skin = customGUISkin;
                if (GUI.Button(new Rect((resvector.x / 3) + (networkerror.width - (exit.width + 10)), (resvector.y / 3) + 10, exit.width, exit.height), exit))
                {
                }
            }
            #region EnterCode
            if (msgtype == MsgTypes.EnterCode)
            {
                GUI.skin = customGUISkin;
                Texture2D Enter_box = Resources.Load("popups/discountcode/textboxbg") as Texture2D;
                GUI.DrawTexture(new Rect(0, 0, fullresvector.x, fullresvector.y), (Texture2D)Resources.Load("popups/semitransparent"));
                Texture2D enterCode = IsArabic ? (Texture2D)Resources.Load("popups/discountcode/enterCode_Ar") : (Texture2D)Resources.Load("popups/discountcode/enterCode");
                GUI.DrawTexture(new Rect(resvector.x / 3, resvector.y / 3, enterCode.width, enterCode.height), enterCode, ScaleMode.StretchToFill);
                Rect _text_field_rect = new Rect((resvector.x / 2) - (Enter_box.width / 2) + 70, (resvector.y / 2) - (Enter_box.height / 2), Enter_box.width, Enter_box.height);
                GUI.skin = null;
                GUI.skin.label.alignment = TextAnchor.MiddleCenter;
                GUI.skin.label.font = IsArabic ? ArabicFont : font;
                GUI.skin.label.fontSize = 40;
                GUI.color = new Color(1, 1, 1);
                // The typed code is shown as a centred size-40 white label over the text box; the
                // editable field itself sits in the earlier hit-area block.
                GUI.Label(new Rect(_text_field_rect.x + 80, _text_field_rect.y, _text_field_rect.width, _text_field_rect.height), stringToEdit);
                GUI.skin.label.fontSize = backupfontsize;
                GUI.color = backupColor;
                GUI.skin = customGUISkin;
                Texture2D ok = IsArabic ? (Texture2D)Resources.Load("popups/ok_Ar") : (Texture2D)Resources.Load("popups/ok");
                GUI.DrawTexture(new Rect((resvector.x / 3) + (enterCode.width / 4), (266 + (enterCode.height * 4 / 7)), ok.width, ok.height), ok, ScaleMode.StretchToFill);
                Texture2D cancelatlast = IsArabic ? (Texture2D)Resources.Load("popups/cancel_Ar") : (Texture2D)Resources.Load("popups/cancel");
                GUI.DrawTexture(new Rect((resvector.x / 3) + (enterCode.width / 4) + (ok.width + 10), (resvector.y / 3) + (enterCode.height * 4 / 7), cancelatlast.width, cancelatlast.height), cancelatlast, ScaleMode.StretchToFill);
                GUI.color = backupColor;
                GUI.skin = null;
            }
            #endregion
            #region DiscountCodeNot found
            if (msgtype == MsgTypes.DiscountCodeError)
            {
                GUI.skin = customGUISkin;
                GUI.DrawTexture(new Rect(0, 0, fullresvector.x, fullresvector.y), (Texture2D)Resources.Load("popups/semitransparent"));
                Texture2D er = IsArabic ? (Texture2D)Resources.Load("popups/discountcode/wrongCode_Ar") : (Texture2D)Resources.Load("popups/discountcode/wrongCode");
                GUI.DrawTexture(new Rect(resvector.x / 3, resvector.y / 3, er.width, er.height), er);
                Texture2D tryagain = IsArabic ? (Texture2D)Resources.Load("popups/retry_Ar") : (Texture2D)Resources.Load("popups/retry");
                if (GUI.Button(new Rect((resvector.x / 3) + (er.width / 4), (resvector.y / 3) + (er.height * 4 / 7), tryagain.width, tryagain.height), tryagain))
                {
                }
                Texture2D cancel = IsArabic ? (Texture2D)Resources.Load("popups/cancel_Ar") : (Texture2D)Resources.Load("popups/cancel");
                if (GUI.Button(new Rect((resvector.x / 3) + (er.width / 4) + tryagain.width + 10, (resvector.y / 3) + (er.height * 4 / 7), cancel.width, cancel.height), cancel))
                {
                }
            }
            #endregion
            #region "DiscountEntered"
            if (msgtype == MsgTypes.DiscountCodeEntered)
            {
                GUI.skin = customGUISkin;
                GUI.DrawTexture(new Rect(0, 0, fullresvector.x, fullresvector.y), (Texture2D)Resources.Load("popups/semitransparent"));
                Texture2D saved = IsArabic ? (Texture2D)Resources.Load("popups/discountcode/codeActivated_Ar") : (Texture2D)Resources.Load("popups/discountcode/codeActivated");
                GUI.DrawTexture(new Rect(resvector.x / 3, resvector.y / 3, saved.width, saved.height), saved);
                Texture2D ok = IsArabic ? (Texture2D)Resources.Load("popups/ok_Ar") : (Texture2D)Resources.Load("popups/ok");
                if (GUI.Button(new Rect((resvector.x / 3) + (saved.width / 3), (resvector.y / 3) + (saved.height * 4 / 7), ok.width, ok.height), ok))
                {
                }
            }
            #endregion
            #region "Sending Request"
            // Same rotating spinner as startup, shown while the discount request runs.
            if (sendingreq)
            {
                GUISizer.EndGUI();
                Matrix4x4 restMatrix = GUI.matrix;
                float angle = Time.frameCount * 4;
                Rect center = new Rect(Screen.width / 2f - Spinner.width / 2f, Screen.height / 2f - Spinner.height / 2f, Spinner.width, Spinner.height);
                GUIUtility.RotateAroundPivot(angle, center.center);
                GUI.DrawTexture(center, Spinner);
                GUI.matrix = restMatrix;
                GUISizer.BeginGUI();
            }
            #endregion
            #region "DataMobile"
            if (msgtype == MsgTypes.NetworkConfirmation)
            {
                GUI.skin = customGUISkin;
                GUI.DrawTexture(new Rect(0, 0, fullresvector.x, fullresvector.y), (Texture2D)Resources.Load("popups/semitransparent"));
                Texture2D dataMobile = IsArabic ? (Texture2D)Resources.Load("popups/dataMobile_Ar") : (Texture2D)Resources.Load("popups/dataMobile");
                GUI.DrawTexture(new Rect(resvector.x / 3, resvector.y / 3, dataMobile.width, dataMobile.height), dataMobile);
                Texture2D ok = IsArabic ? (Texture2D)Resources.Load("popups/ok_Ar") : (Texture2D)Resources.Load("popups/ok");
                if (GUI.Button(new Rect((resvector.x / 3) + (dataMobile.width / 4), (resvector.y / 3) + (dataMobile.height * 4 / 7), ok.width, ok.height), ok))
                {
                }
                Texture2D cancel = IsArabic ? (Texture2D)Resources.Load("popups/cancel_Ar") : (Texture2D)Resources.Load("popups/cancel");
                if (GUI.Button(new Rect((resvector.x / 3) + (dataMobile.width / 4) + ok.width + 10, (resvector.y / 3) + (dataMobile.height * 4 / 7), cancel.width, cancel.height), cancel))
                {
                }
            }
            #endregion
            #region "DownloadError"
            if (msgtype == MsgTypes.DownloadError)
            {
                GUI.skin = customGUISkin;
                GUI.DrawTexture(new Rect(0, 0, fullresvector.x, fullresvector.y), (Texture2D)Resources.Load("popups/semitransparent"));
                Texture2D erroread = IsArabic ? (Texture2D)Resources.Load("popups/error_Ar") : (Texture2D)Resources.Load("popups/error");
                GUI.DrawTexture(new Rect(resvector.x / 3, resvector.y / 3, erroread.width, erroread.height), erroread);
                Texture2D tryagain = IsArabic ? (Texture2D)Resources.Load("popups/retry_Ar") : (Texture2D)Resources.Load("popups/retry");
                if (GUI.Button(new Rect((resvector.x / 3) + (erroread.width / 4), (resvector.y / 3) + (erroread.height * 4 / 7), tryagain.width, tryagain.height), tryagain))
                {
                }
                Texture2D cancelatlast = IsArabic ? (Texture2D)Resources.Load("popups/cancel_Ar") : (Texture2D)Resources.Load("popups/cancel");
                if (GUI.Button(new Rect((resvector.x / 3) + (erroread.width / 4) + tryagain.width + 10, (resvector.y / 3) + (erroread.height * 4 / 7), cancelatlast.width, cancelatlast.height), cancelatlast))
                {
                }
            }
            #endregion
            #region "NoCoinsError"
            if (msgtype == MsgTypes.NoCoinsError)
            {
                GUI.skin = customGUISkin;
                GUI.DrawTexture(new Rect(0, 0, fullresvector.x, fullresvector.y), (Texture2D)Resources.Load("popups/semitransparent"));
                Texture2D buycoins = IsArabic ? (Texture2D)Resources.Load("popups/buycoins_Ar") : (Texture2D)Resources.Load("popups/buycoins");
                GUI.DrawTexture(new Rect(resvector.x / 3, resvector.y / 3, buycoins.width, buycoins.height), buycoins);
                Texture2D ok = IsArabic ? (Texture2D)Resources.Load("popups/ok_Ar") : (Texture2D)Resources.Load("popups/ok");
                if (GUI.Button(new Rect((resvector.x / 3) + (buycoins.width / 4), (resvector.y / 3) + (buycoins.height * 4 / 7), ok.width, ok.height), ok))
                {
                }
                Texture2D cancelatlast = IsArabic ? (Texture2D)Resources.Load("popups/cancel_Ar") : (Texture2D)Resources.Load("popups/cancel");
                if (GUI.Button(new Rect((resvector.x / 3) + (buycoins.width / 4) + ok.width + 10, (resvector.y / 3) + (buycoins.height * 4 / 7), cancelatlast.width, cancelatlast.height), cancelatlast))
                {
                }
            }
            #endregion
            #endregion
            #region "OnGUI Coins and Home"
            // Header drawn last so it stays above the scrolled grid. It holds the add-coins button
            // leading to the coin page, the balance and coin icon, the discount button opening
            // code entry, and home.
            GUI.skin = customGUISkin;
            Texture2D tapTex = (IsArabic ? Resources.Load("Store/TapTexture_Ar") : Resources.Load("Store/TapTexture")) as Texture2D;
            GUI.DrawTexture(new Rect(0, 0, fullresvector.x, fullresvector.y), tapTex);
            Texture2D buycoinstex = Resources.Load("Store/AddCoins") as Texture2D;
            Texture2D cointex = Resources.Load("Store/Coin") as Texture2D;
            if (GUI.Button(new Rect(fullresvector.x - (buycoinstex.width + 20), 5, buycoinstex.width, buycoinstex.height), buycoinstex))
            {
                soundsource.Play();
                status = Status.IsCoinPage;
            }
            GUI.skin = null;
            // Balance label at size 40 on the built-in skin; the size is restored right after.
            GUI.skin.label.fontSize = 40;
            GUI.skin.label.alignment = TextAnchor.MiddleCenter;
            GUI.Label(new Rect(fullresvector.x - (buycoinstex.width + 30), 5, buycoinstex.width, buycoinstex.height), ExampleLocalStoreInfo.CurrencyBalance.ToString());
            GUI.skin.label.fontSize = backupfontsize;
            GUI.skin = customGUISkin;
            GUI.DrawTexture(new Rect(fullresvector.x - (buycoinstex.width + 20 + cointex.width), 5, cointex.width, cointex.height), cointex);
            Texture2D discounttex = Resources.Load("restore/discount") as Texture2D;
            if (GUI.Button(new Rect(fullresvector.x - (buycoinstex.width + 20 + cointex.width + 80), 5, discounttex.width, discounttex.height), discounttex))
            {
                soundsource.Play();
                IsMessage = true;
                stringToEdit = string.Empty;
                msgtype = MsgTypes.EnterCode;
            }
            Texture2D back = Resources.Load("Store/Home") as Texture2D;
            if (GUI.Button(new Rect(20, 5, back.width, back.height), back))
            {
                soundsource.Play();
                IsLoadingPage = true;
            }
            GUI.skin = null;
            #endregion
            yield return null;
        }
        private IEnumerator DownloadConfig()
        {
            yield return null;
        }
        private IEnumerator BuyCoinPackage()
        {
            yield return null;
        }
        /// <summary>
        /// Forwards to StoreController.StoreOpening; ProcessBooks calls it after initializing the
        /// store.
        /// </summary>
        public static void StoreOpening()
        {
            StoreController.StoreOpening();
        }

        /// <summary>
        /// Forwards to StoreController.StoreClosing.
        /// </summary>
        public static void StoreClosing()
        {
            StoreController.StoreClosing();
        }

        /// <summary>
        /// Starts a DownloadBundles coroutine for every owned book not already downloading. The
        /// coroutines run side by side, and books whose bundles are all saved finish at once apart
        /// from the XML check. Every owned id must be a catalogue key.
        /// </summary>
        private IEnumerator CheckDownloading()
        {

            foreach (Book b in OwnedBooks.ownedbooks)
            {
                if (!books[b.id].isdownloading)
                    StartCoroutine(DownloadBundles("http://comics-store.example/Store/ComicsBundles/Android/" + b.SceneName + "/", 0, b.id));
            }
            yield return null;
        }

        /// <summary>
        /// Closes the coin page if it is open; otherwise returns to the landing page unless it is
        /// already showing. The string argument is not read.
        /// </summary>
        private IEnumerator Exit(string s)
        {
            if (coinpageisrunning)
            {
                Destroy(GameObject.FindGameObjectWithTag("CoinPage").gameObject);
                status = Status.IsStore;
                coinpageisrunning = false;
            }
            else
                if (!loadingpageisrunning)
                    IsLoadingPage = true;
            yield return null;
        }
        #endregion
        #region "MISC"
        /// <summary>
        /// Wraps right-to-left text by pixel width. It joins words from last to first, measuring
        /// with the GUIText tagged "holder", and moves the latest word onto a new line when the
        /// width exceeds lineLength. Each line's word order is then reversed back. For "a b c", the
        /// joins build "c b a" and the reversal gives "a b c".
        /// </summary>
        private string FormatString(string text, float lineLength)
        {
            Rect rect = ResizeGUI(new Rect(0, 0, lineLength, 0));
            string[] words = text.Split(' ');
            string tempStr = string.Empty;
            GUIText gText = GameObject.FindGameObjectWithTag("holder").GetComponent<GUIText>();
            int count = 0;
            for (int i = words.Length - 1; i >= 0; --i)
            {
                string word = words[i].Trim();
                if (i == words.Length - 1)
                {
                    tempStr = words[words.Length - 1];
                    gText.text = tempStr;
                }
                if (i < words.Length - 1)
                {
                    tempStr = tempStr + " " + word;
                    gText.text = tempStr;
                }
                Rect textRect = gText.GetScreenRect();
                if (textRect.width > lineLength)
                {
                    // Drops the word just added, leaving a trailing space that the later Trim
                    // removes, and puts it at the start of a new line.
                    tempStr = tempStr.Substring(0, tempStr.Length - word.Length);
                    tempStr = tempStr + "\n" + word;
                    count++;
                    gText.text = tempStr;
                }
            }
            // Lines are split on Environment.NewLine, while the breaks above are inserted as "\n".
            string[] lines = tempStr.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            string temp = string.Empty;
            for (int l = 0; l < lines.Length; ++l)
            {
                string[] wrds = lines[l].Trim().Split(' ');
                temp = wrds[wrds.Length - 1];
                for (int j = wrds.Length - 2; j >= 0; j--)
                {
                    temp += " " + wrds[j];
                }
                if (l > 0)
                    tempStr = tempStr + '\n' + temp;
                else
                    tempStr = temp;
            }
            return tempStr;
        }
        /// <summary>
        /// Called by ProcessBooks; hides the startup spinner and its popups in OnGUI.
        /// </summary>
        public void Loadcomplete()
        {
            _loadComplete = true;
        }
        /// <summary>
        /// Scales a rectangle from the 1280x800 canvas to screen pixels: on a 1920x1200 screen, x
        /// 100 and width 60 become 150 and 90.
        /// </summary>
        private Rect ResizeGUI(Rect _rect)
        {
            float FinalWidth = (_rect.width / fullresvector.x) * Screen.width;
            float FinalHeight = (_rect.height / fullresvector.y) * Screen.height;
            float FinalX = (_rect.x / fullresvector.x) * Screen.width;
            float FinalY = (_rect.y / fullresvector.y) * Screen.height;
            return new Rect(FinalX, FinalY, FinalWidth, FinalHeight);
        }
        #endregion
        /// <summary>
        /// True when the id is in the owned list, which includes books added as demos; it does not
        /// check for files on disk.
        /// </summary>
        private bool DownloadedBefore(int id)
        {
            foreach (Book b in OwnedBooks.ownedbooks)
                if (b.id == id)
                    return true;
            return false;
        }
        /*
         ** ENUMS
         ** */
        #region "ENUMS"
        /*SImple enum for keeping track of MessageBar GUIBoxes
         * Dont have to edit unless u change the GUIBoxes
         * ENUM MsgTypes indicates the message that will appear with the buttons on it.
         */
        public enum MsgTypes
        {
            NetworkConfirmation = 0,//if the player is running without wifi.
            NetworkError = 1,//if the player don't have internet at all.
            DownloadError = 2,//if an error occured while downloading a scene.
            NoCoinsError = 3,//when the user don't have enough coins to buy a book.
            /// <summary>
            /// Set when RestoringData or GetXMLVer fails.
            /// </summary>
            RestoreError = 4,
            DiscountCodeError = 5,
            DiscountCodeEntered = 6,
            EnterCode = 7,
            /// <summary>
            /// No popup; the default after any popup is closed.
            /// </summary>
            none = 8
        }

        /*ENUM Status indicates in what state of the this script.
         * IsStore:                Indicates if the store is opened: if its opened then he is in the book store and can change books.
         * IsCoinPage:        indicates if the coin store is opened: if it is opened then the store is a full-screen appears.
         * */
        public enum Status
        {
            IsStore = 0,
            IsCoinPage = 1,
            /// <summary>
            /// Set by Update just before InitStore starts.
            /// </summary>
            IsDownloading = 2,
            IsIntitStore = 3,
            /// <summary>
            /// Set while ProcessBooks parses the title list and sets up the store.
            /// </summary>
            IsLoadingXML = 4,
        }
        #endregion

    }
}
