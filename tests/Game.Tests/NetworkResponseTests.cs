/*
 * Applies a full userState object and then one holding only goldBalance: fields missing from the
 * second keep their values, goldBalance is replaced, and a rank of 0 is stored as 1.
 */
using Boomlagoon.JSON;
using Xunit;

public class NetworkResponseTests
{
	[Fact]
	public void PartialUserStateUpdateKeepsOtherFieldsAndStoresRankPlusOne()
	{
		var response = new NetworkResponse(JSONObject.Parse(
			"{\"serverTime\":100,\"success\":true,\"reason\":\"\",\"data\":{\"userState\":{\"userName\":\"Ann\",\"goldBalance\":500,\"rank\":0}}}"));
		var user = new UserState();
		user.InitFromJson(response.ResponseData.GetObject("userState"), false);
		user.InitFromJson(JSONObject.Parse("{\"goldBalance\":700}"), false);

		Assert.Equal("Ann", user.userName);
		Assert.Equal(700, user.goldBalance);
		Assert.Equal(1, user.rank);
	}
}
