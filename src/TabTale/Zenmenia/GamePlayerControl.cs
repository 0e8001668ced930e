/*
 * Moves its GameObject along a path of local positions over pTime seconds using LeanTween, turning
 * it to face the direction of travel. The completion callback does nothing, and the other
 * overrides only call GameView.
 */
using UnityEngine;
using strange.extensions.signal.impl;
using TabTale;
using TabTale.Plugins;

namespace TabTale.Zenmenia
{
    public class GamePlayerControl : GameView
    {
		public GamePlayerControl()
		{
			
		}

        protected override void Start()
        {
            base.Start();
        }


        protected override void OnRegister()
        {
            base.OnRegister();
        }

        protected override void OnUnRegister()
        {
             base.OnUnRegister();  
        }

	
        public void walk(Vector3[] pPath, float pTime)
        {
			LeanTween.moveLocal(gameObject, pPath, pTime).setOrientToPath(true).setOnComplete(walkComplete);
        }

        private void walkComplete()
        {
        }
    }
}
