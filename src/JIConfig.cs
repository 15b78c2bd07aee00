/*
 * Singleton that holds the offer service settings, builds its request URLs and sends the offer
 * request. InitAuth must run before SendOfferEmail or getWebViewUrl, since it sets the base URL
 * and the auth query string that both append to. SendOfferEmail fires an HTTP GET as a coroutine
 * and flips the registered button to purchased, and a second coroutine resets it after a delay.
 * Successful responses land in the static resJSON.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class JIConfig : MonoBehaviour {
	[HideInInspector]
	public string appKey;
	[HideInInspector]
	public string jibKey;

	[HideInInspector]
	public string baseWebViewUrl;
	[HideInInspector]
	public string authParams;

	[HideInInspector]
	public string deviceId;
	[HideInInspector]
	public string platform;
	[HideInInspector]
	public string offerId;
	[HideInInspector]
	public string offerEmailRecipient;

	public static JIConfig instance;

	[Serializable]
	public class responseObj
	{
		public string message;
		public bool success;
		// Null for an empty or unreadable body.
		public static responseObj CreateFromJSON(string jsonString) {
			try {
				return JsonUtility.FromJson<responseObj>(jsonString);
			} catch (ArgumentException) {
				return null;
			}
		}
	};

	public static responseObj resJSON;

	[HideInInspector]
	public JIBController JIBButton;
	[HideInInspector]
	public string jibState;

	[HideInInspector]
	public string webviewStatus = "closed";

	// Use this for initialization
	void Awake () {
		MakeSingleton();
		// Taken straight from SystemInfo, not from DeviceRegister's saved file.
		deviceId = SystemInfo.deviceUniqueIdentifier;
		instance.platform = "I";
	}

	/// <summary>
	/// A second copy destroys its own game object; Destroy is deferred, so its Awake still finishes
	/// and writes to the surviving instance.
	/// </summary>
	public void MakeSingleton () {
		if (instance != null)	{
			Destroy(gameObject);
		}
		else {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	/// <summary>
	/// Matching is exact and case-sensitive; an empty or unknown environment, such as "staging",
	/// selects production.
	/// </summary>
	public void InitAuth(string appKey, string jibKey, string environment = "") {
		if (environment == "DEVELOPMENT") {
			Debug.Log ("JI SDK: using DEVELOPMENT endpoints.");
			instance.baseWebViewUrl = "http://localhost:9000/wv";
		} else if (environment == "STAGING") {
			Debug.Log ("JI SDK: using STAGING endpoints.");
			instance.baseWebViewUrl = "https://staging.offer-service.example/wv";
		} else {
			Debug.Log ("JI SDK: using PRODUCTION endpoints.");
			instance.baseWebViewUrl = "https://app.offer-service.example/wv";
		}

		instance.authParams = SetAuthParams(appKey, jibKey);
	}

	public void SendOfferEmail () {
		string recipient = instance.offerEmailRecipient == null ? "" : Uri.EscapeDataString(instance.offerEmailRecipient);
		// authParams already starts with "?", so the result reads like
		// base/offer/?apikey=A&appitemkey=B&deviceid=D&offerid=O&email=a%40b.com.
		string offerUrl = instance.baseWebViewUrl + "/offer/" + instance.authParams + "&offerid=" + instance.offerId + "&email=" + recipient;
		Debug.Log ("Offer Url: " + offerUrl);
		StartCoroutine(HTTPResourceRequest(offerUrl));
		// Assumes a JIBController has registered itself in Start; the button state changes whether
		// or not the request later succeeds.
		instance.JIBButton.ChangeJIBState("purchase");
		StartCoroutine(resetJIBState(15f));
	}

	public string getWebViewUrl() {
		return instance.baseWebViewUrl + "/" + instance.authParams;
	}

	private string SetAuthParams(string appKey, string jibKey) {
		instance.appKey = appKey;
		instance.jibKey = jibKey;
		return "?apikey=" + appKey + "&appitemkey=" + jibKey + "&deviceid=" + instance.deviceId;
	}

	IEnumerator HTTPResourceRequest(string url)
	{
		using(WWW www = new WWW(url))
		{
			yield return www;
			if (www.error == null)
			{
				Debug.Log("HTTP GET: Successful -> " + www.bytesDownloaded + " bytes");
				responseObj res = responseObj.CreateFromJSON(www.text);

				Debug.Log("GET RESPONSE: " + www.text);

				// resJSON is only replaced on success; a failed or unreadable response leaves the
				// previous value.
				if (res != null && res.success) {
					Debug.Log("Message: " + res.message);
					resJSON = res;
				}
			}
			else
			{
				Debug.LogError("Error fetching resource (" + url + "): " + www.error);
			}
		}
	}

	/// <summary>
	/// Real-time wait, so a paused Time.timeScale does not delay the reset.
	/// </summary>
	IEnumerator resetJIBState(float delay = 15f){
		yield return new WaitForSecondsRealtime(delay);
		instance.JIBButton.ChangeJIBState("normal");
	}
}
