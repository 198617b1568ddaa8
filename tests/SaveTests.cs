using System;
using System.IO;
using game;
using java.io;
using main;
using Xunit;

namespace tests
{
	/// <summary>
	/// The saves of AppData: the system save (a Property in record store 0, record 0) and the game
	/// saves of each slot, with the player's money and maps they carry.
	/// </summary>
	public class SaveTests
	{
		/// <summary>InitSystemSaveData, SaveSystem, then LoadSystem brings every kind of slot back.</summary>
		[Fact]
		public void SystemSaveWrittenAndReadBackKeepsItsSlots()
		{
			AppData a = GameFixture.Boot();
			GameFixture.UseFreshSaveDir();
			a.InitSystemSaveData();
			a.sysSave_.ints[AppData.INT_SYS_BGM] = 1;
			a.sysSave_.ints[AppData.INT_SYS_SAVE + 1] = AppData.PackSaveTime(2, 5, 3600);
			a.sysSave_.lngs[AppData.LNG_SYS_MONEY_HIGH_SCORE] = 123456789012L;
			a.sysSave_.strs[AppData.STR_SYS_SAVE_NAME + 1] = "みなみ島";
			a.sysSave_.bins[AppData.BIN_SYS_TITLE_SCENE] = new byte[] { 2, 0, 1 };
			a.SaveSystem();
			byte[] service = a.sysSave_.bins[AppData.BIN_SYS_SERVICE];

			a.InitSystemSaveData();
			Assert.Equal(3, a.sysSave_.ints[AppData.INT_SYS_BGM]);
			Assert.True(a.LoadSystem());
			Assert.Equal(1, a.sysSave_.ints[AppData.INT_SYS_BGM]);
			Assert.Equal(AppData.PackSaveTime(2, 5, 3600), a.sysSave_.ints[AppData.INT_SYS_SAVE + 1]);
			Assert.Equal(AppData.NO_SAVE, a.sysSave_.ints[AppData.INT_SYS_SAVE]);
			Assert.Equal(123456789012L, a.sysSave_.lngs[AppData.LNG_SYS_MONEY_HIGH_SCORE]);
			Assert.Equal("みなみ島", a.sysSave_.strs[AppData.STR_SYS_SAVE_NAME + 1]);
			Assert.Equal(new byte[] { 2, 0, 1 }, a.sysSave_.bins[AppData.BIN_SYS_TITLE_SCENE]);
			Assert.Equal(service, a.sysSave_.bins[AppData.BIN_SYS_SERVICE]);
		}

		/// <summary>
		/// LoadSystem answers false (the boot then sets up a new install) when there is no system
		/// save and when its record is cut off.
		/// </summary>
		[Fact]
		public void LoadSystemFailsWithoutARecordAndWithACutOffOne()
		{
			AppData a = GameFixture.Boot();
			string dir = GameFixture.UseFreshSaveDir();
			Assert.False(a.LoadSystem());

			a.InitSystemSaveData();
			a.SaveSystem();
			string record = Path.Combine(dir, "rs0", "0.bin");
			byte[] whole = File.ReadAllBytes(record);
			File.WriteAllBytes(record, whole[..(whole.Length / 2)]);
			Assert.False(a.LoadSystem());
		}

		/// <summary>A map saved and read back is the map of the same island, and says so.</summary>
		[Fact]
		public void MapSavedAndReadBackKeepsItsIsland()
		{
			GameFixture.NewGame();
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			Map.CreateMap(1, true).Save(os);
			Assert.Equal(1, Map.Load(new ByteArrayInputStream(os.ToByteArray())).id_);
		}

		/// <summary>
		/// Player.AddMoney raises the money high score (with the island's name) and tallies gains
		/// and losses per kind; after the ending the high score stays. Points stay within 0..max.
		/// </summary>
		[Fact]
		public void PlayerMoneyKeepsItsHighScoreAndTallyAndPointsStayInRange()
		{
			AppData a = GameFixture.NewGame();
			Player p = a.player_;
			a.SetMoneyHighScore(0);
			long start = p.GetMoney();
			p.AddMoney(Player.MONEY_TYPE_RUNNING, 500);
			p.AddMoney(Player.MONEY_TYPE_RUNNING, -30);
			Assert.Equal(start + 470, p.GetMoney());
			Assert.Equal(start + 500, a.GetMoneyHighScore());
			Assert.Equal(p.islandName_, a.sysSave_.strs[1]);
			Assert.Equal(new long[] { 500, 30 }, p.moneyTable_[Player.MONEY_TYPE_RUNNING][0]);
			Assert.Equal(new long[] { 500, 30 }, p.moneyTable_[Player.MONEY_TYPE_RUNNING][1]);

			p.EventFlagOn(Player.FLAG_ENDING);
			p.AddMoney(Player.MONEY_TYPE_GUEST, 100000);
			Assert.Equal(start + 500, a.GetMoneyHighScore());

			p.AddResearchPoint(Player.RESEARCH_ADD_OTHER, Player.POINT.FOOD, 100000);
			Assert.Equal(p.GetResearchPointMax(Player.POINT.FOOD), p.GetResearchPoint(Player.POINT.FOOD));
			p.AddResearchPoint(Player.RESEARCH_ADD_OTHER, Player.POINT.FOOD, -100000);
			Assert.Equal(0, p.GetResearchPoint(Player.POINT.FOOD));
		}
	}
}
