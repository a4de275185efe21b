// Stand-in for the IPC runtime Ixvera.Proglibs.Ipc2, which is not available here.
// Only the members this module calls, over a real TCP connection on the port that the
// environment variable IXVERA_IPC2_PORT names (default 47110), the same for server and client.
// A frame on the wire: payload length (int), kind (byte: call, reply, failure), call id (int), payload.
// A call's payload is what the generated code writes: stub id, module id, function id, parameters.
namespace Ixvera.Proglibs.Ipc2
{

	using System.Collections.Generic;

	public class ByteStream
	{
		internal ByteStream(System.IO.MemoryStream stream)
		{
			Stream = stream;
			Reader = new System.IO.BinaryReader(stream);
			Writer = new System.IO.BinaryWriter(stream);
		}

		internal System.IO.MemoryStream Stream { get; private set; }
		public System.IO.BinaryReader Reader { get; private set; }
		public System.IO.BinaryWriter Writer { get; private set; }
	}

	public interface IProxy
	{
		int StubId { get; }
		void IncreaseReferenceCount();
		void ReleaseReferences();
	}

	public interface IStub
	{
		int Id { get; }
		object Key { get; }
		ByteStream Receive(ByteStream data, ConnectionHandler ch);
		void IncreaseReferenceCount();
		int DecreaseReferenceCount(int amount);
	}

	public static class IntMarshaller
	{
		public static int SizeOf(int value)
		{
			return 4;
		}

		public static void Encode(System.IO.BinaryWriter toSend, int value, ConnectionHandler ch)
		{
			toSend.Write(value);
		}

		public static int Decode(System.IO.BinaryReader data, ConnectionHandler ch)
		{
			return data.ReadInt32();
		}
	}

	public static class ByteMarshaller
	{
		public static void Encode(System.IO.BinaryWriter toSend, byte value, ConnectionHandler ch)
		{
			toSend.Write(value);
		}

		public static byte Decode(System.IO.BinaryReader data, ConnectionHandler ch)
		{
			return data.ReadByte();
		}
	}

	public static class StringMarshaller
	{
		public static int SizeOf(string value)
		{
			return 4 + System.Text.Encoding.UTF8.GetByteCount(value);
		}

		public static void Encode(System.IO.BinaryWriter toSend, string value, ConnectionHandler ch)
		{
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(value);
			toSend.Write(bytes.Length);
			toSend.Write(bytes);
		}

		public static string Decode(System.IO.BinaryReader data, ConnectionHandler ch)
		{
			int length = data.ReadInt32();
			return System.Text.Encoding.UTF8.GetString(data.ReadBytes(length));
		}
	}

	// One connection: calls go both ways, each side serving incoming calls while its own wait.
	public class ConnectionHandler
	{
		private const byte CALL = 0;
		private const byte REPLY = 1;
		private const byte FAILURE = 2;

		private readonly System.Net.Sockets.TcpClient mClient;
		private readonly System.IO.BinaryWriter mOut;
		private readonly List<string> mComponents;
		private readonly Dictionary<int, (IStub Stub, System.Type Type)> mStubs = new Dictionary<int, (IStub Stub, System.Type Type)>();
		private readonly Dictionary<int, System.WeakReference<IProxy>> mProxies = new Dictionary<int, System.WeakReference<IProxy>>();
		private readonly Dictionary<int, System.Threading.Tasks.TaskCompletionSource<byte[]>> mPending = new Dictionary<int, System.Threading.Tasks.TaskCompletionSource<byte[]>>();
		private int mNextStubId = 0;
		private int mLastCallId = 0;

		internal ConnectionHandler(System.Net.Sockets.TcpClient client, bool isServer, List<string> components)
		{
			client.NoDelay = true;
			mClient = client;
			mOut = new System.IO.BinaryWriter(new System.IO.BufferedStream(client.GetStream()));
			mComponents = components;
			IsServer = isServer;
			IsConnected = true;
		}

		public bool IsServer { get; private set; }
		public bool IsConnected { get; private set; }

