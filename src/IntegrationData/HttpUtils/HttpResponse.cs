/*
 * Pairs a finished Unity WWW transfer with its response type value.
 */
using UnityEngine;

namespace IntegrationData.HttpUtils
{
	public class HttpResponse
	{
		public WWW www;

		public HttpResponseType Type;
	}
}
