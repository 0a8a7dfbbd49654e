/*
 * Three outcomes of an HTTP request: success, error or timeout.
 */
namespace IntegrationData.HttpUtils
{
	public enum HttpResponseType
	{
		Success,
		Error,
		Timeout
	}
}
