/*
 * Does the setup's part for the custom actions: InstallHost.exe [/u] /PATH=DIR /SRCPATH=DIR
 * /INSTALLVIDEOS=N fills the installer's Context.Parameters from the /KEY=value arguments, then
 * runs Install and Commit on one saved state (Rollback when Install throws), or Uninstall with /u.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using CustomActions;

namespace InstallHost
{
	class Program
	{
		static int Main(string[] args){
			Actions actions = new Actions();
			actions.Context = new InstallContext();
			bool uninstall = false;
			foreach(string arg in args){
				int eq = arg.IndexOf('=');
				if(arg.Equals("/u", StringComparison.OrdinalIgnoreCase))
					uninstall = true;
				else if(arg.StartsWith("/") && eq > 0)
					actions.Context.Parameters[arg.Substring(1, eq - 1)] = arg.Substring(eq + 1);
			}
			IDictionary savedState = new Hashtable();
			try{
				if(uninstall){
					// No state is kept between runs, as with a setup that has lost its state file.
					actions.Uninstall(null);
					Console.WriteLine("Uninstall done");
					return 0;
				}
				try{
					actions.Install(savedState);
					Console.WriteLine("Install done");
				}catch{
					actions.Rollback(savedState);
					Console.WriteLine("Install failed, Rollback done");
					throw;
				}
				actions.Commit(savedState);
				Console.WriteLine("Commit done");
				return 0;
			}catch(Exception e){
				Console.WriteLine("Error: " + e.Message);
				return 1;
			}
		} // end Main
	}
}
