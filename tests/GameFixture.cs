using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using data;
using form;
using kairo.unity.form;
using kairo.unity.ui;
using main;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

// The game keeps its state in singletons (AppData, FormManager, KairoService, Canvas ...), so the
// tests run one at a time and share one booted game.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
// A second boot in one process is a later start of the app (the service then shows the lineup),
// so StartTests, which checks a first start, runs before the tests that share its boot.
[assembly: TestCaseOrderer("tests.StartFirstOrderer", "Tests")]
[assembly: TestCollectionOrderer("tests.StartFirstOrderer", "Tests")]

namespace tests
{
	/// <summary>
	/// Shared harness: boots the game once the way the host does (GameApp.Start pushes BootForm,
	/// whose worker loads res/ and hands over to the title), runs frames and keys, and gives each
	/// test that writes saves a fresh save folder.
	/// </summary>
	internal static class GameFixture
	{
		private static readonly object lock_ = new object();
		private static bool booted_;

		/// <summary>
		/// Runs when the test assembly loads: when the run folder has no res/ above it (e.g. an
		/// --artifacts-path outside the tree) and GAME_RES_DIR is unset, it points GAME_RES_DIR at
		/// the tree's res/, which the build records in the assembly.
		/// </summary>
		[ModuleInitializer]
		internal static void SetResDir()
		{
			if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_RES_DIR")) || FindResAbove() != null)
			{
				return;
			}
			foreach (AssemblyMetadataAttribute a in typeof(GameFixture).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>())
			{
				if (a.Key == "ResDir" && Directory.Exists(a.Value))
				{
					Environment.SetEnvironmentVariable("GAME_RES_DIR", Path.GetFullPath(a.Value));
				}
			}
		}

		/// <summary>
		/// Boots once (into a fresh save folder) and returns the shared data. A boot that already
		/// reached the title (StartTests) is shared rather than repeated.
		/// </summary>
		public static AppData Boot()
		{
			lock (lock_)
			{
				if (!booted_)
				{
					AppData done = AppData.apdat_;
					if (done == null || done.chipModel_ == null || FormManager.GetInstance().GetFormIndex(done.frmTitle_) < 0)
					{
						Environment.SetEnvironmentVariable("GAME_SERVER_DOWN", null);
						UseFreshSaveDir();
						GameApp app = new GameApp();
						app.Start();
						Stopwatch sw = Stopwatch.StartNew();
						while (!(FormManager.GetInstance().GetTopForm() is TitleForm))
						{
							Assert.True(app.Update(), "the form stack emptied during boot");
							Assert.True(sw.Elapsed < TimeSpan.FromSeconds(60), "boot did not reach the title: top " + FormManager.GetInstance().GetTopForm()
								+ ", drawn " + string.Join(" | ", Graphics.GetDrawnStrings()));
						}
					}
					booted_ = true;
				}
				return AppData.GetInstance();
			}
		}

		/// <summary>Points GAME_SAVE_DIR at a new empty folder (the storage stand-in reads it on every access).</summary>
		public static string UseFreshSaveDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "game_tests_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Environment.SetEnvironmentVariable("GAME_SAVE_DIR", dir);
			lock (saveDirs_)
			{
				if (saveDirs_.Count == 0)
				{
					AppDomain.CurrentDomain.ProcessExit += (s, e) => RemoveSaveDirs();
				}
				saveDirs_.Add(dir);
			}
			return dir;
		}

		private static readonly List<string> saveDirs_ = new List<string>();

		// The temp save folders go when the test run ends (a folder still in use stays).
		private static void RemoveSaveDirs()
		{
			lock (saveDirs_)
			{
				foreach (string dir in saveDirs_)
				{
					try
					{
						Directory.Delete(dir, true);
					}
					catch (IOException)
					{
					}
					catch (UnauthorizedAccessException)
					{
					}
				}
			}
		}

