// Stand-in for the offer server, not the real service: answers the SDK's offer request at its
// DEVELOPMENT endpoint, http://localhost:9000/wv/, from what the request carries.
using System;
using System.Net;
using System.Text;
using System.Text.Json;

string[] fields = { "apikey", "appitemkey", "deviceid", "offerid", "email" };
HttpListener listener = new HttpListener();
listener.Prefixes.Add("http://localhost:9000/wv/");
listener.Start();
Console.WriteLine("Offer service listening on http://localhost:9000/wv/");
while (true) {
	HttpListenerContext context = listener.GetContext();
	var query = context.Request.QueryString;
	string missing = Array.Find(fields, field => string.IsNullOrEmpty(query[field]));
	string message = missing + " is missing";
	if (missing == null) {
		message = "Offer " + query["offerid"] + " sent to " + query["email"];
		Console.WriteLine(message + " (device " + query["deviceid"] + ", apikey " + query["apikey"] + ", appitemkey " + query["appitemkey"] + ")");
	}
	byte[] body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new { message, success = missing == null }));
	context.Response.Close(body, false);
}
