/*
 * Callback signature for reporting a network status change to subscribers.
 */
namespace FENLEDEX.Models.Network
{
	public delegate void NetworkAvailableChangedHandler(object sender, NetworkStatusChangedArgs e);
}
