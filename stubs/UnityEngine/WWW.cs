// Stand-in for UnityEngine's WWW (no network here: only the sign-in token exchange is answered, locally).
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        int frame = Time.frameCount;

        public string error { get; private set; }
        public string text { get; private set; }
        // A failed download still gives a blank texture.
        public Texture2D texture { get { return new Texture2D(8, 8); } }
        public override bool keepWaiting { get { return Time.frameCount == frame; } }

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            Match token = Regex.Match(postData == null ? string.Empty : Encoding.UTF8.GetString(postData), "access_token=([^&\"]+)");
            if (Application.internetReachability != NetworkReachability.NotReachable && url.Contains("/verifyAssertion") && token.Success)
                text = "{\"idToken\":\"id-" + token.Groups[1].Value + "\"}";
            else
                error = "Cannot resolve destination host";
        }
    }
}
