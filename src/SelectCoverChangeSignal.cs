/*
 * Carries a CoverIndex, and each CoverView highlights itself when that index equals its own.
 */
using UnityEngine;
using strange.extensions.signal.impl;
using TabTale.Zenmenia;


public class SelectCoverChangeSignal : Signal<CoverIndex> {}
