/*
 * Runs Actions as the setup does, against a throwaway tour folder and media folder, and checks
 * what each step leaves behind. The constructor lays out tour/videos, a TourManifest.xml holding
 * MANIFEST and two small videos under media/gt2003videos. NewActions fills Context.Parameters with
 * these folders and a video choice, and InstallAndCommit passes one Hashtable through Install and
 * Commit. The tests then read the saved state, the videos folder, the manifest text, the
 * IncludeVideos value under REG_KEY and TempFolder's job folder.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Interop.Bits;
using Microsoft.Win32;
using Xunit;

namespace CustomActions.Tests
{
	public class ActionsTests : TempFolder
	{
		/// <summary>
		/// Note the VIDEOS opening tag and the Videos closing tag: with choice 2 this text must
		/// come back byte for byte, and with another number everything from the opening tag to the
		/// closing one must become &lt;Videos /&gt;.
		/// </summary>
		private const string MANIFEST = "<tour>\n<title>Tour</title>\n<VIDEOS>\n<video src=\"a.wmv\" />\n</Videos>\n<pages />\n</tour>";
		private readonly string tour;
		private readonly string media;

		public ActionsTests(){
			tour = Path.Combine(Dir, "tour");
			media = Path.Combine(Dir, "media");
			Directory.CreateDirectory(Path.Combine(tour, "videos"));
			Directory.CreateDirectory(Path.Combine(media, "gt2003videos"));
			File.WriteAllText(Path.Combine(media, "gt2003videos", "intro.wmv"), "intro");
			File.WriteAllText(Path.Combine(media, "gt2003videos", "setup.wmv"), "setup");
			File.WriteAllText(Path.Combine(tour, "TourManifest.xml"), MANIFEST);
			// Under Mono this keeps the event log, and so the GT2003 source that the first test
			// checks for, in a folder under Dir that Dispose deletes.
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(Dir, "eventlog"));
		}

		/// <summary>An Actions with the Context that the setup gives it.</summary>
		private Actions NewActions(string installVideos){
			Actions actions = new Actions();
			actions.Context = new InstallContext();
			actions.Context.Parameters["PATH"] = tour;
			actions.Context.Parameters["SRCPATH"] = media;
			actions.Context.Parameters["INSTALLVIDEOS"] = installVideos;
			return actions;
		}

		/// <summary>Install then Commit on one saved state, as the setup runs them.</summary>
		private IDictionary InstallAndCommit(Actions actions){
			IDictionary state = new Hashtable();
			actions.Install(state);
			actions.Commit(state);
			return state;
		}

		private static object StoredIncludeVideos(){
			using(RegistryKey key = Registry.LocalMachine.OpenSubKey(REG_KEY)){
				return key == null ? null : key.GetValue("IncludeVideos");
			}
		}

		private string Manifest(){
			return File.ReadAllText(Path.Combine(tour, "TourManifest.xml"));
		}

		[Fact]
		public void Install_stores_the_parameters_and_creates_the_event_source(){
			IDictionary state = new Hashtable();
			NewActions("2").Install(state);

			Assert.Equal(tour, state["PATH"]);
			Assert.Equal(media, state["SRCPATH"]);
			Assert.Equal("2", state["INSTALLVIDEOS"]);
			Assert.True(EventLog.SourceExists("GT2003"));
		}

		[Fact]
		public void Commit_with_2_copies_the_videos_and_stores_True(){
			InstallAndCommit(NewActions("2"));

			// Sorted because GetFiles gives no set order; the next line checks content, so a real
			// copy is expected and not just a file with the right name.
			Assert.Equal(new string[]{"intro.wmv", "setup.wmv"}, Directory.GetFiles(Path.Combine(tour, "videos")).Select(Path.GetFileName).OrderBy(n => n));
			Assert.Equal("setup", File.ReadAllText(Path.Combine(tour, "videos", "setup.wmv")));
			Assert.Equal("True", StoredIncludeVideos());
			Assert.Equal(MANIFEST, Manifest());
		}

		[Fact]
		public void Commit_with_another_number_stores_False_and_empties_the_videos_section(){
			InstallAndCommit(NewActions("1"));

			Assert.Equal("<tour>\n<title>Tour</title>\n<Videos />\n<pages />\n</tour>", Manifest());
			Assert.Equal("False", StoredIncludeVideos());
			Assert.Empty(Directory.GetFiles(Path.Combine(tour, "videos")));
		}

		[Fact]
		public void Commit_follows_a_stored_choice_and_leaves_the_manifest_alone(){
			// A choice stored before Commit must win over INSTALLVIDEOS 2: no videos copied, the
			// manifest untouched and the value still False.
			using(RegistryKey key = Registry.LocalMachine.CreateSubKey(REG_KEY)){
				key.SetValue("IncludeVideos", "False");
			}

			InstallAndCommit(NewActions("2"));

			Assert.Empty(Directory.GetFiles(Path.Combine(tour, "videos")));
			Assert.Equal(MANIFEST, Manifest());
			Assert.Equal("False", StoredIncludeVideos());
		}

		[Fact]
		public void Commit_with_a_non_numeric_choice_throws(){
			Assert.Throws<FormatException>(() => InstallAndCommit(NewActions("yes")));
		}

		[Theory]
		[InlineData("Uninstall")]
		[InlineData("Rollback")]
		public void Uninstall_and_Rollback_cancel_tagged_jobs_and_delete_the_key(string step){
			Actions actions = NewActions("1");
			IDictionary state = InstallAndCommit(actions);
			AddOtherProgramsJob();
			BitsUtils.CreateJob(Source("a.wmv", "first"), Path.Combine(Dir, "a.out"));

			if(step == "Uninstall")
				actions.Uninstall(null);
			else
				actions.Rollback(state);

			Assert.Null(Registry.LocalMachine.OpenSubKey(REG_KEY));
			Assert.Equal(new string[]{Path.Combine(JobsDir, "other.job")}, Directory.GetFiles(JobsDir));
			// A second Uninstall, after the key and the tagged jobs are gone, sits outside any
			// assertion, so any exception it throws fails the test.
			actions.Uninstall(null);
		}
	} // end ActionsTests
}
