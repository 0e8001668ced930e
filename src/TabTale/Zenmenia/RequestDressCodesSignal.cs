/*
 * Parameterless signal with no members of its own.
 */
using UnityEngine;

namespace TabTale.Zenmenia
{
	public class RequestDressCodesSignal : strange.extensions.signal.impl.Signal
	{

	}
}
