/*
 * Delegate types for events carrying no arguments or only the sender.
 */
namespace LeptonUI
{
    public delegate void VoidEvent();

    public delegate void CallbackEvents(object sender);
}
