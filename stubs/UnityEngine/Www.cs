// Stand-in for UnityEngine's WWW and textures: fetches file: and http: URLs at once.
using System;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		byte[] bytes;

		public WWW(string url)
		{
			try
			{
				var uri = new Uri(url);
				if (uri.IsFile)
					bytes = File.ReadAllBytes(uri.LocalPath);
				else
				{
					var answer = http.GetAsync(uri).Result;
					if (answer.IsSuccessStatusCode)
						bytes = answer.Content.ReadAsByteArrayAsync().Result;
					else
						error = (int)answer.StatusCode + " " + answer.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = e.GetBaseException().Message;
			}
		}

		public bool isDone { get { return true; } }
		public string error { get; private set; }
		/// <summary>
		/// An empty texture here, not the decoded image as in Unity; LoadImageIntoTexture does
		/// nothing either.
		/// </summary>
		public Texture2D texture { get { return bytes == null ? null : new Texture2D(0, 0, TextureFormat.ARGB32, false); } }
		public void LoadImageIntoTexture(Texture2D tex) { }
	}

	public enum TextureFormat { ARGB32 }

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { }
	}
}
