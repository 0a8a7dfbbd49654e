/*
 * Holds a request's URL plus optional form fields or raw post bytes.
 */
using UnityEngine;

namespace IntegrationData.HttpUtils
{
	public class HttpRequest
	{
		public string Url;

		public WWWForm Form;

		public byte[] PostData;
	}
}
