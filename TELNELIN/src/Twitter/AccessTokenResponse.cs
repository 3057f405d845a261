/*
 * Plain holder for a token, its secret, a user ID and a screen name.
 */
namespace Twitter
{
	public class AccessTokenResponse
	{
		public string Token { get; set; }

		public string TokenSecret { get; set; }

		public string UserId { get; set; }

		public string ScreenName { get; set; }
	}
}
