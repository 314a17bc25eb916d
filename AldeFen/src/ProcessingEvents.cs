/*
 * Declares a progress-message delegate that takes a sender and ProgressEventArgs.
 */
namespace AldeFen
{
	public delegate void MessageProgress(object o, ProgressEventArgs e);
}
