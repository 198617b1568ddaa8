using System;
using System.Collections.Generic;
using data;
using form;
using game;
using java.io;
using kairo.unity.ui;
using main;
using Xunit;

namespace tests
{
	/// <summary>
	/// The data tables and maps the boot reads from res/, and the rules of the classes that carry
	/// them: maps keep their buildings through a save, an area's departure costs its food, a
	/// search course walks row by row and keeps its place.
	/// </summary>
	public class DataTableTests
	{
		[Fact]
		public void StageRowUnpacksThroughItsOwnUnPack()
		{
			Stage st = Stage.UnPack("12,3,4,5,6");
			Assert.Equal(Stage.TYPE_SEA, st.type_);
			Assert.Equal(12, st.id_);
			Assert.Equal(6, st.leftID_);
			Assert.False(st.IsShadow());
		}

		private static int Rows(Array table)
		{
			int n = 0;
			foreach (object o in table)
			{
				if (o != null)
				{
					n++;
				}
			}
			return n;
		}

		/// <summary>
		/// BootForm.Load (run by the boot) read every table scr.inf names, in its order, with one
		/// row per data line of the res file; the skill effects and install.txt too; and linked
		/// each course to its area and each area to its island.
		/// </summary>
		[Fact]
		public void BootLoadsEveryTableOfResAndLinksAreasAndCourses()
		{
			AppData a = GameFixture.Boot();
			// In BootForm.Load's order; null where only row 0 is used (help, notes).
			Array[] tables = {
				a.chipModel_, a.vehicleList_, a.charList_, a.survivalList_, a.enemyList_, a.stageList_,
				a.groupList_, a.courseList_, a.motionList_, a.islandList_, a.worldChipModelList_, a.talkList_,
				a.eventList_, AppData.eventMsgs_, a.newsList_, a.searchEventList_, a.skillList_, a.researchList_,
				a.consList_, a.areaList_, a.clientList_, a.equipList_, a.skillGroup_, null,
				a.occupationList_, a.rebuildList_, a.harvestList_, a.trophyList_, a.lineupList_, null,
			};
			List<string> files = GameFixture.ResRows("rs1/0/scr.inf");
			Assert.Equal(tables.Length, files.Count);
			for (int i = 0; i < tables.Length; i++)
			{
				if (tables[i] == null)
				{
					continue;
				}
				Assert.True(Rows(tables[i]) == GameFixture.ResRows("rs1/0/" + files[i]).Count, files[i] + ": " + Rows(tables[i]) + " rows loaded");
			}
			Assert.Equal(GameFixture.ResRows("rs1/0/install.txt").Count, a.installList_.Length);
			Assert.Equal(GameFixture.ResRows("rs1/21/list.inf").Count, a.skillEffectList_.Length);
			Assert.NotEmpty(a.helpText_);
			Assert.NotEmpty(a.notesList_);

			for (int i = 0; i < a.islandList_.Length; i++)
			{
				foreach (int area in a.islandList_[i].area_)
				{
					Assert.Equal(i, a.areaList_[area].islandIndex_);
				}
			}
			for (int i = 0; i < a.areaList_.Length; i++)
			{
				if (a.areaList_[i] == null)
				{
					continue;
				}
				Assert.True(0 <= a.areaList_[i].islandIndex_, "area " + i + " is on no island");
				foreach (int course in a.areaList_[i].course_)
				{
					Assert.Equal(i, a.courseList_[course].areaIndex_);
				}
			}
		}

		/// <summary>
		/// Map.Save / Map.Load: a house under construction and a demolished lot on the home map
		/// come back cell for cell (model, building, construction state).
		/// </summary>
		[Fact]
		public void MapSavedAndLoadedKeepsItsBuildings()
		{
			AppData a = GameFixture.NewGame();
			Map map = a.player_.GetHomeMap();
			MapChip built = GameFixture.Build(map);
			built.building_.buildTime_ = 7;
			MapChip demolished = GameFixture.Demolish(map);
			Assert.True(built.building_.IsBuild());
			Assert.NotNull(demolished.building_); // the cleared lot

			ByteArrayOutputStream os = new ByteArrayOutputStream();
			map.Save(os);
			Map back = Map.Load(new ByteArrayInputStream(os.ToByteArray()));

			Assert.Equal(map.id_, back.id_);
			Assert.Equal(map.mapchips_.Length, back.mapchips_.Length);
			for (int y = 0; y < map.mapchips_.Length; y++)
			{
				for (int x = 0; x < map.mapchips_[y].Length; x++)
				{
					MapChip was = map.mapchips_[y][x];
					MapChip now = back.mapchips_[y][x];
					string at = "cell " + x + "," + y;
					Assert.True(was.GetModelID() == now.GetModelID(), at + " model");
					Assert.True((was.building_ == null) == (now.building_ == null), at + " building");
					if (was.building_ != null)
					{
						Assert.True(was.building_.build_ == now.building_.build_, at + " construction");
						Assert.True(was.building_.buildTime_ == now.building_.buildTime_, at + " build time");
						Assert.Same(now, now.building_.mapChip_);
					}
				}
			}
			// Both cells differ from the map as the data starts it.
			Map fresh = Map.CreateMap(map.id_, true);
			Assert.NotEqual(fresh.mapchips_[built.GetAY()][built.GetAX()].GetModelID(), built.GetModelID());
			Assert.NotNull(fresh.mapchips_[demolished.GetAY()][demolished.GetAX()].building_);
		}

