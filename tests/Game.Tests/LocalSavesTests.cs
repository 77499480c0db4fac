using System.IO;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class LocalSavesTests
    {
        [Fact]
        public void ProgressIsEncryptedOnDiskAndAFreshStorageReadsItBack()
        {
            Engine.Reset();
            Application.persistentDataPath = Directory.CreateTempSubdirectory("saves").FullName;
            var progress = JSONNode.Parse("{\"Progress\":{\"Coins\":1234,\"Match3Level\":7}}").AsObject;

            new LocalStorage().SaveUserProgress(progress);

            var onDisk = File.ReadAllText(Path.Combine(Application.persistentDataPath, "data.json"));
            Assert.DoesNotContain("Coins", onDisk);
            Assert.Equal(progress.ToString(), new LocalStorage().GetLocalSaves().ToString());
        }
    }
}
