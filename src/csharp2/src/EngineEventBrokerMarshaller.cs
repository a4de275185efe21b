/*
 * Converts an engine event broker reference to and from a single Int32 id on an IPC connection,
 * with roles set by ch.IsServer. The broker object lives on the server: the server writes the id
 * of a stub it gets or creates for the object, and a client writes the StubId of the proxy it
 * holds. Decode reverses this: a client gets or creates a proxy for the id, and the server looks
 * up the stub and returns the instance it wraps.
 */
namespace Ixvera.IFace.Dmmiengineevent
{

	// Responsible for marshalling instances of the interface: EngineEventBroker
	public static class EngineEventBrokerMarshaller
	{
		public static int SizeOf(IEngineEventBroker value)
		{
			// Matches the one Int32 id that Encode writes, whatever the value.
			return 4;
		}

		public static void Encode(System.IO.BinaryWriter toSend, IEngineEventBroker engineEventBroker, global::Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			if (!ch.IsServer)
			{
				// On the client side the broker is expected to be a proxy, and its StubId names
				// the server's stub.
				global::Ixvera.Proglibs.Ipc2.IProxy proxy = engineEventBroker as global::Ixvera.Proglibs.Ipc2.IProxy;
				toSend.Write(proxy.StubId);
			}
			else
			{
				global::Ixvera.Proglibs.Ipc2.IStub stub = ch.GetOrCreateStub(engineEventBroker, typeof(IEngineEventBroker),
					(key, id, handler) => brokers.Dmmiengineevent.MakeEngineEventBrokerStub(key, id, handler, brokers, engineEventBroker));
				toSend.Write(stub.Id);
			}
		}

		public static IEngineEventBroker Decode(System.IO.BinaryReader data, global::Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			IEngineEventBroker result = null;
			int id = data.ReadInt32();
			if (!ch.IsServer)
			{
				result = ch.GetOrCreateProxy(id,
					(stubId, handler) => brokers.Dmmiengineevent.MakeEngineEventBrokerProxy(stubId, handler, brokers))
						as IEngineEventBroker;
			}
			else
			{
				global::Ixvera.Proglibs.Ipc2.IStub stub = ch.GetStub(id);
				result = brokers.Dmmiengineevent.GetEngineEventBrokerInstance(stub);
			}
			return result;
		}
	}
}
internal struct Defines
{
	public const string ModuleName = "DMMIENGINEEVENT";
};
