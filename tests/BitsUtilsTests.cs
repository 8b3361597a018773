using System.IO;
using Interop.Bits;
using Xunit;

namespace CustomActions.Tests
{
	public class BitsUtilsTests : TempFolder
	{
		[Fact]
		public void CreateJob_downloads_each_file_and_GetCopyJobs_lists_the_jobs(){
			BitsUtils.CreateJob(Source("a.wmv", "first"), Path.Combine(Dir, "a.out"));
			BitsUtils.CreateJob(Source("b.wmv", "second"), Path.Combine(Dir, "b.out"));

			Assert.Equal("first", File.ReadAllText(Path.Combine(Dir, "a.out")));
			Assert.Equal("second", File.ReadAllText(Path.Combine(Dir, "b.out")));
			// Two is expected even after both files have arrived, so each CreateJob call leaves
			// one listed job behind.
			Assert.Equal(2, BitsUtils.GetCopyJobs(true).Count);
		}

		[Fact]
		public void GetCopyJobs_keeps_only_jobs_tagged_GT2003(){
			AddOtherProgramsJob();
			BitsUtils.CreateJob(Source("a.wmv", "first"), Path.Combine(Dir, "a.out"));

			// The other program's job sits in the same folder but is not counted.
			Assert.Single(BitsUtils.GetCopyJobs(true));
		}

		[Fact]
		public void ClearJobs_cancels_the_tagged_jobs_and_leaves_the_other(){
			AddOtherProgramsJob();
			BitsUtils.CreateJob(Source("a.wmv", "first"), Path.Combine(Dir, "a.out"));

			BitsUtils.ClearJobs(true);

			Assert.Empty(BitsUtils.GetCopyJobs(true));
			// After ClearJobs, only the other program's job file is left in the folder.
			Assert.Equal(new string[]{Path.Combine(JobsDir, "other.job")}, Directory.GetFiles(JobsDir));
		}
	} // end BitsUtilsTests
}
