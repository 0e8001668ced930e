/*
 * Payload-free signal that the cover popup dispatches right after closing itself.
 */
using UnityEngine;
using strange.extensions.signal.impl;


public class CoverShootSelectCoverSignal : Signal{}
