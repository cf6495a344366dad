// Stand-in for Unity's WWW: a real HTTP request (GET, or POST when data is given) through
// HttpClient, started at once; file:// URLs are read at once. A coroutine that yields it resumes
// once the answer is in (see Engine.RealTime); error and bytes wait for it (20 s at most, then
// error is set).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		private static readonly HttpClient client = new HttpClient();
		private Task task;
		private byte[] mBytes;
		private string mError;
		private Texture2D mTexture;

		public string url;

		public WWW(string url) : this(url, null, (Hashtable)null) { }

		public WWW(string url, byte[] postData) : this(url, postData, (Hashtable)null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, new Hashtable(headers ?? new Dictionary<string, string>())) { }

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			this.url = url;
			if(url.StartsWith("file://"))
			{
				string path = url.Substring(7);
				if(File.Exists(path)) mBytes = File.ReadAllBytes(path);
				else mError = "Couldn't open file " + path;
				task = Task.CompletedTask;
				return;
			}
			var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
			if(postData != null) request.Content = new ByteArrayContent(postData);
			if(headers != null)
			{
				foreach(DictionaryEntry h in headers)
				{
					string key = h.Key.ToString(), value = Convert.ToString(h.Value);
					if(!request.Headers.TryAddWithoutValidation(key, value) && request.Content != null) request.Content.Headers.TryAddWithoutValidation(key, value);
				}
			}
			task = Send(request);
		}

		private async Task Send(HttpRequestMessage request)
		{
			try
			{
				using(HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
				{
					byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if(!response.IsSuccessStatusCode) mError = (int)response.StatusCode + " " + response.ReasonPhrase;
					mBytes = body;
				}
			}
			catch(Exception e) { mError = e.Message; }
		}

		// Stand-in only: blocks until the answer is in, 20 s at most.
		internal void WaitDone()
		{
			if(!task.IsCompleted && !task.Wait(TimeSpan.FromSeconds(20)) && mError == null) mError = "Request timeout";
		}

		public bool isDone { get { return task.IsCompleted || mError != null; } }
		public string error { get { WaitDone(); return mError; } }
		public byte[] bytes { get { WaitDone(); return mBytes ?? new byte[0]; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

		public Texture2D texture
		{
			get
			{
				if(mTexture == null)
				{
					mTexture = new Texture2D(2, 2);
					mTexture.LoadImage(bytes);
				}
				return mTexture;
			}
		}

		public Texture2D textureNonReadable { get { return texture; } }

		// Lets go of the answer; the request is over by then.
		public void Dispose() { mBytes = null; mTexture = null; }

		public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }
	}
}
