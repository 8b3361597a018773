/*
 * Wraps the BITS interop in static helpers: a support probe, a job creator that tags each display
 * name with "GT2003", and a lookup that keeps only jobs whose name contains that tag, which
 * ClearJobs then cancels one by one.
 */
using System;
using System.Collections;
namespace Interop.Bits {
	public sealed class BitsUtils
	{	

		public static bool IsSupported{
			get{
				try{
					// Any failure to create or cast the manager is swallowed and reported as
					// false.
					IBackgroundCopyManager bitsMgr = (IBackgroundCopyManager)new BackgroundCopyManager();
					return true;
				}catch{}
				return false;
			}
		}



		public static void CreateJob(string fileUrl, string filePath){
			IBackgroundCopyJob bitsJob;
			Guid downloadGuid;
			IBackgroundCopyManager bitsMgr = (IBackgroundCopyManager)new BackgroundCopyManager();
			bitsMgr.CreateJob("GT2003" + fileUrl,BG_JOB_TYPE.BG_JOB_TYPE_DOWNLOAD,out downloadGuid, out bitsJob);
			try{
				bitsJob.AddFile(fileUrl,filePath);
				// Files added to a job do not download until Resume, because a newly created job
				// starts suspended.
				bitsJob.Resume();
			}catch{
				// A job that cannot take the file or start is cancelled, not left suspended.
				bitsJob.Cancel();
				throw;
			}
		}


		public static System.Collections.ArrayList GetCopyJobs(bool allUsers){
			System.Collections.ArrayList jobs = new System.Collections.ArrayList();
			IBackgroundCopyManager bitsMgr = (IBackgroundCopyManager)new BackgroundCopyManager();
			IEnumBackgroundCopyJobs bitsEnum;
			if(allUsers)
				bitsMgr.EnumJobs(1,out bitsEnum);
			else
				bitsMgr.EnumJobs(0,out bitsEnum);
			IBackgroundCopyJob nextJob;
			uint fetched = 0;
			/* set this to true to get the iterator right the first time around */
			int bitsCount = 1;
			// fetched is 1 while jobs remain and 0 at the end, which ends the loop; starting
			// bitsCount at 1 forces the first pass.
			while(bitsCount == 1){
				bitsEnum.Next(1, out nextJob, out fetched);
				bitsCount = Convert.ToInt32(fetched);
				if(bitsCount==1){
					string name;
					nextJob.GetDisplayName(out name);
					if(name.IndexOf("GT2003") > -1){
						jobs.Add(nextJob);
					}// end if it's one of our jobs
				}// end if there are any more in enum
			} // end while there are more copy jobs
			return jobs;
		}// end GetCopyJobs

		public static void ClearJobs(bool allUsers){
			System.Collections.ArrayList allJobs = GetCopyJobs(allUsers);
			foreach(IBackgroundCopyJob job in allJobs){
				try{
					job.Cancel();
				}catch{
				}
			} // next job
		} // end ClearJobs


	} // end BitsUtils
}
