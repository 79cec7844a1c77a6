// Stand-in for BestHTTP (BestHTTP), HTTP response
namespace BestHTTP
{
	public class HTTPResponse
	{
		public int StatusCode { get; private set; }
		public string DataAsText { get; private set; }

		internal HTTPResponse(int statusCode, string dataAsText)
		{
			StatusCode = statusCode;
			DataAsText = dataAsText;
		}
	}
}
