/*
 * Stand-in for the BITS service on machines without COM (built instead of
 * src/Interop/Bits/BackgroundCopyManager.cs). Jobs are files in the folder named by BITS_JOBS_DIR,
 * else bits-jobs under the temp path: the first line holds the display name, then each added file
 * as a remote line and a local line, so a job queued by one process is seen by another. Only what
 * BitsUtils calls is implemented; every other member throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
namespace Interop.Bits {
	class BackgroundCopyManager : IBackgroundCopyManager
	{
		private readonly string dir = Environment.GetEnvironmentVariable("BITS_JOBS_DIR") ?? Path.Combine(Path.GetTempPath(), "bits-jobs");

		public void CreateJob(string DisplayName, BG_JOB_TYPE Type, out Guid pJobId, out IBackgroundCopyJob ppJob){
			Directory.CreateDirectory(dir);
			pJobId = Guid.NewGuid();
			string file = Path.Combine(dir, pJobId + ".job");
			File.WriteAllLines(file, new string[]{DisplayName});
			ppJob = new BackgroundCopyJob(file);
		}

		// One user here, so dwFlags makes no difference.
		public void EnumJobs(uint dwFlags, out IEnumBackgroundCopyJobs ppenum){
			string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir, "*.job") : new string[0];
			Array.Sort(files);
			ppenum = new BackgroundCopyJobEnum(files.Select(f => new BackgroundCopyJob(f)));
		}

		public void GetJob(ref Guid jobID, out IBackgroundCopyJob ppJob){ throw new NotSupportedException(); }
		public void GetErrorDescription(int hResult, uint LanguageId, out string pErrorDescription){ throw new NotSupportedException(); }
	} // end BackgroundCopyManager


	class BackgroundCopyJobEnum : IEnumBackgroundCopyJobs
	{
		private readonly Queue<IBackgroundCopyJob> jobs;

		public BackgroundCopyJobEnum(IEnumerable<IBackgroundCopyJob> jobs){
			this.jobs = new Queue<IBackgroundCopyJob>(jobs);
		}

		/// <summary>
		/// Unlike the BITS enumerator, which can hand back up to celt jobs, this one ignores celt
		/// and gives at most one job per call; once the queue is empty it returns null with 0
		/// fetched.
		/// </summary>
		public void Next(uint celt, out IBackgroundCopyJob rgelt, out uint pceltFetched){
			rgelt = jobs.Count > 0 ? jobs.Dequeue() : null;
			pceltFetched = rgelt == null ? 0u : 1u;
		}

		public void Skip(uint celt){ throw new NotSupportedException(); }
		public void Reset(){ throw new NotSupportedException(); }
		public void Clone(out IEnumBackgroundCopyJobs ppenum){ throw new NotSupportedException(); }
		public void GetCount(out uint puCount){ throw new NotSupportedException(); }
	} // end BackgroundCopyJobEnum


	class BackgroundCopyJob : IBackgroundCopyJob
	{
		private readonly string file;

		public BackgroundCopyJob(string file){
			this.file = file;
		}

		void IBackgroundCopyJob.AddFile(string RemoteUrl, string LocalName){
			File.AppendAllLines(file, new string[]{RemoteUrl, LocalName});
		}

		// Downloads every added file to its local name.
		void IBackgroundCopyJob.Resume(){
			// Unlike BITS, which transfers in the background after Resume returns and keeps files
			// under temporary names until Complete, this copies each remote and local line pair
			// before returning; lines[0] is the display name, so i starts at 1.
			string[] lines = File.ReadAllLines(file);
			using(WebClient client = new WebClient()){
				for(int i = 1; i + 1 < lines.Length; i += 2){
					client.DownloadFile(lines[i], lines[i + 1]);
				}
			}
		}

		void IBackgroundCopyJob.Cancel(){
			File.Delete(file);
		}

		void IBackgroundCopyJob.GetDisplayName(out string pVal){
			pVal = File.ReadLines(file).First();
		}

		void IBackgroundCopyJob.AddFileSet(uint cFileCount, ref _BG_FILE_INFO pFileSet){ throw new NotSupportedException(); }
		void IBackgroundCopyJob.EnumFiles(out IEnumBackgroundCopyFiles pEnum){ throw new NotSupportedException(); }
		void IBackgroundCopyJob.Suspend(){ throw new NotSupportedException(); }
		void IBackgroundCopyJob.Complete(){ throw new NotSupportedException(); }
		void IBackgroundCopyJob.GetId(out Guid pVal){ throw new NotSupportedException(); }
		void IBackgroundCopyJob.GetType(out BG_JOB_TYPE pVal){ throw new NotSupportedException(); }
		void IBackgroundCopyJob.GetProgress(out _BG_JOB_PROGRESS pVal){ throw new NotSupportedException(); }
		void IBackgroundCopyJob.GetTimes(out _BG_JOB_TIMES pVal){ throw new NotSupportedException(); }
		void IBackgroundCopyJob.GetState(out BG_JOB_STATE pVal){ throw new NotSupportedException(); }
		void IBackgroundCopyJob.GetError(out IBackgroundCopyError ppError){ throw new NotSupportedException(); }
		void IBackgroundCopyJob.GetOwner(out string pVal){ throw new NotSupportedException(); }
		void IBackgroundCopyJob.SetDisplayName(string Val){ throw new NotSupportedException(); }
		void IBackgroundCopyJob.SetDescription(string Val){ throw new NotSupportedException(); }
		void IBackgroundCopyJob.GetDescription(out string pVal){ throw new NotSupportedException(); }
		void IBackgroundCopyJob.SetPriority(BG_JOB_PRIORITY Val){ throw new NotSupportedException(); }
		void IBackgroundCopyJob.GetPriority(out BG_JOB_PRIORITY pVal){ throw new NotSupportedException(); }
		void IBackgroundCopyJob.SetNotifyFlags(uint Val){ throw new NotSupportedException(); }
		void IBackgroundCopyJob.GetNotifyFlags(out uint pVal){ throw new NotSupportedException(); }
		void IBackgroundCopyJob.SetNotifyInterface(object Val){ throw new NotSupportedException(); }
		void IBackgroundCopyJob.GetNotifyInterface(out object pVal){ throw new NotSupportedException(); }
		void IBackgroundCopyJob.SetMinimumRetryDelay(uint Seconds){ throw new NotSupportedException(); }
		void IBackgroundCopyJob.GetMinimumRetryDelay(out uint Seconds){ throw new NotSupportedException(); }
		void IBackgroundCopyJob.SetNoProgressTimeout(uint Seconds){ throw new NotSupportedException(); }
		void IBackgroundCopyJob.GetNoProgressTimeout(out uint Seconds){ throw new NotSupportedException(); }
		void IBackgroundCopyJob.GetErrorCount(out uint Errors){ throw new NotSupportedException(); }
		void IBackgroundCopyJob.SetProxySettings(BG_JOB_PROXY_USAGE ProxyUsage, string ProxyList, string ProxyBypassList){ throw new NotSupportedException(); }
		void IBackgroundCopyJob.GetProxySettings(out BG_JOB_PROXY_USAGE pProxyUsage, out string pProxyList, out string pProxyBypassList){ throw new NotSupportedException(); }
		void IBackgroundCopyJob.TakeOwnership(){ throw new NotSupportedException(); }
	} // end BackgroundCopyJob
}
