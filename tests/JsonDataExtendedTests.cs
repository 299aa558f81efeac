/*
 * Checks that CanGetZero holds only when the array has a first item of the asked type; an empty
 * array, text asked as int, or a number asked as string gives false.
 */
using LitJson;
using Xunit;

public class JsonDataExtendedTests
{
    [Fact]
    public void CanGetZeroOnlyForANonEmptyArrayWhoseFirstItemParses()
    {
        Assert.True(JsonMapper.ToObject("[5, 1]").CanGetZero(typeof(int)));
        Assert.Equal(5, JsonMapper.ToObject("[5]").GetZeroInt());
        Assert.False(JsonMapper.ToObject("[]").CanGetZero(typeof(int)));
        Assert.False(JsonMapper.ToObject("[\"x\"]").CanGetZero(typeof(int)));
        Assert.False(JsonMapper.ToObject("[5]").CanGetZero(typeof(string)));
    }
}
