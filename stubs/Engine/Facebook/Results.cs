// Stand-in for the Facebook SDK for Unity (Facebook.Unity): access token, results, delegates
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET }

	/// <summary>
	/// This holds only the token string and user id; the SDK's AccessToken also carries an
	/// expiration time and permissions.
	/// </summary>
	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }
		public string UserId { get; private set; }

		internal AccessToken(string tokenString, string userId)
		{
			TokenString = tokenString;
			UserId = userId;
		}
	}

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public interface IGraphResult : IResult
	{
		UnityEngine.Texture2D Texture { get; }
	}

	public interface IAppRequestResult : IResult { }

	public interface IAppInviteResult : IResult { }

	internal class Result : ILoginResult, IGraphResult, IAppRequestResult, IAppInviteResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; }
		public bool Cancelled { get; set; }
		public AccessToken AccessToken { get; set; }
		public UnityEngine.Texture2D Texture { get; set; }
	}
}
