using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace Twitter
{
	public delegate void PostTweetCallback(bool success);

	/// <summary>
	/// Posts status messages with OAuth 1.0a (HMAC-SHA1) request signing.
	/// </summary>
	public class API
	{
		// The status-update endpoint; a run on this machine points it at the stand-in.
		public static string PostTweetURL = "https://api.twitter.com/1.1/statuses/update.json";

		private static readonly HttpClient mClient = new HttpClient();

		/// <summary>
		/// Run as a coroutine: posts the status and calls callback with true when the service answers 200.
		/// </summary>
		public static IEnumerator PostTweet(string text, string consumerKey, string consumerSecret, AccessTokenResponse response, PostTweetCallback callback)
		{
			var parameters = new Dictionary<string, string> { { "status", text } };
			var request = new HttpRequestMessage(HttpMethod.Post, PostTweetURL);
			request.Headers.TryAddWithoutValidation("Authorization", GetHeaderWithAccessToken("POST", PostTweetURL, consumerKey, consumerSecret, response, parameters));
			request.Content = new FormUrlEncodedContent(parameters);

			var task = mClient.SendAsync(request);
			while (!task.IsCompleted)
				yield return null;

			if (task.IsCompletedSuccessfully && task.Result.StatusCode == HttpStatusCode.OK)
			{
				callback(true);
			}
			else
			{
				Debug.Log("PostTweet - failed. " + (task.IsFaulted ? task.Exception.GetBaseException().Message : task.Result.Content.ReadAsStringAsync().Result));
				callback(false);
			}
		}

		private static string GetHeaderWithAccessToken(string httpRequestType, string url, string consumerKey, string consumerSecret, AccessTokenResponse response, Dictionary<string, string> parameters)
		{
			var oauth = new Dictionary<string, string>
			{
				{ "oauth_consumer_key", consumerKey },
				{ "oauth_nonce", Guid.NewGuid().ToString("N") },
				{ "oauth_signature_method", "HMAC-SHA1" },
				{ "oauth_timestamp", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString() },
				{ "oauth_token", response.Token },
				{ "oauth_version", "1.0" },
			};

			// The signature base: method, URL and every parameter, encoded and sorted by name, then value.
			var sorted = oauth.Concat(parameters).Select(p => UrlEncode(p.Key) + "=" + UrlEncode(p.Value)).OrderBy(p => p.Split('=')[0], StringComparer.Ordinal).ThenBy(p => p, StringComparer.Ordinal);
			string signatureBase = httpRequestType + "&" + UrlEncode(url) + "&" + UrlEncode(string.Join("&", sorted));
			byte[] key = Encoding.ASCII.GetBytes(UrlEncode(consumerSecret) + "&" + UrlEncode(response.TokenSecret));
			oauth["oauth_signature"] = Convert.ToBase64String(HMACSHA1.HashData(key, Encoding.ASCII.GetBytes(signatureBase)));

			return "OAuth " + string.Join(", ", oauth.Select(p => UrlEncode(p.Key) + "=\"" + UrlEncode(p.Value) + "\""));
		}

		// RFC 3986 percent-encoding, as OAuth asks.
		private static string UrlEncode(string value)
		{
			return Uri.EscapeDataString(value);
		}
	}
}
