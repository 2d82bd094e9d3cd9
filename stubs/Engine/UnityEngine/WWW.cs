// Stand-in for Unity's UnityEngine.WWW: a real HTTP(S) GET (or POST) through HttpClient, started by the constructor; a
// coroutine yielding it resumes when the download is over.
using System;
using System.Net.Http;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		private volatile bool _done;
		private volatile string _error;
		private byte[] _bytes;

		public WWW(string url)
		{
			Fetch(url, null);
		}

		/// <summary>A POST of the raw bytes instead of a GET.</summary>
		public WWW(string url, byte[] postData)
		{
			Fetch(url, postData);
		}

		public override bool keepWaiting
		{
			get { return !_done; }
		}

		/// <summary>Null while running and on success; the failure text otherwise (e.g. "404 Not Found").</summary>
		public string error
		{
			get { return _error; }
		}

		/// <summary>The downloaded bytes as UTF-8 text; empty until done and on error.</summary>
		public string text
		{
			get
			{
				byte[] bytes = Downloaded();
				return bytes == null ? string.Empty : System.Text.Encoding.UTF8.GetString(bytes);
			}
		}

		/// <summary>A new texture decoded from the downloaded image; null until done, on error, or when the
		/// bytes are not an image.</summary>
		public Texture2D texture
		{
			get
			{
				byte[] bytes = Downloaded();
				if (bytes == null)
				{
					return null;
				}
				Texture2D result = new Texture2D(2, 2);
				return ImageConversion.LoadImage(result, bytes) ? result : null;
			}
		}

		/// <summary>Replaces the texture's size and pixels with the downloaded image's.</summary>
		public void LoadImageIntoTexture(Texture2D tex)
		{
			if (tex == null)
			{
				throw new ArgumentNullException(nameof(tex));
			}
			byte[] bytes = Downloaded();
			if (bytes != null)
			{
				ImageConversion.LoadImage(tex, bytes);
			}
		}

		private byte[] Downloaded()
		{
			return _done && _error == null ? _bytes : null;
		}

		private async void Fetch(string url, byte[] postData)
		{
			try
			{
				using (HttpResponseMessage response = await (postData == null
					? StandInHttp.Client.GetAsync(url)
					: StandInHttp.Client.PostAsync(url, new ByteArrayContent(postData))).ConfigureAwait(false))
				{
					byte[] bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if ((int)response.StatusCode >= 400)
					{
						_error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
					else
					{
						_bytes = bytes;
					}
				}
			}
			catch (Exception e)
			{
				_error = e.Message;
			}
			finally
			{
				_done = true;
			}
		}
	}
}
