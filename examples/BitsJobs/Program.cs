/*
 * Example of the BitsUtils helpers: BitsJobs.exe URL FILE [URL FILE ...] queues one tagged job per
 * pair; BitsJobs.exe /clear cancels the tagged jobs. Both print how many tagged jobs remain.
 */
using System;
using Interop.Bits;

namespace BitsJobs
{
	class Program
	{
		static void Main(string[] args){
			Console.WriteLine("BITS supported: " + BitsUtils.IsSupported);
			if(args.Length == 1 && args[0] == "/clear"){
				BitsUtils.ClearJobs(true);
			}else{
				for(int i = 0; i + 1 < args.Length; i += 2){
					BitsUtils.CreateJob(args[i], args[i + 1]);
					Console.WriteLine("queued " + args[i] + " -> " + args[i + 1]);
				}
			}
			Console.WriteLine("tagged jobs: " + BitsUtils.GetCopyJobs(true).Count);
		} // end Main
	}
}
