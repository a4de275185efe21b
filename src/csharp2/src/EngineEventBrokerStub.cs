namespace Ixvera.IFace.Dmmiengineevent
{

	/// <summary>
	/// Server-side dispatcher for IEngineEventBroker. It decodes the function id, runs the call on
	/// Instance and returns the reply stream.
	/// </summary>
	internal class EngineEventBrokerStub : global::Ixvera.Proglibs.Ipc2.IStub
	{
		private readonly byte mModuleId;
		private readonly global::Ixvera.Proglibs.Ipc2.ConnectionHandler mConnection;
		private readonly IInterfaceBrokers mBrokers;
		/// <summary>
		/// Starts at 1. Each REMOVE_REF subtracts the amount the proxy sends.
		/// </summary>
		private int mReferenceCount = 1;
		/// <summary>
		/// Returned to clients on connect; it must equal their CLIENT_VERSION or their assert
		/// fails.
		/// </summary>
		private const string SERVER_VERSION = "19.0.0";
		internal IEngineEventBroker Instance { get; private set; }
		public int Id { get; private set; }
		public object Key { get; private set; }

		internal EngineEventBrokerStub(object key, int id, global::Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers, IEngineEventBroker instance)
		{
			mModuleId = ch.GetModuleId("dmmiengineevent");
			Key = key;
			Id = id;
			mConnection = ch;
			mBrokers = brokers;
			Instance = instance;
		}

		public bool LogCall(int methodId)
		{
			return true;
		}
		public global::Ixvera.Proglibs.Ipc2.ByteStream Receive(global::Ixvera.Proglibs.Ipc2.ByteStream data, global::Ixvera.Proglibs.Ipc2.ConnectionHandler ch)
		{
			global::Ixvera.Proglibs.Ipc2.ByteStream retMsg = null;

			// Read the module and function ID and update
			// the data stream so that only the parameters remain
			global::Ixvera.Proglibs.Ipc2.ByteMarshaller.Decode(data.Reader, ch);
			// The module id byte read above is discarded; only the function id selects the case.
			int functionID = global::Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);
			switch ((FunctionID)functionID)
			{

				case FunctionID.ENGINEEVENTBROKER__CONNECT:
					// Determine the size of the reply stream
					int outSize =
							EngineEventBrokerMarshaller.SizeOf(Instance)
							+global::Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(SERVER_VERSION);

					// Allocate a stream, and marshall all out parameters as well as the functions result into the stream.
					retMsg = ch.Allocate(outSize);
					ch.Free(data);
					EngineEventBrokerMarshaller.Encode(retMsg.Writer, Instance, ch, mBrokers);
					global::Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(retMsg.Writer, SERVER_VERSION, ch);
					break;
				case FunctionID.ENGINEEVENTBROKER__REMOVE_REF:
					// The amount is the proxy's whole accumulated count, not a single reference.
					int amount = global::Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);
					// The decrement goes through the connection handler, which is given this stub
					// and the interface type.
					DecreaseReferenceCountLocked(amount);

					// Allocate a stream, and marshall all out parameters as well as the functions result into the stream.
					retMsg = ch.Allocate(0);
					ch.Free(data);
					break;

				case FunctionID.ENGINEEVENTBROKER_SUBSCRIBE:

					// Demarshall all in parameters
					string clientName = global::Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data.Reader, ch);
					IEngineEventClient client = EngineEventClientMarshaller.Decode(data.Reader, ch, mBrokers);
					// The request buffer is freed before the implementation runs; every parameter
					// has already been decoded.
					ch.Free(data);


					// Call the actual function on the instance of the servers implementation.
					Instance.Subscribe(clientName, client);

					// Allocate a stream, and marshall all out parameters
					// as well as the functions result into the stream.
					retMsg = ch.Allocate(0);
					break;
				default:
					// If Fatal returns, retMsg stays null.
					global::Ixvera.Proglibs.Dus.Dus.Fatal("Unsupported method: " + functionID, "DUS");
					break;
			}
			return retMsg;
		}


		public void IncreaseReferenceCount()
		{
			++mReferenceCount;
		}

		public int DecreaseReferenceCount(int amount)
		{
			mReferenceCount -= amount;
			// Checked after subtracting. A result of 0 means no references remain.
			global::Ixvera.Proglibs.Dus.Dus.Assert(mReferenceCount >= 0, "Negative reference count", "DUS");
			return mReferenceCount;
		}

		void DecreaseReferenceCountLocked(int amount)
		{
			mConnection.DecreaseStubReferenceCount(this, amount, typeof(IEngineEventBroker));
		}
	}
}
