/*
 * Holds the Twitter login as a singleton and keeps it in PlayerPrefs under four keys. Logging in
 * takes two steps: GetCode asks for a request token and opens the authorization page, then SetCode
 * trades the code the user got there for an access token, which OnAccessTokenCallback stores in
 * memory and in PlayerPrefs. On Start a complete set of saved keys is loaded back, so a login
 * saved in an earlier run is reused. PostTweet and PostTweetWithImage send with whatever access
 * token is in memory, and ClearPrefsData forgets it.
 */
using UnityEngine;
using UnityEngine.Networking;

public class TwitterIntegration : MonoSingleton<TwitterIntegration>
{
    #region Read from private file

    /// <summary>
    /// Keys under which OnAccessTokenCallback saves the login, LoadTwitterUserInfo reads it,
    /// hasPrefsData checks it and ClearPrefsData deletes it.
    /// </summary>
    private const string PLAYER_PREFS_TWITTER_USER_ID = "TwitterUserID";
    private const string PLAYER_PREFS_TWITTER_USER_SCREEN_NAME = "TwitterUserScreenName";
    private const string PLAYER_PREFS_TWITTER_USER_TOKEN = "TwitterUserToken";
    private const string PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET = "TwitterUserTokenSecret";

    public static string TwitterScreenName
    {
        get { return PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME); }
        set { PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME, value); PlayerPrefs.Save(); }
    }

    public static bool TwitterButtonVisible { get => false; set => PlayerPrefs.SetInt("TwitterHidden", value ? 1 : 0); }
    #endregion

    #region Secret tokens
    public const string consumerKey = "YOUR_CONSUMER_KEY";
	public const string consumerSecret = "YOUR_CONSUMER_SECRET";
    #endregion

    //--------------------------------------------------------------------------------

    Twitter.RequestTokenResponse requestTokenResponse = null;
    /// <summary>
    /// Set by OnAccessTokenCallback after a login or by LoadTwitterUserInfo from PlayerPrefs, and
    /// cleared by ClearPrefsData; both post methods send with it.
    /// </summary>
    Twitter.AccessTokenResponse accessTokenResponse = null;

    public bool isConnected {get; private set;}

    public bool hasPrefsData
    {
        get
        {
            // True if any one of the four keys exists, even a partial set, so the disconnect
            // button can still clear leftovers; Start needs all four.
            return PlayerPrefs.HasKey(PLAYER_PREFS_TWITTER_USER_ID) ||
            PlayerPrefs.HasKey(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME) ||
            PlayerPrefs.HasKey(PLAYER_PREFS_TWITTER_USER_TOKEN) ||
            PlayerPrefs.HasKey(PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET);
        }
    }

	void Start()
	{
        // Only a full set of four keys counts as connected; for a partial set isConnected stays
        // false, though hasPrefsData is true.
        if (PlayerPrefs.HasKey(PLAYER_PREFS_TWITTER_USER_ID) &&
            PlayerPrefs.HasKey(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME) &&
            PlayerPrefs.HasKey(PLAYER_PREFS_TWITTER_USER_TOKEN) &&
            PlayerPrefs.HasKey(PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET))
        {
            isConnected = true;
            LoadTwitterUserInfo();
        }else
        {
            isConnected = false;
        }
    }

    /// <summary>
    /// The proper way to set the code, this handles the links etc
    /// </summary>
    /// <param name="code"></param>
    public void SetCode(string code, Twitter.AccessTokenCallback onComplete)
    {
        // Needs GetCode to have finished first, since requestTokenResponse is set only by its
        // callback, and fails otherwise; onComplete runs after the internal handler, which stores
        // the login.
        if (requestTokenResponse == null)
        {
            onComplete(false, null);
            return;
        }
        // The code is sent with the token from the request step, so it is matched against the most
        // recent successful GetCode.
        StartCoroutine(Twitter.API.GetAccessToken(
            consumerKey,
            consumerSecret,
            requestTokenResponse.Token,
            code,
            new Twitter.AccessTokenCallback(OnAccessTokenCallback)+ onComplete));
    }

    public void GetCode()
    {
        StartCoroutine(Twitter.API.GetRequestToken(
        consumerKey,
        consumerSecret,
            new Twitter.RequestTokenCallback(this.OnRequestTokenCallback)));
    }

    public void PostTweet(string text, Twitter.PostTweetCallback onComplete)
    {
        StartCoroutine(Twitter.API.PostTweet(
            text,
            consumerKey,
            consumerSecret,
            accessTokenResponse,
            onComplete));
    }

    public void PostTweetWithImage(string text, Texture2D image, Twitter.PostTweetCallback onComplete)
    {
        StartCoroutine(Twitter.API.PostTweetWithImage(
            text,
            image,
            consumerKey,
            consumerSecret,
            accessTokenResponse,
            onComplete));
    }

    private void OnAccessTokenCallback( bool success, Twitter.AccessTokenResponse response )
	{
		if ( success )
		{
			string debugStr = "OnAccessTokenCallback - succeeded";
			debugStr += "\n    UserId : " + response.UserId;
			debugStr += "\n    ScreenName : " + response.ScreenName;
			print( debugStr );

			// The access token replaces any earlier one in memory and all four keys are written
			// together, so the next Start finds a complete set.
			accessTokenResponse = response;
            PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_ID, response.UserId);
            PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME, response.ScreenName);
            PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_TOKEN, response.Token);
            PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET, response.TokenSecret);
			PlayerPrefs.Save();
            isConnected = true;
		}
		else
		{
			MonoBehaviour.print( "OnAccessTokenCallback - failed." );
		}
	}


	private void OnRequestTokenCallback(  bool success, Twitter.RequestTokenResponse response )
	{
		if ( success )
		{
			// Kept for SetCode, which needs this token to trade the user's code; on failure
			// nothing changes, so any earlier token stays.
			requestTokenResponse = response;
            Twitter.API.OpenAuthorizationPage( response.Token );
		}
		else
		{
			
		}
	}

    public void ClearPrefsData()
    {
        PlayerPrefs.DeleteKey(PLAYER_PREFS_TWITTER_USER_ID);
        PlayerPrefs.DeleteKey(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME);
        PlayerPrefs.DeleteKey(PLAYER_PREFS_TWITTER_USER_TOKEN);
        PlayerPrefs.DeleteKey(PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET);
        // The in-memory token is dropped too, so the post methods pass null until a new login sets
        // it again.
        accessTokenResponse = null;
        isConnected = false;
    }

	private void LoadTwitterUserInfo()
	{
		accessTokenResponse = new Twitter.AccessTokenResponse();

		accessTokenResponse.UserId = PlayerPrefs.GetString( PLAYER_PREFS_TWITTER_USER_ID );
		accessTokenResponse.ScreenName = PlayerPrefs.GetString( PLAYER_PREFS_TWITTER_USER_SCREEN_NAME );
        accessTokenResponse.Token = PlayerPrefs.GetString( PLAYER_PREFS_TWITTER_USER_TOKEN );
		accessTokenResponse.TokenSecret = PlayerPrefs.GetString( PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET );

		// isConnected is set here only when all four values are non-empty; keys that exist but
		// hold empty strings leave it as Start set it.
		if ( !string.IsNullOrEmpty( accessTokenResponse.UserId ) && !string.IsNullOrEmpty( accessTokenResponse.ScreenName ) && !string.IsNullOrEmpty( accessTokenResponse.Token ) && !string.IsNullOrEmpty( accessTokenResponse.TokenSecret ) )
		{
			string debugStr = "LoadTwitterUserInfo - succeeded";
			debugStr += "\n    ScreenName : " + accessTokenResponse.ScreenName;
			print( debugStr );
            isConnected = true;
		}
    }

    [RuntimeInitializeOnLoadMethod]
    static void Init()
    {
        Debug.Log(Instance.isConnected);
        Load();
    }
}
