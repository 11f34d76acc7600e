/*
 * Runs the home scene of a picture-book app. Start resets the day shaders, sky colour, elephant,
 * cloud and music, applies stored language and mute choices, loads the owned-book list and fetches
 * missing covers. Update turns touches into a particle trail, vertical swipes that pick a shelf
 * row while the books view is open, and taps. A tapped book opens the reading scene; any other
 * tapped object goes to Controller, which starts the coroutine named by that object's tag. OnGUI
 * draws the popups, the restore spinner and the credit pages, and shared flags such as restoring,
 * _homescreen, _night and _runningsunset keep these coroutines from overlapping or acting at the
 * wrong time.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Linq;
using com.soomla.unity;
using JsonFx.Json;

public class LandingPage : MonoBehaviour
{
	/// <summary>
	/// True while a store restore is under way. Restore sets it; a lost connection, the Cancel
	/// button and UpdateMybooks clear it. While it is true, taps are ignored and OnGUI shows the
	/// spinner.
	/// </summary>
	bool restoring=false;
	public Texture Spinner;
	public static bool _NoBooksError = false;
	private bool _NoNetworkError = false; 
	GUISkin customGUISkin;
	/// <summary>
	/// None shows no overlay and lets scene buttons work. Credits shows the about page with social
	/// links. TeamInfo shows the team page, whose exit button returns to Credits and not to None.
	/// </summary>
	public enum CreditsStatus
	{
		TeamInfo,Credits,None
	}
	public CreditsStatus credits = CreditsStatus.None;
	/// <summary>
	/// Number of live bubbles: BubbleSpawn adds one, and popping one in Bubble removes one.
	/// Elephant stops blowing bubbles once this reaches bubbleclamp.
	/// </summary>
	int generatedbubbles = 0;
	public int bubbleclamp = 6;
	public GameObject leftBoundary;
	public Font font;
	public Material M1;
	public Material M2;
	public GameObject bubble;
	public iTween.EaseType CameraEase;
	/// <summary>
	/// Sign flips on every BooksPicket call, so the left boundary moves +20 then -20 in z and ends
	/// where it started after a round trip.
	/// </summary>
	int LeftBoundaryMove = 20;
	/// <summary>
	/// Drops by 180 on each BooksPicket call (180, 0, -180, -360…), so the elephant's y rotation
	/// alternates between facing one way and the other.
	/// </summary>
	float ElephantRotationY = 180.0f;
	GameObject NextcelestialBody;
	public GameObject ScreenMarker;
	public GameObject CelestialMarker;
	public ParticleEmitter stargenerator;
	public ParticleEmitter BubbleBurst;
	public GameObject cloudboundaryL;
	public GameObject cloudboundaryR;
	public GameObject cloud;
	GameObject newcloud;
	public GameObject ExitScroll;
	public GameObject OrigPulley;
	public GameObject SettingsBar;
	public GameObject BookPrefObj;
	bool _mybooksisrunning = false;
	public GameObject MyElephant;
	public Transform MyElephantMarker;
	tk2dAnimatedSprite ElephantAnim;
	public ParticleSystem TrailMaker;
	Vector3 position;
	Vector3 CamOriginalPosition;
	private Ray ray;
	private RaycastHit hit;
	private bool _night = false;
	private bool _runningsunset = false;
	/// <summary>
	/// Set while BooksPicket is moving the camera; a second call during the 0.9 s transition
	/// returns at once.
	/// </summary>
	private bool _screenlerping = false;
	/// <summary>
	/// True on the home view and false on the books shelf; BooksPicket toggles it, and Elephant and
	/// Exit change behaviour on it.
	/// </summary>
	private bool _homescreen = true;
	private bool _exiting = false;
	/// <summary>
	/// _exitBack marks a scroll dropped by the External button, and _exitPulled marks one dropped
	/// by the pulley. Exit uses them to choose how "No" puts things back.
	/// </summary>
	private bool _exitBack = false;
	private bool _exitPulled = false;
	bool _trailing;
	bool _MaybeButton;
	bool _settingsWorking = false;
	bool _EmptyMybooks = false;
	Color camcolor1 = new Color(0.65098f,0.86275f,1f);//sky blue
	Color camcolor2 = new Color(0.16078f,0.27451f,0.42353f);//night blue
	Vector3 CycleStart;
	Vector3 CycleEnd;
	/// <summary>
	/// One entry per finger id up to five, holding the reference point and start time of a shelf
	/// swipe.
	/// </summary>
	private TouchInfo[] touchInfoArray;
	int activeTouch = -1;
	/// <summary>
	/// Armed when a touch begins on the shelf and cleared after one row change, so each swipe moves
	/// at most one row.
	/// </summary>
	bool move = false;
	/// <summary>
	/// Minimum vertical travel in pixels before a swipe counts. swipeVariance shifts the dead line
	/// that decides up or down.
	/// </summary>
	public float swipeLength = 0;
	public float swipeVariance=0;
	public static bool drag = false;
	/// <summary>
	/// Vertical world distance between neighbouring rows in MovingBooks.
	/// </summary>
	public float Gap=0.01f;
	/// <summary>
	/// Row the shelf is centred on, kept within 0..numofrows-1 by the swipe code.
	/// </summary>
	int SelectedRow = 0; 
	bool _GeneratingBooks = false;
	int numofrows = 0;
	bool _moving = false;
	private AudioSource DayBackgroundMusic;
	private AudioSource NightBackgroundMusic;
	/// <summary>
	/// NexAS is the track to fade in next and CurrAS the one playing. SunAndMoon sets them, and
	/// CrossFade swaps them when it finishes.
	/// </summary>
	private AudioSource NexAS;
	private AudioSource CurrAS;
	public GameObject scriptholder;
	public tk2dSprite language;
	public tk2dSprite volume;
	private TextAnchor BackupAlignment;
	public GUIStyle MutedButton;
	private bool Arabic;
	/// <summary>
	/// Starts true, but ChangeSprites in Start replaces it with the stored IsMute value.
	/// </summary>
	private bool Mute = true;
	private string updating=string.Empty;
	private float currVolume = 1.0f;
	bool _UpdateApp = false;
	
	/// <summary>
	/// In demo mode only the BooksEmpty message is sent and the scene setup is skipped. The
	/// orientation lock, book loading, update check and cover download still run.
	/// </summary>
	IEnumerator Start()
	{
		if(StoreLoader.DemoMode)
			GameObject.Find("Main Camera").SendMessage("BooksEmpty");//goto booksempty scene in demo mode
		else
		{
			touchInfoArray = new TouchInfo[5];
			// A missing or empty IsArabic key means English; otherwise the stored "True"/"False"
			// text written by bool.ToString is parsed.
			Arabic = PlayerPrefs.GetString("IsArabic")!=null && PlayerPrefs.GetString("IsArabic")!=string.Empty ? Convert.ToBoolean(PlayerPrefs.GetString("IsArabic")) : false;
			_NoBooksError = false;
			try{
			// GameObject.Find returns null when no such object exists, and the empty catch
			// swallows the resulting exception.
			GameObject.Find("Main Camera").SendMessage("GetXMLVer");
			}catch{}
			// Empty skin used for the popup buttons, so only their textures are drawn.
			customGUISkin = ScriptableObject.CreateInstance<GUISkin>();
			Resources.UnloadUnusedAssets();
			M1.SetFloat("_Blend",0);//in PingPongLerp the shader is fading between day and night shader so in the start we need to make sure that the shader blend values are zero to see the day shader
			Camera.main.backgroundColor = camcolor1;
			M2.SetFloat("_Blend",0);//in PingPongLerp the shader is fading between day and night shader so in the start we need to make sure that the shader blend values are zero to see the day shader
			
			ElephantAnim = MyElephant.GetComponent<tk2dAnimatedSprite>();
			TrailMaker.Stop();
			TrailMaker.Clear();
			// The single cloud instance used for the whole scene; CloudGenerator keeps moving this
			// same object back and forth.
			newcloud = (GameObject)Instantiate(cloud, cloudboundaryL.transform.position, Quaternion.identity);
			newcloud.transform.parent=MyElephantMarker;
			StartCoroutine(Elephant());
			StartCoroutine(CloudGenerator());
			// The first AudioSource is taken as day music and the second as night music, so this
			// object needs at least two, in that order.
			Component[] asources = GetComponents(typeof(AudioSource));
			DayBackgroundMusic = (AudioSource) asources[0];
			NightBackgroundMusic = (AudioSource) asources[1];
			//İnitialize the CurrAs and NexAs
			CurrAS= DayBackgroundMusic;
			NexAS= NightBackgroundMusic;
			// ChangeSprites also applies the stored mute state and starts CurrAS, which was just
			// set to the day track.
			StartCoroutine(ChangeSprites());
		}
		//orientation check
		if(Screen.orientation!=ScreenOrientation.LandscapeLeft && Screen.orientation != ScreenOrientation.LandscapeRight && Screen.orientation!=ScreenOrientation.Landscape)
		{
		// Auto-rotation is limited to the two landscape sides, so the screen can flip but never
		// goes portrait.
		Screen.orientation = ScreenOrientation.AutoRotation;
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.autorotateToPortrait=false;
		Screen.autorotateToPortraitUpsideDown=false;
		}
		//deserialize the owned books saved file;
		HelperClass.DeserializeOwnedBooks();	
		// The AppUpdated flag is set right after the first check, so UpdateApp runs once per
		// install.
		if(PlayerPrefs.GetString("AppUpdated")!="true")
		{
			StartCoroutine(UpdateApp());
			PlayerPrefs.SetString("AppUpdated","true");
		}
		// StartCoroutine runs UpdateApp and Restore up to their first yield, so restoring is
		// already true here if an update restore began. In that case covers are not fetched now.
		if(!restoring)
		{
			yield return StartCoroutine(DownloadTexture());
		}
	}
	/// <summary>
	/// Runs only if the old title list file exists. It deletes that file, the saved owned-books
	/// file and the book directory, empties the in-memory list, sets the status text for the
	/// spinner and starts a restore.
	/// </summary>
	IEnumerator UpdateApp ()
	{
				if (File.Exists (Application.persistentDataPath + "/Garnebex/TitleList1.xml")) {
						File.Delete (Application.persistentDataPath + "/Garnebex/TitleList1.xml");
						//delete the owned books file
						string FileName = PlayerPrefs.GetString("OwnedBooksFileName");
						if (File.Exists (Application.persistentDataPath + "/" + FileName))
								File.Delete (Application.persistentDataPath + "/" + FileName);
						if (OwnedBooks.ownedbooks.Count > 0)
								OwnedBooks.ownedbooks.Clear ();
						if (Directory.Exists (Application.persistentDataPath + "/Ralrorio"))
								Directory.Delete (Application.persistentDataPath + "/Ralrorio", true);
		
						PlayerPrefs.SetString ("AppUpdated", "true");
		
						updating = "Updating The Application Content Please Don't cancel";
						StartCoroutine (Restore ());
			
				}
				yield return null;
	}
	/// <summary>
	/// For each owned book without a cover, it loads the PNG from the local cache if present, or
	/// else downloads it and writes it to the cache. It waits a frame at a time until each request
	/// finishes. A failed request leaves Cover null and writes nothing, so the next call tries
	/// again. The texture is also put on the shelf object with the book's name, and the catch
	/// covers the case where the shelf is not built.
	/// </summary>
	IEnumerator DownloadTexture()
	{
		string path = Application.persistentDataPath + "/Garnebex/Textures/Covers/";
		foreach (Book b in OwnedBooks.ownedbooks) {
			if (b.Cover == null) {
				string url = "http://covers.storyapp.example/Store/covers/" + b.SpriteName + ".png";
				string imgpath = path + b.SpriteName + ".png";
				if (!File.Exists (imgpath)) {
						
					WWW www = new WWW (url);
					while (!www.isDone) {
						yield return null;
					}
					if (www.error == null) {
						b.Cover = www.texture;//save it in the temp ownedbooks so the cover can shows every new restore or update without needing to redownloading
						// The cache folder is created only when the first download succeeds.
						if (!Directory.Exists (path))
							Directory.CreateDirectory (path);
						FileStream fs = new FileStream (imgpath, FileMode.Create);
						BinaryWriter bw = new BinaryWriter (fs);
						bw.Write (b.Cover.EncodeToPNG ());
						bw.Close ();
						fs.Close ();
						try{
						GameObject.Find(b.name).gameObject.renderer.material.mainTexture = b.Cover;
						GameObject.Find(b.name).GetComponent<Book>().Cover = b.Cover;
						}catch{}
					}
					
				} else {
						WWW w = new WWW ("file://" + imgpath);
						while (!w.isDone) {
								yield return null;
						}
						if (w.error == null) {
							b.Cover = w.texture;
							try{
							GameObject.Find(b.name).gameObject.renderer.material.mainTexture = b.Cover;
							GameObject.Find(b.name).GetComponent<Book>().Cover = b.Cover;
							}catch{}
						}
				}
			}
		}
		yield return null;
	}
	void Update()
	{
		// Losing the connection mid-restore shows the no-network popup and drops the spinner and
		// status text.
		if (Application.internetReachability == NetworkReachability.NotReachable && restoring) { 
			_NoNetworkError = true;
			restoring = false; 
			updating = string.Empty; 
		}
		if (_mybooksisrunning) {
			// Called every frame while the shelf is open, so each call eases the rows another step
			// toward their targets.
			StartCoroutine (MovingBooks ());
		}
		foreach(Touch touch in Input.touches)
		{
			// touchInfoArray has five slots, so it is indexed by fingerId and each entry is
			// created lazily the first time that finger appears; further fingers are ignored.
			if (touch.fingerId >= touchInfoArray.Length)
				continue;
			if (touchInfoArray [touch.fingerId] == null)
				touchInfoArray [touch.fingerId] = new TouchInfo ();
			position = Camera.main.ScreenToWorldPoint (touch.position);
			// The trail sits at z = -1, in front of the scene.
			position.z=-1;
			ray = Camera.main.ScreenPointToRay(new Vector3(touch.position.x,touch.position.y,0));
			
			if(touch.phase == TouchPhase.Began)
			{
					// A touch counts as a tap only if no later Moved frame clears this flag by
					// moving more than 6 pixels in one frame.
					_MaybeButton=true;
					if(_mybooksisrunning)
					{
						touchInfoArray [touch.fingerId].touchPosition = touch.position;
						move=true;
						touchInfoArray[touch.fingerId].timeSwipeStarted = Time.time;
					}
			}
			if(touch.phase == TouchPhase.Moved)
			{
				if(_mybooksisrunning)
				{
					drag = true;
					if(move)
					{
					// Once the finger has moved at least swipeLength vertically since the
					// reference point, a lower y (finger moved down) selects the next row and a
					// higher y selects the previous one. At either end the current row shakes
					// instead. For example, with swipeLength 50, start y 400 and swipeVariance 0,
					// reaching y 340 gives 60 ≥ 50 and 340 < 400, so SelectedRow goes up by one.
					if(Mathf.Abs(touchInfoArray [touch.fingerId].touchPosition.y-touch.position.y)>=swipeLength)
					{
						if(touch.position.y<touchInfoArray [touch.fingerId].touchPosition.y+swipeVariance)
						{
								if(SelectedRow<numofrows-1)
								SelectedRow+=1;
								else
								{
									GameObject toshake = GameObject.Find("Row"+SelectedRow);
									iTween.ShakeScale(toshake,iTween.Hash("x",0.1f,"y",0.1f,"time",0.1f));
								}
								move = false;
							}
						else if(touch.position.y>touchInfoArray [touch.fingerId].touchPosition.y+swipeVariance)
						{
								if(SelectedRow>0)
								SelectedRow-=1;
								else
								{
									GameObject toshake = GameObject.Find("Row"+SelectedRow);
									iTween.ShakeScale(toshake,iTween.Hash("x",0.1f,"y",0.1f,"time",0.1f));
								}
							move = false;
						}
						// The reference point moves to the current position, so the next swipe is
						// measured from here.
						touchInfoArray [touch.fingerId].touchPosition = touch.position;
					}
					}
				}
				// deltaPosition is the movement since the last frame in pixels; fast movement
				// cancels the tap and starts or moves the trail.
				if(touch.deltaPosition.magnitude > 6f)
				{	
						_MaybeButton=false;
						if(!_trailing )
						{
							_trailing=true;
							TrailMaker.Play();
						}
						TrailMaker.gameObject.transform.position=position;
				}
			}
				if(touch.phase == TouchPhase.Ended)
				{
					if(_mybooksisrunning)
						drag=false;
					TrailMaker.Stop();
					_trailing=false;
					
					if(_MaybeButton && !restoring)
					{
						// The ray was built from this touch's screen position earlier in the loop.
						if(Physics.Raycast(ray.origin, ray.direction, out hit))
						{
							//the user just touched a book
							if(hit.collider.CompareTag("Book"))
							{
								// Static ReadingScript fields carry the chosen book into
								// ReadScene, and lastscene records which scene to go back to.
								ReadingScript.lastscene=Application.loadedLevelName;
								ReadingScript.FolderName=hit.collider.gameObject.GetComponent<Book>().SceneName;
								ReadingScript.Animated=hit.collider.gameObject.GetComponent<Book>().Animated;
								ReadingScript.Hassounds=hit.collider.gameObject.GetComponent<Book>().HasSound;
								ReadingScript.Demo=hit.collider.gameObject.GetComponent<Book>().Demo;
								// Dims the tapped cover as feedback while the reading scene loads.
								hit.collider.gameObject.renderer.material.color= new Color(0.5f,0.5f,0.5f);
								Application.LoadLevel("ReadScene");
							}
							//the user touched a button
							else if(credits == CreditsStatus.None)//if the palyer is on the credits state this disable other buttons
								StartCoroutine(Controller(hit.collider.gameObject,touch.phase));
						}
					}
					_MaybeButton=false;
				}
			if(_mybooksisrunning && touch.fingerId == activeTouch && touch.phase==TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
			{
				//if finger was dragging then we need to update the end of the swipe vector
				foreach(Touch t in Input.touches)
				{
					touchInfoArray[touch.fingerId].touchPosition = t.position;
				}
				touchInfoArray[touch.fingerId].swipeComplete = false;
				activeTouch = -1;
			}
		}
	}
	void OnGUI()
	{
		// Empty-shelf popup shown by OrganizeMyBooks. Coordinates inside BeginGUI/EndGUI follow
		// the 1280×800 layout that the full-screen overlay uses.
		if(_EmptyMybooks)
		{
			GUI.skin = customGUISkin;
			GUISizer.BeginGUI();
			GUI.DrawTexture(new Rect(0,0,1280,800),(Texture2D)Resources.Load("popups/semitransparent"));
			Arabic = PlayerPrefs.GetString("IsArabic")!=null && PlayerPrefs.GetString("IsArabic")!=string.Empty ? Convert.ToBoolean(PlayerPrefs.GetString("IsArabic")) : false;
			Texture2D t = Arabic ? (Texture2D) Resources.Load("popups/noBooks_Ar") : (Texture2D) Resources.Load("popups/noBooks");       
			GUI.DrawTexture(new Rect(256,266,t.width,t.height),t,ScaleMode.StretchToFill);
			Texture2D storeButton=Arabic ? (Texture2D) Resources.Load("popups/GoToStore_Ar") : (Texture2D) Resources.Load("popups/GoToStore");
			// The store button sits a quarter of the way across and 3/7 of the way down the popup.
			// With integer sizes, a 512×256 popup puts it at x = 256 + 128 = 384 and y = 266 +
			// 768/7 = 266 + 109 = 375.
			if(GUI.Button(new Rect(256+t.width/4,266+t.height*3/7,storeButton.width,storeButton.height),storeButton))
			{
				_EmptyMybooks = false;
				try{
				GameObject.Find("Main Camera").SendMessage("BooksEmpty");
				}catch{}
			}
			Texture2D exitButton = (Texture2D) Resources.Load("popups/eXit");
			// The close button is placed from the popup's right edge: for a 512-wide popup and a
			// 60×60 button, x = 256 + (512 - 95) = 673 and y = 266 + 18 = 284.
			Rect exitRect = new Rect(256+(t.width - (exitButton.width*2 - 25)),266+(exitButton.height/2 -12),exitButton.width,exitButton.height);
			if(GUI.Button(exitRect,exitButton))
			{
				_EmptyMybooks = false;
			}
			GUISizer.EndGUI();
			GUI.skin = null;
		}
		// While muted, a button in the bottom-left corner unmutes. It saves the choice, and
		// ChangeSprites restarts the music.
		if(Mute)
		{
			GUISizer.BeginGUI();
			if(GUI.Button(new Rect(0,735,65,65)," ",MutedButton))
			{
				Mute=false;
				PlayerPrefs.SetString("IsMute",Mute.ToString());
				StartCoroutine(ChangeSprites());
			}
			GUISizer.EndGUI();
		}
		
		if(_NoBooksError)
		{
			GUISizer.BeginGUI();
			GUI.DrawTexture(new Rect(0,0,1280,800),(Texture2D)Resources.Load("popups/semitransparent"));
			Texture2D t=(Texture2D)Resources.Load("popups/noBooks"+(Arabic ? "_Ar" : string.Empty));       
			GUI.DrawTexture(new Rect(640-t.width/2,400 - t.height/2,t.width,t.height),t);
			Texture2D exitButton=(Texture2D)Resources.Load("popups/exit");
			GUI.skin=customGUISkin;
			if(GUI.Button(new Rect(320+(t.width-(exitButton.width+20)),286,exitButton.width,exitButton.height),exitButton))
			{
				_NoBooksError=false;
			}
			GUI.skin=null;
			GUISizer.EndGUI();
		}
		if(_NoNetworkError)
		{
			GUISizer.BeginGUI();
			GUI.DrawTexture(new Rect(0,0,1280,800),(Texture2D)Resources.Load("popups/semitransparent"));
			Texture2D t=(Texture2D)Resources.Load("popups/nointernetaccess"+(Arabic ? "_Ar" : string.Empty));       
			GUI.DrawTexture(new Rect(640-t.width/2,400 - t.height/2,t.width,t.height),t);
			Texture2D exitButton=(Texture2D)Resources.Load("popups/exit");
			GUI.skin=customGUISkin;
			if(GUI.Button(new Rect(320+(t.width-(exitButton.width+10)),296,exitButton.width,exitButton.height),exitButton))
			{
				_NoNetworkError=false;
			}
			GUI.skin=null;
			GUISizer.EndGUI();
			
		}
		if(restoring)
		{
			// The spinner is drawn in raw screen pixels, outside GUISizer, so it stays centred. It
			// turns 4 degrees per frame about its own centre, and GUI.matrix is restored so the
			// rotation does not affect the drawing after it.
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),(Texture2D)Resources.Load("popups/semitransparent"));
			Matrix4x4 matrixBackup = GUI.matrix;
			//For spinning the spinner arround its center
			float angle = Time.frameCount * 4;
			Rect Rspinner = new Rect(Screen.width/2f - (Spinner.width/2f),Screen.height/2f - (Spinner.height/2f),Spinner.width,Spinner.height);
			GUIUtility.RotateAroundPivot(angle,Rspinner.center);
			GUI.DrawTexture(Rspinner,Spinner);
			GUI.matrix = matrixBackup;
			GUISizer.BeginGUI();
            GUI.skin.label.fontSize = 30;
			GUI.skin.label.font=font;
			GUI.skin.label.alignment = TextAnchor.UpperLeft; 
			// Cancel ends the local restore state and tells the camera object to stop its restore.
			if(GUI.Button(new Rect(600,470,80,50),"Cancel"))//the cancel button
			{
				restoring = false;
				updating = string.Empty;
				GameObject.Find("Main Camera").SendMessage("CancelRestoring");//sends message to stop the restoring coroutine in StoreLoader
			}
			GUI.Label (new Rect (320, 370, 800, 100),updating);
			GUISizer.EndGUI();
		}
		bool isArabic = PlayerPrefs.GetString("IsArabic")!=null && PlayerPrefs.GetString("IsArabic")!=string.Empty ? Convert.ToBoolean(PlayerPrefs.GetString("IsArabic")) : false;
		GUI.skin = customGUISkin;
		if(credits == CreditsStatus.Credits)
		{
			GUI.skin = customGUISkin;
			Texture2D t =(Texture2D)Resources.Load("credits/aboutGarnebex"+(isArabic ? "AR" : string.Empty));
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),t);
			GUISizer.BeginGUI ();
			Texture2D web= (Texture2D)Resources.Load("credits/website");
			if(GUI.Button(new Rect(182,400,web.width,web.height),web))
			{
				Application.OpenURL("http://www.storyapp.example");
			}
			Texture2D fb = (Texture2D) Resources.Load("credits/facebook");
			if(GUI.Button(new Rect(182+web.width+5,400,fb.width,fb.height),fb))
			{
				Application.OpenURL("http://www.facebook.com/storyappexample");
			}
			Texture2D gp=(Texture2D)Resources.Load("credits/gplus");
			if(GUI.Button(new Rect(182+web.width*2+10,400,gp.width,gp.height),gp))
			{
				Application.OpenURL("https://plus.google.com/u/0/000000000000000000000/posts");
			}
			Texture2D ins=(Texture2D)Resources.Load("credits/instagram");
			if(GUI.Button(new Rect(182+web.width*3+15,400,ins.width,ins.height),ins))
			{
				Application.OpenURL("http://instagram.com/storyappexample#");
			}
			Texture2D pin =(Texture2D)Resources.Load("credits/pinterest");
			if(GUI.Button(new Rect(182+web.width*4+20,400,pin.width,pin.height),pin))
			{
				Application.OpenURL("http://pinterest.com/storyappexample/");
			}
			Texture2D twitter=(Texture2D)Resources.Load("credits/twitter");
			if(GUI.Button(new Rect(182+web.width*5+25,400,twitter.width,twitter.height),twitter))
			{
				Application.OpenURL("http://twitter.com/storyappexample");
			}
			Texture2D email=(Texture2D)Resources.Load("credits/Email");
			if(GUI.Button(new Rect(182+web.width*6+30,400,email.width,email.height),email))
			{
				Application.OpenURL("mailto:contact@storyapp.example");
			}
			Texture2D yt=(Texture2D)Resources.Load("credits/youtube");
			if(GUI.Button(new Rect(182+web.width*7+35,400,yt.width,yt.height),yt))
			{
				Application.OpenURL("http://www.youtube.com/user/storyappexample");
			}
			Texture2D team=(Texture2D)Resources.Load("credits/creditsIcon"+(isArabic ? "AR" : string.Empty));
			if(GUI.Button(new Rect(426,533,team.width,team.height),team))
			{
				credits = CreditsStatus.TeamInfo;
			}
			Texture2D exitm=(Texture2D)Resources.Load("credits/exit");
			if(GUI.Button(new Rect(1280-exitm.width-5,5,exitm.width,exitm.height),exitm))
			{
				credits = CreditsStatus.None;
			}
			string ver="0.0";
			try{
				// GetFloat returns 0 when the key is missing, so the text becomes "0.0". A stored
				// 2 gives "2.0".
				ver = (PlayerPrefs.GetFloat("Appver").ToString()!=string.Empty ? PlayerPrefs.GetFloat("Appver").ToString(): "0")+".0";
			}catch{}
			ver = isArabic? " "+ver : "Version "+ ver;
			// Setting the skin to null selects the default skin, so the label settings below
			// change the default label style.
			GUI.skin = null;
			GUI.skin.label.fontSize = 30;
			GUI.skin.label.font=font;
			GUI.skin.label.alignment = TextAnchor.UpperLeft; 
			// The version's x position is 1280 × 8/12 ≈ 853 in English and 1280 × 1.7/12 ≈ 181 in
			// Arabic, to suit each page layout.
			GUI.Label(new Rect(1280*(isArabic? 1.7f: 8f)/12,123,200,50),ver);
			GUISizer.EndGUI ();
			GUI.skin = customGUISkin;
		}
		//Credits stuff here
		else if(credits == CreditsStatus.TeamInfo)
		{
			Texture2D t =(Texture2D)Resources.Load("credits/credits"+(isArabic ? "AR" : string.Empty));
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),t);
			Texture2D exitm=(Texture2D)Resources.Load("credits/exit");
			GUISizer.BeginGUI ();
			if(GUI.Button(new Rect(1280-exitm.width-5,5,exitm.width,exitm.height),exitm))
			{
				credits = CreditsStatus.Credits;
			}
			GUISizer.EndGUI ();
		}
	}
	/// <summary>
	/// StartCoroutine with a string runs the coroutine of this class whose name equals the object's
	/// tag, passing the object, so each tappable object's tag must name one of the handlers below.
	/// Nothing runs during a restore or while the empty-shelf popup is up.
	/// </summary>
	IEnumerator Controller(GameObject Obj, TouchPhase t)
	{
		if(!restoring && !_EmptyMybooks)
			StartCoroutine(Obj.tag,Obj);
		yield return null;
	}
	IEnumerator Bush(GameObject bush)
	{
		iTween.ShakePosition(bush, new Vector3(0.4f,0.1f,0),0.7f);
		yield return null;
	}
	/// <summary>
	/// Hides the bubble and plays its pop and burst at once, but destroys it only after 2 seconds
	/// so the sound can finish. The count drops first so Elephant can blow a new one.
	/// </summary>
	IEnumerator Bubble(GameObject bubble)
	{
		generatedbubbles--;
		bubble.renderer.enabled = false;
		bubble.audio.Play();
		ParticleEmitter newburst= (ParticleEmitter)Instantiate(BubbleBurst,bubble.transform.position,Quaternion.identity);
		Debug.Log(newburst.name);
		yield return new WaitForSeconds(2);
		Destroy(bubble);
	}
	/// <summary>
	/// Opens the page matching the bubble's name half a second after the pop, then shows the bubble
	/// again, because social bubbles are not destroyed.
	/// </summary>
	IEnumerator SocialMedia(GameObject SMBubble)
	{
		SMBubble.renderer.enabled = false;
		SMBubble.audio.Play();
		ParticleEmitter newburst= (ParticleEmitter)Instantiate(BubbleBurst,SMBubble.transform.position,Quaternion.identity);
		Debug.Log(newburst.name);
		yield return new WaitForSeconds(0.5f);
		if(SMBubble.name == "Facebook")
		{
			Application.OpenURL("http://www.facebook.com/storyappexample");
		}
		if(SMBubble.name == "Twitter")
		{
			Application.OpenURL("http://twitter.com/storyappexample");
		}
		SMBubble.renderer.enabled = true;
		yield return null;
	}
	/// <summary>
	/// Switches between the home view and the books shelf. The camera eases to ScreenMarker's x,
	/// and after 0.9 s the marker is moved to the camera's old position, so the next call goes
	/// back. "Back" removes the shelf before the move; "BooksPicket" builds it after the move.
	/// </summary>
	public IEnumerator BooksPicket(GameObject BPicket)
	{
		while(_screenlerping)//check if the MyBooks function is running to prevent the other function from running or returns from the home screen
		yield break;
		_screenlerping = true;
		iTween.ShakePosition(BPicket, new Vector3(0.4f,0,0),0.3f);
		CamOriginalPosition = Camera.main.gameObject.transform.position;
		_homescreen=!_homescreen;
		ElephantAnim.Play("IdleBlink");
		iTween.MoveTo(Camera.main.gameObject,iTween.Hash("x",ScreenMarker.transform.position.x,"time",0.8f,"easetype",CameraEase));
		iTween.MoveBy(leftBoundary, iTween.Hash("z",LeftBoundaryMove,"time",1.0f,"easetype",CameraEase));
		LeftBoundaryMove*=-1;

		MyElephant.transform.localRotation = Quaternion.Euler(new Vector3(0,ElephantRotationY,0));
		ElephantRotationY-=180.0f;
		if(BPicket.name == "Back")
            {
				_mybooksisrunning = false;
                Destroy(GameObject.Find("Books").gameObject);
				numofrows = 0;
				SelectedRow = 0;
            }
		yield return new WaitForSeconds(0.9f);

		ScreenMarker.transform.position=CamOriginalPosition;
		if(BPicket.name == "BooksPicket")
		{
			_mybooksisrunning = true;
			StartCoroutine(OrganizeMyBooks());
		}
		_screenlerping = false;
		
	}
	/// <summary>
	/// With a connection, restoring is set, which shows the spinner and blocks taps, and the camera
	/// object is asked to restore. Without one, only the no-network popup shows.
	/// </summary>
	IEnumerator Restore()
	{
		if(Application.internetReachability== NetworkReachability.NotReachable) { 
			_NoNetworkError=true;
		}
		else{
			try{
			restoring = true;
			GameObject.Find("Main Camera").SendMessage("Restore");
			}catch{}
		}
		yield return null;
	}
	/// <summary>
	/// Clears the restore state and, if the shelf is open, rebuilds it after 0.9 s so it shows the
	/// current owned books.
	/// </summary>
	IEnumerator UpdateMybooks()
    {
        restoring = false;
        updating = string.Empty;
            if(_mybooksisrunning)
            {
            try{
                Destroy(GameObject.Find("Books").gameObject);
				numofrows = 0;
				SelectedRow = 0;
                }catch{}
                yield return new WaitForSeconds(0.9f);
                StartCoroutine(OrganizeMyBooks());
            }
        yield return null;
    }
	/// <summary>
	/// Moves each row 20% of the remaining distance toward y = MyBooksPos.y + Gap × (i -
	/// SelectedRow). For example, with Gap 10 and SelectedRow 1, rows 0, 1 and 2 head for base-10,
	/// base and base+10. Because Update calls this every frame, the motion slows as rows near their
	/// targets.
	/// </summary>
	IEnumerator MovingBooks()
	{
		while(_moving)
		yield break;
		_moving=true;
		
			for(int i =0;i<numofrows;i++)
			{
				GameObject row = GameObject.Find("Row"+i);
				Vector3 pos = row.transform.position;
				pos.y=Mathf.Lerp(pos.y,GameObject.Find("MyBooksPos").transform.position.y+Gap*(i - SelectedRow),0.2f);
				row.transform.position=pos;
			}
		_moving=false;
	}
	/// <summary>
	/// Builds a "Books" parent with one "RowN" child per three owned books; 7 books give rows 0–2
	/// holding 3, 3 and 1. Every row starts at MyBooksPos, and MovingBooks spreads them apart. An
	/// empty list still creates "Books", so "Back" has something to destroy, and it raises the
	/// empty-shelf popup.
	/// </summary>
	IEnumerator OrganizeMyBooks()
	{
		if(_GeneratingBooks)
		yield break;
		_GeneratingBooks = true;
		if(OwnedBooks.ownedbooks.Count <=0)
		{
			_EmptyMybooks = true;
		}
		// Covers still missing are fetched alongside the build and put onto the new objects by
		// name as they arrive.
		StartCoroutine(DownloadTexture());
		int booksInRow = 0;
		GameObject booksobj = new GameObject("Books");
		booksobj.transform.position = GameObject.Find("MyBooksPos").transform.position;
		GameObject row = new GameObject("row");
		row.transform.parent = booksobj.transform;
		// Books are laid out three per row; booksInRow wraps to 0 after the third, which starts a
		// new "RowN" object on the next pass.
		for(int b=0;b<OwnedBooks.ownedbooks.Count;b++)
		{
			//Create Another row
			if(booksInRow == 0)
			{
				row = new GameObject("Row" + numofrows);
				row.transform.parent = booksobj.transform;
				row.transform.position = GameObject.Find("MyBooksPos").transform.position;
				numofrows++;
			}
			if(booksInRow<3)
			{
				GameObject bookprefobj=(GameObject)Instantiate(BookPrefObj);
				bookprefobj.GetComponent<Book>().SceneName=OwnedBooks.ownedbooks[b].SceneName;
				bookprefobj.GetComponent<Book>().Animated=OwnedBooks.ownedbooks[b].Animated;
				bookprefobj.GetComponent<Book>().HasSound=OwnedBooks.ownedbooks[b].HasSound;
				bookprefobj.GetComponent<Book>().Demo=OwnedBooks.ownedbooks[b].Demo;
				if(OwnedBooks.ownedbooks[b].Cover!=null)
				{
					bookprefobj.renderer.material.mainTexture = OwnedBooks.ownedbooks[b].Cover;
				}
                // The name must match the owned book's name, because DownloadTexture finds shelf
                // objects by name.
                bookprefobj.name = OwnedBooks.ownedbooks[b].name;
				// Books in a row sit at x offsets -13, -3 and +7 from MyBooksPos, at z = -1.
				bookprefobj.transform.position= new Vector3(GameObject.Find("MyBooksPos").transform.position.x+(booksInRow*10)-13,GameObject.Find("MyBooksPos").transform.position.y,-1);
				Debug.Log (OwnedBooks.ownedbooks[b].isdownloading);
				// A book still downloading is greyed out, shows a language-specific overlay and
				// loses its collider, so a tap can't open it.
				if(OwnedBooks.ownedbooks[b].isdownloading)
				{
					bookprefobj.renderer.material.color = new Color(0.5f,0.5f,0.5f);
					GameObject Downloadingobj=bookprefobj.transform.FindChild("Downloading").gameObject;
					Downloadingobj.GetComponent<MeshRenderer>().enabled=true;
					Arabic = PlayerPrefs.GetString("IsArabic")!=null && PlayerPrefs.GetString("IsArabic")!=string.Empty ? Convert.ToBoolean(PlayerPrefs.GetString("IsArabic")) : false;
					Downloadingobj.renderer.material.mainTexture = (Texture2D) Resources.Load("downloading/download"+(Arabic ? "AR" : "EN"));
					bookprefobj.GetComponent<BoxCollider>().enabled = false;
				}
				bookprefobj.transform.parent = row.transform;
				booksInRow++;
				if(booksInRow==3)
					booksInRow=0;
				
			}
		}
		_GeneratingBooks = false;
	}
	/// <summary>
	/// Ignored during a day/night change. The mushroom's visibility toggles only at night, but its
	/// sound plays in either state.
	/// </summary>
	IEnumerator Mushroom(GameObject Shroom)
	{
		while(_runningsunset)
		yield break;
		if(_night)
		Shroom.renderer.enabled = !Shroom.renderer.enabled;
		Shroom.audio.Play();
		yield return null;
	}
	/// <summary>
	/// Swaps day and night. The current body sinks for 3 s, then jumps to the other body's spot
	/// while the other bounces up to the first body's start height over 1 s. Stars and music follow
	/// the new state, and _night flips only once the swap is done.
	/// </summary>
	IEnumerator SunAndMoon(GameObject CelestialBody)
	{
		while(_runningsunset)
		yield break;
		_runningsunset = true;

		if(!_night)
		{
			NextcelestialBody = GameObject.Find("Moon");
			stargenerator.emit = true;
			NexAS = NightBackgroundMusic;
			CurrAS = DayBackgroundMusic;
		}
        else
        {
			NextcelestialBody = GameObject.Find("Sun");
			GameObject.Find("NightMushroomOn").renderer.enabled = false;
			stargenerator.emit = false;
			stargenerator.ClearParticles();
			NexAS = DayBackgroundMusic;
			CurrAS = NightBackgroundMusic;
		}
		CycleStart = CelestialBody.transform.position;
		CycleEnd = NextcelestialBody.transform.position;
		// The outgoing body sinks for 3 seconds while the music fades over the same span; the sky
		// colour and shader blend change over the first 1.5 seconds (PingPongLerp).
		iTween.MoveBy(CelestialBody, iTween.Hash("Y",CelestialMarker.transform.position.y,"time",3.0f,"easetype","easeInOutSine"));
		StartCoroutine(this.PingPongLerp());
		StartCoroutine(CrossFade(CurrAS,NexAS,3.0f));
		yield return new WaitForSeconds(3);
		CelestialBody.transform.position = CycleEnd;
		iTween.MoveTo(NextcelestialBody, iTween.Hash("Y",CycleStart.y,"time",1.0f,"easetype","easeOutBounce"));
		yield return new WaitForSeconds(1);
        _runningsunset = false;

		_night = !_night;
		// Runs after the flip, so reaching night toggles the glowing mushroom, while reaching day
		// only plays its sound.
		yield return StartCoroutine(Mushroom(GameObject.Find("NightMushroomOn")));
	}
	/// <summary>
	/// Fades the sky colour and both materials' _Blend over about 1.5 s, toward night if _night is
	/// still false and toward day otherwise. SunAndMoon flips _night later, so the old state is
	/// what decides here. At 60 fps each step adds about 0.011.
	/// </summary>
	IEnumerator PingPongLerp()
	{
		float duration = 1.5f;
        float increment = 0.0f;
		if(!_night)
		{
			while(increment <= 1.0f)
			{
				increment += Time.deltaTime * (Time.timeScale/duration);
				Camera.main.backgroundColor = Color.Lerp(camcolor1,camcolor2,increment);
				M1.SetFloat("_Blend",increment);
				M2.SetFloat("_Blend",increment);
				yield return null;
			}
		}
		else
		{
			while(increment <= 1.0f)
			{
				increment += Time.deltaTime * (Time.timeScale/duration);
				Camera.main.backgroundColor = Color.Lerp(camcolor2,camcolor1,increment);
				M1.SetFloat("_Blend",1-increment);
				M2.SetFloat("_Blend",1-increment);
				yield return null;
			}
		}
	}
	/// <summary>
	/// Handler for a tap on an object tagged Cloud; it only waits one frame.
	/// </summary>
	IEnumerator Cloud()
	{
		yield return null;
	}
	/// <summary>
	/// On the shelf, External closes the empty-shelf popup if it is up and otherwise goes back
	/// home. On the home view it closes credits or drops the exit scroll. The Exit pulley rises and
	/// then drops the scroll. "Yes" quits. "No" raises the scroll and, if the pulley was used,
	/// lowers the pulley too.
	/// </summary>
	IEnumerator Exit(GameObject Pulley)
	{
		if(!restoring)
		{
			_exiting = true;
			if(Pulley.name == "External")
			{
				if(_homescreen==false)
				{
					if(_EmptyMybooks)
					{
						_EmptyMybooks = false;
					}
					else
					StartCoroutine(BooksPicket(GameObject.Find("Back")));
				}
				else
				{
					if(_exitBack || _exitPulled)
						yield break;
					if(credits == CreditsStatus.Credits || credits == CreditsStatus.TeamInfo) 
						credits = CreditsStatus.None;
					else{
						iTween.MoveBy(ExitScroll, iTween.Hash("Y",-25,"time",1,"easetype","easeOutBounce"));
						_exitBack = true;
					}
				}
			}
			
			if(Pulley.name == "Exit")
			{
					// A scroll dropped by the external button or the pulley can't be pulled again
					// by the pulley.
					if(_exitBack || _exitPulled)
						yield break;
					iTween.MoveBy(Pulley, iTween.Hash("Y",10,"time",0.5,"easetype","easeInBack"));
					yield return new WaitForSeconds(0.6f);
					iTween.MoveBy(ExitScroll, iTween.Hash("Y",-25,"time",1,"easetype","easeOutBounce"));
					_exitPulled = true;
				
				}
			if(Pulley.name == "Yes")
			{
				Application.Quit();
			}
			if(Pulley.name == "No")
			{
				if(_exitBack)
                    {
                        iTween.MoveBy(ExitScroll, iTween.Hash("Y",25,"time",1));
                        _exitBack = false;
                    }
                else
                {
                	
				  iTween.MoveBy(ExitScroll, iTween.Hash("Y",25,"time",1));
                  iTween.MoveBy(OrigPulley, iTween.Hash("Y",-10,"time",0.5,"easetype","easeOutBounce"));
				_exitPulled = false;
                }
			}
			_exiting = false;
		}
	}
    /// <summary>
    /// Ignored while a toggle is in progress. Otherwise it swaps the rock's own sprite with its
    /// "SettingsON" child and plays the rock's sound.
    /// </summary>
    IEnumerator Rock(GameObject therock)
    {
        while(_settingsWorking)
        yield break;
        _settingsWorking = true;
        GameObject settingsOn = therock.transform.FindChild("SettingsON").gameObject;
			if(therock.renderer.enabled == true)
			{

				therock.renderer.enabled = false;
                settingsOn.SetActive(true);
			}
			else
			{
                settingsOn.SetActive(false);

                therock.renderer.enabled = true;
			}
			therock.audio.Play();
            _settingsWorking=false;
		yield return null;
	}
	/// <summary>
	/// Reads the stored mute state rather than the field, flips and saves it, then pauses and
	/// zeroes the listener or restarts the current track from the start.
	/// </summary>
	IEnumerator Volume(GameObject VolButton)
	{
		Mute = PlayerPrefs.GetString("IsMute")!=null && PlayerPrefs.GetString("IsMute")!=string.Empty ? Convert.ToBoolean(PlayerPrefs.GetString("IsMute")) : false;
		Mute=!Mute;
		currVolume = 1.0f - currVolume;
		PlayerPrefs.SetString("IsMute",Mute.ToString());
		if(Mute)
		{
			AudioListener.pause = true;
			AudioListener.volume = 0;
		}
		else
		{
			AudioListener.pause = false;
			AudioListener.volume = 1;
			CurrAS.Stop();
			NexAS.Stop();
			CurrAS.Play();
		}
        volume.spriteId = volume.GetSpriteIdByName(Mute ? "soundOFF" : "soundON");
		yield return null;
	}
    /// <summary>
    /// Flips the stored language and redraws every localized sprite through ChangeSprites.
    /// </summary>
    IEnumerator Language(GameObject LangButton)
	{
		Arabic = PlayerPrefs.GetString("IsArabic")!=null && PlayerPrefs.GetString("IsArabic")!=string.Empty ? Convert.ToBoolean(PlayerPrefs.GetString("IsArabic")) : false;
		Arabic=!Arabic;
		PlayerPrefs.SetString("IsArabic",Arabic.ToString());
		StartCoroutine(ChangeSprites());
		yield return null;
	}
	IEnumerator Credits(GameObject CredButton)
	{
		credits = CreditsStatus.Credits;
		yield return null;
	}
	/// <summary>
	/// Needs an object tagged LoadingPage with children StorePicket, BooksPicket, Back, ExitScroll
	/// and Restore. The language button shows "EN" while Arabic is active and "AR2" otherwise. It
	/// also applies the stored mute state, restarting CurrAS when sound is on.
	/// </summary>
	IEnumerator ChangeSprites()
    {
		GameObject loadingpage = GameObject.FindGameObjectWithTag("LoadingPage").gameObject;
		bool Arabic = PlayerPrefs.GetString("IsArabic")!=null && PlayerPrefs.GetString("IsArabic")!=string.Empty ? Convert.ToBoolean(PlayerPrefs.GetString("IsArabic")) : false;
		Mute = PlayerPrefs.GetString("IsMute")!=null && PlayerPrefs.GetString("IsMute")!=string.Empty ? Convert.ToBoolean(PlayerPrefs.GetString("IsMute")) : false;

		tk2dSprite store = loadingpage.transform.FindChild("StorePicket").gameObject.GetComponent<tk2dSprite>();
		tk2dSprite books=loadingpage.transform.FindChild("BooksPicket").gameObject.GetComponent<tk2dSprite>();
		tk2dSprite back=loadingpage.transform.FindChild("Back").gameObject.GetComponent<tk2dSprite>();
		tk2dSprite exit=loadingpage.transform.FindChild("ExitScroll").gameObject.GetComponent<tk2dSprite>();
		tk2dSprite restore =loadingpage.transform.FindChild("Restore").gameObject.GetComponent<tk2dSprite>();
		back.spriteId = back.GetSpriteIdByName(Arabic ? "DayBackAr" : "Day_Back");
		books.spriteId = books.GetSpriteIdByName(Arabic ? "night and dayArabic-31" : "DayBooks");
		store.spriteId = store.GetSpriteIdByName(Arabic ? "night and dayArabic-32" : "DayStore");
		exit.spriteId = exit.GetSpriteIdByName(Arabic ? "ExitPaperScrollScreenAr" : "ExitPaperScroll");
		restore.spriteId = restore.GetSpriteIdByName(Arabic ? "restoreAR" : "restore");
		language.spriteId = language.GetSpriteIdByName(Arabic ? "EN" : "AR2");
		if(Mute)
		{
			AudioListener.pause = true;
			AudioListener.volume = 0;
		}
		else
		{
			AudioListener.pause = false;
			AudioListener.volume = 1;
			CurrAS.Stop();
			NexAS.Stop();
			CurrAS.Play();
		}
        volume.spriteId = volume.GetSpriteIdByName(Mute ? "soundOFF" : "soundON");
		yield return null;
	}
	/// <summary>
	/// Works only on the home view. While under the cap it plays "Bubble" and sets the completion
	/// delegate. At the cap it alternates between "IdleBlink" and "Sleep", and the delegate set
	/// earlier runs Elephant again when those clips end.
	/// </summary>
	IEnumerator Elephant()
	{
		if(_homescreen)
		{
			if(generatedbubbles<bubbleclamp)
			{
				ElephantAnim.Play("Bubble");
				// The completion delegate spawns a bubble when the Bubble clip ends and restarts
				// Elephant, so the elephant keeps blowing bubbles until generatedbubbles reaches
				// bubbleclamp; the idle clips' ends run Elephant again, and Bubble decrements the
				// count when a bubble is popped, letting the loop resume.
				ElephantAnim.animationCompleteDelegate = delegate(tk2dAnimatedSprite sprite, int clipId) {
					if(clipId == ElephantAnim.GetClipIdByName("Bubble"))
						StartCoroutine(BubbleSpawn());
					StartCoroutine(Elephant());
				};
				yield return null;
			}
			else
			{
				if(ElephantAnim.IsPlaying("IdleBlink"))
				{
					ElephantAnim.Play("Sleep");
				}
                else if(ElephantAnim.IsPlaying("Sleep"))
				{
					ElephantAnim.Play("IdleBlink");
				}
		        else
		        ElephantAnim.Play("IdleBlink");

			}
		}
		yield return null;
	}
	IEnumerator BubbleSpawn()
	{
		// New bubbles are parented to this object and start at the elephant marker.
		GameObject NewBubble=(GameObject) Instantiate(bubble,MyElephantMarker.position,Quaternion.identity);
		NewBubble.transform.parent=gameObject.transform;
		generatedbubbles++;
		yield return null;
	}
	IEnumerator CloudGenerator()
	{
		// Random.Range with integers excludes the upper bound, so side is 0 or 1. The cloud jumps
		// to that boundary and drifts to the opposite one.
		int side = UnityEngine.Random.Range(0,2);
		if(side==0)
		{
			newcloud.transform.position=cloudboundaryL.transform.position;
			StartCoroutine(CloudMover(newcloud,cloudboundaryR));
			yield return null;
		}
		if(side==1)
		{
			newcloud.transform.position=cloudboundaryR.transform.position;
			StartCoroutine(CloudMover(newcloud,cloudboundaryL));
			yield return null;
		}
	}
	IEnumerator CloudMover(GameObject NewCloud, GameObject destination)
	{
		float time = UnityEngine.Random.Range(30.0f,40.0f);
		// Each crossing takes 30–40 seconds. iTween's onComplete calls CloudGenerator on this
		// object when the move ends, so the cloud keeps crossing for as long as the scene is open.
		iTween.MoveTo(NewCloud,iTween.Hash("x",destination.transform.position.x,"time",time,"easetype","easeInOutSine","onComplete","CloudGenerator","onCompleteTarget",gameObject));
		yield return null;
	}
	/// <summary>
	/// Fades this object's audio to silence over half the duration, swaps tracks, then fades back
	/// up over the other half; 3 s gives 1.5 s out and 1.5 s in. At the end NexAS and CurrAS are
	/// swapped.
	/// </summary>
	IEnumerator CrossFade(AudioSource a1, AudioSource a2, float duration)
	{
			iTween.AudioTo(gameObject, 0, 1f, duration/2);

			yield return new WaitForSeconds(duration/2);
			a1.Stop();
			a2.Play();
			iTween.AudioTo(gameObject, 1, 1.0f, duration/2);
			yield return new WaitForSeconds(duration/2);
			AudioSource temp = NexAS;
			NexAS=CurrAS;
			CurrAS = temp;
	}
}
