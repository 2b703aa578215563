/*
 * A Control subclass with no members of its own, usable as a distinct control type.
 */
using System.Windows.Forms;

namespace Evretix.Controls
{
	public class ButtonControl : Control
	{
	}
}
