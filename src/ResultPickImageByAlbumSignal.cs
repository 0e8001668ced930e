/*
 * Carries the asset data filled in by RequestPickImageByAlbumCommand after an album pick.
 */
using UnityEngine;
using strange.extensions.signal.impl;
using TabTale.Zenmenia;


public class ResultPickImageByAlbumSignal : Signal<TallenorAssetData> {}
