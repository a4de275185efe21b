/*
 * Data carried by media reject events, with a deep-copy constructor and field-by-field equality,
 * hashing and text output. Equality, hash and ToString all cover the same six properties. Adding a
 * property therefore means updating each of them as well as the marshaller.
 */
namespace Ixvera.IFace.Dmmiengineevent
{

	public class MediaRejectInfo
	{
		/// <summary>
		/// Defaults to a new MediaIdentifier, so a freshly built instance passes the marshaller's
		/// non-null check on Media.
		/// </summary>
		public Ixvera.IFace.Devicecontrol.MediaIdentifier Media { get; set; } = new Ixvera.IFace.Devicecontrol.MediaIdentifier();
		public string PrintMode { get; set; } = "";
		public MediaRejectReason Reason { get; set; }
		public int InputTray { get; set; }
		public int WasteCount { get; set; }
		public int PrintGapAdjustmentHint { get; set; }

		public MediaRejectInfo()
		{}

		public MediaRejectInfo(MediaRejectInfo orig)
		{
			// Media is copied through its own copy constructor, so the copy does not share it; a
			// null Media stays null.
			Media = (orig.Media == null) ? null : new Ixvera.IFace.Devicecontrol.MediaIdentifier(orig.Media);
			PrintMode = orig.PrintMode;
			Reason = orig.Reason;
			InputTray = orig.InputTray;
			WasteCount = orig.WasteCount;
			PrintGapAdjustmentHint = orig.PrintGapAdjustmentHint;
		}

		public override int GetHashCode()
		{
			// XOR of each property's hash, skipping null references; for example InputTray 1 and
			// WasteCount 4 contribute 1 ^ 4 = 5, since an int's hash is its value.
			int hash = 0;
			if (Media != null)
			{
				hash ^= Media.GetHashCode();
			}
			if (PrintMode != null)
			{
				hash ^= PrintMode.GetHashCode();
			}
			hash ^= Reason.GetHashCode();
			hash ^= InputTray.GetHashCode();
			hash ^= WasteCount.GetHashCode();
			hash ^= PrintGapAdjustmentHint.GetHashCode();
			return hash;
		}


		public override bool Equals(object obj)
		{
			// Any obj that is not a MediaRejectInfo, including null, gives false; otherwise
			// operator == decides.
			return obj is MediaRejectInfo && (this == (MediaRejectInfo)obj);
		}
		public static bool operator ==(MediaRejectInfo lhs, MediaRejectInfo rhs)
		{
			bool result  = true;
			// Covers two nulls as well as the same instance.
			if (object.ReferenceEquals(lhs, rhs))
			{
				return true;
			}
			if (object.ReferenceEquals(lhs, null) || object.ReferenceEquals(rhs, null))
			{
				return false;
			}
			// All six comparisons run even after one fails, because &= does not short-circuit.
			result &= lhs.Media == rhs.Media;
			result &= lhs.PrintMode == rhs.PrintMode;
			result &= lhs.Reason == rhs.Reason;
			result &= lhs.InputTray == rhs.InputTray;
			result &= lhs.WasteCount == rhs.WasteCount;
			result &= lhs.PrintGapAdjustmentHint == rhs.PrintGapAdjustmentHint;

			return result;
		}

		public static bool operator !=(MediaRejectInfo lhs, MediaRejectInfo rhs)
		{
			return !(lhs == rhs);
		}

		public override string ToString()
		{
			System.Text.StringBuilder res = new System.Text.StringBuilder();
			res.Append("MediaRejectInfo");
			// Null references print as 'none' instead of throwing.
			if (Media != null)
			{
				res.Append("; media=");
				res.Append(Media.ToString());
			}
			else
			{
				res.Append("; media='none'");
			}
			if (PrintMode != null)
			{
				res.Append("; print_mode=");
				res.Append(PrintMode);
			}
			else
			{
				res.Append("; print_mode='none'");
			}
			res.Append("; reason=");
			res.Append(Reason.ToString());
			res.Append("; input_tray=");
			res.Append(InputTray.ToString());
			res.Append("; waste_count=");
			res.Append(WasteCount.ToString());
			res.Append("; print_gap_adjustment_hint=");
			res.Append(PrintGapAdjustmentHint.ToString());
			return res.ToString();
		}
	};
}
