/*
 * These tests start the status server as a separate process, point API at it and post through
 * fresh UserTwitterData objects with missing, wrong and right token secrets. Console output is
 * captured to check each outcome.
 */
using System;
using System.Diagnostics;
using System.IO;

using Twitter;
using UnityEngine;
using Xunit;

public class UserTwitterDataTests
{
	[Fact]
	public void PostsASignedStatusOnlyWithAToken()
	{
		string server = Path.Combine(AppContext.BaseDirectory, "TwitterServer.dll");
		var twitter = Process.Start(new ProcessStartInfo("dotnet", server + " 0 key secret token token-secret") { RedirectStandardOutput = true });
		try
		{
			// Port 0 lets the server pick a free port, which it prints on its first line.
			API.PostTweetURL = twitter.StandardOutput.ReadLine().Substring("listening on ".Length) + "1.1/statuses/update.json";

			string log = Post(null, null);
			Assert.Contains("Game is not registered", log);
			Assert.DoesNotContain("OnPostTweet", log);
			Assert.Contains("OnPostTweet - failed.", Post("token", "wrong-secret"));
			// Before its Start has run, a new object loads the tokens when it posts.
			Assert.Contains("OnPostTweet - failed.", Post("token", "wrong-secret", false));
			Assert.Contains("OnPostTweet - succedded.", Post("token", "token-secret"));
		}
		finally
		{
			twitter.Kill();
		}
		// Only the correct secret passes, so the server prints exactly one status.
		Assert.Equal("status 1: hello, world & co", twitter.StandardOutput.ReadToEnd().Trim());
	}

	static string Post(string token, string tokenSecret, bool started = true)
	{
		TextWriter stdout = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);
		var data = new GameObject().AddComponent<UserTwitterData>();
		data.CONSUMER_KEY = "key";
		data.CONSUMER_SECRET = "secret";
		data.ACCESS_TOKEN = token;
		data.ACCESS_TOKEN_SECRET = tokenSecret;
		if (started)
			Example.RunFrames();
		data.PostTweet("hello, world & co");
		Example.RunFrames();
		Console.SetOut(stdout);
		return log.ToString();
	}
}
