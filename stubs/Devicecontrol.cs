// Stand-in for the sibling interface module Ixvera.IFace.Devicecontrol, which is not available here.
// Only the members this module calls; a MediaIdentifier carries one value, the media's name.
namespace Ixvera.IFace.Devicecontrol
{

	public interface IInterfaceBrokers
	{
	}

	public class MediaIdentifier
	{
		public string Name { get; set; } = "";

		public MediaIdentifier()
		{}

		public MediaIdentifier(MediaIdentifier orig)
		{
			Name = orig.Name;
		}

		public override int GetHashCode()
		{
			return (Name == null) ? 0 : Name.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			return obj is MediaIdentifier && (this == (MediaIdentifier)obj);
		}

		public static bool operator ==(MediaIdentifier lhs, MediaIdentifier rhs)
		{
			if (object.ReferenceEquals(lhs, rhs))
			{
				return true;
			}
			if (object.ReferenceEquals(lhs, null) || object.ReferenceEquals(rhs, null))
			{
				return false;
			}
			return lhs.Name == rhs.Name;
		}

		public static bool operator !=(MediaIdentifier lhs, MediaIdentifier rhs)
		{
			return !(lhs == rhs);
		}

		public override string ToString()
		{
			return "MediaIdentifier; name=" + Name;
		}
	}

	public static class MediaIdentifierMarshaller
	{
		public static int SizeOf(MediaIdentifier value)
		{
			// A missing media is refused by the caller's Encode; the size is only a capacity hint
			return (value == null) ? 0 : global::Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value.Name);
		}

		public static void Encode(System.IO.BinaryWriter toSend, MediaIdentifier item, global::Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			global::Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, item.Name, ch);
		}

		public static MediaIdentifier Decode(System.IO.BinaryReader data, global::Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			return new MediaIdentifier
			{
				Name = global::Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch)
			};
		}
	}
}
