/*
 * Signal that carries one Transform; GameSpaSetupCommand injects a Transform as makeupTarget.
 */
using UnityEngine;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class GameSpaSetupSignal : Signal<Transform>
	{

	}
}
