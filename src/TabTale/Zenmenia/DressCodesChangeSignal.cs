/*
 * Parameterless signal that RequestDressCodesCommand dispatches after GameData re-randomizes its
 * properties.
 */
using UnityEngine;

namespace TabTale.Zenmenia
{
	public class DressCodesChangeSignal : strange.extensions.signal.impl.Signal
	{

	}
}
