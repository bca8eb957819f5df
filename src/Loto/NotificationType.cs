/*
 * Names a dialog's button layout: none, OK alone, or OK with Cancel.
 */
namespace Loto
{
	public enum NotificationType
	{
		NoButtons,
		Ok,
		OkCancel,
	}
}
