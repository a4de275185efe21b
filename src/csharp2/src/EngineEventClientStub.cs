namespace Ixvera.IFace.Dmmiengineevent
{

	/// <summary>
	/// Receives calls for an IEngineEventClient instance. It handles only REMOVE_REF and the
	/// media-rejected event; any other id, CONNECT included, reaches Fatal.
	/// </summary>
	internal class EngineEventClientStub : global::Ixvera.Proglibs.Ipc2.IStub
	{
		private readonly byte mModuleId;
		private readonly global::Ixvera.Proglibs.Ipc2.ConnectionHandler mConnection;
		private readonly IInterfaceBrokers mBrokers;
		/// <summary>
		/// Starts at 1 and is lowered by the amounts sent in REMOVE_REF.
		/// </summary>
		private int mReferenceCount = 1;
		internal IEngineEventClient Instance { get; private set; }
		public int Id { get; private set; }
		public object Key { get; private set; }

		internal EngineEventClientStub(object key, int id, global::Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers, IEngineEventClient instance)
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
			// The module id byte has already been skipped; only this id is used.
			int functionID = global::Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);
			switch ((FunctionID)functionID)
			{

				case FunctionID.ENGINEEVENTCLIENT__REMOVE_REF:
					int amount = global::Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);
					// The count the proxy accumulated is handed to the connection handler along
					// with the interface type.
					DecreaseReferenceCountLocked(amount);

					// Allocate a stream, and marshall all out parameters as well as the functions result into the stream.
					retMsg = ch.Allocate(0);
					ch.Free(data);
					break;

				case FunctionID.ENGINEEVENTCLIENT_MEDIA_REJECTED_EVENT:

					// Demarshall all in parameters
					MediaRejectInfo info = MediaRejectInfoMarshaller.Decode(data.Reader, ch, mBrokers);
					// Freed before the event handler runs, since info is fully decoded.
					ch.Free(data);


					// Call the actual function on the instance of the servers implementation.
					Instance.MediaRejectedEvent(info);

					// Allocate a stream, and marshall all out parameters
					// as well as the functions result into the stream.
					retMsg = ch.Allocate(0);
					break;
				default:
					global::Ixvera.Proglibs.Dus.Dus.Fatal("Unsupported method: " + functionID, "DUS");
					break;
			}
			return retMsg;
		}


		public void IncreaseReferenceCount()
		{
			// Not locked here, unlike the proxy's IncreaseReferenceCount.
			++mReferenceCount;
		}

		public int DecreaseReferenceCount(int amount)
		{
			mReferenceCount -= amount;
			// Checked only after subtracting. Returns the remaining count, where 0 means none are
			// left.
			global::Ixvera.Proglibs.Dus.Dus.Assert(mReferenceCount >= 0, "Negative reference count", "DUS");
			return mReferenceCount;
		}

		void DecreaseReferenceCountLocked(int amount)
		{
			mConnection.DecreaseStubReferenceCount(this, amount, typeof(IEngineEventClient));
		}
	}
}
