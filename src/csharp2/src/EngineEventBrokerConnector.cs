/*
 * Sets up both ends of the DMMIENGINEEVENT IPC interface through one shared connector object. On
 * the server side, the RegisterServer overloads all lead to RegisterServerUsingBrokers, which
 * records the protocol checksum and a factory that builds a broker stub for each connection;
 * UnregisterServer undoes the registration. On the client side, the Connect overloads all lead to
 * ConnectUsingBrokers, which opens a connection, sends a connect request, decodes the returned
 * broker proxy and checks the server's version string against this client's. Disconnect gives the
 * proxy's connection handler back to the connector.
 */
namespace Ixvera.IFace.Dmmiengineevent
{

	using System.Collections.Generic;

	// Holds all client initialization code
	public class EngineEventBrokerConnector : global::Ixvera.Proglibs.Ipc2.Connector
	{
		/// <summary>
		/// Compared with the version string the server appends to its connect reply; the broker
		/// stub sends its own constant, so the two have to change together.
		/// </summary>
		const string CLIENT_VERSION = "19.0.0";

		// The RegisterServer method allows the client to listen for incoming IPC connections.
		public static void RegisterServer(IEngineEventBroker instance)
		{
			RegisterServerUsingBrokers(instance, false, new InterfaceBrokers());
		}
		public static void RegisterServer(IEngineEventBroker instance, bool allowRemote)
		{
			RegisterServerUsingBrokers(instance, allowRemote, new InterfaceBrokers());
		}

		public static void RegisterServerUsingBrokers(IEngineEventBroker instance, IInterfaceBrokers brokers)
		{
			RegisterServerUsingBrokers(instance, false, brokers);
		}

		/// <summary>
		/// Registers under the same interface name and dependency list that ConnectUsingBrokers
		/// uses. The lambda captures brokers and instance, so each stub created for a connection
		/// dispatches to this one server object.
		/// </summary>
		public static void RegisterServerUsingBrokers(IEngineEventBroker instance, bool allowRemote, IInterfaceBrokers brokers)
		{

			sInstance.SetProtocolChksum("310B246BF98A7328EF06BA3626FE1CC6");

			List<string> componentDependency = new List<string>();
			componentDependency.Add("dmmiengineevent");
			componentDependency.Add("devicecontrol");
			sInstance.RegisterServerImpl("DMMIENGINEEVENT", allowRemote, typeof(IEngineEventBroker), instance,
					(key, id, ch) => brokers.Dmmiengineevent.MakeEngineEventBrokerStub(key, id, ch, brokers, instance), componentDependency);
		}


		public static void UnregisterServer()
		{
			sInstance.UnregisterServerImpl();
		}

		// The Connect method allows a client to connect an interface of the type: EngineEventBroker
		public static IEngineEventBroker Connect()
		{
			return ConnectUsingBrokers(null, new InterfaceBrokers());
		}
		public static IEngineEventBroker Connect(string host)
		{
			return ConnectUsingBrokers(host, new InterfaceBrokers());
		}

		public static IEngineEventBroker ConnectUsingBrokers(IInterfaceBrokers brokers)
		{
			return ConnectUsingBrokers(null, brokers);
		}

		public static IEngineEventBroker ConnectUsingBrokers(string host, IInterfaceBrokers brokers)
		{
			List<string> componentDependency = new List<string>();
			componentDependency.Add("dmmiengineevent");
			componentDependency.Add("devicecontrol");
			global::Ixvera.Proglibs.Ipc2.ConnectionHandler ch = sInstance.ConnectImpl("DMMIENGINEEVENT", host, componentDependency);

			// header
			global::Ixvera.Proglibs.Ipc2.ByteStream toSend = ch.Allocate(
					// header
					9/* (4+1+4) */);
			// The header is stub id, module id and function id (4+1+4 bytes); stub id and module
			// id are both 0 here because no stub id is known before connecting.
			global::Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(toSend.Writer, 0, ch);
			global::Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(toSend.Writer, 0, ch);
			global::Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(toSend.Writer, (int)FunctionID.ENGINEEVENTBROKER__CONNECT, ch);

			global::Ixvera.Proglibs.Ipc2.ByteStream receive = ch.Send(toSend, true);

			// The decode order follows the stub's reply: the marshalled broker comes first, then
			// the server version string.
			IEngineEventBroker result = EngineEventBrokerMarshaller.Decode(receive.Reader, ch, brokers);

			// Decode the response
			string serverResponse = global::Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(receive.Reader, ch);

			ch.Free(receive);

			// The check runs only after the reply has been freed, so the stream is released even
			// when the versions differ.
			global::Ixvera.Proglibs.Dus.Dus.Assert(serverResponse == CLIENT_VERSION, "Server version differs from client version (" + serverResponse + " != " + CLIENT_VERSION + ")", "DUS");
			return result;
		}

		// The Disconnect method allows a client to disconnect an interface of the type: EngineEventBroker
		public static void Disconnect(IEngineEventBroker connectorProxy)
		{
			// Only proxies created by this library can be passed here, because the handler is read
			// from the concrete EngineEventBrokerProxy.
			sInstance.DisconnectImpl((connectorProxy as EngineEventBrokerProxy).GetConnectionHandler());
		}

		/// <summary>
		/// Shared by every static method, so all registrations and connections go through one
		/// connector object.
		/// </summary>
		private static EngineEventBrokerConnector sInstance = new EngineEventBrokerConnector();
	};
}
