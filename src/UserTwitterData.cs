/*
 * Keeps one persistent component that holds Twitter credentials and posts tweets with them.
 * Credentials are loaded into a cached AccessTokenResponse at Start or on the first PostTweet,
 * from the ACCESS_TOKEN fields or from PlayerPrefs, and a successful access-token callback
 * replaces the cache and writes its fields to PlayerPrefs. Posting runs as a coroutine whose
 * result is only logged.
 */
using UnityEngine;
using System;
using Twitter;

public class UserTwitterData : MonoBehaviour
{
	// Instance
	private static UserTwitterData mInstance;
	/// <summary>
	/// Returns the cached instance, else the first one found in the scene, else a new one on a
	/// fresh GameObject named UserTwitterDataContainer; the !mInstance test uses Unity's object
	/// check, so a destroyed instance is looked up again.
	/// </summary>
	public static UserTwitterData Singleton
	{
		get
		{
			if (!mInstance)
			{
				mInstance = FindObjectOfType(typeof(UserTwitterData)) as UserTwitterData;

				if (!mInstance)
				{
					var container = new GameObject();
					container.name = "UserTwitterDataContainer";
					
					mInstance = container.AddComponent(typeof(UserTwitterData)) as UserTwitterData;
				}
			}
			
			return mInstance;
		}
	}
	
	private const string PLAYER_PREFS_TWITTER_USER_ID = "TwitterUserID";
	private const string PLAYER_PREFS_TWITTER_USER_SCREEN_NAME = "TwitterUserScreenName";
	private const string PLAYER_PREFS_TWITTER_USER_TOKEN = "";
	private const string PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET = "";
	
	public string CONSUMER_KEY = "YOUR_CONSUMER_KEY";
	public string CONSUMER_SECRET = "YOUR_CONSUMER_SECRET";

	public string ACCESS_TOKEN;
	public string ACCESS_TOKEN_SECRET;
	
	private AccessTokenResponse m_AccessTokenResponse;
	
	void Start()
	{
		// Keeps the component alive across scene loads so the singleton and cached credentials
		// survive.
		DontDestroyOnLoad(this);
		
		// Loads the credentials; PostTweet loads them itself when it is called before this has run.
		LoadTwitterUserInfo();
	}

	public void PostTweet(String text)
	{
		if (m_AccessTokenResponse == null)
			LoadTwitterUserInfo();
		
		// Only the token is checked here; an empty token logs a warning and ends the call without
		// posting.
		if (!string.IsNullOrEmpty(m_AccessTokenResponse.Token))
		{
			Debug.LogWarning("Logged in twitter account");
		}
		else
		{
			Debug.LogWarning("Game is not registered");
			return;
		}
		// OnPostTweet only logs the outcome, so a failed post is not retried.
		StartCoroutine(API.PostTweet(text, CONSUMER_KEY, CONSUMER_SECRET, m_AccessTokenResponse, OnPostTweet));
	}
	
	private void LoadTwitterUserInfo()
	{
		// A new response is built on every call, so UserId and ScreenName stay null when the
		// tokens come from the ACCESS_TOKEN fields.
		m_AccessTokenResponse = new AccessTokenResponse();
		
		if (!string.IsNullOrEmpty(string.Empty) && !string.IsNullOrEmpty(string.Empty))
		{
			m_AccessTokenResponse.Token = string.Empty;
			m_AccessTokenResponse.TokenSecret = string.Empty;
			
			Debug.LogWarning("Tokens set");
		}
		else if ( !string.IsNullOrEmpty(ACCESS_TOKEN) && !string.IsNullOrEmpty(ACCESS_TOKEN_SECRET))
		{
			m_AccessTokenResponse.Token = ACCESS_TOKEN;
			PlayerPrefs.SetString(string.Empty, ACCESS_TOKEN);
			
			m_AccessTokenResponse.TokenSecret = ACCESS_TOKEN_SECRET;
			PlayerPrefs.SetString(string.Empty, ACCESS_TOKEN_SECRET);
			
			Debug.LogWarning("setting player prefs and tokens");
		}
		else
		{
			// PlayerPrefs.GetString returns an empty string for a missing key, so with no saved
			// login the fields are empty and the success log is skipped.
			m_AccessTokenResponse.UserId = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_ID);
			m_AccessTokenResponse.ScreenName = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME);
			m_AccessTokenResponse.Token = PlayerPrefs.GetString(string.Empty);
			m_AccessTokenResponse.TokenSecret = PlayerPrefs.GetString(string.Empty);
			
			if (!string.IsNullOrEmpty(m_AccessTokenResponse.Token) &&
			    !string.IsNullOrEmpty(m_AccessTokenResponse.ScreenName) &&
			    !string.IsNullOrEmpty(m_AccessTokenResponse.Token) &&
			    !string.IsNullOrEmpty(m_AccessTokenResponse.TokenSecret))
			{
				var s = "LoadTwitterUserInfo - succeeded";
				s += "\n    UserId : " + m_AccessTokenResponse.UserId;
				s += "\n    ScreenName : " + m_AccessTokenResponse.ScreenName;
				print(s);
			}
		}
	}
	
	
	
	//--------------------------------------------------------------------------
	// called on Twitter login succeeded
	private void OnAccessTokenCallback(bool success, AccessTokenResponse response)
	{
		if (success)
		{
			var s = "OnAccessTokenCallback - succeeded";
			s += "\n    UserId : " + response.UserId;
			s += "\n    ScreenName : " + response.ScreenName;
			print(s);
			// The new response becomes the cache used by later PostTweet calls, and the stored id
			// and screen name let LoadTwitterUserInfo read them back later.
			m_AccessTokenResponse = response;
			
			PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_ID, response.UserId);
			PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME, response.ScreenName);
			PlayerPrefs.SetString(string.Empty, response.Token);
			PlayerPrefs.SetString(string.Empty, response.TokenSecret);
		}
		else
		{
			print("OnAccessTokenCallback - failed.");
		}
	}
	
	//--------------------------------------------------------------------------
	// called on Twitter post tweet succeeded
	private void OnPostTweet(bool success)
	{
		print("OnPostTweet - " + (success ? "succedded." : "failed."));
	}
}
