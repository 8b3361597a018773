/*
 * Installer hooks for the tour's setup. Install stores the PATH, SRCPATH and INSTALLVIDEOS
 * parameters in savedState. Commit settles the video choice once, then either copies the extra
 * videos from the source media or empties the manifest's videos section. Rollback and Uninstall
 * cancel tagged BITS jobs and delete the registry key.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using Microsoft.Win32;
using Interop.Bits;

namespace CustomActions
{
	[RunInstallerAttribute(true)]
	public class Actions : Installer
	{
		#region Constants
		private const string KEY_PATH = "PATH";
		private const string KEY_SRCPATH = "SRCPATH";
		private const string KEY_INSTALLVIDEOS = "INSTALLVIDEOS";
		private const string REG_KEY = "Software\\Microsoft\\WindowsServer2003GT";
		private const string REG_INCLUDEVIDEOS = "IncludeVideos";
		private const string KEY_EVENTSOURCE = "GT2003";
		private const string KEY_EVENTLOG = "Application";
		#endregion

		#region Commit
		public override void Install(System.Collections.IDictionary savedState){
			base.Install(savedState);
			// CreateEventSource throws if the source already exists, so the check has to come
			// first.
			if(!EventLog.SourceExists(KEY_EVENTSOURCE)){
				EventLog.CreateEventSource(KEY_EVENTSOURCE,KEY_EVENTLOG);
			}
			// IDictionary.Add throws on a key that is already present, so these keys can be stored
			// only once per savedState.
			savedState.Add(KEY_PATH,Context.Parameters[KEY_PATH]);
			savedState.Add(KEY_SRCPATH,Context.Parameters[KEY_SRCPATH]);
			savedState.Add(KEY_INSTALLVIDEOS,Context.Parameters[KEY_INSTALLVIDEOS]);
		}


		public override void Commit(IDictionary savedState){
			bool choiceStored = false;
			RegistryKey key = Registry.LocalMachine.OpenSubKey(REG_KEY);
			bool addlVideos = false;
			// An existing IncludeVideos value means an earlier install already chose. Its text is
			// parsed as a Boolean, and choiceStored is set so the manifest is left untouched
			// below.
			if(key!=null && key.GetValue(REG_INCLUDEVIDEOS) != null){
				choiceStored = true;
				object val = key.GetValue(REG_INCLUDEVIDEOS);
				addlVideos = Boolean.Parse(val.ToString());
			}else{
				// Otherwise INSTALLVIDEOS must parse as an integer, and a missing or non-numeric
				// value throws. Only 2 requests the extra videos, and the choice is stored as
				// "True" or "False" for later runs. The read-only key is closed first, as it is
				// replaced below.
				if(key != null)
					key.Close();
				if(Int32.Parse(Context.Parameters[KEY_INSTALLVIDEOS]) == 2)
					addlVideos = true;
                    
				key = Registry.LocalMachine.CreateSubKey(REG_KEY);
				key.SetValue(REG_INCLUDEVIDEOS,addlVideos.ToString());
			}
			if(key != null){
				key.Close();
			}

			// Appends gt2003videos to SRCPATH, adding a separator only if one is missing, so
			// D:\setup gives D:\setup\gt2003videos.
			string videoSrc=(Context.Parameters[KEY_SRCPATH].EndsWith("\\") ? Context.Parameters[KEY_SRCPATH] + "gt2003videos" : Context.Parameters[KEY_SRCPATH] + "\\gt2003videos");
			// gotta restore a UNC path that lost one of its leading backslashes
			if(videoSrc.StartsWith("\\") && !videoSrc.StartsWith("\\\\")){
				videoSrc = "\\"+videoSrc;
			}

			// Each file is copied with overwrite into PATH\videos; that folder must already exist,
			// because CopyTo does not create it.
			if(addlVideos && Directory.Exists(videoSrc)){
				FileInfo[] videos = new DirectoryInfo(videoSrc).GetFiles();
				foreach(FileInfo fi in videos){
					string destFile = (Context.Parameters[KEY_PATH].EndsWith("\\") ? Context.Parameters[KEY_PATH] + "videos\\" + fi.Name : Context.Parameters[KEY_PATH] + "\\" + "videos\\" + fi.Name);
					fi.CopyTo(destFile,true);
				}
			}else if(!choiceStored){
				// nuke the videos from TourManifest so we don't get missing videos from a normal install
				string text = null;
				FileStream fs = null;
				StreamReader sr = null;
				string file = (Context.Parameters[KEY_PATH].EndsWith("\\") ? Context.Parameters[KEY_PATH] + "TourManifest.xml" : Context.Parameters[KEY_PATH] + "\\" + "TourManifest.xml");
				try{
					fs = new FileStream(file,FileMode.Open, FileAccess.Read);
					sr = new StreamReader(fs);
					text = sr.ReadToEnd();
				}finally{
					if(sr!=null)
						sr.Close();
					if(fs!=null)
						fs.Close();
				}
				// The pattern is greedy and case-insensitive, so everything from the first
				// <videos> to the last </videos> collapses into one empty element.
				Regex rgx = new Regex("<videos>(.|\n)*</videos>",RegexOptions.IgnoreCase);
				text = rgx.Replace(text,"<Videos />");
				StreamWriter sw = null;
				try{
					// FileMode.Create truncates the manifest before the edited text is written
					// back.
					fs = new FileStream(file,FileMode.Create,FileAccess.Write);
					sw = new StreamWriter(fs);
					sw.Write(text);
				}finally{
					if(sw!=null)
						sw.Close();
					if(fs!=null)
						fs.Close();
				}
			} // if the videos don't exist
	
			base.Commit (savedState);
		} // end Commit
		#endregion


		#region Rollback & Uninstall
		public override void Rollback(IDictionary savedState){
			base.Rollback(savedState);
			uninstallEverything(savedState);
		}


		public override void Uninstall(IDictionary savedState){
			base.Uninstall (savedState);
			uninstallEverything(savedState);
		}

		/// <summary>
		/// Each step swallows its own exceptions, so a missing BITS service or an absent key never
		/// stops rollback or uninstall.
		/// </summary>
		private void uninstallEverything(IDictionary savedState){
			try{
				if(BitsUtils.IsSupported){
					BitsUtils.ClearJobs(true);
				}
			}catch{}			
			try{
				Registry.LocalMachine.DeleteSubKeyTree(REG_KEY);
			}catch{}
		} // end uninstallEverything
		#endregion
	}
}
