/*
 * Keeps this device's identity in a JSON file under the app's persistent data folder. New resets
 * Device.current, then loads the stored record into savedDevice if the file exists, or otherwise
 * writes the current one, and returns which case ran.
 */
using System;
using UnityEngine;
using System.IO;

public static class DeviceRegister{
	public static Device savedDevice = new Device();
	private static string deviceDataFile = Application.persistentDataPath + "/device.id";

	/// <summary>
	/// True only on first run, when the file was absent and has now been written.
	/// </summary>
	public static bool New(){
		Device.current = new Device();
		Debug.Log (deviceDataFile);
		if (Exists ()) {
			Debug.Log ("There is saved device info...pull it");
			Load ();
			return false;
		} else {
			Debug.Log ("No saved device info...");
			Save ();
			return true;
		}
	}

	public static void Save(){
		savedDevice = Device.current;
		File.WriteAllText (deviceDataFile, JsonUtility.ToJson(DeviceRegister.savedDevice));
	}
		
	public static void Load(){
		if (File.Exists (deviceDataFile)) {
			Device loaded = null;
			try {
				loaded = JsonUtility.FromJson<Device>(File.ReadAllText(deviceDataFile));
			} catch (ArgumentException) {
				loaded = null;
			}
			// Unreadable or null content falls back to a fresh Device rather than leaving
			// savedDevice null.
			if (loaded == null) {
				loaded = new Device();
			}
			savedDevice = loaded;
			Debug.Log("Pull Device from file: " + savedDevice.deviceID);
		} else {
			Device.current = new Device();
			savedDevice = Device.current;
		}
	}

	public static bool Exists(){
		if (File.Exists (deviceDataFile)) {
			return true;
		} else {
			return false;
		}
	}

	public static void printDeviceDataFile(){
		Debug.Log("Where the device ID can be stored locally: " + deviceDataFile);
	}
}

[Serializable]
public class Device{
	public static Device current;
	public string deviceID;
	public Device(){
		this.deviceID = SystemInfo.deviceUniqueIdentifier;
	}
}
