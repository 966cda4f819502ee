/*
 * Sets up and drives a banner ad through ADGUnitySDK. The constructor works out the banner's
 * position and size from the design layout and the device DPI, picks location IDs by game
 * language, and creates a receiver GameObject for SDK callbacks. Init runs once before Load or
 * Show. Show, Hide, Pause and Quit reach the SDK only when canCallADG allows it, and these calls
 * update state.
 */
#pragma warning disable 0219, 0414, CS0168
using UnityEngine;

public class BannerAd
{
    public enum States {None, Loading, Ready, Showing};
    public States state;
    public bool didInit;
    private const int XPOS = 21;
    private const int YPOS = 151;
    private const int HEIGHT = 240;
    private const float ASPECT = 16f/9f;

    private GameObject gameObj;

    /// <summary>
    /// Indexed by (int)game.language in the constructor, so each language value must be below five,
    /// and the two arrays pair up by index.
    /// </summary>
    private string[] androidAdID = new string[]{"63678", "65637", "65638", "65639", "65640"};
    private string[] iosAdID = new string[]{"63679", "65641", "65642", "65643", "65644"};
    
    public BannerAd(Game game)
    {
        float points = 2f;
        float scrdpi = GetDPI();
        // The initial 2 is overwritten; for example, an xdpi of 320 gives 320*0.00625 = 2.
        points = scrdpi*0.00625f; // update
        Debug.Log("DPI (according to unity): "+scrdpi+", points is set to: "+points);

        //ADG
        ADGUnitySDK.IsEnableTest = false; //true is test mode
        ADGUnitySDK.IsGeolocationEnabled = false;
        ADGUnitySDK.IOSLocationID = iosAdID[(int)game.language];
        ADGUnitySDK.AndroidLocationID = androidAdID[(int)game.language];
        ADGUnitySDK.AdType = "FREE";
        ADGUnitySDK.Horizontal = "LEFT";
        ADGUnitySDK.Vertical = "TOP";
        // Adds half the view's extra width beyond the design width to XPOS, then scales to screen
        // pixels and rounds up; for example, view and design both 640 wide on a 1280-pixel screen
        // give ceil(21/640*1280) = 42.
        int x = Mathf.CeilToInt((((Logic.View.width-Main.DESIGN_WIDTH)/2f + XPOS)/Logic.View.width)*Screen.width);
        int y = Mathf.CeilToInt((((Logic.View.height-Main.DESIGN_HEIGHT)/2f + YPOS)/Logic.View.height)*Screen.height);
        ADGUnitySDK.Margin = new int[] { x, y, 0, 0 };

        ADGUnitySDK.IsIOSEasyPosition = false;
        // The same offsets are divided by points, so with points 2 the 42-pixel margin becomes 21.
        ADGUnitySDK.X = x/points;
        ADGUnitySDK.Y = y/points;

        // Width is scaled from view to screen and divided by points, and height keeps the 16:9
        // ratio; for example, 426.66666/640*1280/2 floors to 426, and 426/ASPECT floors to 239.
        int W = Mathf.FloorToInt(((426.66666f/Logic.View.width*Screen.width)/points));
        int H = Mathf.FloorToInt(W/ASPECT);
        Debug.Log("w: "+W+", h: "+H);

        ADGUnitySDK.Width = W;
        ADGUnitySDK.Height = H;

        string receiverName = "ADG_Receiver";
        this.gameObj = new GameObject(receiverName);
        this.gameObj.transform.parent = Main.objectContainer.transform;
        this.gameObj.AddComponent<ADGReceiver>();
        // The assignment is static, so a BannerAd constructed later replaces this one.
        ADGReceiver.ad = this;

        ADGUnitySDK.MessageObjName = receiverName; // set the name of GameObject set to CALLBACK for the ADGDispatcher

        this.state = States.None;
        this.didInit = false;
    }

    public void Init()
    {
        // Repeat calls are ignored, and state becomes Loading before initADG runs.
        if (this.didInit)
            return;
        Debug.Log("Init ADG");
        this.state = States.Loading;
        ADGUnitySDK.initADG();
        this.didInit = true;
    }

    public void Load()
    {
        Debug.Log("Load banner ad");
        // Unlike Init, this has no guard: each call sets Loading and requests another load.
        this.state = States.Loading;
        ADGUnitySDK.loadADG();
    }

    public bool Show()
    {
        // When the SDK can't be called, this returns false and leaves state unchanged.
        if(ADGUnitySDK.canCallADG()){
            this.state = States.Showing;
            ADGUnitySDK.showADG();
            return true;
        }
        return false;
    }

    public void Hide()
    {
        if(ADGUnitySDK.canCallADG()){
            ADGUnitySDK.hideADG();
        }
        else{
        }
        // State resets to None even when hideADG was not called.
        state = States.None;
    }

    private float GetDPI()
    {
        // Reads xdpi from the current activity's DisplayMetrics through Android JNI calls.
        AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject metrics = new AndroidJavaObject("android.util.DisplayMetrics");
        activity.Call<AndroidJavaObject>("getWindowManager").Call<AndroidJavaObject>("getDefaultDisplay").Call("getMetrics", metrics);
        return metrics.Get<float>("xdpi");
    }

    public void Pause(bool paused) // Called in main on each pause and resume
    {
        if (ADGUnitySDK.canCallADG()){
            if (paused)
            {
                ADGUnitySDK.pauseADG();
            }
            else
            {
                ADGUnitySDK.resumeADG();
            }
        }
    }

    public void Quit()
    {
        if(ADGUnitySDK.canCallADG()){
            ADGUnitySDK.finishADG();
        }
    }
}