		public byte GetModuleId(string name)
		{
			return (byte)mComponents.IndexOf(name);
		}

		public ByteStream Allocate(int size)
		{
			return new ByteStream(new System.IO.MemoryStream(size));
		}

		public void Free(ByteStream stream)
		{
			stream.Stream.Dispose();
		}

		// Sends a call and, when asked to, waits for its reply; throws when the connection is gone.
		public ByteStream Send(ByteStream toSend, bool waitForReply)
		{
			System.Threading.Tasks.TaskCompletionSource<byte[]> reply = new System.Threading.Tasks.TaskCompletionSource<byte[]>();
			int callId;
			lock (mPending)
			{
				if (!IsConnected)
				{
					throw new System.IO.IOException("Connection closed");
				}
				callId = ++mLastCallId;
				mPending.Add(callId, reply);
			}
			Write(CALL, callId, toSend.Stream.ToArray());
			if (!waitForReply)
			{
				return null;
			}
			return new ByteStream(new System.IO.MemoryStream(reply.Task.GetAwaiter().GetResult()));
		}

		public IStub GetOrCreateStub(object key, System.Type type, System.Func<object, int, ConnectionHandler, IStub> factory)
		{
			lock (mStubs)
			{
				foreach ((IStub Stub, System.Type Type) entry in mStubs.Values)
				{
					if (object.ReferenceEquals(entry.Stub.Key, key) && entry.Type == type)
					{
						entry.Stub.IncreaseReferenceCount();
						return entry.Stub;
					}
				}
				IStub stub = factory(key, mNextStubId++, this);
				mStubs.Add(stub.Id, (stub, type));
				return stub;
			}
		}

		public IStub GetStub(int id)
		{
			lock (mStubs)
			{
				return mStubs.TryGetValue(id, out (IStub Stub, System.Type Type) entry) ? entry.Stub : null;
			}
		}

		public void DecreaseStubReferenceCount(IStub stub, int amount, System.Type type)
		{
			lock (mStubs)
			{
				if (stub.DecreaseReferenceCount(amount) == 0)
				{
					mStubs.Remove(stub.Id);
				}
			}
		}

		// Proxies are held weakly, so that an unused one is finalized and releases its stub.
		public IProxy GetOrCreateProxy(int id, System.Func<int, ConnectionHandler, IProxy> factory)
		{
			lock (mProxies)
			{
				if (mProxies.TryGetValue(id, out System.WeakReference<IProxy> known) && known.TryGetTarget(out IProxy proxy))
				{
					proxy.IncreaseReferenceCount();
					return proxy;
				}
				proxy = factory(id, this);
				mProxies[id] = new System.WeakReference<IProxy>(proxy);
				return proxy;
			}
		}

		public void RemoveProxy(int id)
		{
			lock (mProxies)
			{
				mProxies.Remove(id);
			}
		}

		internal void Start(string name)
		{
			System.Threading.Thread reader = new System.Threading.Thread(ReadLoop);
			reader.IsBackground = true;
			reader.Name = name;
			reader.Start();
		}

		internal void Close()
		{
			List<System.Threading.Tasks.TaskCompletionSource<byte[]>> pending;
			lock (mPending)
			{
				IsConnected = false;
				pending = new List<System.Threading.Tasks.TaskCompletionSource<byte[]>>(mPending.Values);
				mPending.Clear();
			}
			mClient.Close();
			foreach (System.Threading.Tasks.TaskCompletionSource<byte[]> reply in pending)
			{
				reply.TrySetException(new System.IO.IOException("Connection closed"));
			}
		}

		private void Write(byte kind, int callId, byte[] payload)
		{
			lock (mOut)
			{
				mOut.Write(payload.Length);
				mOut.Write(kind);
				mOut.Write(callId);
				mOut.Write(payload);
				mOut.Flush();
			}
		}

