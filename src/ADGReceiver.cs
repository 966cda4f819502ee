using UnityEngine;

/// <summary>
/// Receives the banner SDK's messages on the "ADG_Receiver" object and keeps the banner's state.
/// </summary>
public class ADGReceiver : MonoBehaviour {
	public static BannerAd ad;

	void ADGReceiveAd(string message) {
		Debug.Log("ADG: ad received " + message);
		ad.state = BannerAd.States.Ready;
	}

	void ADGFailedToReceiveAd(string message) {
		Debug.Log("ADG: no ad received " + message);
		ad.state = BannerAd.States.None;
	}
}
