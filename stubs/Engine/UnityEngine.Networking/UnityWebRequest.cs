// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest: a real HTTP(S) request through HttpClient,
// started by Send(); a coroutine yielding the returned AsyncOperation resumes when the request is over.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		private readonly HttpMethod _method;
		private readonly string _url;
		private readonly Dictionary<string, string> _form;
		private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
		private RequestOperation _operation;
		private volatile string _error;
		private volatile bool _isNetworkError;

		private UnityWebRequest(HttpMethod method, string url, Dictionary<string, string> form)
		{
			_method = method;
			_url = url;
			_form = form;
		}

		/// <summary>Null while the request runs and when it succeeded; the failure text otherwise.</summary>
		public string error
		{
			get { return _error; }
		}

		/// <summary>True when the server could not be reached or the transfer broke (not for HTTP error statuses).</summary>
		public bool isNetworkError
		{
			get { return _isNetworkError; }
		}

		/// <summary>A POST of the fields as application/x-www-form-urlencoded.</summary>
		public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
		{
			return new UnityWebRequest(HttpMethod.Post, uri, formFields != null ? new Dictionary<string, string>(formFields) : new Dictionary<string, string>());
		}

		/// <summary>Starts the request (once); the operation is done when the answer or the failure is in.</summary>
		public AsyncOperation Send()
		{
			if (_operation != null)
			{
				return _operation;
			}
			_operation = new RequestOperation();
			RunAsync();
			return _operation;
		}

		public void Dispose()
		{
			if (_operation != null && !_operation.isDone)
			{
				_cancel.Cancel();
			}
		}

		private async void RunAsync()
		{
			try
			{
				using (HttpRequestMessage request = new HttpRequestMessage(_method, _url))
				{
					if (_form != null)
					{
						request.Content = new FormUrlEncodedContent(_form);
					}
					using (HttpResponseMessage response = await StandInHttp.Client.SendAsync(request, _cancel.Token).ConfigureAwait(false))
					{
						await response.Content.ReadAsByteArrayAsync(_cancel.Token).ConfigureAwait(false);
						if ((int)response.StatusCode >= 400)
						{
							_error = StandInHttp.StatusError(response);
						}
					}
				}
			}
			catch (OperationCanceledException) when (_cancel.IsCancellationRequested)
			{
				_error = "Request aborted";
				_isNetworkError = true;
			}
			catch (Exception e)
			{
				_error = e.Message;
				_isNetworkError = true;
			}
			finally
			{
				_operation.Finish();
			}
		}

		/// <summary>The operation Send() returns: done when the request has ended.</summary>
		private sealed class RequestOperation : AsyncOperation
		{
			private volatile bool _done;

			public override bool isDone
			{
				get { return _done; }
			}

			public override float progress
			{
				get { return _done ? 1f : 0f; }
			}

			internal void Finish()
			{
				_done = true;
			}
		}
	}
}
