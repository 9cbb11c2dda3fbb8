using UnityEngine;
using System.Collections;
using System;
using System.Net;

using System.Threading;
using System.Collections.Generic;

namespace EvteLio.SpaceHulk.Multiplayer
{
	public class SHWebRequest
	{
		#region Constructors

		/// <summary>
		/// Runs once before the first use of SHWebRequest.
		/// </summary>
		static SHWebRequest()
		{
			WebRequest.RegisterPrefix("http", new HttpRequestCreator());
		}

		public SHWebRequest(string uri, Dictionary<string, string> parameters)
		{
			this.uri = uri;
			this.parameters = parameters;
		}
		#endregion

		#region Properties

		/// <summary>
		/// exception that occured during the operation
		/// </summary>
		public Exception Error
		{
			get { return error; }
		}

		/// <summary>
		/// parameters for the request
		/// </summary>
		public Dictionary<string, string> Parameters
		{
			get { return parameters; }
		}

		/// <summary>
		/// result of the operation
		/// </summary>
		public string Result
		{
			get { return result; }
		}

		/// <summary>
		/// evaluates if the operation is in progress
		/// </summary>
		public bool Running
		{
			get { return running; }
		}

		/// <summary>
		/// uri to execute the request on
		/// </summary>
		public string Uri
		{
			get { return uri; }
		}
		#endregion

		#region Methods (public)

		/// <summary>
		/// runs the operation
		/// </summary>
		public void Run()
		{
			// An instance runs one request at a time; a second Run while one is in flight is
			// logged and ignored.
			if (running)
			{
				Debug.LogError("Web request to uri: " + uri + " is already running");
				return;
			}
			running = true;
			// Clear the previous outcome so Result and Error reflect only this run.
			result = string.Empty;
			error = null;
			runThread = new Thread(new ThreadStart(RequestThread));
			runThread.Start();
		}

		/// <summary>
		/// coroutine method for waiting for completion
		/// </summary>
		public IEnumerator Wait()
		{
			// Checks once per yield and stops after the worker clears running.
			while (running)
			{
				yield return 1;
			}
		}
		#endregion

		#region Methods (private)
		/// <summary>
		/// thread function that does all the work
		/// </summary>
		private void RequestThread()
		{
			WebClient webClient = new WebClient();
			try
			{
				// A null parameters dictionary ends up as a NullReferenceException in Error.
				foreach (KeyValuePair<string, string> keyPair in parameters)
				{
					//We have to prepare the data to send in key-value form
					webClient.QueryString.Add(keyPair.Key, keyPair.Value);
				}

				//Sends the request with the parameters in the query string and returns the response from the server in a string
				result = webClient.DownloadString(uri);

			}
			catch (Exception e)
			{
				// Any failure, including an HTTP error status, is kept in Error and Result stays
				// empty.
				error = e;
			}
			// Reached on success and failure alike, so Wait ends either way.
			running = false;
		}
		#endregion

		#region Fields
		private string uri = string.Empty;
		private Dictionary<string, string> parameters;
		private string result = string.Empty;
		private bool running = false;
		private Exception error = null;
		private Thread runThread;
		#endregion
	}
}