		/// <summary>Runs n frames of the booted game.</summary>
		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
			{
				FormManager.GetInstance().Frame();
			}
		}

		/// <summary>Holds key bits for one frame, as the host's "key" command does.</summary>
		public static void Press(int bits)
		{
			Canvas canvas = Canvas.GetInstance();
			canvas.PressKey(bits);
			try
			{
				Frames(1);
			}
			finally
			{
				canvas.ReleaseKey(bits);
			}
			Frames(1);
		}

		/// <summary>
		/// Fires on GameForm's cursor cell. The islanders step aside for the press, since fire on
		/// one walking by the cursor follows that person instead.
		/// </summary>
		public static void FireOnChip(AppData a)
		{
			java.util.Vector shown = new java.util.Vector();
			foreach (java.util.Vector list in a.humans_)
			{
				for (int i = 0; i < list.Size(); i++)
				{
					game.Human h = (game.Human)list.ElementAt(i);
					if (h.hide_ != 0)
					{
						h.hide_ = 0;
						shown.AddElement(h);
					}
				}
			}
			Press(Canvas.KEY_SELECT);
			for (int i = 0; i < shown.Size(); i++)
			{
				((game.Human)shown.ElementAt(i)).hide_ = 1;
			}
		}

		/// <summary>Whether this frame drew exactly text (the recorded lines read "x,y: text").</summary>
		public static bool Drawn(string text)
		{
			return Graphics.GetDrawnStrings().Exists(s => s.EndsWith(": " + text, StringComparison.Ordinal));
		}

		/// <summary>The SubForm of type on the form stack, or null.</summary>
		public static SubForm FindType(int type)
		{
			FormManager fm = FormManager.GetInstance();
			for (int i = 0; i < fm.GetFormsNum(); i++)
			{
				SubForm sub = fm.GetForm(i) as SubForm;
				if (sub != null && sub.type_ == type)
				{
					return sub;
				}
			}
			return null;
		}

		/// <summary>Leaves only the title on the form stack, as after the boot.</summary>
		public static void BackToTitle()
		{
			AppData apdat = Boot();
			FormManager.GetInstance().ChangeCurrentForm(apdat.frmTitle_, false);
		}

		/// <summary>
		/// Starts a game in slot 0 in a fresh save folder the way the title does: AppData.NewGame
		/// with the first companion the new-game screen offers.
		/// </summary>
		public static AppData NewGame()
		{
			AppData apdat = Boot();
			BackToTitle();
			UseFreshSaveDir();
			apdat.InitSystemSaveData();
			Enemy partner = null;
			for (int i = 0; i < apdat.enemyList_.Length && partner == null; i++)
			{
				if (apdat.enemyList_[i] != null && apdat.enemyList_[i].firstFriend_ != 1)
				{
					partner = apdat.enemyList_[i].GetInitEnemy(1);
				}
			}
			Assert.NotNull(partner);
			apdat.NewGame(0, partner, "テスト島", false, false);
			return apdat;
		}

		/// <summary>A full-screen battle against group gid, as a sea encounter starts one.</summary>
		public static BattleForm Battle(AppData a, int gid, int lv)
		{
			Course course = new Course();
			course.areaTmpLv_ = lv;
			course.attribute_ = 2;
			course.battleBack_ = 12;
			course.areaIndex_ = -1;
			a.frmBattle_ = new BattleForm();
			a.frmBattle_.SetArea(course, a.groupList_[gid], -1);
			FormManager.GetInstance().ChangeCurrentForm(a.frmBattle_, false);
			return a.frmBattle_;
		}

		/// <summary>Starts building, on the first empty cell that takes one, the first model it can (as GameForm's build mode does).</summary>
		public static game.MapChip Build(game.Map map)
		{
			AppData a = AppData.GetInstance();
			foreach (ChipModel model in a.chipModel_)
			{
				if (model == null || model.removeChip_ == 0)
				{
					continue;
				}
				foreach (game.MapChip[] row in map.mapchips_)
				{
					foreach (game.MapChip chip in row)
					{
						if (chip.building_ == null && chip.CheckBuild(model))
						{
							chip.Build(model.id_);
							return chip;
						}
					}
				}
			}
			throw new InvalidOperationException("nothing can be built on map " + map.id_);
		}

		/// <summary>Demolishes the first removable building with the demolish model (as GameForm's demolish mode does).</summary>
		public static game.MapChip Demolish(game.Map map)
		{
			AppData a = AppData.GetInstance();
			foreach (ChipModel model in a.chipModel_)
			{
				if (model == null || model.removeChip_ != 0)
				{
					continue;
				}
				foreach (game.MapChip[] row in map.mapchips_)
				{
					foreach (game.MapChip chip in row)
					{
						if (chip.CheckBuild(model))
						{
							chip.Destruct(map, model.id_, false);
							return chip;
						}
					}
				}
			}
			throw new InvalidOperationException("nothing can be demolished on map " + map.id_);
		}

		/// <summary>Data lines of a res/ table (no '#' header, no empty line), as StringUtil.LoadStringArray reads them.</summary>
		public static List<string> ResRows(string relPath)
		{
			List<string> rows = new List<string>();
			foreach (string raw in File.ReadAllLines(Path.Combine(ResDir(), relPath)))
			{
				string line = raw.Replace("\r", string.Empty);
				if (line.Length != 0 && !line.StartsWith("#", StringComparison.Ordinal))
				{
					rows.Add(line);
				}
			}
			return rows;
		}

		/// <summary>The res/ folder the storage stand-in reads: GAME_RES_DIR or the first res/ above the test's folder.</summary>
		public static string ResDir()
		{
			string env = Environment.GetEnvironmentVariable("GAME_RES_DIR");
			if (!string.IsNullOrEmpty(env))
			{
				return env;
			}
			string res = FindResAbove();
			if (res == null)
			{
				throw new DirectoryNotFoundException("res/");
			}
			return res;
		}

		private static string FindResAbove()
		{
			foreach (string start in new string[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					if (Directory.Exists(Path.Combine(d.FullName, "res")))
					{
						return Path.Combine(d.FullName, "res");
					}
				}
			}
			return null;
		}

		/// <summary>Reads or writes an internal field of a game object (as the game code that owns it does).</summary>
		public static object Field(object obj, string name)
		{
			return FindField(obj, name).GetValue(obj);
		}

		public static void SetField(object obj, string name, object value)
		{
			FindField(obj, name).SetValue(obj, value);
		}

		private static FieldInfo FindField(object obj, string name)
		{
			for (Type t = obj.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null)
				{
					return f;
				}
			}
			throw new MissingFieldException(obj.GetType().Name, name);
		}
	}
}

namespace tests
{
	/// <summary>The "Start" collection (StartTests) first, then the rest in name order; tests in name order.</summary>
	public class StartFirstOrderer : ITestCollectionOrderer, ITestCaseOrderer
	{
		public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
		{
			List<ITestCollection> list = new List<ITestCollection>(testCollections);
			list.Sort((a, b) => Key(a).CompareTo(Key(b)));
			return list;
		}

		private static string Key(ITestCollection c)
		{
			return (c.DisplayName == "Start" ? "0" : "1") + c.DisplayName;
		}

		public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
		{
			List<TTestCase> list = new List<TTestCase>(testCases);
			list.Sort((a, b) => string.CompareOrdinal(a.DisplayName, b.DisplayName));
			return list;
		}
	}
}
