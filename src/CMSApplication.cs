/*
 * Starts a content-managed application and supplies its shared services. The Instance property
 * builds the singleton on first use: it loads the project settings, builds a version label, and
 * adds a fetch manager and an application data component to its own game object. StartApplication
 * reads Instance first, loads both caches when caching is on, and fetches the application record.
 * It passes progress and lifecycle calls to every adapter found in the scene. Save starts a
 * countdown that FixedUpdate runs down before writing both caches together, while SaveImmediately
 * writes them at once.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using UnityEngine;
using Albetia;

public class CMSApplication : MonoBehaviour
{
	/// <summary>
	/// These three numbers are joined into albetiaVersion when the singleton is built.
	/// </summary>
	private const int _ALBETIAVER_MAJ = 0; //breaking change
	private const int _ALBETIAVER_MIN = 2; //compat change
	private const int _ALBETIAVER_SUB = 5; //patch/fixes	

	/// <summary>
	/// Set on the first read of Instance and returned by every read after that.
	/// </summary>
	private static CMSApplication _INSTANCE;

	[ContextMenuItem("Reset API Path", "ResetAPI")]
	[Header("Base Albetia API URL")]
	public string baseApiURL = "NULL";

	[HideInInspector]
	public string albetiaVersion;

	[Header("ID of Albetia Project")]
	public int projectID;

	[Header("Can Albetia use Multi-Threading?")]
	public bool isThreaded;

	[Header("Force the usage of Unlit Shader?")]
	public bool forceUnlit;

	[Header("Compile Via Autobuild?")]
	public bool autobuild;

	[Header("Is Caching Enabled?")]
	public bool performCaching;

	[Header("Save cache timer (seconds)")]
	public float cacheSaveTimer = 10;
	/// <summary>
	/// Counts down in fixed time steps while savingCache is true.
	/// </summary>
	private float currentSaveTimer;
	private bool savingCache;

	/// <summary>
	/// Chooses between OnPreFetch and OnRestart for the adapters, and is cleared after the first
	/// StartApplication.
	/// </summary>
	private bool isFirstRun = true;

	private AlbetiaWWWTaskManager fetchingManager;

	private AlbetiaApplicationData applicationData;

	/// <summary>
	/// Starts empty so the adapter loops do nothing before StartApplication fills the array.
	/// </summary>
	private AlbetiaUserAdapter[] adapters = new AlbetiaUserAdapter[0];
	/// <summary>
	/// Not null only while a fetch is running, and ReportLoading keeps looping until
	/// OnFetchComplete clears it.
	/// </summary>
	private AlbetiaDownloadTracker fetchTracker;

	private void Start()
	{
		StartApplication();
	}

	/// <summary>
	/// Loads the caches, tells the scene's adapters the fetch lifecycle and fetches the application
	/// record, which OnFetchComplete hands to the application data.
	/// </summary>
	public void StartApplication()
	{
		// Reading Instance here builds the singleton and its two components if they do not exist
		// yet.
		if (Instance.performCaching)
		{
			Fetcher.LoadCache();
			ApplicationData.LoadCache();
		}

		// The adapter list is captured once per call, so adapters created later get no calls until
		// the next StartApplication.
		adapters = FindObjectsOfType<AlbetiaUserAdapter>();

		for (int i = 0; i < adapters.Length; i++)
		{
			if (isFirstRun)
			{
				adapters[i].OnPreFetch();
			}
			else
			{
				adapters[i].OnRestart();
			}
		}

		isFirstRun = false;

		// The returned tracker is polled by the coroutine started on the next line.
		fetchTracker = Fetcher.FetchText(FullFetchURL, OnFetchComplete, AlbetiaWWWTaskManager.TaskType.STATIC_OVERRIDE);
		StartCoroutine(ReportLoading());
	}

	private IEnumerator ReportLoading()
	{
		while (fetchTracker != null)
		{
			for (int i = 0; i < adapters.Length; i++)
			{
				// Progress is scaled to a percentage, so a tracker value of 0.4 is reported as 40.
				adapters[i].OnLoading(fetchTracker.Progress * 100.0f);
			}

			// Waits one frame between reports.
			yield return null;
		}
	}

	private void OnFetchComplete(AlbetiaURL url, AlbetiaWWWData data)
	{
		// The tracker is cleared even when the data is invalid, which ends ReportLoading. In that
		// case the adapters get no final 100 and no OnPostFetch.
		fetchTracker = null;

		if (!data.IsValid)
		{
			return;
		}

		ApplicationData.ConstructNewApplication(data.Data);

		for (int i = 0; i < adapters.Length; i++)
		{
			adapters[i].OnLoading(100.0f);
			adapters[i].OnPostFetch();
		}
	}

	public AlbetiaWWWTaskManager Fetcher
	{
		get
		{
			return fetchingManager;
		}
	}

	public AlbetiaApplicationData ApplicationData
	{
		get
		{
			return applicationData;
		}
	}

	/// <summary>
	/// Lets code that is not a MonoBehaviour run a coroutine on this object.
	/// </summary>
	public void BeginTask(IEnumerator routine)
	{
		StartCoroutine(routine);
	}

	public AlbetiaURL FullFetchURL
	{
		get
		{
			// Uses projectID, which SetBuildInfo may have replaced with a value from the build
			// file or resource.
			return AlbetiaAPIHelper.GetAPIURL(APIEndpointType.Application, projectID);
		}
	}

	private void Awake()
	{
		if (UnityEngine.Application.platform == RuntimePlatform.OSXPlayer || UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
			Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
	}

	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static CMSApplication Instance
	{
		get
		{
			// The first access builds the instance and its settings. A loaded URL without "dev"
			// gives a version like "Release.0.2.5".
			if (_INSTANCE == null)
			{
				// SetBuildInfo runs before the badge is chosen, so the "dev" check sees the loaded
				// URL and not the inspector value.
				_INSTANCE = InstanceCreator.GenerateInstance<CMSApplication>();

				{
					_INSTANCE.SetBuildInfo();
					string badge = (_INSTANCE.baseApiURL.Contains("dev") ? "Development" : "Release");
					_INSTANCE.albetiaVersion = badge + "." + _ALBETIAVER_MAJ + "." + _ALBETIAVER_MIN + "." + _ALBETIAVER_SUB;
				}
				
				// Fetcher and ApplicationData return these two components.
				_INSTANCE.fetchingManager = _INSTANCE.gameObject.AddComponent<AlbetiaWWWTaskManager>();
				_INSTANCE.applicationData = _INSTANCE.gameObject.AddComponent<AlbetiaApplicationData>();;
			}

			return _INSTANCE;
		}
	}

	public static string UniqueName(System.Type type)
	{
		// For example, projectID 12 and a type named Foo give "12_Foo".
		return Instance.projectID + "_" + type.ToString();
	}

	private void FixedUpdate()
	{
		if (!performCaching)
		{
			return;
		}

		if (savingCache)
		{
			// With cacheSaveTimer 10 and fixedDeltaTime 0.02, the write happens after about 500
			// fixed steps.
			if (currentSaveTimer <= 0)
			{
				SaveImmediately();
				savingCache = false;
			}

			currentSaveTimer -= Time.fixedDeltaTime;
		}
	}

	//<summary>
	//Deferred local cache save on the CMS and Media
	//</summary>
	public void Save()
	{
		if (!performCaching)
		{
			return;
		}

		// The countdown is only started when none is running, so many Save calls in a row lead to
		// one write.
		if (!savingCache)
		{
			currentSaveTimer = cacheSaveTimer;
			savingCache = true;
		}
	}

	//<summary>
	//Immediate Save for the CMS and Media
	//</summary>
	public void SaveImmediately()
	{
		if (!performCaching)
		{
			return;
		}

		Fetcher.SaveCache();
		ApplicationData.SaveCache();
	}

	public bool IsFirstRun
	{
		get
		{
			return isFirstRun;
		}
	}

	//<summary>
	//Get Node within the Project Data JSON File for Custom Overrides
	//</summary>
	private void SetBuildInfo()
	{

		// Autobuild reads an external file and also sets threading, unlit and template flags.
		// Missing nodes give -1, "NULL", true or false.
		if (autobuild)
		{
			AlbetiaJSON json = GetBuildInfo();

			projectID = json.GetNode("ProjectID").GetInt(-1);
			baseApiURL = json.GetNode("BaseApiUrl").GetString("NULL");

			isThreaded = json.GetNode("IsThreaded").GetBool(true);
			forceUnlit = json.GetNode("ForceUnlit").GetBool(false);
			bool forceNoTemplate = json.GetNode("ForceNoTemplate").GetBool(false);

			// The template flag is applied only if an HTMLTemplateAdapter exists in the scene at
			// this moment.
			HTMLTemplateAdapter adapter = GameObject.FindObjectOfType<HTMLTemplateAdapter>();

			if (adapter != null)
			{
				adapter.forceHideTemplate = forceNoTemplate;
			}
		}
		else
		{
			// If there is no ProjectData resource, the inspector values stay as they are.
			TextAsset dataFile = Resources.Load<TextAsset>("ProjectData");

			if (dataFile != null)
			{
				AlbetiaJSON json	= new AlbetiaJSON(dataFile.text);

				projectID			= json.GetNode("ProjectID").GetInt(-1);
				baseApiURL			= json.GetNode("BaseApiUrl").GetString("NULL");
			}
		}
	}

	private AlbetiaJSON GetBuildInfo()
	{
		string path = AlbetiaAPIHelper.GetAutobuildPath();

		StringBuilder str = new StringBuilder();

		try
		{
			using (StreamReader sr = new StreamReader(path, Encoding.Default))
			{
				string line;

				// Lines are joined without separators. A read failure is logged, keeping the text
				// read so far.
				while((line = sr.ReadLine()) != null)
				{
					str.Append(line);
				}

				sr.Close();
			}
		}
		catch (Exception e)
		{
			Debug.LogError("CMSApplication:GetBuildInfo:Failed: " + path + " " + e.Message);
		}

		// The text is parsed even after a read error, so the caller gets whatever was read.
		return new AlbetiaJSON(str.ToString());
	}
}
