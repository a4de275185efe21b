/*
 * Sends a MediaRejectReason as its Int32 value. Decode casts any number back without checking it,
 * so an unknown value arrives as an unnamed enum value.
 */
namespace Ixvera.IFace.Dmmiengineevent
{

	// Responsible for marshalling instances of the enum: MediaRejectReason
	public static class MediaRejectReasonMarshaller
	{
		public static int SizeOf(MediaRejectReason value)
		{
			return 4;
		}
		public static void Encode(System.IO.BinaryWriter toSend, MediaRejectReason value, global::Ixvera.Proglibs.Ipc2.ConnectionHandler ch)
		{
			toSend.Write((int)value);
		}
		public static MediaRejectReason Decode(System.IO.BinaryReader data, global::Ixvera.Proglibs.Ipc2.ConnectionHandler ch)
		{
			return (MediaRejectReason)data.ReadInt32();
		}
	}
}
