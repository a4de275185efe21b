/*
 * Declares the callback that a subscribed client implements to receive media rejection notices,
 * and the list of rejection reasons.
 */
namespace Ixvera.IFace.Dmmiengineevent
{

	public interface IEngineEventClient
	{
		void MediaRejectedEvent(MediaRejectInfo info);
	}

	public enum MediaRejectReason
	{
		DeformationFirstPass = 0,
		DeformationSecondPass = 1,
		IncorrectSheetWidth = 2,
		IncorrectSheetLength = 3,
		RegistrationOutOfRange = 4,
	};
}
