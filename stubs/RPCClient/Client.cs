// Stand-in for the product's native RPC client library: the bindings that the interop library
// (001_MMWebInterface) connects and calls. Each binding reaches the Array Manager stand-in
// (stubs/ArrayManager) over .NET Remoting on TCP and hands results back as native structures in
// unmanaged memory (Native.cs).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

namespace LantaLia.RPCClient
{
	/// <summary>A native CRPCException thrown by the client, carried as a managed exception.</summary>
	public unsafe class RPCClientException : Exception
	{
		public readonly CRPCException* Native;

		public RPCClientException(int code, string what) : base(what)
		{
			Native = (CRPCException*)NativeHelpers.Alloc(sizeof(CRPCException));
			Native->m_dwCode = code;
			Native->m_strwhat.Construct();
			Native->m_strwhat.SetString(what);
		}
	}

	/// <summary>Start-up and shutdown of the client library, and the sessions of its bindings.</summary>
	public static class RPCRuntime
	{
		/// <summary>RPC_S_SERVER_UNAVAILABLE</summary>
		public const int ServerUnavailable = 1722;

		static TcpClientChannel s_channel;
		static readonly List<IArraySession> s_sessions = new List<IArraySession>();

		public static void Initialize()
		{
			lock (s_sessions)
			{
				if (s_channel != null)
					return;
				s_channel = new TcpClientChannel("ArrayManagerClient", null);
				ChannelServices.RegisterChannel(s_channel, false);
			}
		}

		public static void Terminate()
		{
			lock (s_sessions)
			{
				s_sessions.Clear();
			}
		}

		/// <summary>Logs on to the Array Manager; 0 when it refuses the credentials.</summary>
		internal static int Open(string server, ushort port, string user, string domain, string password)
		{
			Initialize();
			IArrayManager manager = (IArrayManager)Activator.GetObject(typeof(IArrayManager),
				"tcp://" + server + ":" + port + "/" + ArrayManagerNames.ObjectUri);
			IArraySession session;
			try
			{
				session = manager.Login(user ?? "", domain ?? "", password ?? "");
			}
			catch (System.Net.Sockets.SocketException ex)
			{
				throw new RPCClientException(ServerUnavailable, ex.Message);
			}
			catch (System.Runtime.Remoting.RemotingException ex)
			{
				throw new RPCClientException(ServerUnavailable, ex.Message);
			}
			if (session == null)
				return 0;
			lock (s_sessions)
			{
				s_sessions.Add(session);
				return s_sessions.Count;
			}
		}

		internal static IArraySession Get(int handle)
		{
			lock (s_sessions)
			{
				if (handle <= 0 || handle > s_sessions.Count)
					throw new RPCClientException(ServerUnavailable, "Not connected to the Array Manager");
				return s_sessions[handle - 1];
			}
		}
	}

	/// <summary>A connection to the Array Manager: the first member of every manager object.</summary>
	public unsafe struct CRPCBinding
	{
		public int m_handle;

		/// <summary>False when the server refuses the credentials; throws when it can't be reached.</summary>
		public bool Connect(string server, ushort port, string user, string domain, string password)
		{
			m_handle = RPCRuntime.Open(server, port, user, domain, password);
			return m_handle != 0;
		}

		public IArraySession Session
		{
			get { return RPCRuntime.Get(m_handle); }
		}

		/// <summary>Runs one call; a failure comes back as false with its text in error.</summary>
		public bool Call(ATL.CStringW* error, Action<IArraySession> call)
		{
			try
			{
				call(Session);
				return true;
			}
			catch (Exception ex)
			{
				if (error != null)
					error->SetString(ex.Message);
				return false;
			}
		}
	}

	public unsafe partial struct CServicesManager { public CRPCBinding m_binding; }
	public unsafe partial struct CConsoleManager { public CRPCBinding m_binding; }
	public unsafe partial struct CQuarantineManager { public CRPCBinding m_binding; }
	public unsafe partial struct CSpamManager { public CRPCBinding m_binding; }

	public static unsafe class NativeHelpers
	{
		/// <summary>Zeroed unmanaged memory; the stand-in never frees what it hands out.</summary>
		public static void* Alloc(int bytes)
		{
			IntPtr p = Marshal.AllocHGlobal(Math.Max(bytes, 1));
			byte* b = (byte*)p;
			for (int i = 0; i < bytes; i++)
				b[i] = 0;
			return (void*)p;
		}

		/// <summary>A new native manager object (zeroed, not connected).</summary>
		public static T* New<T>() where T : unmanaged
		{
			return (T*)Alloc(sizeof(T));
		}

		/// <summary>A null-terminated UTF-16 copy in unmanaged memory ("" for null).</summary>
		public static char* AllocString(string value)
		{
			return (char*)Marshal.StringToHGlobalUni(value ?? "");
		}

		public static char* GetStringBuffer(ATL.cc* str)
		{
			return str->m_pszData;
		}

		public static void SetString(ATL.c* str, string value)
		{
			str->m_pszData = AllocString(value);
		}

		/// <summary>Resizes a native array of elements of elementSize bytes (growBy is ignored).</summary>
		public static void SetArrayCount(ATL.cu* array, uint count, int growBy)
		{
			array->m_pData = (IntPtr)Alloc((int)count * sizeof(MessageKeyItem));
			array->m_nSize = (int)count;
		}

		public static void ThrowHResult(int hr)
		{
			Marshal.ThrowExceptionForHR(hr);
		}

		public static void FreeString(int str)
		{
		}

		public static string Read(char* str)
		{
			return str == null ? null : new string(str);
		}
	}
}
