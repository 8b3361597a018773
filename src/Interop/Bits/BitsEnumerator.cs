/*
 * Declares the managed view of the Background Intelligent Transfer Service COM interfaces, with
 * the enums and structs they pass, so BitsUtils can create, enumerate and cancel download jobs.
 * Each interface is marked IUnknown-based, so the runtime calls its methods by slot position.
 * Member order must follow the native vtable: inserting, removing or reordering a method sends
 * every later call to the wrong native function. Enum numbers and struct layouts cross the COM
 * boundary as raw integers and raw memory, so they must stay equal to the native definitions.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
namespace Interop.Bits {
	//*******************************************************************
	// BG_ERROR_CONTEXT
	// 
	// Enum for error handling
	//
	//*******************************************************************
	enum BG_ERROR_CONTEXT { 
		/// <summary>
		/// Returned through IBackgroundCopyError.GetError to say which part of a transfer failed;
		/// the values travel as plain integers, so none may be renumbered.
		/// </summary>
		BG_ERROR_CONTEXT_NONE = 0,
		BG_ERROR_CONTEXT_UNKNOWN = 1,
		BG_ERROR_CONTEXT_GENERAL_QUEUE_MANAGER = 2,
		BG_ERROR_CONTEXT_QUEUE_MANAGER_NOTIFICATION = 3,
		BG_ERROR_CONTEXT_LOCAL_FILE = 4,
		BG_ERROR_CONTEXT_REMOTE_FILE = 5,
		BG_ERROR_CONTEXT_GENERAL_TRANSPORT = 6
	} // end BG_ERROR_CONTEXT

	
	//*******************************************************************
	// _BG_FILE_INFO
	// 
	// struct used by IBackgroundCopyJob.AddFileSet to transfer file
	// names
	//
	//*******************************************************************
	[StructLayout(LayoutKind.Sequential, Pack=4)]
	struct _BG_FILE_INFO
	{
		/// <summary>
		/// Both names marshal as pointers to UTF-16 strings; AddFileSet reads cFileCount
		/// consecutive entries starting at the reference it is given.
		/// </summary>
		[MarshalAs(UnmanagedType.LPWStr)]
		public string RemoteName;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string LocalName;
	} // end _BG_FILE_INFO


	//*******************************************************************
	// _BG_FILE_PROGRESS
	// 
	// struct used by IBackgroundCopyFileClass.GetProgress to determine
	// the file-level progress of the transfer
	//
	//*******************************************************************
	[StructLayout(LayoutKind.Sequential, Pack=8)]	
	struct _BG_FILE_PROGRESS 
	{
		/// <summary>
		/// Pack=8 keeps the 64-bit counters on 8-byte boundaries as in the native struct; Completed
		/// is a 32-bit native BOOL, nonzero once the file has fully arrived.
		/// </summary>
		public ulong BytesTotal;
		public ulong BytesTransferred;
		public int Completed;
	} // end _BG_FILE_PROGRESS

	
	//*******************************************************************
	// BG_JOB_PRIORITY
	// 
	// Enum describing how fast a file is downloaded
	//
	//*******************************************************************
	enum BG_JOB_PRIORITY 
	{
		/// <summary>
		/// A lower number means a more urgent job, so FOREGROUND (0) is the most urgent and LOW (3)
		/// the least.
		/// </summary>
		BG_JOB_PRIORITY_FOREGROUND = 0,
		BG_JOB_PRIORITY_HIGH = 1,
		BG_JOB_PRIORITY_NORMAL = 2,
		BG_JOB_PRIORITY_LOW = 3
	} // end BG_JOB_PRIORITY

	
	//*******************************************************************
	// BG_JOB_PROXY_USAGE
	// 
	// Enum to specify how to determine proxy settings in
	// SetProxySettings
	//
	//*******************************************************************
	enum BG_JOB_PROXY_USAGE 
	{
		/// <summary>
		/// Passed to SetProxySettings: PRECONFIG uses the system's proxy configuration, NO_PROXY
		/// connects directly, and OVERRIDE uses the proxy and bypass lists passed with it.
		/// </summary>
		BG_JOB_PROXY_USAGE_PRECONFIG = 0,
		BG_JOB_PROXY_USAGE_NO_PROXY = 1,
		BG_JOB_PROXY_USAGE_OVERRIDE = 2
	} // end BG_JOB_PROXY_USAGE
	

	//*******************************************************************
	// BG_JOB_STATE
	// 
	// Enum to describe the job state
	//
	//*******************************************************************
	enum BG_JOB_STATE 
	{ 
		/// <summary>
		/// Only QUEUED is numbered explicitly and the rest count up by one, so CONNECTING is 1,
		/// TRANSFERRED is 6 and CANCELLED is 8; these must match the states GetState returns.
		/// </summary>
		BG_JOB_STATE_QUEUED = 0,
		BG_JOB_STATE_CONNECTING,
		BG_JOB_STATE_TRANSFERRING,
		BG_JOB_STATE_SUSPENDED,
		BG_JOB_STATE_ERROR,
		BG_JOB_STATE_TRANSIENT_ERROR,
		BG_JOB_STATE_TRANSFERRED,
		BG_JOB_STATE_ACKNOWLEDGED,
		BG_JOB_STATE_CANCELLED
	} // end BG_JOB_STATE

	
	//*******************************************************************
	// _BG_JOB_PROGRESS
	// 
	// struct used to IBackgroundCopyJob.GetProgress to determine the
	// job-level progress of the transfer
	//
	//*******************************************************************
	[StructLayout(LayoutKind.Sequential, Pack=8)]
	struct _BG_JOB_PROGRESS 
	{
       
		/// <summary>
		/// Job-wide totals filled by GetProgress; a percentage is BytesTransferred * 100 /
		/// BytesTotal, so 250 of 1000 bytes gives 25, once a zero total has been ruled out.
		/// </summary>
		public ulong BytesTotal;
		public ulong BytesTransferred;
		public uint FilesTotal;
		public uint FilesTransferred;
	
	} // end _BG_JOB_PROGRESS


	
	//*******************************************************************
	// _FILETIME
	// 
	// FILETIME win32 struct in C#
	//
	//*******************************************************************
	[StructLayout(LayoutKind.Sequential, Pack=4)]
	struct _FILETIME 
	{
		/// <summary>
		/// One native timestamp split into two 32-bit halves; the 64-bit value is
		/// ((ulong)dwHighDateTime &lt;&lt; 32) | dwLowDateTime, so high 1 and low 5 give
		/// 4294967301.
		/// </summary>
		public uint dwLowDateTime;
		public uint dwHighDateTime;
	}
	// end _FILETIME


	
	//*******************************************************************
	// _BG_JOB_TIMES
	//
	// struct used by IBackgroundCopyJob.GetTimes to get job status 
	// information
	//
	//*******************************************************************
	[StructLayout(LayoutKind.Sequential, Pack=4)]
	struct _BG_JOB_TIMES 
	{
		/// <summary>
		/// The three timestamps GetTimes fills, in native field order, laid out as three
		/// back-to-back pairs of 32-bit values.
		/// </summary>
		public _FILETIME CreationTime;
		public _FILETIME ModificationTime;
		public _FILETIME TransferCompletionTime;
	} // end _BG_JOB_TIMES



	//*******************************************************************
	// BG_JOB_TYPE
	// 
	// Enum for JobType
	//
	//*******************************************************************
	enum BG_JOB_TYPE 
	{
		/// <summary>
		/// Download is the only job type declared, and BitsUtils.CreateJob always requests it.
		/// </summary>
		BG_JOB_TYPE_DOWNLOAD = 0,
	} // end BG_JOB_TYPE
	



	//*******************************************************************
	// IBackgroundCopyCallback
	// 
	// Interface to get information about completed BITS jobs
	// Guid will be the same for both client and OS
	//
	//*******************************************************************
	[ComImport]
	[Guid("97EA99C7-0186-4AD4-8DF9-C5B4E0ED6B22")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface IBackgroundCopyCallback 
	{
		/// <summary>
		/// An object implementing this is handed to a job through SetNotifyInterface, and
		/// SetNotifyFlags chooses which of these three methods the service calls.
		/// </summary>
		void JobTransferred([In, MarshalAs(UnmanagedType.Interface)]
							IBackgroundCopyJob pJob);

		void JobError(
			[In, MarshalAs(UnmanagedType.Interface)] 
			IBackgroundCopyJob pJob,
			[In, MarshalAs(UnmanagedType.Interface)]
			IBackgroundCopyError pError);

		void JobModification(
			[In, MarshalAs(UnmanagedType.Interface)]
			IBackgroundCopyJob pJob, 
			uint dwReserved);
	} // end interface IBackgroundCopyCallback


	//*******************************************************************
	// IBackgroundCopyError
	// 
	// Interface to diagnose errors on jobs
	//
	//*******************************************************************
	[ComImport]
	[Guid("19C613A0-FCB8-4F28-81AE-897C3D078F81")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface IBackgroundCopyError 
	{
		/// <summary>
		/// pCode is marshalled as an HRESULT; passing it to
		/// IBackgroundCopyManager.GetErrorDescription yields readable text.
		/// </summary>
		void GetError(
			[Out] out BG_ERROR_CONTEXT pContext,
			[Out, MarshalAs(UnmanagedType.Error)]
			out int pCode
			);

		/// <summary>
		/// Returns the file the error concerns, whose names and progress come from
		/// IBackgroundCopyFile.
		/// </summary>
		void GetFile(
			[Out, MarshalAs(UnmanagedType.Interface)]
			out IBackgroundCopyFile pVal
			);

		/// <summary>
		/// LanguageId selects the language of the returned description.
		/// </summary>
		void GetErrorDescription(
			[In] uint LanguageId,
			[Out, MarshalAs(UnmanagedType.LPWStr)]
			out string pErrorDescription
			);

		void GetErrorContextDescription(
			[In] uint LanguageId,
			[Out, MarshalAs(UnmanagedType.LPWStr)]
			out string pContextDescription
			);

		void GetProtocol(
			[Out, MarshalAs(UnmanagedType.LPWStr)]
			out string pProtocol
			);
	} // end interface IBackgroundCopyError


	//*******************************************************************
	// IBackgroundCopyFile
	// 
	// Interface to get the progress of a BITS job at the file level
	//
	//*******************************************************************
	[ComImport]
	[Guid("01B7BD23-FB88-4A77-8490-5891D3E4653A")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface IBackgroundCopyFile 
	{
		/// <summary>
		/// The remote name is the URL the file downloads from and the local name the path it is
		/// written to, the same pair given to AddFile.
		/// </summary>
		void GetRemoteName(
			[Out, MarshalAs(UnmanagedType.LPWStr)]
			out string pVal
			);

		void GetLocalName(
			[Out, MarshalAs(UnmanagedType.LPWStr)]
			out string pVal
			);

		/// <summary>
		/// Fills a _BG_FILE_PROGRESS, whose Pack=8 layout must agree with the native struct.
		/// </summary>
		void GetProgress(
			[Out]
			out _BG_FILE_PROGRESS pVal
			);
	} // end IBackgroundCopyFile


	//*******************************************************************
	// IBackgroundCopyJob
	// 
	// Action on a BITS Job
	//
	//*******************************************************************
	[ComImport]
	[Guid("37668D37-507E-4160-9316-26306D150B12")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface IBackgroundCopyJob 
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		void AddFileSet(
			[In] uint cFileCount,
			[In]
			ref _BG_FILE_INFO pFileSet
			);

		/// <summary>
		/// Adds one URL and destination path; BitsUtils.CreateJob calls this and then Resume to
		/// start the transfer.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		void AddFile(
			[In, MarshalAs(UnmanagedType.LPWStr)]
			string RemoteUrl,
			[In, MarshalAs(UnmanagedType.LPWStr)]
			string LocalName
			);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void EnumFiles(
			[Out, MarshalAs(UnmanagedType.Interface)]
			out IEnumBackgroundCopyFiles pEnum
			);

		/// <summary>
		/// Suspend, Resume, Cancel and Complete drive the job's state; Cancel drops the job and its
		/// partial files, and Complete makes transferred files appear at their local names.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Suspend();

		[MethodImpl(MethodImplOptions.InternalCall)]
		void Resume();

		[MethodImpl(MethodImplOptions.InternalCall)]
		void Cancel();

		[MethodImpl(MethodImplOptions.InternalCall)]
		void Complete();

		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetId(
			[Out, ComAliasName("BackgroundCopyManager.GUID")]
			out Guid pVal
			);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetType(
			[Out, ComAliasName("BackgroundCopyManager.BG_JOB_TYPE")]
			out BG_JOB_TYPE pVal
			);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetProgress(
			[Out]
			out _BG_JOB_PROGRESS pVal
			);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetTimes(
			[Out]
			out _BG_JOB_TIMES pVal
			);

		/// <summary>
		/// Returns one of the BG_JOB_STATE numbers; a value of 6 means TRANSFERRED, where the job
		/// still waits for Complete.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetState(
			[Out, ComAliasName("BackgroundCopyManager.BG_JOB_STATE")]
			out BG_JOB_STATE pVal
			);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetError(
			[Out, MarshalAs(UnmanagedType.Interface)]
			out IBackgroundCopyError ppError
			);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetOwner(
			[Out, MarshalAs(UnmanagedType.LPWStr)]
			out string pVal
			);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetDisplayName(
			[In, MarshalAs(UnmanagedType.LPWStr)]
			string Val
			);

		/// <summary>
		/// The display name is where BitsUtils puts its marker text, and what GetCopyJobs searches
		/// when picking jobs to cancel.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetDisplayName(
			[Out, MarshalAs(UnmanagedType.LPWStr)]
			out string pVal
			);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetDescription(
			[In, MarshalAs(UnmanagedType.LPWStr)]
			string Val
			);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetDescription(
			[Out, MarshalAs(UnmanagedType.LPWStr)]
			out string pVal
			);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetPriority(
			[In, ComAliasName("BackgroundCopyManager.BG_JOB_PRIORITY")]
			BG_JOB_PRIORITY Val
			);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetPriority(
			[Out, ComAliasName("BackgroundCopyManager.BG_JOB_PRIORITY")]
			out BG_JOB_PRIORITY pVal
			);

		/// <summary>
		/// The flag bits choose which callback methods on the notify interface are raised.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetNotifyFlags(
			[In]
			uint Val
			);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetNotifyFlags(
			[Out]
			out uint pVal
			);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetNotifyInterface(
			[In, MarshalAs(UnmanagedType.IUnknown)]
			object Val
			);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetNotifyInterface(
			[Out, MarshalAs(UnmanagedType.IUnknown)]
			out object pVal
			);

		/// <summary>
		/// The retry delay and the no-progress timeout below are both measured in seconds.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetMinimumRetryDelay(
			[In]
			uint Seconds
			);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetMinimumRetryDelay(
			[Out]
			out uint Seconds
			);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetNoProgressTimeout(
			[In]
			uint Seconds
			);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetNoProgressTimeout(
			[Out]
			out uint Seconds
			);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetErrorCount(
			[Out]
			out uint Errors
			);

		/// <summary>
		/// ProxyList and ProxyBypassList are used only with the OVERRIDE usage value.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetProxySettings(
			[In, ComAliasName("BackgroundCopyManager.BG_JOB_PROXY_USAGE")]
			BG_JOB_PROXY_USAGE ProxyUsage,
			[In, MarshalAs(UnmanagedType.LPWStr)]
			string ProxyList,
			[In, MarshalAs(UnmanagedType.LPWStr)]
			string ProxyBypassList
			);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetProxySettings(
			[Out, ComAliasName("BackgroundCopyManager.BG_JOB_PROXY_USAGE")]
			out BG_JOB_PROXY_USAGE pProxyUsage,
			[Out, MarshalAs(UnmanagedType.LPWStr)]
			out string pProxyList,
			[Out, MarshalAs(UnmanagedType.LPWStr)]
			out string pProxyBypassList
			);

		/// <summary>
		/// Makes the calling user the job's owner.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		void TakeOwnership();
	}	// end interface IBackgroundCopyJob


	//*******************************************************************
	// IBackgroundCopyManager
	// 
	// Copy BITS jobs to the local machine
	// Guid will be the same on client and OS
	//
	//*******************************************************************
	[ComImport]
	[Guid("5CE34C0D-0DC9-4C1F-897C-DAA1B78CEE7C")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface IBackgroundCopyManager 
	{
		/// <summary>
		/// Creates a job under the given display name and returns both its Guid and an interface to
		/// it.
		/// </summary>
		void CreateJob(
			[In, MarshalAs(UnmanagedType.LPWStr)]
			string DisplayName,
			[In]
			BG_JOB_TYPE Type,
			[Out]
			out Guid pJobId,
			[Out, MarshalAs(UnmanagedType.Interface)]
			out IBackgroundCopyJob ppJob
			);
        
		/// <summary>
		/// Finds a job again from the Guid that CreateJob returned.
		/// </summary>
		void GetJob([In] ref Guid jobID,
			[Out, MarshalAs(UnmanagedType.Interface)]
			out IBackgroundCopyJob ppJob
			);

		/// <summary>
		/// dwFlags picks which jobs are listed; BitsUtils passes 1 to include every user's jobs and
		/// 0 for the caller's own.
		/// </summary>
		void EnumJobs([In]uint dwFlags,
			[Out, MarshalAs(UnmanagedType.Interface)]
			out IEnumBackgroundCopyJobs ppenum
			);

		void GetErrorDescription(
			[In, MarshalAs(UnmanagedType.Error)]
			int hResult,
			[In]
			uint LanguageId,
			[Out, MarshalAs(UnmanagedType.LPWStr)]
			out string pErrorDescription
			);
	} // end IBackgroundCopyManager
	


	//*******************************************************************
	// IEnumBackgroundCopyFiles
	// 
	// Interface to enumerate through files in a job
	//
	//*******************************************************************
	[ComImport]
	[Guid("CA51E165-C365-424C-8D41-24AAA4FF3C40")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface IEnumBackgroundCopyFiles 
	{
		/// <summary>
		/// Declared to fetch one item per call: rgelt is a single interface, not an array, so celt
		/// must be 1, and pceltFetched comes back 0 once the list is exhausted.
		/// </summary>
		void Next(
			[In]
			uint celt,
			[Out, MarshalAs(UnmanagedType.Interface)]
			out IBackgroundCopyFile rgelt,
			[Out]
			out uint pceltFetched
			);

		void Skip([In]
				  uint celt);

		void Reset();

		void Clone([Out, MarshalAs(UnmanagedType.Interface)]
				   out IEnumBackgroundCopyFiles ppenum);

		/// <summary>
		/// Reports the total number of items without moving the cursor.
		/// </summary>
		void GetCount([Out]
					  out uint puCount);
	} // end IEnumBackgroundCopyFiles

	
	//*******************************************************************
	// IEnumBackgroundCopyJobs
	// 
	// Interface to enumerate through BITS jobs
	//
	//*******************************************************************
	[ComImport]
	[Guid("1AF4F612-3B71-466F-8F58-7B6F73AC57AD")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface IEnumBackgroundCopyJobs 
	{
		/// <summary>
		/// Same one-at-a-time shape as the file enumerator; GetCopyJobs loops until pceltFetched
		/// comes back 0.
		/// </summary>
		void Next(
			[In]
			uint celt,
			[Out, MarshalAs(UnmanagedType.Interface)]
			out IBackgroundCopyJob rgelt,
			[Out]
			out uint pceltFetched
			);

		void Skip([In]
				  uint celt);

		void Reset();

		void Clone([Out, MarshalAs(UnmanagedType.Interface)]
				   out IEnumBackgroundCopyJobs ppenum);

		void GetCount([Out]
					  out uint puCount);
	} // end IEnumBackgroundCopyJobs


} // end Interop.Bits namespace