		private void ReadLoop()
		{
			try
			{
				System.IO.BinaryReader input = new System.IO.BinaryReader(mClient.GetStream());
				while (true)
				{
					int length = input.ReadInt32();
					byte kind = input.ReadByte();
					int callId = input.ReadInt32();
					byte[] payload = input.ReadBytes(length);
					if (kind == CALL)
					{
						System.Threading.ThreadPool.QueueUserWorkItem(state => Serve(callId, payload));
						continue;
					}
					System.Threading.Tasks.TaskCompletionSource<byte[]> reply;
					lock (mPending)
					{
						mPending.Remove(callId, out reply);
					}
					if (kind == REPLY)
					{
						reply?.TrySetResult(payload);
					}
					else
					{
						reply?.TrySetException(new System.InvalidOperationException(System.Text.Encoding.UTF8.GetString(payload)));
					}
				}
			}
			catch (System.IO.IOException)
			{
			}
			catch (System.ObjectDisposedException)
			{
			}
			Close();
		}

		// Hands a call to the stub its first int names; the stub's reply, or its failure, goes back.
		private void Serve(int callId, byte[] payload)
		{
			byte kind = REPLY;
			byte[] result;
			try
			{
				ByteStream data = new ByteStream(new System.IO.MemoryStream(payload));
				int stubId = IntMarshaller.Decode(data.Reader, this);
				IStub stub = GetStub(stubId);
				global::Ixvera.Proglibs.Dus.Dus.Assert(stub != null, "No stub with id " + stubId, "IPC");
				result = stub.Receive(data, this).Stream.ToArray();
			}
			catch (System.Exception e)
			{
				kind = FAILURE;
				result = System.Text.Encoding.UTF8.GetBytes(e.Message);
			}
			try
			{
				Write(kind, callId, result);
			}
			catch (System.IO.IOException)
			{
			}
			catch (System.ObjectDisposedException)
			{
			}
		}
	}

	public class Connector
	{
		private System.Net.Sockets.TcpListener mListener;
		private readonly List<ConnectionHandler> mServerConnections = new List<ConnectionHandler>();
		private string mProtocolChksum;

		private static int Port
		{
			get
			{
				string port = System.Environment.GetEnvironmentVariable("IXVERA_IPC2_PORT");
				return string.IsNullOrEmpty(port) ? 47110 : int.Parse(port);
			}
		}

		public void SetProtocolChksum(string chksum)
		{
			mProtocolChksum = chksum;
		}

		// Listens, and serves each connection with its own handler, whose stub 0 the factory makes for the instance.
		public void RegisterServerImpl(string name, bool allowRemote, System.Type type, object instance,
				System.Func<object, int, ConnectionHandler, IStub> factory, List<string> components)
		{
			System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(
					allowRemote ? System.Net.IPAddress.Any : System.Net.IPAddress.Loopback, Port);
			listener.Start();
			mListener = listener;
			System.Threading.Thread accepting = new System.Threading.Thread(() =>
			{
				try
				{
					while (true)
					{
						ConnectionHandler ch = new ConnectionHandler(listener.AcceptTcpClient(), true, components);
						ch.GetOrCreateStub(instance, type, factory);
						lock (mServerConnections)
						{
							mServerConnections.RemoveAll(connection => !connection.IsConnected);
							mServerConnections.Add(ch);
						}
						ch.Start(name);
					}
				}
				catch (System.Net.Sockets.SocketException)
				{
				}
				catch (System.ObjectDisposedException)
				{
				}
			});
			accepting.IsBackground = true;
			accepting.Name = name;
			accepting.Start();
		}

		public void UnregisterServerImpl()
		{
			mListener.Stop();
			lock (mServerConnections)
			{
				foreach (ConnectionHandler ch in mServerConnections)
				{
					ch.Close();
				}
				mServerConnections.Clear();
			}
		}

		public ConnectionHandler ConnectImpl(string name, string host, List<string> components)
		{
			ConnectionHandler ch = new ConnectionHandler(new System.Net.Sockets.TcpClient(host ?? "localhost", Port), false, components);
			ch.Start(name);
			return ch;
		}

		public void DisconnectImpl(ConnectionHandler ch)
		{
			ch.Close();
		}
	}
}
