/*
 * Converts an engine event client reference to and from a single Int32 id, with the roles mirrored
 * from the broker marshaller. Client objects live on the client side: the client writes the id of
 * a stub it gets or creates, and the server writes the StubId of the proxy it holds. Decode
 * reverses this: the server gets or creates a proxy for the id, and the client returns the
 * instance behind its stub.
 */
namespace Ixvera.IFace.Dmmiengineevent
{

	// Responsible for marshalling instances of the interface: EngineEventClient
	public static class EngineEventClientMarshaller
	{
		public static int SizeOf(IEngineEventClient value)
		{
			return 4;
		}

		public static void Encode(System.IO.BinaryWriter toSend, IEngineEventClient engineEventClient, global::Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			// The test is inverted compared with the broker marshaller because here the server
			// holds proxies and the client holds stubs.
			if (ch.IsServer)
			{
				global::Ixvera.Proglibs.Ipc2.IProxy proxy = engineEventClient as global::Ixvera.Proglibs.Ipc2.IProxy;
				toSend.Write(proxy.StubId);
			}
			else
			{
				global::Ixvera.Proglibs.Ipc2.IStub stub = ch.GetOrCreateStub(engineEventClient, typeof(IEngineEventClient),
					(key, id, handler) => brokers.Dmmiengineevent.MakeEngineEventClientStub(key, id, handler, brokers, engineEventClient));
				toSend.Write(stub.Id);
			}
		}

		public static IEngineEventClient Decode(System.IO.BinaryReader data, global::Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			IEngineEventClient result = null;
			int id = data.ReadInt32();
			if (ch.IsServer)
			{
				result = ch.GetOrCreateProxy(id,
					(stubId, handler) => brokers.Dmmiengineevent.MakeEngineEventClientProxy(stubId, handler, brokers))
						as IEngineEventClient;
			}
			else
			{
				global::Ixvera.Proglibs.Ipc2.IStub stub = ch.GetStub(id);
				result = brokers.Dmmiengineevent.GetEngineEventClientInstance(stub);
			}
			return result;
		}
	}
}
