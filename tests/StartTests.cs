using System;
using System.IO;
using System.Runtime.CompilerServices;
using form;
using main;
using Xunit;

namespace tests
{
	// The game keeps its state in singletons: start tests run alone.
	[CollectionDefinition("Start", DisableParallelization = true)]
	public class StartCollection
	{
	}

	[Collection("Start")]
	public class StartTests
	{
		[Fact]
		public void AppStartBootsToTheTitle()
		{
			string save = Path.Combine(Path.GetTempPath(), "start_test_" + Guid.NewGuid().ToString("N"));
			// The booted game (shared by later tests) keeps its saves there.
			Environment.SetEnvironmentVariable("GAME_SAVE_DIR", save);
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_RES_DIR")))
			{
				// As the storage stand-in looks: up from the working folder, then from the program
				// folder; then from this source file (builds kept outside the tree).
				string res = FindRes(Directory.GetCurrentDirectory()) ?? FindRes(AppContext.BaseDirectory) ?? FindRes(SourceDir());
				Environment.SetEnvironmentVariable("GAME_RES_DIR", res);
			}
			GameApp app = new GameApp();
			app.Start();
			FormManager fm = FormManager.GetInstance();
			for (int i = 0; i < 2000 && !(fm.GetTopForm() is TitleForm); i++)
			{
				Assert.True(app.Update(), "the form stack emptied during boot");
			}
			Assert.Same(AppData.GetInstance().frmTitle_, fm.GetTopForm());
			// First start: the system save is made and the boot counter starts at 1.
			Assert.Equal(1, AppData.GetInstance().sysSave_.ints[AppData.INT_SYS_BOOT_COUNT]);
			Assert.True(Directory.Exists(Path.Combine(save, "rs0")));
		}

		private static string SourceDir([CallerFilePath] string path = "")
		{
			return Path.GetDirectoryName(path);
		}

		private static string FindRes(string dir)
		{
			for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
			{
				if (Directory.Exists(Path.Combine(d.FullName, "res")))
				{
					return Path.Combine(d.FullName, "res");
				}
			}
			return null;
		}
	}
}
