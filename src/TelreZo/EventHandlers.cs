/*
 * Declares delegate signatures for process-directive and menu-item event handlers.
 */
namespace TelreZo
{
	public delegate void ProcessEventHandler(ProcessDirective pd);
	public delegate void MenuEventHandler(int iMenuItem, bool bActionMenuOption);
}
