using Match3Engine;
using Match3Level;
using Xunit;

namespace Game.Tests
{
    public class Match3LevelFileTests
    {
        [Fact]
        public void LevelFileParsesIntoRowsCellsFruitsAndGoals()
        {
            var level = new LevelLoaderXML(Repo.Path("Assets/SettingsBundles/Levels/st001.xml")).Load<LevelData>();

            var field = level.levelData;
            Assert.Equal(6, field.width);
            Assert.Equal(6, field.height);
            Assert.Equal(4, field.chipCount);
            Assert.True(field.GetCell(0, 5).birth);
            Assert.False(field.GetCell(0, 0).birth);
            Assert.Equal(-1, field.GetCell(4, 5).fruit);
            Assert.Equal(0, field.goal1.colorId);
            Assert.Equal(10, field.goal1.count);
            Assert.Null(field.goal2);
        }
    }
}
