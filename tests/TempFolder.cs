using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

// The registry store and the environment are shared by every test, so none run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CustomActions.Tests
{
	/// <summary>
	/// Gives each test its own folder, with the BITS stand-in's jobs in Dir/jobs, and removes the
	/// tour's registry key before and after it.
	/// </summary>
	public abstract class TempFolder : IDisposable
	{
		protected const string REG_KEY = "Software\\Microsoft\\WindowsServer2003GT";
		protected readonly string Dir = Path.Combine(Path.GetTempPath(), "gt-test-" + Guid.NewGuid());
		protected string JobsDir { get { return Path.Combine(Dir, "jobs"); } }

		protected TempFolder(){
			Directory.CreateDirectory(JobsDir);
			Environment.SetEnvironmentVariable("BITS_JOBS_DIR", JobsDir);
			Registry.LocalMachine.DeleteSubKeyTree(REG_KEY, false);
		}

		/// <summary>Writes a job file of another program's into the job folder.</summary>
		protected void AddOtherProgramsJob(){
			File.WriteAllLines(Path.Combine(JobsDir, "other.job"), new string[]{"OtherApp update"});
		}

		/// <summary>Writes a file with the given text under Dir and returns its file:// URL.</summary>
		protected string Source(string name, string text){
			string path = Path.Combine(Dir, name);
			File.WriteAllText(path, text);
			return new Uri(path).AbsoluteUri;
		}

		public void Dispose(){
			Registry.LocalMachine.DeleteSubKeyTree(REG_KEY, false);
			Directory.Delete(Dir, true);
		}
	} // end TempFolder
}
