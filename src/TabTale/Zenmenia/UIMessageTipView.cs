/*
 * Every frame, enables tipImage exactly while gameData.hasMsg is true; the register overrides only
 * call the base methods.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale.Zenmenia;

namespace TabTale.Zenmenia
{
	public class UIMessageTipView : GameView
	{
		public UnityEngine.UI.Image tipImage;
		[Inject]
		public GameData gameData { set; get; }
		protected override void OnRegister()
		{
			base.OnRegister();
			
		}
		
		protected override void OnUnRegister()
		{
			base.OnUnRegister();
		}
		
		
		private void Update()
		{
			if(tipImage != null)
			{
				tipImage.enabled = gameData.hasMsg;
			}
		}
	}
}
