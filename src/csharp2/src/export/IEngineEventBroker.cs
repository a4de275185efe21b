/*
 * Declares the numeric ids of the remote operations, the broker interface that clients subscribe
 * through under a name, and the factory that the marshallers call to build proxies and stubs.
 * Every factory method is virtual, so a subclass can supply other proxy or stub types.
 * InterfaceBrokers exposes one default factory as Dmmiengineevent.
 */
namespace Ixvera.IFace.Dmmiengineevent
{

	/// <summary>
	/// One fixed value per remote operation of both interfaces, so both peers must use the same
	/// numbering.
	/// </summary>
	public enum FunctionID
	{
		ENGINEEVENTBROKER__CONNECT = 0,
		ENGINEEVENTBROKER__REMOVE_REF = 1,
		ENGINEEVENTBROKER_SUBSCRIBE = 2,
		ENGINEEVENTCLIENT__REMOVE_REF = 3,
		ENGINEEVENTCLIENT_MEDIA_REJECTED_EVENT = 4,
	};

	public interface IEngineEventBroker
	{
		void Subscribe(string clientName, IEngineEventClient client);
	}

	public interface IInterfaceBrokers: Ixvera.IFace.Devicecontrol.IInterfaceBrokers
	{
		InterfaceBroker Dmmiengineevent { get; }
	}

	public class InterfaceBroker
	{
		public virtual global::Ixvera.Proglibs.Ipc2.IProxy MakeEngineEventBrokerProxy(int id, global::Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			return new EngineEventBrokerProxy(id, ch, brokers);
		}

		public virtual global::Ixvera.Proglibs.Ipc2.IStub MakeEngineEventBrokerStub(object key, int id, global::Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers, IEngineEventBroker instance)
		{
			return new EngineEventBrokerStub(key, id, ch, brokers, instance);
		}

		public virtual IEngineEventBroker GetEngineEventBrokerInstance(global::Ixvera.Proglibs.Ipc2.IStub stub)
		{
			// The stub must be an EngineEventBrokerStub, such as one made by
			// MakeEngineEventBrokerStub. For any other stub the as cast yields null, and reading
			// Instance then throws NullReferenceException.
			return (stub as EngineEventBrokerStub).Instance;
		}


		public virtual global::Ixvera.Proglibs.Ipc2.IProxy MakeEngineEventClientProxy(int id, global::Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			return new EngineEventClientProxy(id, ch, brokers);
		}

		public virtual global::Ixvera.Proglibs.Ipc2.IStub MakeEngineEventClientStub(object key, int id, global::Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers, IEngineEventClient instance)
		{
			return new EngineEventClientStub(key, id, ch, brokers, instance);
		}

		public virtual IEngineEventClient GetEngineEventClientInstance(global::Ixvera.Proglibs.Ipc2.IStub stub)
		{
			// Same rule as the broker lookup: a stub that is not an EngineEventClientStub makes
			// this throw NullReferenceException.
			return (stub as EngineEventClientStub).Instance;
		}
	}

	public class InterfaceBrokers: IInterfaceBrokers
	{
		public InterfaceBrokers()
		{
			Dmmiengineevent = new InterfaceBroker();
		}
		/// <summary>
		/// Set only in the constructor, so the factory stays the same for the lifetime of the
		/// object.
		/// </summary>
		public InterfaceBroker Dmmiengineevent { get; private set; }
	}
}
