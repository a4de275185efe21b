namespace Ixvera.IFace.Dmmiengineevent
{

	class EngineEventBrokerProxy : IEngineEventBroker, global::Ixvera.Proglibs.Ipc2.IProxy
	{

		/// <summary>
		/// Set before the remove-ref message is sent, so the finalizer does not release the same
		/// references a second time.
		/// </summary>
		private bool mDisposed = false;

		private global::Ixvera.Proglibs.Ipc2.ConnectionHandler mConnectionHandler;
		private readonly IInterfaceBrokers mBrokers;
		private byte mModuleId;
		/// <summary>
		/// Starts at 1 for the reference this proxy was created with; ReleaseReferences sends the
		/// whole count, so after two IncreaseReferenceCount calls the stub is told to drop 3.
		/// </summary>
		private int mReferenceCount = 1;
		public int StubId
		{
			get;
			private set;
		}

		/// <summary>
		/// Exceptions are swallowed because one escaping a finalizer would terminate the process.
		/// </summary>
		~EngineEventBrokerProxy()
		{
			try
			{
				if (!mDisposed)
				{
					ReleaseReferences();
				}
			}
			catch (System.Exception)
			{
			}
		}



		internal EngineEventBrokerProxy(int stubId, global::Ixvera.Proglibs.Ipc2.ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
		{
			StubId = stubId;
			mConnectionHandler = connectionHandler;
			mBrokers = brokers;
			mModuleId = mConnectionHandler.GetModuleId("dmmiengineevent");
		}

		public void ReleaseReferences()
		{
			mDisposed = true;
			// When the handler is disconnected no message is sent, but the proxy is still removed
			// from the handler below.
			if (mConnectionHandler.IsConnected)
			{
				global::Ixvera.Proglibs.Ipc2.ByteStream toSend = mConnectionHandler.Allocate(
						// header
						13);
				// 13 bytes is the 9-byte header plus one int for the reference count.
				global::Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
				global::Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
				global::Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(toSend.Writer, (int)FunctionID.ENGINEEVENTBROKER__REMOVE_REF, mConnectionHandler);
				global::Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(toSend.Writer, mReferenceCount, mConnectionHandler);
				global::Ixvera.Proglibs.Ipc2.ByteStream stream = mConnectionHandler.Send(toSend, true);
				mConnectionHandler.Free(stream);
			}
			mConnectionHandler.RemoveProxy(StubId);
		}

		public void IncreaseReferenceCount()
		{
			lock (this)
			{
				++mReferenceCount;
			}
		}

		public global::Ixvera.Proglibs.Ipc2.ConnectionHandler GetConnectionHandler()
		{
			return mConnectionHandler;
		}

		public void Subscribe(string clientName, IEngineEventClient client)
		{
			// Determine and allocate the required size for the send stream
			int fullSize = (
				// header
				9/* (4+1+4) */
				+ global::Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(clientName)
				+ EngineEventClientMarshaller.SizeOf(client));

			// Allocate a byte stream.
			global::Ixvera.Proglibs.Ipc2.ByteStream toSend = mConnectionHandler.Allocate(fullSize);

			// Construct the header
			global::Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
			global::Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
			global::Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(toSend.Writer, (int)FunctionID.ENGINEEVENTBROKER_SUBSCRIBE, mConnectionHandler);


			// Marshall all in parameters
			global::Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend.Writer, clientName, mConnectionHandler);
			// Encoded after clientName, the same order in which the broker stub decodes them
			// before calling Subscribe on its instance.
			EngineEventClientMarshaller.Encode(toSend.Writer, client, mConnectionHandler, mBrokers);


			// The send method returns a response stream containing
			// the result of calling the remote function.
			global::Ixvera.Proglibs.Ipc2.ByteStream received = mConnectionHandler.Send(toSend, true);
			mConnectionHandler.Free(received);
			// Keeps client and this proxy reachable until Send has returned, so a finalizer on
			// either cannot run while the call is still in flight.
			System.GC.KeepAlive(client);
			System.GC.KeepAlive(this);
		}
	}
}
