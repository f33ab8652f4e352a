using System.Reflection;
using IdleDefense;
using ralderix;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game started as the player starts it: its scene builders, its frames and its commands.</summary>
    public class PlayerTests
    {
        /// <summary>Starts a fresh game in pDataPath (or a new folder), signed in as pPlayer, and runs its loading scene through to
        /// the tap button; the sign-in service, its listeners and the device's settings start afresh, as in a new process.</summary>
        public static string startToTap(string pDataPath = null, string pPlayer = "player")
        {
            string dataPath = pDataPath ?? TestSetup.newDataFolder();
            typeof(FreeSaver).GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            GPlayManager.OnUserChanged = null;
            GPlayManager.newInstance();
            GPlayManager.localPlayer = pPlayer;
            Engine.LogToConsole = false;
            Scenes.start(dataPath);
            Program.wait(4);
            return dataPath;
        }

        /// <summary>A player who has been through the tutorials (they pause the battle until followed).</summary>
        public static void completeTutorials()
        {
            for (int id = 0; id <= 12; id++) GameData.getInstance().tutGroup.setTutCompleted(id);
        }

        public static void enterGame()
        {
            Assert.Equal("tapped LoadingScene/btnTapAnyWhere", Program.run("tap LoadingScene/btnTapAnyWhere"));
            Program.wait(3);
        }

        [Fact]
        public void J01_LoadingFillsThenTapOpensTheGameScene()
        {
            startToTap();
            // The bar's last stage climbs in whole percent to 99 within the 2.5 s minimum.
            Assert.True(Program.find("LoadingScene/imgProgress").GetComponent<Image>().fillAmount >= 0.99f);
            Assert.True(Program.find("LoadingScene/btnTapAnyWhere").activeInHierarchy);

            enterGame();
            Assert.Equal("Game", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Null(Program.find("LoadingScene"));
            // The persistent roots of the loading scene live on; GameScene started the battle.
            Assert.NotNull(GameInit.instance);
            Assert.NotNull(GameManager.instance);
            Assert.NotEmpty(Object.FindObjectsOfType<TroopController>());
        }

        [Fact]
        public void Commands_SayWhyATapDoesNothingAndShowTheHierarchy()
        {
            startToTap();
            Assert.StartsWith("tap: no object at", Program.run("tap LoadingScene/nothing"));
            Program.find("LoadingScene/btnTapAnyWhere").SetActive(false);
            Assert.Equal("tap: LoadingScene/btnTapAnyWhere inactive", Program.run("tap LoadingScene/btnTapAnyWhere"));
            Program.find("LoadingScene/btnTapAnyWhere").SetActive(true);
            Program.find("LoadingScene/btnTapAnyWhere").GetComponent<Button>().interactable = false;
            Assert.Equal("tap: LoadingScene/btnTapAnyWhere not interactable", Program.run("tap LoadingScene/btnTapAnyWhere"));

            string shown = Program.run("show LoadingScene");
            Assert.Contains("LoadingScene/imgProgress fill=0.99", shown);
            Assert.Contains("LoadingScene/btnTapAnyWhere (button, not interactable)", shown);
            Assert.StartsWith("type: no input field", Program.run("type LoadingScene/imgProgress 42"));
            Assert.StartsWith("unknown command", Program.run("jump"));
        }

        [Fact]
        public void Quit_SavesSoASecondRunFindsTheGame()
        {
            string dataPath = startToTap();
            enterGame();
            GameData.getInstance().getCurrencyGroup().addGold(new ralderix.BigNumberAlpha(1234L));
            Assert.Equal("quitting", Program.run("quit"));
            Assert.True(Engine.QuitRequested);

            startToTap(dataPath);
            Assert.True(new ralderix.BigNumberAlpha(GameData.getInstance().getCurrencyGroup().getCurrentGold()).CompareTo(1234) >= 0);
        }
    }
}
