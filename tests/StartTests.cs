using Xunit;

public class StartTests
{
    [Fact]
    public void DataLoadsIntoTheModels()
    {
        TestGame.Reset();
        TestGame.LoadData();
        Assert.True(GameData.GetModel<GameDataModel.StorageDataModel>().GetCount() > 0);
    }
}
