/*
 * UI button that registers the device, hands its keys and itself to the JIConfig singleton, and
 * swaps sprites as the offer state changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class JIBController :MonoBehaviour
{		
	public string appKey;
	public string jibKey;
	[HideInInspector]
	public string deviceId;
	private Image myComponentImage;
	public Sprite normalStateImage;
	public Sprite claimedStatemage;
	public Sprite purchasedStateImage;

	/// <summary>
	/// Needs JIConfig.instance already set by its Awake; ChangeJIBState needs this to have run,
	/// since myComponentImage is assigned only here.
	/// </summary>
	private void Start() {
		if (DeviceRegister.New())
		{
			Debug.Log ("Register this device id with the JI Platform");
		}
		Debug.Log("This gaming devices unique ID: " + DeviceRegister.savedDevice.deviceID);
		deviceId = DeviceRegister.savedDevice.deviceID;
        
		JIConfig.instance.appKey = appKey;
		JIConfig.instance.jibKey = jibKey;
		JIConfig.instance.JIBButton = this;
		myComponentImage = GetComponent<Image>();
	}
    
	public void SendOffer() {
		JIConfig.instance.SendOfferEmail();
	}

	/// <summary>
	/// Each state name maps to a sprite and a one-letter code stored on JIConfig; any other name,
	/// e.g. "expired", falls back to the normal sprite and "N".
	/// </summary>
	public void ChangeJIBState(string JIBState = "normal") {
		switch (JIBState) {
		case "normal":
			myComponentImage.sprite = normalStateImage;
			JIConfig.instance.jibState = "N";
			break;
		case "claim":
			myComponentImage.sprite = claimedStatemage;
			JIConfig.instance.jibState = "C";
			break;
		case "purchase":
			myComponentImage.sprite = purchasedStateImage;
			JIConfig.instance.jibState = "P";
			break;
		default:
			myComponentImage.sprite = normalStateImage;
			JIConfig.instance.jibState = "N";
			break;
		}
	}
}
