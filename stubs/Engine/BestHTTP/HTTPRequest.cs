// Stand-in for BestHTTP (BestHTTP), HTTP request
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
	public enum HTTPMethods
	{
		Post
	}

	/// <summary>Ordered as BestHTTP's: every state from Finished on is final.</summary>
	public enum HTTPRequestStates
	{
		Initial,
		Queued,
		Processing,
		Finished,
		Error,
		Aborted,
		ConnectionTimedOut,
		TimedOut
	}

	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

	/// <summary>
	/// A form POST (application/x-www-form-urlencoded) sent on a shared HttpClient. The finished
	/// callback runs on the frame loop: with the response once the server has answered (any
	/// status), with a null response and State Error/TimedOut when there is no answer, and with a
	/// null response and State Aborted after Abort.
	/// </summary>
	public class HTTPRequest
	{
		private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { ConnectTimeout = TimeSpan.FromSeconds(20) })
		{
			Timeout = TimeSpan.FromSeconds(60)
		};

		/// <summary>Raised by PlayerLoop.Resetting: requests sent before it never call back.</summary>
		private static int generation;

		static HTTPRequest()
		{
			UnityEngine.PlayerLoop.Resetting += () => Interlocked.Increment(ref generation);
		}

		private readonly Uri uri;
		private readonly OnRequestFinishedDelegate callback;
		private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		private readonly CancellationTokenSource cancellation = new CancellationTokenSource();

		public HTTPRequestStates State { get; private set; }
		public Exception Exception { get; private set; }
		public object Tag { get; set; }

		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
		{
			this.uri = uri;
			this.callback = callback;
			State = HTTPRequestStates.Initial;
		}

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public HTTPRequest Send()
		{
			State = HTTPRequestStates.Processing;
			int sentGeneration = generation;
			FormUrlEncodedContent content = new FormUrlEncodedContent(fields);
			Task.Run(async () =>
			{
				HTTPResponse response = null;
				Exception error = null;
				try
				{
					using (HttpResponseMessage message = await client.PostAsync(uri, content, cancellation.Token))
					{
						string text = await message.Content.ReadAsStringAsync(cancellation.Token);
						response = new HTTPResponse((int)message.StatusCode, text);
					}
				}
				catch (Exception e)
				{
					error = e;
				}
				UnityEngine.PlayerLoop.RunOnMainThread(() => Finish(sentGeneration, response, error));
			});
			return this;
		}

		private void Finish(int sentGeneration, HTTPResponse response, Exception error)
		{
			if (sentGeneration != generation || State == HTTPRequestStates.Aborted)
			{
				return;
			}
			if (response != null)
			{
				State = HTTPRequestStates.Finished;
			}
			else
			{
				State = error is TaskCanceledException || error is TimeoutException ? HTTPRequestStates.TimedOut : HTTPRequestStates.Error;
				Exception = error;
			}
			Deliver(response);
		}

		/// <summary>Stops a request still in flight; its callback comes on the next frame with State Aborted.</summary>
		public void Abort()
		{
			if (State >= HTTPRequestStates.Finished)
			{
				return;
			}
			State = HTTPRequestStates.Aborted;
			cancellation.Cancel();
			int abortedGeneration = generation;
			UnityEngine.PlayerLoop.RunOnMainThread(() =>
			{
				if (abortedGeneration == generation)
				{
					Deliver(null);
				}
			});
		}

		private void Deliver(HTTPResponse response)
		{
			if (callback != null)
			{
				callback(this, response);
			}
		}
	}
}
