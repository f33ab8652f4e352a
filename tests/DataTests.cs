using System;
using IdleDefense;
using ralderix;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class DataTests
    {
        private readonly ITestOutputHelper mOut;
        public DataTests(ITestOutputHelper o) { mOut = o; }

        [Fact]
        public void explore()
        {
            string folder = TestSetup.newDataFolder();
            Engine.Reset(folder);
            Engine.LogToConsole = true;
            GameObject go = new GameObject("GameInit");
            go.AddComponent<GameInit>();
            Engine.Step(0.02f);
            GameData gd = GameData.getInstance();
            mOut.WriteLine("gd " + (gd != null));
            mOut.WriteLine("allies " + gd.getAlliesGroup().getTotalUnit() + " enemies " + gd.getEnemyGroup().getTotalUnit());
            mOut.WriteLine("save " + gd.getDataSaver().getFullDataContent().Length);
            Engine.Step(0.02f);
            Engine.Quit();
            mOut.WriteLine(System.IO.File.ReadAllText(System.IO.Path.Combine(folder, "PlayerPrefs.json")).Substring(0, 300));
        }
    }
}
