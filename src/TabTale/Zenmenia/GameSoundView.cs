/*
 * Plays the configured soundName on Start, on the chosen layer and with optional looping, passing
 * it as a one-item list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Zenmenia;
namespace TabTale.Zenmenia
{
	public class GameSoundView : GameView
	{	
		public string soundName;
		public SoundLayer soundLayer = SoundLayer.Main;
		public bool loop;
		
		[Inject]
		public SoundManager soundManager { get; set; }

		private void Start()
		{
			soundManager.PlaySound(new List<string>(){soundName},soundLayer,loop);
		}

	}
}
