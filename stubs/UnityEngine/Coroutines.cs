// Stand-in for the engine's yield instructions and its WWW/WWWForm web requests. WWW does a real
// HTTP request (or reads a file:// URL) in the background; a coroutine that yields it resumes
// once it is done.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal int resumeFrame;
		internal float resumeTime;
		internal bool endOfFrame;
		internal Func<bool> until;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		internal readonly List<Tuple<string, byte[], string>> files = new List<Tuple<string, byte[], string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName)
		{
			files.Add(Tuple.Create(fieldName, contents, fileName));
		}

		internal HttpContent ToContent()
		{
			if (files.Count == 0) return new FormUrlEncodedContent(fields);
			var content = new MultipartFormDataContent();
			foreach (KeyValuePair<string, string> field in fields) content.Add(new StringContent(field.Value ?? string.Empty), field.Key);
			foreach (Tuple<string, byte[], string> file in files) content.Add(new ByteArrayContent(file.Item2), file.Item1, file.Item3);
			return content;
		}
	}

	public sealed class WWW
	{
		/// <summary>
		/// A request gives up after 30 seconds and sets the error, while the engine's WWW sets no
		/// time limit.
		/// </summary>
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly Task task;
		byte[] body;
		string failure;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			task = Task.Run(async () =>
			{
				try
				{
					if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
					{
						body = File.ReadAllBytes(new Uri(url).LocalPath);
						return;
					}
					using (HttpResponseMessage response = form == null
						? await client.GetAsync(url)
						: await client.PostAsync(url, form.ToContent()))
					{
						body = await response.Content.ReadAsByteArrayAsync();
						if (!response.IsSuccessStatusCode)
							failure = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
				catch (Exception e)
				{
					failure = e.GetBaseException().Message;
				}
			});
		}

		public string url { get; private set; }

		public bool isDone { get { return task.IsCompleted; } }

		public string error
		{
			get { return isDone ? failure : null; }
		}

		public byte[] bytes { get { return isDone && body != null ? body : new byte[0]; } }

		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

		public Texture2D texture { get { return Texture2D.FromImageBytes(bytes); } }
	}
}
