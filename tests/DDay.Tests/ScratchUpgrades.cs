using System;
using System.IO;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

namespace DDay.Tests
{
    [Collection("Game")]
    public class ScratchUpgrades
    {
        private readonly Game game;
        public ScratchUpgrades(Game game) { this.game = game; }
        static void Note(string s) { File.AppendAllText("/tmp/upg/notes.txt", s + "\n"); }

        [Fact]
        public void Explore()
        {
            Assert.True(game.Started);
            int at = game.GameLog.Length;
            var t0 = DateTime.Now;
            game.AddStoredBuilding("GemWorkShops", "GemWorkShop#1", 24, 7);
            game.AddStoredBuilding("GemResearches", "GemResearch#1", 29, 18);
            Note("reload " + game.ReloadHome() + " " + (DateTime.Now - t0).TotalSeconds + " buildings " + Islands.buildingList.Count);
            var panel = game.SelectHomeBuilding(TypeManager.Armory);
            panel.OnButtonMagnifierClick();
            game.Run(() => false, 1);
            var cards = ResearchPanel.Instance.Grid.GetComponentsInChildren<ResearchCard>();
            Note("cards " + cards.Length + " gold " + NetworkDataAcquisition.LogonUserJson.UserBase.Gold);
            foreach (var c in cards) Note(c.name + " " + c.Data.Type + " lv " + c.Data.Level + " cost " + c.Cost.text + " req " + c.Required.text + " levels " + c.BaseData.Levels.Length);
            cards[0].OnBtnResearch();
            game.Run(() => false, 0.5);
            Note("upgrade panel " + ResearchUpgradePanel.Instance.Title.text + " " + ResearchUpgradePanel.Instance.GoldCost.text);
            ResearchUpgradePanel.Instance.OnBtnUpgrade();
            Note("confirm " + ConfirmCanvasController._controller.Caption.text + " / " + ConfirmCanvasController._controller.Description.text + " diamonds " + NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds);
            ConfirmCanvasController._controller.OnButtonDiamondsClick();
            game.ServerSaw("Upgrade", 5);
            game.Run(() => false, 1);
            Note("researching " + NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[2000001].IsResearching + " gold " + NetworkDataAcquisition.LogonUserJson.UserBase.Gold);
            Note("diamonds " + NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds + " action panel active " + ActionPanel.Instance.gameObject.activeSelf);
            File.WriteAllLines("/tmp/upg/log.txt", game.GameLog.Skip(at));
            File.WriteAllLines("/tmp/upg/server.txt", game.ServerLog);
        }
    }
}
