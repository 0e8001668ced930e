/*
 * Button view whose click handler and registration hooks add nothing beyond the base GameView
 * registration, so clicking it has no effect.
 */
using System;
using Object = UnityEngine.Object;
using strange.extensions.mediation.impl;
using UnityEngine;
using TabTale.Kit.Commands;

namespace TabTale.Zenmenia
{
    public class GameConfigButtonView : GameView
    {
        
        public void OnClick()
        {
           
        }


        protected override void OnRegister()
        {
            base.OnRegister();
         
        }

        protected override void OnUnRegister()
        {
    
            base.OnUnRegister();
            
        }
     
    }
}
