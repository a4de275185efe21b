namespace Ixvera.IFace.Dmmiengineevent
{

	class EngineEventClientProxy : IEngineEventClient, global::Ixvera.Proglibs.Ipc2.IProxy
	{

		private bool mDisposed = false;

		private global::Ixvera.Proglibs.Ipc2.ConnectionHandler mConnectionHandler;
		private readonly IInterfaceBrokers mBrokers;
		private byte mModuleId;
		private int mReferenceCount = 1;
		public int StubId
		{
			get;
			private set;
		}

		/// <summary>
		/// Runs ReleaseReferences only if it has not already run; any exception is dropped because
		/// it cannot be handled on the finalizer thread.
		/// </summary>
		~EngineEventClientProxy()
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



		internal EngineEventClientProxy(int stubId, global::Ixvera.Proglibs.Ipc2.ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
		{
			StubId = stubId;
			mConnectionHandler = connectionHandler;
			mBrokers = brokers;
			mModuleId = mConnectionHandler.GetModuleId("dmmiengineevent");
		}

		public void ReleaseReferences()
		{
			// Marked first, so a later finalizer run skips the release.
			mDisposed = true;
			if (mConnectionHandler.IsConnected)
			{
				global::Ixvera.Proglibs.Ipc2.ByteStream toSend = mConnectionHandler.Allocate(
						// header
						13);
				global::Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
				global::Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
				global::Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(toSend.Writer, (int)FunctionID.ENGINEEVENTCLIENT__REMOVE_REF, mConnectionHandler);
				// Sends the full accumulated count, which the client stub subtracts from its own
				// count in one step.
				global::Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(toSend.Writer, mReferenceCount, mConnectionHandler);
				global::Ixvera.Proglibs.Ipc2.ByteStream stream = mConnectionHandler.Send(toSend, true);
				mConnectionHandler.Free(stream);
			}
			// Removal happens whether or not the remove-ref message could be sent.
			mConnectionHandler.RemoveProxy(StubId);
		}

		public void IncreaseReferenceCount()
		{
			lock (this)
			{
				++mReferenceCount;
			}
		}

		/// <summary>
		/// The size is the 9-byte header plus MediaRejectInfoMarshaller.SizeOf(info); info.Media
		/// must be non-null or the marshaller's assert fires.
		/// </summary>
		public void MediaRejectedEvent(MediaRejectInfo info)
		{
			// Determine and allocate the required size for the send stream
			int fullSize = (
				// header
				9/* (4+1+4) */
				+ MediaRejectInfoMarshaller.SizeOf(info));

			// Allocate a byte stream.
			global::Ixvera.Proglibs.Ipc2.ByteStream toSend = mConnectionHandler.Allocate(fullSize);

			// Construct the header
			global::Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
			global::Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
			global::Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(toSend.Writer, (int)FunctionID.ENGINEEVENTCLIENT_MEDIA_REJECTED_EVENT, mConnectionHandler);


			// Marshall all in parameters
			MediaRejectInfoMarshaller.Encode(toSend.Writer, info, mConnectionHandler, mBrokers);


			// The send method returns a response stream containing
			// the result of calling the remote function.
			global::Ixvera.Proglibs.Ipc2.ByteStream received = mConnectionHandler.Send(toSend, true);
			mConnectionHandler.Free(received);
			// Keeps this proxy alive until the synchronous send completes, so its finalizer cannot
			// release the stub mid-call.
			System.GC.KeepAlive(this);
		}
	}
}
