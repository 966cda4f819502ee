/*
 * Wraps VAMPUnitySDK video ads. The constructor creates a VAMP GameObject whose VampGameObject
 * component sends SDK callbacks back here, and it starts the SDK with a placement chosen by game
 * language. Show stores a listener, stops music and shows the ad if it is ready, and otherwise
 * starts a load. Each callback parses and logs its message and then notifies the listener if one
 * is set. Completion also updates the saved view counts, and closing restarts the title music.
 */
#pragma warning disable 0219, 0414, CS0168
using UnityEngine;

public class VampPlayer
{
	private Game game;
	private string[] placementID;
	private GameObject gameObj;
	private VampListener listener;

	public VampPlayer(Game game)
	{
		this.game = game;
		// Indexed by (int)game.language below, so each language value must be under five.
		placementID = new string[]{"63685", "65479", "65480", "65481", "65482"};
		VAMPUnitySDK.setTestMode(false); // need to use true to test in client but remove when releasing
		VAMPUnitySDK.setDebugMode(false); // give debug messages in the console before ready
		
		// Create gameObject and attach the VampGameObject component
		gameObj = new GameObject("VAMP");
		gameObj.AddComponent<VampGameObject>();
		// Links the component back to this player before initVAMP, so callbacks after init reach
		// it.
		gameObj.GetComponent<VampGameObject>().Init(this);

		this.listener = null;
		VAMPUnitySDK.initVAMP(this, this.gameObj, placementID[(int)game.language]);     // Set vamp settings
	}

	public void Load()
	{
		if (!VAMPUnitySDK.isReady()) // do not need to be reloaded if ready
        {
			Debug.Log("Loading vamp ad");
			VAMPUnitySDK.load();        // Prepare vamp ad
        }
	}

	public bool Ready()
	{
		return VAMPUnitySDK.isReady();
	}

	public bool Show(VampListener listener)
	{
		// The listener is stored even when the ad isn't ready and replaces any earlier one, so
		// later callbacks go to it.
		this.listener = listener;
		if (VAMPUnitySDK.isReady())
        {
			game.audioPlayer.StopMusic(0);
			Debug.Log("Showing vamp ad");
            VAMPUnitySDK.show();      // Display vamp ad      
            return true;

        }

        // When the ad is not ready, a load starts and returning false tells the caller nothing was
        // shown.
        Debug.Log("Vamp not ready. Load...");
        VAMPUnitySDK.load();        // Prepare vamp ad
        return false;
	}

	public void VAMPDidReceive(string msg)
    {
		// The first two parsed fields are logged, and each callback below repeats this
		// parse-and-log pattern.
		string[] placementAndPriceOfReward = VAMPUnitySDK.MessageUtil.ParseMessage(msg);
		Debug.Log(string.Format("VAMP Received {0} {1}", placementAndPriceOfReward[0], placementAndPriceOfReward[1]));
		if(listener != null)
			listener.DidReceive();
	}

    public void VAMPDidFail(string msg)		//  This function gets triggered when user fails to view an ad(vamp ad)
    {
		string[] placementAndPriceOfReward = VAMPUnitySDK.MessageUtil.ParseMessage(msg);
		Debug.Log(string.Format("VAMP Failed with {0} {1}", placementAndPriceOfReward[0], placementAndPriceOfReward[1]));
		if(listener != null)
			listener.DidFail();
	}

	public void VAMPDidComplete(string msg)
	{
		string[] placementAndPriceOfReward = VAMPUnitySDK.MessageUtil.ParseMessage(msg);
		Debug.Log(string.Format("VAMP Completed with {0} {1}", placementAndPriceOfReward[0], placementAndPriceOfReward[1]));
		// Both counters go up and are saved before the listener hears of completion.
		game.saveDataManager.saveData.videoViews++;
		game.saveDataManager.saveData.todaysVideoViews++;
        game.saveDataManager.Save();
		if(listener != null)
			listener.DidComplete();
	}

	public void VAMPDidClose(string msg)
    {
        string[] placementAndPriceOfReward = VAMPUnitySDK.MessageUtil.ParseMessage(msg);
        Debug.Log(string.Format("VAMP Closed with {0} {1}", placementAndPriceOfReward[0], placementAndPriceOfReward[1]));
		if(listener != null)
			listener.DidClose();
		// Music stopped in Show is restarted here with the title track, after the listener runs.
		game.audioPlayer.StopMusic(0);
		game.audioPlayer.Play(game.resourceLoader.GetAudio(ResourceLoader.MUSIC_TITLE), true, 0);
    }

    public void VAMPDidExpired(string msg)
    {
        string[] placementAndPriceOfReward = VAMPUnitySDK.MessageUtil.ParseMessage(msg);
        Debug.Log(string.Format("VAMP Expired with {0} {1}", placementAndPriceOfReward[0], placementAndPriceOfReward[1]));
		if(listener != null)
			listener.DidExpire();
    }

	public void Destroy()
	{
		Object.Destroy(this.gameObj);
	}
}
