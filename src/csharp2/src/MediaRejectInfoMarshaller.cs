/*
 * Converts MediaRejectInfo to and from the IPC byte stream. SizeOf, Encode and Decode walk the six
 * properties in one fixed order, and the peer reads them back in that same order. SizeOf must
 * equal the bytes Encode writes, because callers size the send stream from it.
 */
namespace Ixvera.IFace.Dmmiengineevent
{

	// Responsible for the (de)marshalling of instances of the struct: MediaRejectInfo
	public static class MediaRejectInfoMarshaller
	{
		/// <summary>
		/// Sum of each property's encoded size; the client proxy adds this to the 9-byte header to
		/// size the send stream.
		/// </summary>
		public static int SizeOf(MediaRejectInfo value)
		{
			return Ixvera.IFace.Devicecontrol.MediaIdentifierMarshaller.SizeOf(value.Media) +
					global::Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value.PrintMode) +
					MediaRejectReasonMarshaller.SizeOf(value.Reason) +
					global::Ixvera.Proglibs.Ipc2.IntMarshaller.SizeOf(value.InputTray) +
					global::Ixvera.Proglibs.Ipc2.IntMarshaller.SizeOf(value.WasteCount) +
					global::Ixvera.Proglibs.Ipc2.IntMarshaller.SizeOf(value.PrintGapAdjustmentHint);
		}
		public static void Encode(System.IO.BinaryWriter toSend, MediaRejectInfo item, global::Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			// Media is the only property checked for null here; the other properties go straight
			// to their marshallers.
			global::Ixvera.Proglibs.Dus.Dus.Assert(item.Media != null, "Marshalling error: Non-optional element 'item.Media' in struct 'MediaRejectInfo' is null!", "DUS");
			Ixvera.IFace.Devicecontrol.MediaIdentifierMarshaller.Encode(toSend, item.Media, ch, brokers);
			global::Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, item.PrintMode, ch);
			MediaRejectReasonMarshaller.Encode(toSend, item.Reason, ch);
			global::Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(toSend, item.InputTray, ch);
			global::Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(toSend, item.WasteCount, ch);
			global::Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(toSend, item.PrintGapAdjustmentHint, ch);
		}
		public static MediaRejectInfo Decode (System.IO.BinaryReader data, global::Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			// Object initializer assignments run in written order, so the Decode calls consume the
			// stream in the same order Encode wrote it.
			return new MediaRejectInfo
			{
				Media = Ixvera.IFace.Devicecontrol.MediaIdentifierMarshaller.Decode(data, ch, brokers),
				PrintMode = global::Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch),
				Reason = MediaRejectReasonMarshaller.Decode(data, ch),
				InputTray = global::Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data, ch),
				WasteCount = global::Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data, ch),
				PrintGapAdjustmentHint = global::Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data, ch)
			};
		}
	}
}
