/*
 * An empty StrangeIoC signal raised when the rank popup closes.
 */
using strange.extensions.signal.impl;
using UnityEngine;
public class CloseRankAndVideoSignal:Signal{ }
