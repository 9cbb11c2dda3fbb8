using System;
using System.Net;

namespace EvteLio.SpaceHulk.Multiplayer
{
	/// <summary>
	/// http request creator
	/// </summary>
	public class HttpRequestCreator : IWebRequestCreate
	{
		/// <summary>
		/// initializes a new instance of the <see cref="HttpRequestCreator"/> class.
		/// </summary>
		public HttpRequestCreator()
		{
		}

		/// <summary>
		/// Creates the specified URI.
		/// </summary>
		/// <param name="uri">uri.</param>
		public WebRequest Create(Uri uri)
		{
			// SHWebRequest registers this for the "http" prefix, so plain http requests made
			// through WebRequest end up here.
			return WebRequest.CreateHttp(uri);
		}
	}
}
