// Does the engine's part of a scene holding the SDK, then what a game does: InitAuth, an offer,
// and a press of the button.
// dotnet run --project example -- APPKEY JIBKEY OFFERID EMAIL [ENVIRONMENT]
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

JIBController button = Scene.Load(args[0], args[1]);
JIConfig.instance.InitAuth(args[0], args[1], args.Length > 4 ? args[4] : "DEVELOPMENT");
Debug.Log("Web view URL: " + JIConfig.instance.getWebViewUrl());
JIConfig.instance.offerId = args[2];
JIConfig.instance.offerEmailRecipient = args[3];
button.SendOffer();

// Frames until the request has finished and the button is back to normal.
string shownState = null;
bool waiting;
do {
	waiting = MonoBehaviour.RunFrame();
	if (shownState != JIConfig.instance.jibState) {
		shownState = JIConfig.instance.jibState;
		Debug.Log("Button state: " + shownState);
	}
	Thread.Sleep(100);
} while (waiting);

public static class Scene {
	// The engine's part: JIConfig, then the button with its Image, keys and blank sprites as the
	// Inspector sets them, then a frame so Start runs.
	public static JIBController Load(string appKey, string jibKey) {
		new GameObject("JIConfig").AddComponent<JIConfig>();
		GameObject buttonObject = new GameObject("JIB");
		buttonObject.AddComponent<Image>();
		JIBController button = buttonObject.AddComponent<JIBController>();
		button.appKey = appKey;
		button.jibKey = jibKey;
		button.normalStateImage = new Sprite();
		button.claimedStatemage = new Sprite();
		button.purchasedStateImage = new Sprite();
		MonoBehaviour.RunFrame();
		return button;
	}
}
