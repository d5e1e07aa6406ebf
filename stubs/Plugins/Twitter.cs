// Stand-in for the Twitter plug-in, a sign-in and posting service these machines don't reach. The
// authorization page hands out a PIN through Application.OpenURL; only that PIN gets an access token;
// a post is written with its image into the outbox folder under persistentDataPath.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Twitter
{
    public class RequestTokenResponse
    {
        public string Token { get; set; }
        public string TokenSecret { get; set; }
    }

    public class AccessTokenResponse
    {
        public string Token { get; set; }
        public string TokenSecret { get; set; }
        public string UserId { get; set; }
        public string ScreenName { get; set; }
    }

    public delegate void RequestTokenCallback(bool success, RequestTokenResponse response);
    public delegate void AccessTokenCallback(bool success, AccessTokenResponse response);
    public delegate void PostTweetCallback(bool success);

    public static class API
    {
        static readonly Dictionary<string, string> pins = new Dictionary<string, string>();
        static readonly System.Random random = new System.Random();

        public static string OutboxPath => Path.Combine(Application.persistentDataPath, "twitter-outbox");

        public static IEnumerator GetRequestToken(string consumerKey, string consumerSecret, RequestTokenCallback callback)
        {
            // Each coroutine here waits a single frame and then answers from local state, instead
            // of calling the Twitter service over the network.
            yield return null;
            var response = new RequestTokenResponse { Token = "request-" + random.Next(), TokenSecret = "secret-" + random.Next() };
            pins[response.Token] = null;
            callback(true, response);
        }

        /// <summary>The page shows a PIN for this request token; the URL carries it.</summary>
        public static void OpenAuthorizationPage(string requestToken)
        {
            string pin = random.Next(1000000, 9999999).ToString();
            pins[requestToken] = pin;
            Application.OpenURL("https://api.twitter.example/oauth/authorize?oauth_token=" + requestToken + "&pin=" + pin);
        }

        public static IEnumerator GetAccessToken(string consumerKey, string consumerSecret, string requestToken, string pin, AccessTokenCallback callback)
        {
            yield return null;
            if (requestToken == null || !pins.TryGetValue(requestToken, out var issued) || issued == null || issued != pin)
            {
                callback(false, null);
                yield break;
            }
            pins.Remove(requestToken);
            callback(true, new AccessTokenResponse
            {
                Token = "access-" + random.Next(), TokenSecret = "secret-" + random.Next(), UserId = random.Next().ToString(), ScreenName = "painter"
            });
        }

        public static IEnumerator PostTweet(string text, string consumerKey, string consumerSecret, AccessTokenResponse response, PostTweetCallback callback) =>
            PostTweetWithImage(text, null, consumerKey, consumerSecret, response, callback);

        public static IEnumerator PostTweetWithImage(string text, Texture2D image, string consumerKey, string consumerSecret, AccessTokenResponse response, PostTweetCallback callback)
        {
            yield return null;
            if (response == null || string.IsNullOrEmpty(response.Token))
            {
                callback(false);
                yield break;
            }
            Directory.CreateDirectory(OutboxPath);
            string name = Path.Combine(OutboxPath, System.DateTime.Now.Ticks.ToString());
            File.WriteAllText(name + ".txt", text);
            if (image != null) File.WriteAllBytes(name + ".png", image.EncodeToPNG());
            callback(true);
        }
    }
}
