/*
 * Parameterless signal with no members of its own.
 */
using UnityEngine;

namespace TabTale.Zenmenia
{
	public class RequestGeneralLocalNotificationSignal : strange.extensions.signal.impl.Signal
	{

	}
}
