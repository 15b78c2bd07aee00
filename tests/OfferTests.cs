/*
 * Runs the button's offer flow end to end against the offer service started from OfferService.dll.
 * Each test builds a fresh scene, presses the button and plays frames until no coroutine waits,
 * then checks the state codes, the timing and the stored response.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// Each test starts the stand-in offer service from its build and ends it afterwards.
public class OfferTests : IDisposable {
	private Process service = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "OfferService.dll")) { RedirectStandardOutput = true });

	public OfferTests() {
		// The service prints its listening line only after the listener has started, so waiting
		// for it keeps requests from arriving too early.
		service.StandardOutput.ReadLine();
	}

	public void Dispose() {
		// Waiting for exit lets the next test's service start only once this one is gone.
		service.Kill();
		service.WaitForExit();
	}

	// Presses the button, then plays frames until the request and the reset are over.
	private static TimeSpan SendOffer(string recipient) {
		// Clearing the shared instance lets the JIConfig made by Scene.Load become the instance
		// instead of being destroyed as a second copy.
		JIConfig.instance = null;
		JIBController button = Scene.Load("app", "jib");
		JIConfig.instance.InitAuth("app", "jib", "DEVELOPMENT");
		JIConfig.instance.offerId = "42";
		JIConfig.instance.offerEmailRecipient = recipient;
		Stopwatch clock = Stopwatch.StartNew();
		button.SendOffer();
		Assert.Equal("P", JIConfig.instance.jibState);
		while (MonoBehaviour.RunFrame()) Thread.Sleep(100);
		Assert.Equal("N", JIConfig.instance.jibState);
		return clock.Elapsed;
	}

	[Fact]
	public void OfferIsSentShownPurchasedAndResetAfter15Seconds() {
		TimeSpan elapsed = SendOffer("player+1@example.com");
		Assert.Equal("Offer 42 sent to player+1@example.com", JIConfig.resJSON.message);
		// The upper bound leaves room for the request and for the 100 ms sleeps between frames.
		Assert.InRange(elapsed.TotalSeconds, 15, 20);
	}

	[Fact]
	public void RefusedOfferKeepsThePreviousAnswer() {
		JIConfig.responseObj previous = new JIConfig.responseObj();
		JIConfig.resJSON = previous;
		// With an empty recipient the service answers success false with "email is missing", and
		// the test expects resJSON to stay untouched.
		SendOffer("");
		Assert.Same(previous, JIConfig.resJSON);
	}
}