		/// <summary>
		/// The area screen (SubForm 22, opened on an area's parent cell) departs only with the
		/// area's departure cost in food: short of it nothing is spent and no search starts; with
		/// it the cost is taken and the search of the area's open course begins.
		/// </summary>
		[Fact]
		public void DepartureToAnAreaCostsItsFood()
		{
			AppData a = GameFixture.NewGame();
			FormManager fm = FormManager.GetInstance();
			fm.ChangeCurrentForm(a.frmGame_, false);
			GameFixture.Frames(2);
			Player p = a.player_;
			Area area = a.areaList_[0];
			int cost = area.GetDepartureCost();
			Assert.True(0 < cost);
			MapChip parent = p.GetHomeMap().GetAreaParent(area, true);

			p.AddResearchPoint(1, Player.POINT.FOOD, cost - 1 - p.GetResearchPoint(Player.POINT.FOOD));
			SubForm screen = OpenAreaScreen(parent);
			GameFixture.Press(Canvas.KEY_SELECT);
			GameFixture.Frames(2);
			Assert.Equal(cost - 1, p.GetResearchPoint(Player.POINT.FOOD));
			Assert.Null(p.searchCourse_);
			Assert.True(screen.IsAlive());

			fm.ChangeCurrentForm(a.frmGame_, false);
			p.AddResearchPoint(1, Player.POINT.FOOD, cost + 3 - p.GetResearchPoint(Player.POINT.FOOD));
			screen = OpenAreaScreen(parent);
			GameFixture.Press(Canvas.KEY_SELECT);
			GameFixture.Frames(2);
			Assert.Equal(3, p.GetResearchPoint(Player.POINT.FOOD));
			Assert.NotNull(p.searchCourse_);
			Assert.Same(area, p.searchCourse_.GetCourse().GetArea());
			Assert.Equal(Player.STATE_GOING, p.state_);
			Assert.False(screen.IsAlive());
			fm.ChangeCurrentForm(a.frmGame_, false);
		}

		// Opens the area screen as GameForm does on a cell of an area, and reads past the talks
		// that it opens the first time.
		private static SubForm OpenAreaScreen(MapChip parent)
		{
			FormManager fm = FormManager.GetInstance();
			SubForm screen = new SubForm(22);
			GameFixture.SetField(screen, "chip_", parent);
			fm.Push(screen);
			GameFixture.Frames(1);
			for (int i = 0; i < 20 && fm.GetTopForm() != screen; i++)
			{
				GameFixture.Press(Canvas.KEY_SELECT);
			}
			Assert.Same(screen, fm.GetTopForm());
			GameFixture.Frames(1);
			return screen;
		}

		/// <summary>
		/// A search course walks to its first row and stops there (progress = the row's metre over
		/// the course length); a pause and a save and load keep the metre and the rows ahead, and
		/// ReStart walks on.
		/// </summary>
		[Fact]
		public void SearchCourseProgressStopsAtEachRowAndSurvivesPauseAndSave()
		{
			AppData a = GameFixture.NewGame();
			Course course = a.courseList_[0];
			int len = course.GetLength();
			Assert.True(0 < len);
			SearchCourse sc = new SearchCourse(course);
			sc.StartSearch();
			Assert.True(sc.IsActive());
			Assert.Equal(0, sc.GetSearchRatio());
			int rows = sc.event_.Size();
			int[] first = (int[])sc.event_.ElementAt(0);
			int atRow = first[0] * 100 / len;
			int ratio = 0;
			bool between = false;
			for (int i = 0; i < 100000 && sc.event_.Size() == rows; i++)
			{
				Assert.False(sc.ProSearch());
				Assert.True(ratio <= sc.GetSearchRatio(), "progress went back");
				ratio = sc.GetSearchRatio();
				between |= 0 < ratio && ratio < atRow;
			}
			Assert.True(between, "the party walks there step by step");
			Assert.Equal(rows - 1, sc.event_.Size());
			Assert.Equal(atRow, sc.GetSearchRatio());

			sc.Suspend(false);
			Assert.True(sc.ProSearch());
			Assert.False(sc.IsActive());
			Assert.Equal(rows, sc.event_.Size());
			Assert.Same(first, sc.event_.ElementAt(0));

			ByteArrayOutputStream os = new ByteArrayOutputStream();
			sc.Save(os);
			SearchCourse back = SearchCourse.Load(new ByteArrayInputStream(os.ToByteArray()));
			Assert.Same(course, back.GetCourse());
			Assert.Equal(sc.GetSearchRatio(), back.GetSearchRatio());
			Assert.Equal(rows, back.event_.Size());
			for (int i = 0; i < rows; i++)
			{
				Assert.Equal((int[])sc.event_.ElementAt(i), (int[])back.event_.ElementAt(i));
			}

			back.ReStart();
			Assert.True(back.IsActive());
			Assert.Equal(Player.STATE_SEARCH, a.player_.state_);
		}

		/// <summary>
		/// Area.AddExp: a level needs 10 × lv × (lv - 1) experience in total; one call raises at
		/// most one level (the rest waits for the next call), and LV_MAX takes no more.
		/// </summary>
		[Fact]
		public void AreaRisesAtMostOneLevelPerExpAndStopsAtTheTop()
		{
			Area area = new Area();
			area.NewGame();
			Assert.Equal(1, area.lv_);
			Assert.False(area.AddExp(19));
			Assert.True(area.AddExp(100));
			Assert.Equal(2, area.lv_);
			Assert.True(area.AddExp(0));
			Assert.Equal(3, area.lv_);
			Assert.False(area.AddExp(0));

			area.lv_ = Area.LV_MAX;
			Assert.False(area.AddExp(1000000));
			Assert.Equal(Area.LV_MAX, area.lv_);
		}
	}
}
