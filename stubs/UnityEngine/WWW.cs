// Stand-in for the Unity engine: WWW. There is no network: a file:// URL is read for real from the
// disk, any other URL completes with an error. The request is done once read (in the constructor),
// so a coroutine that yields it does not wait for it.
using System;
using System.IO;
using System.Text;
using System.Web;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        readonly byte[] data = new byte[0];

        public WWW(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) { error = "Malformed URL: " + url; return; }
            if (!uri.IsFile) { error = "Cannot resolve destination host: " + uri.Host; return; }
            try
            {
                data = File.ReadAllBytes(uri.LocalPath);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                error = "Cannot open " + uri.LocalPath + ": " + e.Message;
            }
        }

        public override bool keepWaiting { get { return false; } }

        /// <summary>Null when the request succeeded.</summary>
        public string error { get; private set; }
        public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }

        /// <summary>Gives the texture the size of the PNG or JPEG image read; other data gives the engine's 8x8 error image.</summary>
        public void LoadImageIntoTexture(Texture2D texture)
        {
            int width, height;
            if (!ImageSize(data, out width, out height)) { width = 8; height = 8; }
            texture.width = width;
            texture.height = height;
            texture.data = data;
        }

        static bool ImageSize(byte[] d, out int width, out int height)
        {
            width = height = 0;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                width = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                height = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return true;
            }
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            for (int i = 2; i + 8 < d.Length;)
            {
                if (d[i] != 0xFF) return false;
                byte marker = d[i + 1];
                int length = d[i + 2] << 8 | d[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = d[i + 5] << 8 | d[i + 6];
                    width = d[i + 7] << 8 | d[i + 8];
                    return true;
                }
                i += 2 + length;
            }
            return false;
        }

        /// <summary>Percent-encodes a string for a URL (UTF-8, spaces as '+').</summary>
        public static string EscapeURL(string s) { return HttpUtility.UrlEncode(s, Encoding.UTF8); }
    }
}
