/*
 * Parameterless signal with an explicit empty constructor, carrying no payload.
 */
using UnityEngine;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia{
	public class  RankAttenuationSignal : Signal{
		public RankAttenuationSignal():base(){
		}
	}
}
