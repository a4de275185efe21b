/*
 * Tests the engine-event interface end to end over a loopback IPC connection. xUnit runs the
 * constructor afresh for each test. It registers mBroker as the server, connects as a client and
 * subscribes mClient. What mBroker then holds under "tray-ui" is the connection's proxy for
 * mClient, so a call on it travels over the connection and lands in mClient.mEvents. Dispose
 * unregisters the server again before the next test registers its own.
 */
namespace Ixvera.IFace.Dmmiengineevent.Tests
{

	using System.Collections.Generic;

	// Each test registers a broker, connects to it over loopback and subscribes one client.
	public class EngineEventTests : System.IDisposable
	{
		class Broker : IEngineEventBroker
		{
			public readonly Dictionary<string, IEngineEventClient> mClients = new Dictionary<string, IEngineEventClient>();

			public void Subscribe(string clientName, IEngineEventClient client)
			{
				mClients[clientName] = client;
			}
		}

		class Client : IEngineEventClient
		{
			public readonly List<MediaRejectInfo> mEvents = new List<MediaRejectInfo>();

			public void MediaRejectedEvent(MediaRejectInfo info)
			{
				mEvents.Add(info);
			}
		}

		private readonly Broker mBroker = new Broker();
		private readonly Client mClient = new Client();
		private readonly IEngineEventBroker mConnected;

		public EngineEventTests()
		{
			EngineEventBrokerConnector.RegisterServer(mBroker);
			mConnected = EngineEventBrokerConnector.Connect();
			mConnected.Subscribe("tray-ui", mClient);
		}

		public void Dispose()
		{
			EngineEventBrokerConnector.UnregisterServer();
		}

		/// <summary>
		/// Returns a new instance on each call, so a test may change its sheet and still compare
		/// against an unchanged Sheet().
		/// </summary>
		private static MediaRejectInfo Sheet()
		{
			return new MediaRejectInfo
			{
				Media = new Ixvera.IFace.Devicecontrol.MediaIdentifier { Name = "A4 plain 80" },
				PrintMode = "duplex",
				Reason = MediaRejectReason.IncorrectSheetLength,
				InputTray = 2,
				WasteCount = 3,
				PrintGapAdjustmentHint = -4
			};
		}

		[Xunit.Fact]
		public void SubscribeHandsTheBrokerTheNameAndAClient()
		{
			Xunit.Assert.Equal(new[] { "tray-ui" }, mBroker.mClients.Keys);
			Xunit.Assert.NotNull(mBroker.mClients["tray-ui"]);
		}

		[Xunit.Fact]
		public void MediaRejectedEventReachesTheSubscriber()
		{
			mBroker.mClients["tray-ui"].MediaRejectedEvent(Sheet());

			// Asserting right after the call relies on the call returning only once the subscriber
			// has recorded the event; received is a decoded copy, so the comparisons below are by
			// value.
			MediaRejectInfo received = Xunit.Assert.Single(mClient.mEvents);
			Xunit.Assert.Equal(Sheet(), received);
			Xunit.Assert.Equal(Sheet().ToString(), received.ToString());
		}

		[Xunit.Fact]
		public void ReleasedProxyDropsTheSubscribersStub()
		{
			IEngineEventClient proxy = mBroker.mClients["tray-ui"];
			(proxy as global::Ixvera.Proglibs.Ipc2.IProxy).ReleaseReferences();

			Xunit.Assert.Throws<System.InvalidOperationException>(() => proxy.MediaRejectedEvent(Sheet()));
			Xunit.Assert.Empty(mClient.mEvents);
		}

		[Xunit.Fact]
		public void DisconnectEndsTheConnection()
		{
			EngineEventBrokerConnector.Disconnect(mConnected);

			// Once disconnected, a call through the old connection throws IOException, as Send
			// does on a closed connection.
			Xunit.Assert.Throws<System.IO.IOException>(() => mConnected.Subscribe("logger", new Client()));
		}

		[Xunit.Fact]
		public void UnregisterServerEndsItsConnectionsAndStopsListening()
		{
			EngineEventBrokerConnector.UnregisterServer();

			// Unregistering closes each server connection, so the proxy's call fails with
			// IOException, and the stopped listener refuses a new connection with a
			// SocketException or a subclass of it.
			Xunit.Assert.Throws<System.IO.IOException>(() => mBroker.mClients["tray-ui"].MediaRejectedEvent(Sheet()));
			Xunit.Assert.ThrowsAny<System.Net.Sockets.SocketException>(() => EngineEventBrokerConnector.Connect());
		}

		[Xunit.Fact]
		public void MediaRejectInfoWithoutMediaIsRefused()
		{
			MediaRejectInfo sheet = Sheet();
			sheet.Media = null;

			// A null Media is refused while the event is encoded, with a message naming the field,
			// so the subscriber records nothing.
			System.Exception refused = Xunit.Assert.Throws<System.InvalidOperationException>(() => mBroker.mClients["tray-ui"].MediaRejectedEvent(sheet));
			Xunit.Assert.Contains("Non-optional element 'item.Media'", refused.Message);
			Xunit.Assert.Empty(mClient.mEvents);
		}

		[Xunit.Fact]
		public void MediaRejectInfoCopiesComparesAndPrints()
		{
			MediaRejectInfo sheet = Sheet();
			MediaRejectInfo copy = new MediaRejectInfo(sheet);
			Xunit.Assert.True(copy == sheet);
			// The copy constructor copies Media as well, so changing copy.Media below leaves sheet
			// unchanged.
			Xunit.Assert.NotSame(sheet.Media, copy.Media);
			Xunit.Assert.Equal(sheet.GetHashCode(), copy.GetHashCode());

			copy.WasteCount = 4;
			Xunit.Assert.True(copy != sheet);
			copy = new MediaRejectInfo(sheet);
			copy.Media.Name = "A3";
			Xunit.Assert.False(copy.Equals(sheet));

			Xunit.Assert.Equal("MediaRejectInfo; media=MediaIdentifier; name=A4 plain 80; print_mode=duplex; reason=IncorrectSheetLength; input_tray=2; waste_count=3; print_gap_adjustment_hint=-4", sheet.ToString());
			sheet.Media = null;
			sheet.PrintMode = null;
			// A null Media or PrintMode prints as 'none'.
			Xunit.Assert.StartsWith("MediaRejectInfo; media='none'; print_mode='none'; reason=", sheet.ToString());
		}
	}
}
