// Stand-in for BestHTTP's enums and delegates (HTTPMethods, HTTPRequestStates, callbacks).
namespace BestHTTP
{
	public enum HTTPMethods
	{
		Get
	}

	public enum HTTPRequestStates
	{
		Initial,
		Queued,
		Processing,
		Finished,
		Error,
		ConnectionTimedOut,
		TimedOut
	}

	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

	public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, long downloaded, long downloadLength);
}
