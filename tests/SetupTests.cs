/*
 * Checks setup that needs no server: device registration through the device.id file, the single
 * JIConfig instance, how environment names map to endpoints, and how button states map to sprites.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The scripts keep static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SetupTests {
	[Fact]
	public void DeviceRegistersOnceThenLoadsItsFile() {
		string file = Application.persistentDataPath + "/device.id";
		string id = SystemInfo.deviceUniqueIdentifier;
		// Deleting the file first makes New see a first run, which is expected to return true and
		// write a file holding this machine's ID.
		File.Delete(file);
		Assert.True(DeviceRegister.New());
		Assert.Contains(id, File.ReadAllText(file));
		// An ID already saved in the file wins over the machine's own ID, and New then returns
		// false.
		File.WriteAllText(file, "{\"deviceID\":\"another\"}");
		Assert.False(DeviceRegister.New());
		Assert.Equal("another", DeviceRegister.savedDevice.deviceID);
		// An unreadable or empty file falls back to this machine's ID and stays as it was.
		foreach (string content in new[] { "{not json", "" }) {
			File.WriteAllText(file, content);
			Assert.False(DeviceRegister.New());
			Assert.Equal(id, DeviceRegister.savedDevice.deviceID);
			Assert.Equal(content, File.ReadAllText(file));
		}
		File.Delete(file);
	}

	[Fact]
	public void SecondConfigDestroysItselfAndKeepsTheFirst() {
		JIConfig.instance = null;
		JIConfig first = new GameObject("JIConfig").AddComponent<JIConfig>();
		GameObject copy = new GameObject("copy");
		copy.AddComponent<JIConfig>();
		// Awake runs inside AddComponent, so the copy is already marked destroyed when the call
		// returns.
		Assert.True(copy.destroyed);
		Assert.Same(first, JIConfig.instance);
		// The first instance keeps the platform code and this machine's device ID that it got in
		// Awake.
		Assert.Equal("I", first.platform);
		Assert.Equal(SystemInfo.deviceUniqueIdentifier, first.deviceId);
	}

	[Fact]
	public void InitAuthSelectsTheEndpointAndBuildsTheWebViewUrl() {
		JIConfig.instance = null;
		JIConfig config = new GameObject("JIConfig").AddComponent<JIConfig>();
		config.InitAuth("app", "jib", "DEVELOPMENT");
		// The DEVELOPMENT URL carries apikey, appitemkey and deviceid, three of the five fields
		// the offer service requires.
		Assert.Equal("http://localhost:9000/wv/?apikey=app&appitemkey=jib&deviceid=" + SystemInfo.deviceUniqueIdentifier, config.getWebViewUrl());
		config.InitAuth("app", "jib", "STAGING");
		Assert.Equal("https://staging.offer-service.example/wv", config.baseWebViewUrl);
		// The match is case-sensitive: lower-case "development" does not select localhost and gets
		// the app host instead.
		config.InitAuth("app", "jib", "development");
		Assert.Equal("https://app.offer-service.example/wv", config.baseWebViewUrl);
	}

	[Fact]
	public void ButtonHandsOnItsKeysAndShowsEachState() {
		JIConfig.instance = null;
		JIBController button = Scene.Load("app", "jib");
		Assert.Equal("app", JIConfig.instance.appKey);
		Assert.Equal("jib", JIConfig.instance.jibKey);
		Assert.Same(button, JIConfig.instance.JIBButton);
		// Each row gives a state name, the sprite the Image should show and the jibState code; an
		// unknown name falls back to the normal sprite and "N".
		var states = new[] {
			("normal", button.normalStateImage, "N"),
			("claim", button.claimedStatemage, "C"),
			("purchase", button.purchasedStateImage, "P"),
			("unknown", button.normalStateImage, "N"),
		};
		foreach ((string name, Sprite sprite, string code) in states) {
			button.ChangeJIBState(name);
			Assert.Same(sprite, button.GetComponent<Image>().sprite);
			Assert.Equal(code, JIConfig.instance.jibState);
		}
	}
}
