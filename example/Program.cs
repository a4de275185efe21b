namespace Ixvera.IFace.Dmmiengineevent.Example
{

	using System.Collections.Generic;

	// The engine's side: keeps each subscribed client under its name.
	class Broker : IEngineEventBroker
	{
		public readonly Dictionary<string, IEngineEventClient> mClients = new Dictionary<string, IEngineEventClient>();

		public void Subscribe(string clientName, IEngineEventClient client)
		{
			mClients[clientName] = client;
		}
	}

	// A subscriber: prints each rejected sheet under its own name.
	class Client : IEngineEventClient
	{
		private readonly string mName;

		public Client(string name)
		{
			mName = name;
		}

		public void MediaRejectedEvent(MediaRejectInfo info)
		{
			System.Console.WriteLine(mName + ": " + info.ToString());
		}
	}

	// Registers a broker, subscribes a client for each name given, and has the broker
	// report each sheet read from standard input to every subscriber:
	// <reason> <input tray> <waste count> <media name> [print mode]
	static class Program
	{
		static void Main(string[] args)
		{
			Broker broker = new Broker();
			EngineEventBrokerConnector.RegisterServer(broker);
			IEngineEventBroker connected = EngineEventBrokerConnector.Connect();
			foreach (string name in args)
			{
				connected.Subscribe(name, new Client(name));
			}

			string line;
			while ((line = System.Console.ReadLine()) != null)
			{
				MediaRejectInfo info = Parse(line);
				if (info == null)
				{
					System.Console.Error.WriteLine("Skipped, not <reason> <input tray> <waste count> <media name> [print mode]: " + line);
					continue;
				}
				foreach (IEngineEventClient client in broker.mClients.Values)
				{
					client.MediaRejectedEvent(info);
				}
			}

			EngineEventBrokerConnector.Disconnect(connected);
			EngineEventBrokerConnector.UnregisterServer();
		}

		static MediaRejectInfo Parse(string line)
		{
			string[] parts = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length < 4 || parts.Length > 5
					|| !System.Enum.TryParse(parts[0], out MediaRejectReason reason) || !System.Enum.IsDefined(reason)
					|| !int.TryParse(parts[1], out int inputTray) || !int.TryParse(parts[2], out int wasteCount))
			{
				return null;
			}
			return new MediaRejectInfo
			{
				Media = new global::Ixvera.IFace.Devicecontrol.MediaIdentifier { Name = parts[3] },
				PrintMode = (parts.Length == 5) ? parts[4] : "",
				Reason = reason,
				InputTray = inputTray,
				WasteCount = wasteCount
			};
		}
	}
}
